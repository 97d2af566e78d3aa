using System;
using System.Threading;
using System.Xml.Linq;
using NormeZo.ExternConnectors;

namespace TcpIpGameStandIn
{
    /// <summary>
    /// An outside game as NormeZo's TCP/IP game sees it: it connects with part 001's TcpIpClient
    /// (data port 21467, command port 21468, or the registry values), answers the command protocol
    /// and counts the board samples it reads. Nothing is drawn; each event is written to stdout
    /// as one line: "options XML", "start", "sample X Y", "stop", "exit".
    /// Its score is the number of samples received; the options sent back are the ones received.
    /// With a point goal in the options (PointCheck, Points), the game stops itself when its score reaches it.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            TcpIpClient client = new TcpIpClient();
            ManualResetEvent exit = new ManualResetEvent(false);
            string options = "";
            int samples = 0;
            int goal = 0; // no point goal
            object console = new object();
            Action<string> say = line => { lock (console) { Console.WriteLine(line); Console.Out.Flush(); } };

            client.OnNewData += (sender, args) =>
            {
                if (Interlocked.Increment(ref samples) == goal)
                    client.sendStopGame();
                say(string.Format(System.Globalization.CultureInfo.InvariantCulture, "sample {0} {1}", args.Data.X, args.Data.Y));
            };
            client.OnCommand = (sender, args) =>
            {
                switch (args.Command)
                {
                    case CommandEventArgs.Type.OptionsToClient:
                        options = args.Content;
                        XElement given = XElement.Parse(options);
                        goal = (bool?)given.Element("PointCheck") == true ? (int)given.Element("Points") : 0;
                        say("options " + options.Replace("\r", "").Replace("\n", ""));
                        break;
                    case CommandEventArgs.Type.Start:
                        say("start");
                        client.sendConfirmation();
                        break;
                    case CommandEventArgs.Type.Stop:
                        say("stop");
                        break;
                    case CommandEventArgs.Type.OptionsToServer:
                        client.sendOptions(options);
                        break;
                    case CommandEventArgs.Type.ScoreToServer:
                        client.sendScore(samples);
                        break;
                    case CommandEventArgs.Type.Exit:
                        say("exit");
                        exit.Set();
                        break;
                }
            };
            client.DeviceArrived += (sender, args) => say("connected");

            client.Connect(IntPtr.Zero);
            exit.WaitOne();
            client.Disconnect();
            return 0;
        }
    }
}
