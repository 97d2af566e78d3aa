/*
 * Runs a separate Candyland.Game1 game loop as an add-on game for the host. launchGame copies the
 * options-panel settings into static Candyland.SharedData and starts the game on its own thread.
 * endGame copies them back when the host stops it. Each board sample is written as two floats into
 * an existing named memory-mapped file. The host's update calls advance a local timer and read the
 * collected-chip count from SharedData as the score. The game stops when SharedData's exit flag is
 * set, or when the time or score limit has held for more than 3000 ms; load must run before
 * update, because it creates the timer and options.
 */
using System;
using System.Text;
using System.Xml.Linq;
using System.Drawing;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Threading;
using NormeZo.MbpDevice;

namespace NormeZo.Games
{
    class SaveTheSweets : MBP_Addon1Game
    {
        public static string Version
        {
            get
            {
                return Candyland.Game1.Version;
            }
        }
        /// <summary>
        /// Set on the game thread inside launchGame, so it is null until that thread has built the
        /// game.
        /// </summary>
        Candyland.Game1 Game;
        private int _playerScore;
        /// <summary>
        /// Created in load; update dereferences it, so update before load throws.
        /// </summary>
        private GameTime _gameTime;
        /// <summary>
        /// Counts milliseconds only while endingCondition holds, giving the player a delay before
        /// the game stops.
        /// </summary>
        private GameTime _gameEndTimer = new GameTime(0, 0, 0);
        private string shortName;
        public bool isRunningGame;
        public override string ShortName { get { return shortName; } }

        /// <summary>
        /// Creates a new SaveTheSweets instance.
        /// </summary>
        public SaveTheSweets(bool runningGame)
        {
            // The mode picks both the short name and the resource key for the display name;
            // Description is the same for both modes.
            this.isRunningGame = runningGame;
            if (isRunningGame)
            {
                shortName = "StS_Run";
                Name = Candyland.ResourceMarshmallow.ResourceManager.GetString("gameNameRun", Program.Culture); ;
            }
            else
            {
                shortName = "StS_Puzzle";
                Name = Candyland.ResourceMarshmallow.ResourceManager.GetString("gameNamePuzzle", Program.Culture); ;
            }
            Description = Candyland.ResourceMarshmallow.ResourceManager.GetString("gameDescription", Program.Culture);
        }

        /// <summary>
        /// Sets all rules and starts the game.
        /// </summary>
        public void launchGame()
        {

            // AdvancedOptions must already be a MarshmallowOptions (load creates it); otherwise
            // the as-cast yields null and these lines throw.
            Candyland.SharedData.restingRadius = (AdvancedOptions as MarshmallowOptions).restingRadius;
            Candyland.SharedData.camSpeed = (AdvancedOptions as MarshmallowOptions).cameraSpeed;
            Candyland.SharedData.walkSpeed = (AdvancedOptions as MarshmallowOptions).movementSpeed;
            Candyland.SharedData.useSounds = (AdvancedOptions as MarshmallowOptions).soundsChecked;
            Candyland.SharedData.selectedLevel = (AdvancedOptions as MarshmallowOptions).selectedLevel;
            Candyland.SharedData.culture = Program.Culture;
            Candyland.SharedData.isRunningGame = this.isRunningGame;

            // The game runs on its own thread so launchGame returns at once; Run blocks that
            // thread until the game exits, and the using block then disposes the game.
            Thread gameThread = new Thread((x) =>
            {
                try
                {
                    using (Candyland.Game1 game = new Candyland.Game1())
                    {
                        this.Game = game;
                        game.Run();
                    }

                }
                catch (Exception ex)
                {
                    // Failures are only traced, so the host is not told that the game thread
                    // ended.
                    Trace.WriteLine(ex.Message);
                }
            });
            gameThread.Start();
        }

        /// <summary>
        /// Creates a 4096-byte named mapping and writes a fresh SharedData at offset 0 while
        /// holding a named mutex. If the mutex already existed, it prints an error, waits for a key
        /// and returns without writing.
        /// </summary>
        private void copySharedData()
        {
            bool mutexCreated;
            // Use a named mutex to prevent access to a shared resource by other applications.
            Mutex mutex = new Mutex(false, "MyMutex", out mutexCreated);
            if (!mutexCreated)
            {
                Console.WriteLine("Mutex error");
                Console.ReadKey();
                return;
            }
            // Create new memory-mapped file.
            long memRegionSize = 4096;

            using (var mmf = MemoryMappedFile.CreateNew("MyMemoryMappedFile", memRegionSize, MemoryMappedFileAccess.ReadWrite))
            {
                // Create a random access view, to write data into the memory-mapped file.
                using (var accessor = mmf.CreateViewAccessor())
                {
                    // Prepare some data to write.
                    var data = new Candyland.SharedData();

                    // Acquire update mutex.
                    mutex.WaitOne();


                    accessor.Write(0, ref data);
                    // Release update mutex.  
                    mutex.ReleaseMutex();

                }
                Console.WriteLine("Memory Mapped File created");


                // The mapping lives only until the using block disposes it, so it stays readable
                // by name only until a key is pressed.
                Console.ReadKey();
            }
            mutex.Close();      // Release all resources owned by the Mutex object
        }


        /// <summary>
        /// Centres and flips each axis of the filtered position; for example X 0.8 gives -(0.8-0.5)
        /// = -0.3 and X 0.5 gives 0.
        /// </summary>
        public override void _inputSource_NewData(object sender, NewDataEventArgs args)
        {
            float x = -(args.FilteredData.X - 0.5f);
            float y = -(args.FilteredData.Y - 0.5f);


            try
            {
                // The mapping is opened for every sample; if it does not exist yet, the exception
                // is caught and that sample is dropped.
                using (var mmf = MemoryMappedFile.OpenExisting("board_communication"))
                {
                    // Create a random access view, to write data into the memory-mapped file.
                    using (var accessor = mmf.CreateViewAccessor())
                    {
                        accessor.Write(0, x);
                        // x fills bytes 0 to 3, so y starts at byte 5 and byte 4 is skipped; a
                        // reader must use these same offsets.
                        accessor.Write(5, y);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }

        protected override void OnStopped(EventArgs e)
        {
            Trace.WriteLine(String.Format("{0}: --> {1}.{2}() {3}: {4}", DateTime.Now, "SaveTheSweets", "onStopped", "000", this));

            // The reported score is SharedData.totalScore, not the chip count that update compares
            // with FinalScore.
            EndingScore = Candyland.SharedData.totalScore;
            base.OnStopped(e);
            endGame();
            Trace.WriteLine(String.Format("{0}: --> {1}.{2}() {3}: {4}", DateTime.Now, "SaveTheSweets", "onStopped", "999", this));
        }

        /// <summary>
        /// Writes back the rest-radius, camera speed, walk speed and level from the game so the
        /// options panel keeps them; the sound flag is not copied back.
        /// </summary>
        private void endGame()
        {
            Trace.WriteLine(String.Format("{0}: --> {1}.{2}() {3}: {4}", DateTime.Now, "SaveTheSweets", "endGame", "000", this));
            (AdvancedOptions as MarshmallowOptions).restingRadius = Candyland.SharedData.restingRadius;
            (AdvancedOptions as MarshmallowOptions).cameraSpeed = Candyland.SharedData.camSpeed;
            (AdvancedOptions as MarshmallowOptions).movementSpeed = Candyland.SharedData.walkSpeed;
            (AdvancedOptions as MarshmallowOptions).selectedLevel = Candyland.SharedData.selectedLevel;
            // Game is assigned on the game thread, so it stays null if the thread has not yet
            // built the game or construction threw; then there is no game to end.
            Game?.Exit();
            Trace.WriteLine(String.Format("{0}: --> {1}.{2}() {3}: {4}", DateTime.Now, "SaveTheSweets", "endGame", "999", this));
        }

        /// <summary>
        /// Returns true when an active limit is reached; if both are active, whichever is reached
        /// first wins. For example, FinalTime 60000 ms with _gameTime 60010 ms gives true, and
        /// equality also counts. With no limit active it returns false.
        /// </summary>
        private bool endingCondition()
        {
            if (TimeActivated && PointsActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) // Ending decided by Time
                {
                    return true;
                }
                else if (FinalScore <= _playerScore) // Ending decided by Score
                {
                    return true;
                }
                return false;

            }
            else if (TimeActivated)
            {
                if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) // Ending decided by Time
                {
                    return true;
                }
                return false;
            }
            else if (PointsActivated)
            {
                if (FinalScore <= _playerScore) // Ending decided by Score
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Nothing is drawn to the host surface.
        /// </summary>
        public override void draw(System.Drawing.Graphics graphics, System.Drawing.Size size, TimeSpan timeSinceLastCall) { }

        /// <summary>
        /// Resets the timer and chip count on every load. The options object is created only once,
        /// but it is refilled from the XML each time.
        /// </summary>
        public override void load(XElement options, bool loadComplete)
        {
            this._gameTime = new GameTime();
            Candyland.SharedData.numCollectedChips = 0;
            if (this.AdvancedOptions == null)
            {
                this.AdvancedOptions = new MarshmallowOptions(this.isRunningGame);
                (this.AdvancedOptions as MarshmallowOptions).optionsReferDatabaseInformation();
            }
            (this.AdvancedOptions as MarshmallowOptions).fillOptions(this.AdvancedOptions as MarshmallowOptions, options);

            // Without a full license, individual sensitivity is forced off and its controls are
            // disabled, whatever the XML held.
            if (!Program.License.IsFullLicense)
            {
                UseIndividualSensitivity = false;
                (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked = false;
                (this.AdvancedOptions as GameMetaAdvancedOptions)._tbSensitivity.Enabled = false;
                (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Enabled = false;
            }

            (this.AdvancedOptions as MarshmallowOptions).optionsReferDatabaseInformation();
            (this.AdvancedOptions as GameMetaAdvancedOptions).SensitivityChanged += SensitivityChanged;
            (this.AdvancedOptions as GameMetaAdvancedOptions).UseIndividualSensitivityChanged += UseIndividualSensitivityChanged;

            // Read after the license check, so a forced-off value is the one used.
            UseIndividualSensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions)._cbUseIndividualSensitivity.Checked;
            Sensitivity = (this.AdvancedOptions as GameMetaAdvancedOptions).getSensitivityValue();
        }

        public override void update(System.Drawing.Size size, TimeSpan timeSinceLastCall)
        {

            // TimeSpan.Milliseconds is only the 0–999 component, so a 1.2 s gap adds 200 ms.
            this._gameTime.changeTime(timeSinceLastCall.Milliseconds);
            this._playerScore = Candyland.SharedData.numCollectedChips;
            if (Candyland.SharedData.isExiting)
            {
                // The flag is cleared before stop so a later update does not stop the game again.
                Candyland.SharedData.isExiting = false;
                stop();
            }
            if (this.endingCondition())
            {
                // With 16 ms frames the delay timer exceeds 3000 after 188 additions, so stop runs
                // on the following call.
                if (_gameEndTimer.MilliSeconds > 3000)
                {
                    stop();
                    return;
                }
                this._gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
            }
        }

        /// <summary>
        /// Nothing is released here; the game thread is ended through endGame instead.
        /// </summary>
        public override void unload()
        {
        }

        /// <summary>
        /// The game thread keeps running; pausing has no effect on it.
        /// </summary>
        public override void pause()
        {
        }



    }
}
