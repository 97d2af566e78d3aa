/*
 * Exercises the TCP/IP game from two sides. The first test takes the program's single TcpIpGame
 * and launches the external peer under mono, collecting its stdout lines in a BlockingCollection.
 * It sets a 5-point goal, starts on the UI thread, feeds five board samples and expects the game
 * to end at score 5. The second test accepts TcpIpClient on two loopback listeners, one for data
 * and one for commands. It checks that two XML commands from one send arrive separately and that a
 * float pair split across two sends arrives whole.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NormeZo.ExternConnectors;
using NormeZo.Games;
using NormeZo.MbpDevice;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// The TCP/IP game as the program lists it (data\tcpip\test.txt) and the outside game's side,
    /// part 001's TcpIpClient: the stand-in peer in stubs/ over loopback, and the client against a
    /// plain socket server for reads that split what was sent.
    /// </summary>
    [Collection("Program")]
    public class TcpIpGameTests
    {
        /// <summary>
        /// Limit for each wait on a peer line or client event, so a missing message fails the test
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Walks up from the test assembly's folder and checks each ancestor for
        /// stubs/&lt;name&gt;/bin/Debug/net48/&lt;name&gt;.exe, returning the first hit. Reaching
        /// the filesystem root throws FileNotFoundException.
        /// </summary>
        internal static string standInPath(string name)
        {
            for (DirectoryInfo dir = new FileInfo(typeof(TcpIpGameTests).Assembly.Location).Directory; dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", name, "bin", "Debug", "net48", name + ".exe");
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException(name + ".exe");
        }

        /// <summary>
        /// Takes lines in arrival order and throws away any that lack the prefix, up to and
        /// including the match. A later call therefore only sees lines written after this one.
        /// </summary>
        private static string waitFor(BlockingCollection<string> lines, string prefix)
        {
            string line;
            do
                Assert.True(lines.TryTake(out line, Timeout), "the peer did not write " + prefix);
            while (!line.StartsWith(prefix));
            return line;
        }

        [Fact]
        public void TheOutsideGameGetsOptionsStartAndSamplesAndItsScoreEndsTheGame()
        {
            TcpIpGame game = ProgramFixture.Ui(() => Program.MainWnd.TrainingsModule.createAndGetGameList().OfType<TcpIpGame>().Single());
            Assert.Equal("TcpIpTest", game.ShortName);

            var lines = new BlockingCollection<string>();
            // RedirectStandardOutput needs UseShellExecute false; the path is quoted so spaces in
            // it survive.
            var peer = Process.Start(new ProcessStartInfo("mono", "\"" + standInPath("TcpIpGameStandIn") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            peer.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            // The handler is attached before reading starts; a null Data marks the end of the
            // stream and is skipped.
            peer.BeginOutputReadLine();
            try
            {
                ProgramFixture.Ui(() =>
                {
                    game.load(null, true);
                    var options = (GameMetaAdvancedOptions)game.AdvancedOptions;
                    options.TimeCheckBox.Checked = false;
                    options.PointCheckBox.Checked = true;
                    options.PointEdit.Value = 5;
                    game.start();
                });
                Assert.StartsWith("options <TcpIpTest>", waitFor(lines, "options"));
                waitFor(lines, "start");

                // The outside game applies the point goal it was sent and stops itself at 5 points.
                MbpDeviceManager board = Program.MainWnd.BalanceBoard;
                // Each call pushes one raw sample through the board's receive handler as if the
                // device had sent it.
                for (int i = 0; i < 5; i++)
                    board._mbpComDevice_DataRecieved(this, new DataRecievedEventArgs(30000, 31000));
                Assert.True(Shell.WaitFor(() => game.EndingScore == 5), "the game did not end with the score of its point goal");
            }
            finally
            {
                // Runs even when an assertion failed; the peer gets 5 s to exit on its own before
                // it is killed.
                ProgramFixture.Ui(game.finalize);
                if (!peer.WaitForExit(5000)) peer.Kill();
            }
            Assert.Contains("exit", lines);
        }

        [Fact]
        public void TheClientKeepsCommandsOfOneReadAndSamplesSplitAcrossReads()
        {
            // The client connects to these fixed loopback ports, and the data socket is accepted
            // before the command socket.
            var data = new TcpListener(IPAddress.Loopback, 21467);
            var commands = new TcpListener(IPAddress.Loopback, 21468);
            data.Start();
            commands.Start();
            var client = new TcpIpClient();
            var received = new BlockingCollection<string>();
            client.OnCommand = (s, e) => received.Add(e.Command + ":" + e.Content);
            client.OnNewData += (s, e) => received.Add(e.Data.ToString());
            try
            {
                client.Connect(IntPtr.Zero);
                using (Socket dataSocket = data.AcceptSocket())
                using (Socket commandSocket = commands.AcceptSocket())
                {
                    // Two commands in one send: OptionsToClient's content is its inner XML, while
                    // Start's content is the whole element.
                    commandSocket.Send(Encoding.UTF8.GetBytes("<optionsToClient><G a=\"1\" /></optionsToClient><start/>"));
                    byte[] sample = BitConverter.GetBytes(0.25f).Concat(BitConverter.GetBytes(0.75f)).ToArray();
                    // The sample is 8 bytes, two floats; splitting at 5 leaves one byte of the
                    // second float for a later read, and the sleep keeps the two sends apart.
                    dataSocket.Send(sample.Take(5).ToArray());
                    System.Threading.Thread.Sleep(100);
                    dataSocket.Send(sample.Skip(5).ToArray());

                    string item;
                    Assert.True(received.TryTake(out item, Timeout));
                    Assert.Equal("OptionsToClient:<G a=\"1\" />", item);
                    Assert.True(received.TryTake(out item, Timeout));
                    Assert.Equal("Start:<start/>", item);
                    Assert.True(received.TryTake(out item, Timeout));
                    Assert.Equal(new System.Drawing.PointF(0.25f, 0.75f).ToString(), item);
                }
            }
            finally
            {
                client.Disconnect();
                data.Stop();
                commands.Stop();
            }
        }
    }
}
