using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NormeZo.Tests
{
    /// <summary>
    /// Starts the program as Main does, without its message loop: the main window is built and
    /// shown, so the database check, the board and the modules exist as at a real start. Modal
    /// dialogs (the program's notices) are answered with their first button, as a user would,
    /// and their texts are kept in Notices.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public static readonly List<string> Notices = new List<string>();
        private readonly Timer _dialogCloser = new Timer { Interval = 100 };

        public ProgramFixture()
        {
            _dialogCloser.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Notices.Add(string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.Close();
                }
            };
            _dialogCloser.Start();
            Program.Initialize(new string[0]);
            Program.MainWnd = new MainWindow();
            Program.MainWnd.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            _dialogCloser.Stop();
            Program.MainWnd.Close();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
