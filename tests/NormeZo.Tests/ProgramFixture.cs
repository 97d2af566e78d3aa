using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// Starts the program as Main does, on a thread of its own with its message loop: the main
    /// window is built and loaded, so the database check, the board and the modules exist as at a
    /// real start. Tests reach the window's thread through Ui. Modal dialogs (the program's
    /// notices) are answered with their default button, as a user would, and their texts are
    /// kept in Notices.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public static readonly List<string> Notices = new List<string>();
        private readonly System.Threading.Timer _dialogCloser;

        public ProgramFixture()
        {
            var loaded = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                Program.Initialize(new string[0]);
                Program.MainWnd = new MainWindow();
                // Runs after MainWindow_Load, which the window subscribes first.
                Program.MainWnd.Load += (s, e) => loaded.Set();
                Application.Run(Program.MainWnd);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            var answered = new Dictionary<Form, DateTime>(); // a dialog is answered once, though it takes a while to close
            _dialogCloser = new System.Threading.Timer(_ =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f != Program.MainWnd).ToList())
                    form.BeginInvoke((Action)(() =>
                    {
                        if (answered.TryGetValue(form, out DateTime at) && DateTime.Now - at < TimeSpan.FromSeconds(2)) return;
                        answered[form] = DateTime.Now;
                        lock (Notices) Notices.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                        form.Close();
                    }));
            }, null, 100, 100);
            Assert.True(loaded.Wait(TimeSpan.FromMinutes(3)), "the main window did not load");
        }

        /// <summary>
        /// Runs an action on the main window's thread and waits for it; fails instead of waiting
        /// for ever when the window's thread no longer answers (the program has closed).
        /// </summary>
        public static void Ui(Action action) => Ui<object>(() => { action(); return null; });

        public static T Ui<T>(Func<T> function)
        {
            if (!Program.MainWnd.InvokeRequired) return function();
            IAsyncResult call = Program.MainWnd.BeginInvoke(function);
            Assert.True(call.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(3)), "the main window's thread does not answer");
            return (T)Program.MainWnd.EndInvoke(call);
        }

        private const System.Reflection.BindingFlags Hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        private static readonly System.Reflection.FieldInfo PortName = typeof(MbpDevice.MbpDeviceManagerUSB).GetField("_comPortName", Hidden);

        [System.Runtime.InteropServices.DllImport("libc")] private static extern int posix_openpt(int flags);
        [System.Runtime.InteropServices.DllImport("libc")] private static extern int grantpt(int fd);
        [System.Runtime.InteropServices.DllImport("libc")] private static extern int unlockpt(int fd);
        [System.Runtime.InteropServices.DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [System.Runtime.InteropServices.DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        private static int _boardLine; // the pseudo-terminal's other end: what is written there, the board sends

        /// <summary>
        /// The board's serial port: a pseudo-terminal, whose other end stays open for the run
        /// (stubs/SerialLine lets Mono open it as a serial port).
        /// </summary>
        private static readonly Lazy<string> BoardPort = new Lazy<string>(() =>
        {
            _boardLine = posix_openpt(0x102); // O_RDWR | O_NOCTTY
            grantpt(_boardLine);
            unlockpt(_boardLine);
            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptsname(_boardLine));
        });

        /// <summary>
        /// The board sends bytes on its line, and the manager's DataReceived handler reads them, as
        /// the serial port raises it on Windows (Mono's SerialPort never raises DataReceived).
        /// </summary>
        public static void BoardSends(byte[] bytes)
        {
            write(_boardLine, bytes, (IntPtr)bytes.Length);
            Thread.Sleep(50);
            typeof(MbpDevice.MbpDeviceManagerUSB).GetMethod("newDataFromComPortReceived", Hidden).Invoke(Program.MainWnd.BalanceBoard, new object[] { null, null });
        }

        /// <summary>
        /// The board arrives as its USB arrival path makes it: findOurMbpComPort names its port, then
        /// ConnectToMbpDevice opens it and starts receiving.
        /// </summary>
        public static void BoardArrives()
        {
            PortName.SetValue(Program.MainWnd.BalanceBoard, BoardPort.Value);
            Ui(() => typeof(MbpDevice.MbpDeviceManager).GetMethod("ConnectToMbpDevice", Hidden).Invoke(Program.MainWnd.BalanceBoard, null));
        }

        /// <summary>The board leaves: disconnected if present, and no port named, as findOurMbpComPort leaves it.</summary>
        public static void BoardLeaves()
        {
            if (Program.MainWnd.BalanceBoard.IsDevicePresent)
                Ui(() => typeof(MbpDevice.MbpDeviceManager).GetMethod("DisconnectFromMbpDevice", Hidden).Invoke(Program.MainWnd.BalanceBoard, null));
            PortName.SetValue(Program.MainWnd.BalanceBoard, null);
        }

        public void Dispose()
        {
            _dialogCloser.Dispose();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
