/*
 * Shows a reading session's notes as one page of a statistics view. Once the window handle exists,
 * a worker run builds a disabled check box for whether the client was holding on to something and
 * a read-only, word-wrapped notes box, then uses Invoke to add them on the UI thread. Until that
 * run marks the page ready, painting shows only the work status. Printing draws the notes text
 * under a light gray rule.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using NormeZo.Printing;

namespace NormeZo
{
    internal class StatScreen_Notes : StatScreen
    {
        CheckBox _clientGrabing;
        RichTextBox _notesText;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Any of these may still be null if the handle was never created, so each is
                // checked before disposing.
                if (Worker != null)
                {
                    Worker.Dispose();
                }
                if (_clientGrabing != null)
                {
                    _clientGrabing.Dispose();
                }
                if (_notesText != null)
                {
                    _notesText.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private readonly float _printMargin = 1;

        public StatScreen_Notes(ReadingSession session)
        {
            Session = session;
            Mode = StatsDisplayMode.Notes;
            // Position is the base-2 logarithm of the mode flag, truncated; a Mode value of 8
            // would give 3.
            Position = (int)Math.Log((uint)Mode, 2);

            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;

            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public override void DoPrint(Graphics gr, Rectangle displayRectangle, PrintEngine engine)
        {
            float pos = displayRectangle.Top;

            // Height of one printed line in the print font, measured over digits and capitals.
            float h = gr.MeasureString("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", engine.PrintFont).Height;
            // One line plus a margin on each side; with h = 14 this band is 16.
            float clientHoldingOnToSomeThingHeight = _printMargin + h + _printMargin;

            gr.DrawLine(Pens.LightGray,
                displayRectangle.Left + _printMargin,
                pos,
                displayRectangle.Right - _printMargin,
                pos);

            Rectangle displayArea = new Rectangle(
                (int)(displayRectangle.Left + _printMargin),
                (int)pos,
                (int)(displayRectangle.Width - 2 * _printMargin),
                (int)(displayRectangle.Bottom - pos));
            // Negative inflation shrinks every side by half the band; a band of 16 takes 8 off the
            // left, right, top and bottom.
            displayArea.Inflate((int)(-clientHoldingOnToSomeThingHeight * .5), (int)(-clientHoldingOnToSomeThingHeight * .5));

            // Reads _notesText, which only Worker_DoWork creates.
            gr.DrawString(_notesText.Text, engine.PrintFont, engine.PrintBrush, displayArea);
        }

        public override void Worker_DoWork()
        {
            _clientGrabing = new CheckBox();
            _clientGrabing.Dock = DockStyle.Top;
            _clientGrabing.Text = Resource.S_ReadModule_ClientHoldingOnToSomething;
            _clientGrabing.Checked = Session.ClientHoldingOnToSomething;
            _clientGrabing.Enabled = false;

            _notesText = new RichTextBox();
            _notesText.Multiline = true;
            _notesText.ReadOnly = true;
            _notesText.BackColor = Color.White;
            _notesText.Text = Session.Notes;
            _notesText.Dock = DockStyle.Fill;
            _notesText.WordWrap = true;

            // Controls are handed to the UI thread only if the run was not cancelled; exceptions
            // from Invoke or addTextBox are ignored.
            if (!Worker.CancelPending)
            {
                try
                {
                    Invoke(new voidFunc(addTextBox));
                }
                catch (Exception)
                {
                }
            }
        }
        private delegate void voidFunc();

        private void addTextBox()
        {
            // The check box is added after the notes, so docking places it at the top and the
            // notes fill the space below.
            Controls.Add(_notesText);
            Controls.Add(_clientGrabing);

            // A cancelled run leaves IsReady false, so OnPaint keeps showing the status.
            if (!Worker.CancelPending)
            {
                IsReady = true;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A print request can paint before loading ends; this blocks in 50 ms steps while the
            // run that loads the notes is busy, since DoPrint reads _notesText.Text.
            while (IsPrinting && !IsReady && Worker.IsBusy)
            {
                Thread.Sleep(50);
            }

            if (!IsReady)
            {
                e.Graphics.Clear(Color.White);
                DrawWorkStatus(e.Graphics, Font, 0, 0);
                return;
            }

            base.OnPaint(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ContextMenuStrip = null;
            // Loading starts only once a handle exists, since the later Invoke call needs one.
            StartWorkerThread();
        }
    }
}
