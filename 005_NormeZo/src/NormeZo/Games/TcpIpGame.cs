using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
using System.Windows.Forms;

using NormeZo.ExternConnectors;

using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Management;

namespace NormeZo.Games
   {
   /// <summary>
   /// Hosts an external game process over a local TCP/IP link: sends options and filtered board
   /// data, and reacts to NEWGAME and STOP commands from the game.
   /// </summary>
   internal abstract class TcpIpGame : BBGame
      {
      public delegate void StartNewGameEventHandler(object sender, EventArgs args);
      public StartNewGameEventHandler OnStartNewGame;

      #region private data fileds
  /// <summary>
  /// The auxiliary trace log function
  /// </summary>
  /// <param name="msg">
  /// The log message.
  /// </param>
  private void TraceLog( string msg)
      {
      Trace.WriteLine( String.Format("{0} : TcpIpGame.{1}", System.DateTime.Now.ToString("HH:mm:ss.fff", ci), msg));
      }
  /// <summary>
  /// Invariant culture keeps the trace timestamp format independent of the Windows locale.
  /// </summary>
  private System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
      
  // Properties
  private string _path = null;              ///< the path to the exextern Game

  // TCP/IP Connector
  private TcpIpGameServer _connector;        ///< communicator

  // Basic information game
  protected int _playerScore;                ///< score of the player

  // time and end conditions
  protected GameTime _gameTime;              ///< internal game time
  protected GameTime _gameEndTimer;          ///< force stop via timer

  // Game entities
  protected int _totalScore;                 ///< total game score

  Process _externGameProcess = null;         ///< the spawned process of the external game
      
  protected GameEntity _player;              ///< the player ball
      #endregion private data fileds

  // Constructor for TCP/IP communicated external games
  public TcpIpGame(string userFriendlyName, string description, string shortName, string pathOfGameExecutable, Type optionsType)
       {
       TraceLog( String.Format("TcpIpGame() 000", DateTime.Now));
       Name = userFriendlyName;
       Description = description;
       ID = shortName;

       _path = pathOfGameExecutable;

       _connector = new TcpIpGameServer();
       // The command handler runs on whatever thread the server raises OnCommand from, not
       // necessarily the UI thread.
       _connector.OnCommand += new TcpIpGameServer.CommandEventHandler(tcpIpCommandHandling);
       }

      #region TCP_IP_Commands

      // Handling of the TCP/IP communication events
      private void tcpIpCommandHandling(object sender, CommandEventArgs args)
         {
         TraceLog( String.Format("tcpIpCommandHandling 000 : {0}", args.Command));
         switch (args.Command)
            {
            case CommandEventArgs.Type.NONE:
              break;
            case CommandEventArgs.Type.NEWGAME:
               {
               TraceLog( "tcpIpCommandHandling 100 : OnStartNewGame");
               // Copied to a local so a concurrent unsubscribe between the null check and the call
               // cannot cause a null invocation.
               StartNewGameEventHandler tmp = OnStartNewGame;
               if (tmp != null)
                  {
                  tmp(this, new EventArgs());
                  }
               }
              break;
            case CommandEventArgs.Type.STOP:
              TraceLog( "tcpIpCommandHandling 200 : Start STOP-thread");
              // Stopping runs on a separate thread because OnStopped talks back over the same
              // connection that raised this command.
              Thread th = new Thread( stop );
              th.Start();
              break;
            default:
              break;
            }// switch
         }// tcpIpCommandHandling
          
      #endregion
         

      #region GeneralGameEngineActions

      // Starts the game loading parameters and activating communication
      public override void start()
         {
         TraceLog( String.Format("start 000", DateTime.Now));

         // Base start runs before connecting, so the game is already marked running while this
         // method blocks waiting for the socket.
         base.start();

         // wait for external process, even if game is started by the external process
         // until TCP/IP connection was established
         if (!_connector.IsConnected)
            {
            if (_path != null && System.IO.File.Exists(_path))
               {
               // we should also be able to handle games, that are already loaded and send a start command
               if( _externGameProcess == null)
                  {
                  TraceLog( String.Format("start 100 : start game process", DateTime.Now));
                  _externGameProcess = Process.Start(_path);
                  }
               }
            int DataPort = 0;
            // Ports come from the registry; a missing or non-numeric value falls back to 21467 for
            // data and 21468 for commands.
            if (false == Int32.TryParse(Helper.Auxiliary.GetRegistryValue("SOFTWARE\\Normefen\\Evdetia Pro\\CurrentVersion", "DataPort"), out DataPort))
               {
               DataPort = 21467;
               }
            int CommandPort = 0;
            if (false == Int32.TryParse(Helper.Auxiliary.GetRegistryValue("SOFTWARE\\Normefen\\Evdetia Pro\\CurrentVersion", "CommandPort"), out CommandPort))
               {
               CommandPort = 21468;
               }
            _connector.Initialize("127.0.0.1", DataPort, CommandPort);

            // wait for other side, since SOCKETS are blocking in .NET ;/
            TraceLog( String.Format("start 100", DateTime.Now));
            // Blocks the calling thread in 100 ms steps with no timeout; it ends early only if
            // the started game process has exited.
            while (!_connector.IsConnected && !(_externGameProcess != null && _externGameProcess.HasExited))
               {
               System.Threading.Thread.Sleep(100);
               }// wait
            TraceLog( String.Format("start 199", DateTime.Now));
            if (!_connector.IsConnected)
               {
               TraceLog( "start 110 : ERROR : NOT CONNECTED");
               _connector.finalize(); // frees both ports for the next start
               return;
               }
            }// not connected
         TraceLog( String.Format("start 200", DateTime.Now));

         XElement options = (AdvancedOptions as GameMetaAdvancedOptions).saveOptions(ShortName);

         _connector.sendOptions(options.ToString());
         // A start command is only sent when the game did not initiate the session itself, since
         // it is already running in that case.
         if ( (!_connector.IsStartedByGame) && !_connector.sendStartAndWaitForConfirmation())
            {
            TraceLog( String.Format("start 210 : ERROR : NO CONFIRMATION", DateTime.Now));
            }
         TraceLog( String.Format("start 999", DateTime.Now));
         }// start

      /// <summary>
      /// unique string of the external game
      /// </summary>
      public string ID
         {
         get; private set;
         }// ID

      public override string ShortName
         {
         get
            {
            return ID;
            }
         }// ShortName

      // Paints to Game
      public override void draw(Graphics graphics, Size size, TimeSpan timeSinceLastCall)
         {
         if (!_isRunning)
            {
            graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
            return;
            }

         graphics.SmoothingMode = SmoothingMode.AntiAlias;

         // Position is normalised to 0..1; e.g. X = 0.5 on a 400 px wide area with a 25 px sprite
         // draws at 200 - 12 = 188.
         if (_player != null)
            {
            using (Bitmap drawn = _player.Draw()) graphics.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width - _player.Sprite.Width / 2), (int)(_player.Position.Y * size.Height - _player.Sprite.Height / 2));
            }
         }// draw

      // Unloads Game
      public override void unload()
         {
         TraceLog( String.Format("unload 000", DateTime.Now));
         _player = null;
         _totalScore = 0;
         }// unload

        // Handles new Input Values
        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args)
         {
         if (_player != null)
            {
            _player.Position = args.FilteredData;
            }

         // Data is forwarded even when no player sprite exists, so the external game receives
         // positions independent of local drawing.
         _connector.sendData(args.FilteredData.X, args.FilteredData.Y);
         }// _inputSource_NewData

      // Updates the inner game logic
      public override void update(Size size, TimeSpan timeSinceLastCall)
         {
         // Only the milliseconds component of the elapsed span is added, so frames of one second
         // or longer lose their whole seconds.
         _gameTime.changeTime(timeSinceLastCall.Milliseconds);

         if (!_connector.IsConnected || _connector.IsStoppedInGame)
            {
            stop();
            }

         if ( _externGameProcess != null && _externGameProcess.HasExited )
            {
            stop();
            }

         if (endingCondition())
         {
         // Once a win condition holds, the game keeps running for another 3000 ms of accumulated
         // frame time before stopping.
         if (_gameEndTimer.MilliSeconds > 3000)
            {
            EndingScore = _playerScore;
            TraceLog("update 130 : stop()");
            stop();
         }
         else
            {
            _gameEndTimer.changeTime(timeSinceLastCall.Milliseconds);
            }
         }
         }// update

      internal void finalize()
         {
         TraceLog( "finalize 000");
         // Exit is only sent over a live connection; the process is killed afterwards regardless,
         // if it has not already exited.
         if( _connector != null && _connector.IsConnected)
            {
            _connector.sendExit();
            _connector.finalize();
            }
         if (_externGameProcess != null)
            {
            if (!_externGameProcess.HasExited)
               {
               TraceLog("finalize 900 : Kill game process");
               _externGameProcess.Kill();
               }
            else
               {
               TraceLog("finalize 901 : Game process process already exited");
               }
            _externGameProcess.Close();
            _externGameProcess = null;
            }// _externGameProcess
         TraceLog( "finalize 999");
         }// finalize

      protected override void OnStopped(EventArgs e)
         {
         TraceLog( String.Format("onStopped 000", DateTime.Now));
         if (_connector.IsConnected)
            {
            // Data streaming is stopped before the stop command so position packets do not
            // interleave with the options and score replies read next.
            _connector.stopSendingData();
            _connector.sendStop();

            string request = _connector.getOptions();

            // Options returned by the game overwrite the panel values so settings changed inside
            // the game are kept; an empty reply leaves them untouched.
            if ((request != null) && request.Length > 0)
               {
               XElement options = XElement.Parse(request);                  
               (AdvancedOptions as TcpIpGameAdvancedOptions).fillOptions(AdvancedOptions as TcpIpGameAdvancedOptions, options);
               }
            // The score reported by the game replaces any score set locally in update.
            EndingScore = _connector.getCurrentPlayerScore();
            }

         base.OnStopped(e);
         TraceLog( String.Format("onStopped 999", DateTime.Now));
         }// OnStopped

  /// <summary>
  /// Check, whether any stop criteria is fulfilled.
  /// </summary>
  private bool endingCondition()
   {
    // With both conditions active, reaching either the time limit or the point target ends the
    // game.
    if (TimeActivated && PointsActivated)
     {
      if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) return true;
      if (FinalScore <= _playerScore) return true;
      return false;
     }
    else if (TimeActivated)
     {
      if (FinalTime.MilliSeconds <= _gameTime.MilliSeconds) return true;
      return false;
     }
    else if (PointsActivated)
     {
      if (FinalScore <= _playerScore) return true;
      return false;
     }
    return false;
   }// endingCondition

      public override void pause()
      {
      }
      #endregion
      }// class TcpIpGame : BBGame
   }// namespace
