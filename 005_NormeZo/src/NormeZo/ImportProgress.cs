using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeZo
{
    /// <summary>
    /// Progress and report of the database import. MainWindow sets the texts, the bar and the size
    /// while the import runs and shows the import log in the text box at the end.
    /// </summary>
    public class ImportProgress : Form
    {
        public Label label1;
        public Label label2;
        public ProgressBar progressBar1;
        public RichTextBox richTextBox1;
        public Button button1;

        public ImportProgress()
        {
            label1 = new Label { Dock = DockStyle.Top, Height = 20 };
            label2 = new Label { Dock = DockStyle.Top, Height = 20 };
            progressBar1 = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
            richTextBox1 = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
            button1 = new Button { Dock = DockStyle.Bottom, Text = "OK" };
            button1.Click += button1_Click;

            Text = Resource.S_MainWindow_DatabaseImport;
            Font = Program.StandardFont;
            Size = new Size(600, 110);
            Controls.Add(richTextBox1);
            Controls.Add(progressBar1);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(button1);
            FormClosing += ImportProgress_FormClosing;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Hide();
        }

        // The box is reused for every import, so closing only hides it.
        private void ImportProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
