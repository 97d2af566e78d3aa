/*
 * Extends the shared advanced-options control with settings and remote-control buttons for a set
 * of Zukor games. The constructor lays out the controls, sets their localized text, hides the game
 * panel and loads defaults, in that order. Games are registered through AddGameToList, which fills
 * both the combo box and a name-to-ID map that SelectedGame reads back.
 * optionsReferDatabaseInformation builds the control dictionary that saveOptions then walks to
 * write XML, so it has to run before saving. The panel buttons forward a status to
 * ZukorFeedbackSystem only once it exists; the focus button just raises a public flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using ZukorFeedback;

namespace NormeZo.Games
{
    public partial class ZukorAdvancedOptions : GameMetaAdvancedOptions
    {
        /// <summary>
        /// SelectedGame's setter uses an ID's integer value as the combo index, so games must be
        /// added in this order for the setter to pick the right one; for example, Drive (3) selects
        /// the fourth item added.
        /// </summary>
        public enum ZukorID
        {
            APITester,
            Air,
            Carnival,
            Drive,
            Grind,
            MediaPlayer,
            SportsOne
        };

        /// <summary>
        /// Set to true only by the focus button; nothing in this class sets it back to false.
        /// </summary>
        public bool InputFocus;
        /// <summary>
        /// Keyed by the display text added to the combo box, so the SelectedGame getter can turn
        /// the selected item back into an ID.
        /// </summary>
        private readonly Dictionary<string, ZukorID> _gameID = new Dictionary<string, ZukorID>();

        public ZukorAdvancedOptions()
            : base()
        {
            InitializeComponent();

            #region position and size the controls created manually
            // Stacks the outer controls 30 pixels apart with 24-pixel-high controls: label1 at
            // y=390, label2 at 450 (after a double step), the combo box at 480, fullscreen at 510
            // and DX9 at 540.
            int y = 390;
            int vOffset = 30;
            int vSize = vOffset - 6;
            int iCtrlSizeX = 150;
            label1.Location = new Point(65, y);

            y += 2 * vOffset;
            label2.Location = new Point(10, y);
            y += vOffset;

            zukorGamesList.Location = new Point(10, y);
            zukorGamesList.Size = new Size(iCtrlSizeX, vSize);
            y += vOffset;

            fullscreenChk.Location = new Point(10, y);
            y += vOffset;

            dx9Chk.Location = new Point(10, y);
            y += vOffset;

            //Second panel (main controls for the games).
            //ShowGameControls and HideGameControls will bring the panel to front/back
            //depending on the game selection
            int x = 15;
            // The panel uses its own coordinates from y=20. Start sits at 20 with focus beside it
            // at x=170 (15+150+5). Pause is at 50, stop at 80 and exit at 110. The threshold label
            // then lands at 160 (110+30+20) and the up-down at 180, with a width of 75.
            y = 20;
            vOffset = 30;
            vSize = vOffset - 4;

            startBtn.Location = new Point(x, y);
            startBtn.Size = new Size(iCtrlSizeX, vSize);

            focusBtn.Location = new Point(x + iCtrlSizeX + 5, y);
            focusBtn.Size = new Size(iCtrlSizeX, vSize);
            y += vOffset;

            pauseBtn.Location = new Point(x, y);
            pauseBtn.Size = new Size(iCtrlSizeX, vSize);
            y += vOffset;

            stopBtn.Location = new Point(x, y);
            stopBtn.Size = new Size(iCtrlSizeX, vSize);
            y += vOffset;

            exitBtn.Location = new Point(x, y);
            exitBtn.Size = new Size(iCtrlSizeX, vSize);
            y += vOffset;

            y += 20;
            threshLbl.Location = new Point(x, y);
            y += 20;
            threshUpDown.Location = new Point(x, y);
            threshUpDown.Size = new Size(iCtrlSizeX / 2, vSize);
            #endregion

            #region Zukor Control labels
            label1.Text = Resource.S_Zukor_Title;
            label2.Text = Resource.S_Zukor_Title_TableHeader + ":";
            fullscreenChk.Text = Resource.S_Zukor_Fullscreen;
            dx9Chk.Text = Resource.S_Zukor_DX9;

            threshLbl.Text = Resource.S_Zukor_ThresholdLbl;
            exitBtn.Text = Resource.S_Zukor_ExitBtn;
            stopBtn.Text = Resource.S_Zukor_StopBtn;
            pauseBtn.Text = Resource.S_Zukor_PauseBtn;
            focusBtn.Text = Resource.S_Zukor_FocusBtn;
            startBtn.Text = Resource.S_Zukor_StartBtn;
            #endregion

            // The panel stays hidden until ShowGameControls is called.
            HideGameControls();

            //this sound checkbox is not supported:
            soundCheck.Visible = false;

            #region fix in place operation criteron
            // Widens the point limit before loadDefaultSettings resets the Zukor-specific
            // controls.
            PointEdit.Maximum = 1000000;
            loadDefaultSettings(this);
            #endregion
        }

        #region properties
        public float Threshold
        {
            // The designer limits the up-down to 0.55 through 1.00 in steps of 0.01, so setting a
            // value outside that range makes NumericUpDown throw ArgumentOutOfRangeException.
            get { return (float)threshUpDown.Value; }
            set { threshUpDown.Value = (decimal)value; }
        }

        public ZukorAdvancedOptions.ZukorID SelectedGame
        {
            // With nothing selected, the cast yields null and the dictionary lookup throws. Text
            // that was never registered through AddGameToList throws KeyNotFoundException.
            get { return _gameID[(string)zukorGamesList.SelectedItem]; }
            set { zukorGamesList.SelectedIndex = (int)value; }
        }

        public bool Fullscreen
        {
            get { return fullscreenChk.Checked; }
            set { fullscreenChk.Checked = value; }
        }

        public bool ForceDX9
        {
            get { return dx9Chk.Checked; }
            set { dx9Chk.Checked = value; }
        }

        public int EndPoints
        {
            // The cast truncates any fractional part of the decimal value.
            get { return (int)this.PointEdit.Value; }
        }

        public int EndSeconds
        {
            get
            {
                // Hours, minutes and seconds are combined into a total, so 1 h 2 min 3 s gives
                // 3723.
                return (int)(new TimeSpan((int)(this.TimeHoursEdit.Value),
                                                       (int)(this.TimeMinutesEdit.Value),
                                                       (int)(this.TimeSecondsEdit.Value))).TotalSeconds;
            }
        }
        #endregion

        /// <summary>
        /// names of the respective controls must correspond exactly with the DB entries,
        /// in order that the meta controls can resolve the access correctly - except for
        /// the controls added here, their content must be serialised/deserialised in
        /// the below overridden member functions.
        /// </summary>
        public override void optionsReferDatabaseInformation()
        {
            //create a dictionary of the game controls you want to serialise or
            //display in statistics
            _optionsControls = new Dictionary<string, Control>
                        {  
                             {"Game",        zukorGamesList},
                             {"fullscreen",        fullscreenChk},
                             {"forceDX9", dx9Chk},
                             {"threshold", threshUpDown}
                        };
            // Hands the dictionary just built to the base overload, which resolves the controls
            // against the database by their keys.
            optionsReferDatabaseInformation(this);
        }

        public override void loadDefaultSettings( GameMetaAdvancedOptions AdvancedOptions)
        {
            // Difficulty 0 keeps the threshold controls hidden in ShowGameControls, which shows
            // them only at difficulty 3. A threshold of 1.0 is the up-down's maximum.
            Difficulty = 0;
            Threshold = 1.0f;
            fullscreenChk.Checked = true;
            dx9Chk.Checked = true;
        }

        public override XElement saveOptions(string shortName)
        {
            XElement elem = new XElement(shortName);
            foreach (KeyValuePair<string, Control> kvPair in _optionsControls)
            {
                // The checks compare exact types, so a subclass of any of these controls falls
                // through to continue and is not saved. Combo boxes are saved by SelectedIndex
                // rather than by text.
                if (kvPair.Value.GetType() == typeof(NumericUpDown))
                {
                    elem.Add(new XElement(new XElement(kvPair.Key,
                                         ((kvPair.Value) as NumericUpDown).Value)));
                }
                else if (kvPair.Value.GetType() == typeof(TrackBar))
                {
                    elem.Add(new XElement(new XElement(kvPair.Key,
                                         ((kvPair.Value) as TrackBar).Value)));
                }
                else if (kvPair.Value.GetType() == typeof(CheckBox))
                {
                    elem.Add(new XElement(new XElement(kvPair.Key,
                                         ((kvPair.Value) as CheckBox).Checked)));
                }
                else if (kvPair.Value.GetType() == typeof(ComboBox))
                {
                    elem.Add(new XElement(new XElement(kvPair.Key,
                                         ((kvPair.Value) as ComboBox).SelectedIndex)));
                }
                else continue;
            }
            return elem;
        }

        #region public control access functions

        public void ShowGameControls()
        {
            zukorPanel.BringToFront();
            zukorPanel.Visible = true;
            Enabled = true;
            // The threshold controls appear only at difficulty level 3; every other level hides
            // them.
            if (Difficulty == 3)
            {
                threshLbl.Visible = true;
                threshUpDown.Visible = true;
            }
            else
            {
                threshLbl.Visible = false;
                threshUpDown.Visible = false;
            }
        }

        public void HideGameControls()
        {
            zukorPanel.Visible = false;
            // Sending the panel back after hiding it lets the outer controls receive input again.
            zukorPanel.SendToBack();
        }

        public void AddGameToList(string name, ZukorID id)
        {
            _gameID[name] = id;
            zukorGamesList.Items.Add(name);
        }
        #endregion
        #region game control event handlers

        private void startBtn_Click(object sender, EventArgs e)
        {
            // If the feedback system has not been created, the click does nothing and no status is
            // queued.
            if (ZukorFeedbackSystem.Created)
            {
                ZukorFeedbackSystem.Instance.SendStatus(ZukorGlobals.Status.Start);
            }
        }

        private void pauseBtn_Click(object sender, EventArgs e)
        {
            if (ZukorFeedbackSystem.Created)
            {
                ZukorFeedbackSystem.Instance.SendStatus(ZukorGlobals.Status.Pause);
            }
        }

        private void stopBtn_Click(object sender, EventArgs e)
        {
            if (ZukorFeedbackSystem.Created)
            {
                ZukorFeedbackSystem.Instance.SendStatus(ZukorGlobals.Status.Stop);
            }
        }

        private void exitBtn_Click(object sender, EventArgs e)
        {
            if (ZukorFeedbackSystem.Created)
            {
                ZukorFeedbackSystem.Instance.SendStatus(ZukorGlobals.Status.Exit);
            }
        }

        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            // Writes the control's own value back through Threshold. Because the value is
            // unchanged, NumericUpDown raises no further ValueChanged event, so this does not
            // recurse.
            Threshold = (float)(sender as NumericUpDown).Value;
        }

        //inputFocus is true if focusBtn is pressed, otherwise it's false.
        //Main's Timer_Tick function checks inputFocus and sets the Focus of a window
        private void focusBtn_Click(object sender, EventArgs e)
        {
            InputFocus = true;
        }
        #endregion
    }
}
