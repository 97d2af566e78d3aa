// Stand-in for the outside "Save the Sweets" game (assembly Candyland), which is an XNA game and
// not part of this project. It is not the game: Run opens the board mapping that
// NormeZo.Games.SaveTheSweets writes to, reads the board position from it until Exit is called,
// and records the played level in SharedData. Nothing is drawn and no chips are collected.
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace Candyland
{
    public class Game1 : IDisposable
    {
        private volatile bool _exitRequested;
        private float _boardX;
        private float _boardY;

        public static string Version
        {
            get { return typeof(Game1).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Runs until Exit is called. The host writes x as a float at offset 0 and y at offset 5.
        /// </summary>
        public void Run()
        {
            SharedData.isExiting = false;
            SharedData.numCollectedChips = 0;
            SharedData.totalScore = 0;
            SharedData.levelPlayed(SharedData.selectedLevel);

            using (var mmf = MemoryMappedFile.CreateOrOpen("board_communication", 16))
            using (var accessor = mmf.CreateViewAccessor())
            {
                while (!_exitRequested)
                {
                    _boardX = accessor.ReadSingle(0);
                    _boardY = accessor.ReadSingle(5);
                    Thread.Sleep(20);
                }
            }
        }

        public void Exit()
        {
            _exitRequested = true;
        }

        public void Dispose()
        {
            _exitRequested = true;
        }
    }
}
