/*
 * Shows a modal, always-on-top message box placed over the main window, with either one centered
 * OK button or an OK/Cancel pair, and optionally a notes box plus a checkbox whose values are read
 * back after closing. The static Show, ShowWithNotes, showOKCancel and showOKCancelWithNotes
 * helpers build the form with one of the two constructors, pick a button layout, run ShowDialog
 * and then read Result, the notes text or the checkbox. The constructors size the form from the
 * message box's height, which its TextChanged handler fits to the line count, so the message must
 * be set before the bounds are computed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeZo
{
	public class NotifyForm : System.Windows.Forms.Form
	{
        public System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.GroupBox _groupBoxCurrentSession;
        private System.Windows.Forms.RichTextBox _rtbNotes;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox _checkClientHolding;

        /// <summary>
        /// Starts as None and becomes OK or Cancel only through the two button handlers; closing
        /// the window any other way leaves it None.
        /// </summary>
        public DialogResult Result
        {
            get;
            private set;
        }

        public NotifyForm(string message, string title)
            : this(message, title, true)
        {

        }

        /// <summary>
        /// doPlaceCursor decides whether the mouse pointer is moved onto the center of the OK
        /// button.
        /// </summary>
        public NotifyForm(string message, string title, bool doPlaceCursor)
        {
            InitializeComponent();
            this._groupBoxCurrentSession.Text = Program.Resource.GetString("S_ReadModule_groupBoxCurrentSession_Text", Program.Culture);
            this.Result = DialogResult.None;
            this.StartPosition = FormStartPosition.Manual;
            // When this form is built off the main window's thread, that window's position and
            // bounds are read on its own thread through Invoke; the chosen point lies one third
            // across and one tenth down the main window, in screen coordinates.
            if (Program.MainWnd.InvokeRequired)
            {
                Program.MainWnd.Invoke((MethodInvoker)(() =>
                {
                    this.Location = Program.MainWnd.PointToScreen(new System.Drawing.Point(Program.MainWnd.Bounds.Width / 3, Program.MainWnd.Bounds.Height / 10));
                }));
            }
            else
            {
                this.Location = Program.MainWnd.PointToScreen(new System.Drawing.Point(Program.MainWnd.Bounds.Width / 3, Program.MainWnd.Bounds.Height / 10));
            }

            // Assigning the text fires textBox1_TextChanged, which resets the box height to fit
            // the lines; the form bounds below read that fitted height.
            textBox1.Text = message;

            // Width adds three font heights to the text box width, e.g. 495 + 3*13 = 534 for a
            // 13-pixel font; height adds the caption, two button heights, one font height and 5
            // pixels.
            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y,
                textBox1.Bounds.Width + textBox1.Font.Height * 3, textBox1.Bounds.Height + System.Windows.Forms.SystemInformation.CaptionHeight + this.buttonOK.Height * 2 + textBox1.Font.Height + 5);
            // Moves the text box to an inset of one font height from the top-left corner, keeping
            // its size.
            this.textBox1.Bounds = new Rectangle(this.textBox1.Font.Height, this.textBox1.Font.Height,
                textBox1.Bounds.Width, textBox1.Bounds.Height);

            if (doPlaceCursor)
            {
                Cursor.Position = this.PointToScreen(new Point(this.buttonOK.Bounds.X + this.buttonOK.Bounds.Width / 2, this.buttonOK.Bounds.Y + this.buttonOK.Bounds.Height / 2));
            }

            // Text der Notifikationsbox setzen.
            this.Text = title;

            this.Font = Program.StandardFont;
            // Only direct children are iterated; the notes box inside the group box is not set by
            // this loop.
            foreach (System.Windows.Forms.Control c in this.Controls)
            {
                c.Font = Program.StandardFont;
            }
        }

        /// <summary>
        /// Notes variant: shows the group box with the editable notes and the checkbox. message
        /// must not be null, since Equals is called on it.
        /// </summary>
        public NotifyForm(string message, string title, string NotesMessage)
        {
            InitializeComponent();
            this._groupBoxCurrentSession.Visible = true;
            this._groupBoxCurrentSession.Text = Resource.S_ReadModule_groupBoxCurrentSession_Text;

            this._checkClientHolding.Visible = true;
            this._checkClientHolding.Text = Resource.S_ReadModule_ClientHoldingOnToSomething;

            this.StartPosition = FormStartPosition.Manual;
            this.Location = Program.MainWnd.PointToScreen(new System.Drawing.Point(Program.MainWnd.Bounds.Width / 3, Program.MainWnd.Bounds.Height / 10));

            // An empty message shows only NotesMessage; otherwise the two are joined with a blank
            // line between them, so "A" and "B" give A, an empty line, then B.
            if (message.Equals(""))
            {
                textBox1.Text = NotesMessage;
            }
            else
            {
                textBox1.Text = message + Environment.NewLine + Environment.NewLine + NotesMessage;
            }
            // Height also reserves the group box height and two checkbox heights below the
            // message.
            this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y,
                textBox1.Bounds.Width + textBox1.Font.Height * 2, textBox1.Bounds.Height + System.Windows.Forms.SystemInformation.CaptionHeight + this.buttonOK.Height * 2 + this.textBox1.Font.Height + this._groupBoxCurrentSession.Height + (2 * this._checkClientHolding.Height));
            this.textBox1.Bounds = new Rectangle(this.textBox1.Font.Height, this.textBox1.Font.Height,
                textBox1.Bounds.Width, textBox1.Bounds.Height);

            // Unlike the other constructor, this one always moves the pointer onto the OK button.
            Cursor.Position = this.PointToScreen(new Point(this.buttonOK.Bounds.X + this.buttonOK.Bounds.Width / 2, this.buttonOK.Bounds.Y + this.buttonOK.Bounds.Height / 2));

            // Text der Notifikationsbox setzen.
            this.Text = title;

            this.Font = Program.StandardFont;
            foreach (System.Windows.Forms.Control c in this.Controls)
            {
                c.Font = Program.StandardFont;
            }
        }

        public void setOneButtonLayout()
        {
            // button OK centered at the bottom of the form
            this.buttonCancel.Visible = false;
            this.buttonCancel.Enabled = false;
            // Centers OK inside the bottom padding: with a display width of 513 and a 116-pixel
            // button, x = 256 - 58 = 198.
            this.buttonOK.Location = new Point(this.DisplayRectangle.Width / 2 - this.buttonOK.Width / 2,
                                          this.DisplayRectangle.Bottom - this.Padding.Bottom - this.buttonOK.Height);

            // Moves the pointer onto the new OK position, replacing whatever placement the
            // constructor made.
            Cursor.Position = this.PointToScreen(new Point(this.buttonOK.Bounds.X + this.buttonOK.Bounds.Width / 2, this.buttonOK.Bounds.Y + this.buttonOK.Bounds.Height / 2));
        }

        /// <summary>
        /// Places OK just left of the center line and Cancel just right of it, separated by their
        /// margins; with width 513 and margins of 3, OK starts at 256 - 116 - 3 = 137 and Cancel at
        /// 259. Cancel is made visible again in case setOneButtonLayout hid it.
        /// </summary>
        public void setTwoButtonsLayout()
        {
            this.buttonOK.Location = new Point(this.DisplayRectangle.Width / 2 - this.buttonOK.Width - this.buttonOK.Margin.Right,
                              this.DisplayRectangle.Bottom - this.buttonOK.Margin.Bottom - this.buttonOK.Height);

            this.buttonCancel.Visible = true;
            this.buttonCancel.Enabled = true;
            this.buttonCancel.Location = new Point(this.DisplayRectangle.Width / 2 + this.buttonCancel.Margin.Left,
                                        this.DisplayRectangle.Bottom - this.buttonCancel.Margin.Bottom - this.buttonCancel.Height);

            Cursor.Position = this.PointToScreen(new Point(this.buttonOK.Bounds.X + this.buttonOK.Bounds.Width / 2, this.buttonOK.Bounds.Y + this.buttonOK.Bounds.Height / 2));
        }

        public void setButtonTexts(string buttonOKText, string buttonCancelText)
        {
            buttonOK.Text = buttonOKText;
            buttonCancel.Text = buttonCancelText;
        }

        /// <summary>
        /// Adds caller handlers next to the built-in ones wired in InitializeComponent; being
        /// subscribed later, they run after btnOK_Click or buttonCancel_Click has already set
        /// Result and closed the form. Null handlers are skipped.
        /// </summary>
        public void addButtonFunctions(EventHandler buttonOKFunction, EventHandler buttonCancelFunction)
        {
            if (buttonOKFunction != null)
            {
                buttonOK.Click += new EventHandler(buttonOKFunction);
            }
            if (buttonCancelFunction != null)
            {
                buttonCancel.Click += new EventHandler(buttonCancelFunction);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Result = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Result = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Builds the form, shows it modally with a single OK button, and disposes it once
        /// ShowDialog returns.
        /// </summary>
        public static void Show(string message, string title, bool doPlaceCursor)
        {
            NotifyForm notify = new NotifyForm(message, title, doPlaceCursor);
            notify.setOneButtonLayout();
            notify.ShowDialog();
            notify.Dispose();
        }

        public static void Show(string message, string title)
        {
            Show(message, title, true);
        }

        /// <summary>
        /// Uses an empty title.
        /// </summary>
        public static void Show(string message)
        {
            Show(message, "");
        }

        /// <summary>
        /// The form object still exists after ShowDialog returns, so the checkbox state and the
        /// notes text can be read from it; the checkbox state is written back through the ref
        /// parameter.
        /// </summary>
        public static String ShowWithNotes(string message, string notesMessage, ref bool clientHoldingOnToSomething)
        {
            NotifyForm notify = new NotifyForm(message, "", notesMessage);
            notify.setOneButtonLayout();

            notify.ShowDialog();

            clientHoldingOnToSomething = notify._checkClientHolding.Checked;
            return notify._rtbNotes.Text;
        }

        /// <summary>
        /// Null texts keep the buttons' existing captions; only texts the caller passes replace
        /// them.
        /// </summary>
        public static DialogResult showOKCancel(string message, string buttonOKText = null, string buttonCancelText = null)
        {
            NotifyForm notify = new NotifyForm(message, "");
            notify.setButtonTexts(buttonOKText ?? notify.buttonOK.Text, buttonCancelText ?? notify.buttonCancel.Text);
            notify.setTwoButtonsLayout();

            notify.ShowDialog();

            // None if the window was closed without using a button.
            return notify.Result;
        }

        /// <summary>
        /// Returns the notes and the checkbox state whichever button closed the form; the optional
        /// handlers run in addition to the built-in close.
        /// </summary>
        public static String showOKCancelWithNotes(string message, string notesMessage, ref bool clientHoldingOnToSomething, String buttonOKText, String buttonCancelText, EventHandler buttonOKFunction,EventHandler buttonCancelFunction )
        {
            NotifyForm notify = new NotifyForm(message, "", notesMessage);

            notify.setButtonTexts(buttonOKText, buttonCancelText);
            notify.addButtonFunctions(buttonOKFunction, buttonCancelFunction);
            notify.setTwoButtonsLayout();

            notify.ShowDialog();

            clientHoldingOnToSomething = notify._checkClientHolding.Checked;
            return notify._rtbNotes.Text;
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary> 
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotifyForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this._groupBoxCurrentSession = new System.Windows.Forms.GroupBox();
            this._rtbNotes = new System.Windows.Forms.RichTextBox();
            this._checkClientHolding = new System.Windows.Forms.CheckBox();
            this._groupBoxCurrentSession.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonOK.Location = new System.Drawing.Point(263, 370);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(116, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonCancel.Location = new System.Drawing.Point(385, 370);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(116, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("Tahoma", 7.92F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new System.Drawing.Point(12, -85);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(495, 273);
            this.textBox1.TabIndex = 2;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // _groupBoxCurrentSession
            // 
            this._groupBoxCurrentSession.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right))));
            this._groupBoxCurrentSession.Controls.Add(this._rtbNotes);
            this._groupBoxCurrentSession.Location = new System.Drawing.Point(12, 121);
            this._groupBoxCurrentSession.Name = "_groupBoxCurrentSession";
            this._groupBoxCurrentSession.Size = new System.Drawing.Size(489, 243);
            this._groupBoxCurrentSession.TabIndex = 21;
            this._groupBoxCurrentSession.TabStop = false;
            this._groupBoxCurrentSession.Visible = false;
            // 
            // _rtbNotes
            // 
            this._rtbNotes.Dock = System.Windows.Forms.DockStyle.Fill;
            this._rtbNotes.EnableAutoDragDrop = true;
            this._rtbNotes.Location = new System.Drawing.Point(3, 16);
            this._rtbNotes.Name = "_rtbNotes";
            this._rtbNotes.Size = new System.Drawing.Size(483, 224);
            this._rtbNotes.TabIndex = 0;
            this._rtbNotes.Text = "";
            // 
            // _checkClientHolding
            // 
            this._checkClientHolding.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right))));
            this._checkClientHolding.AutoSize = true;
            this._checkClientHolding.Location = new System.Drawing.Point(387, 98);
            this._checkClientHolding.Name = "_checkClientHolding";
            this._checkClientHolding.Size = new System.Drawing.Size(100, 17);
            this._checkClientHolding.TabIndex = 22;
            this._checkClientHolding.Text = "GrabbingCheck";
            this._checkClientHolding.UseVisualStyleBackColor = true;
            this._checkClientHolding.Visible = false;
            // 
            // NotifyForm
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(513, 397);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this._checkClientHolding);
            this.Controls.Add(this._groupBoxCurrentSession);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.buttonOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotifyForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this._groupBoxCurrentSession.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Fits the box to its line count: GetLineFromCharIndex at the text end gives the last
        /// zero-based line, so +1 is the count, and the border difference is added back. Three
        /// lines at font height 13 with no border give 13*3 + 3 + 0 = 42.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            int num = textBox1.GetLineFromCharIndex(textBox1.TextLength) + 1;
            int num2 = textBox1.Height - textBox1.ClientSize.Height;
            textBox1.Height = textBox1.Font.Height * num + 3 + num2;
        }
    }
}
