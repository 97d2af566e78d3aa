/*
 * Drives the licence dialog, the licence menu and the subscription check against the program the
 * fixture started, and puts back the licence key and server URL it changes. The dialog test runs
 * wholly on the window's thread and checks that the request code shown equals the licence's own
 * user string. The subscription test starts a local server process on a free port, waits until it
 * accepts connections, points the connector at it, and expects the subscription to stay invalid
 * with its end date at DateTime.MinValue.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using NormeZo.License;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>The licence as the unlicensed program sees it; no key passes the check.</summary>
    [Collection("Program")]
    public class LicenseTests
    {
        private static MainWindow W => Shell.Window;

        [Fact]
        public void LicenceDialogShowsTheRequestCodeAndAWrongKeyIsRefused()
        {
            // The key in force before the test, restored in finally so later tests in the shared
            // program see the same licence.
            string key = Program.License.LicenseKey;
            try
            {
                ProgramFixture.Ui(() =>
                {
                    LicenseDialog dialog = new LicenseDialog();
                    dialog.Show();
                    string code = Shell.Control<TextBox>(dialog, "textBoxSendToNormefen").Text;
                    dialog.Close();
                    Assert.False(string.IsNullOrEmpty(code));
                    Assert.Equal(Program.License.UserString, code);

                    // What the dialog's OK does with a key the user confirms.
                    Program.License.LicenseKey = "ABCDE-FGHIJ-KLMNO-PQRST";
                    // The confirmed key must grant none of the three licence states.
                    Assert.False(Program.License.IsLicenseValid || Program.License.IsFullLicense || Program.License.IsServiceSubscriptionLicenseValid);
                    Assert.Equal(Resource.S_LicenseManager_S0001, Program.License.StatusString);

                    // The licence menu (its dialog answered by the fixture) leaves the gated module closed.
                    Shell.Item("lizenzverwaltungToolStripMenuItem").PerformClick();
                    Assert.False(Shell.Item("_btnDeviceInput").Enabled);
                });
            }
            finally
            {
                ProgramFixture.Ui(() => Program.License.LicenseKey = key);
            }
        }

        [Fact]
        public void SubscriptionCheckIsRefusedByTheLicenceServer()
        {
            int port = freePort();
            // The server's executable is found by going five folders up from the test assembly's
            // folder.
            string standIn = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LicenseTests).Assembly.Location), "../../../../../stubs/OdooStandIn/bin/Debug/net48/OdooStandIn.exe"));
            string url = Odoo.OdooConnector.ServerUrl;
            using (Process server = Process.Start(new ProcessStartInfo("mono", $"\"{standIn}\" http://localhost:{port}/") { UseShellExecute = false }))
            {
                try
                {
                    // WaitFor polls listening every 50 ms for up to ten seconds by default.
                    Assert.True(Shell.WaitFor(() => listening(port)), "the licence server's stand-in did not start: " + standIn);
                    Odoo.OdooConnector.ServerUrl = "http://localhost:" + port;
                    // What the subscription dialog's OK asks (here from the test's thread: on the window's
                    // thread the request did not come back inside the test host).
                    Program.License.checkSubscriptionInOdoo("customer", "secret");
                    Assert.False(Program.License.IsServiceSubscriptionLicenseValid);
                    Assert.Equal(DateTime.MinValue, Program.License.SubscriptionEndDate);
                }
                finally
                {
                    Odoo.OdooConnector.ServerUrl = url;
                    // The server process is ended whether the checks passed or not; the using
                    // block then disposes its handle.
                    server.Kill();
                }
            }
        }

        private static bool listening(int port)
        {
            // A refused connection throws SocketException, read as not listening yet; a connection
            // that succeeds is closed at once.
            try { using (new TcpClient("localhost", port)) return true; }
            catch (SocketException) { return false; }
        }

        private static int freePort()
        {
            // Port 0 lets the system pick an unused loopback port. The port is read from the bound
            // endpoint and the listener stopped, so the server process can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
