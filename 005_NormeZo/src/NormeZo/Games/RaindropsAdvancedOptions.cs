/*
 * Two numeric boxes set ball speed and drop rate, and two track bars, each mirrored into a text
 * box, set the upper and lower side values. Choosing a difficulty writes preset speed and rate
 * values, and an edit that leaves a preset switches the selection to Custom. saveOptions writes
 * the controls that optionsReferDatabaseInformation maps to keys, so the map must be filled first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    public partial class RaindropsAdvancedOptions : GameMetaAdvancedOptions
    {
        /// <summary>
        /// Each track gets its saved value before its handler is attached, and each text box is
        /// filled before its TextChanged handler is attached, so this start-up syncing runs no
        /// handler. A saved value outside 0 to 30 (the default Minimum and the designer's Maximum)
        /// makes the Value assignment throw.
        /// </summary>
        public RaindropsAdvancedOptions()
        {
            this.InitializeComponent();
			this._upperSideTrack.Value = NormeZo.Properties.Settings.Default.TM_PG_UpperTrack;
			this._upperSideTrack.ValueChanged += new EventHandler(this.upperSideTrackChangedHandler);
			this._lowerSideTrack.Value = NormeZo.Properties.Settings.Default.TM_PG_LowerTrack;
			this._lowerSideTrack.ValueChanged += new EventHandler(this.lowerSideTrackChangedHandler);
			this._upperSideMask.Text = this._upperSideTrack.Value.ToString();
			this._upperSideMask.TextChanged += new EventHandler(this.upperSideTrackChangedHandler);
			this._lowerSideMask.Text = this._lowerSideTrack.Value.ToString();
			this._lowerSideMask.TextChanged += new EventHandler(this.lowerSideTrackChangedHandler);
		}

        #region Properties

        public int BallSpeed
        {
            // The designer limits this box to 1 through 10, so the cast gives a whole number in
            // that range.
            get { return (int)_ballSpeed.Value; }
        }

        public int DropRate
        {
            get { return (int)_dropRate.Value; }
        }

        #endregion

        #region Event Handlers

        private void RaindropsAdvancedOptions_Load(object sender, EventArgs e)
        {
            // This is subscribed at Load, so difficulty changes made before the Load event don't
            // overwrite speed and rate.
            _comboBoxDifficulty.SelectedIndexChanged += new EventHandler(difficultyChangedHandler);

            // These two labels are looked up by key for Program.Culture; the remaining texts come
            // from Resource properties and replace the designer's texts.
            this.ballspeedLabel.Text = Program.Resource.GetString("S_RaindropsAdvancedOptions_Ballspeed", Program.Culture);
			this.droprateLabel.Text = Program.Resource.GetString("S_RaindropsAdvancedOptions_Droprate", Program.Culture);

			_leftHalfLabel.Text = Resource.S_RaindropsAdvancedOptions_leftHalfLabel_Text;
			_rightHalfLabel.Text = Resource.S_RaindropsAdvancedOptions_rightHalfLabel_Text;
			_leftShowLess.Text = Resource.S_RaindropsAdvancedOptions_showLess_Text;
			_leftShowMore.Text = Resource.S_RaindropsAdvancedOptions_showMore_Text;
			_rightShowLess.Text = Resource.S_RaindropsAdvancedOptions_showLess_Text;
			_rightShowMore.Text = Resource.S_RaindropsAdvancedOptions_showMore_Text;
			_RaindropsOptionsGroupBox.Text = Resource.S_RaindropsAdvancedOptions_RaindropsOptionen_Text;
		}

		#endregion

		public override XElement saveOptions(string shortName)
		{
			XElement saveOptions = new XElement(shortName);

			foreach (KeyValuePair<string, Control> option in _optionsControls)
			{
				// Types are compared exactly, so a subclass or any other control type writes no
				// element. Ball speed 5 gives <Ballspeed>5</Ballspeed>; a ComboBox writes its
				// SelectedIndex, which is -1 when nothing is selected.
				if (option.Value.GetType() == typeof(NumericUpDown))
					saveOptions.Add(new XElement(
						new XElement(option.Key, (int)(option.Value as NumericUpDown).Value)));
				else if (option.Value.GetType() == typeof(TrackBar))
					saveOptions.Add(new XElement(
						new XElement(option.Key, (option.Value as TrackBar).Value)));
				else if (option.Value.GetType() == typeof(CheckBox))
					saveOptions.Add(new XElement(
						new XElement(option.Key, (option.Value as CheckBox).Checked)));
				else if (option.Value.GetType() == typeof(ComboBox))
					saveOptions.Add(new XElement(
						new XElement(option.Key, (option.Value as ComboBox).SelectedIndex)));
			}

			return saveOptions;
		}

		#region Options

		public override void optionsReferDatabaseInformation()
		{
			// A new dictionary on each call keeps Add from throwing on duplicate keys. LeftTrack
			// is bound to the upper track and RightTrack to the lower one.
			_optionsControls = new Dictionary<string, Control>();

			_optionsControls.Add("Ballspeed", _ballSpeed);
			_optionsControls.Add("Droprate", _dropRate);
			_optionsControls.Add("LeftTrack", _upperSideTrack);
			_optionsControls.Add("RightTrack", _lowerSideTrack);

			optionsReferDatabaseInformation(this);
		}

		public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
		{
			base.loadDefaultSettings(AdvancedOptions);
		}

		#endregion

		#region Difficulty

		private void difficultyChangedHandler(Object sender, EventArgs e)
		{
			// Custom or any other value leaves both boxes unchanged. The presets are the numbers
			// the ValueChanged handlers below check, so while the combo box shows the level being
			// applied they don't switch it to Custom; Medium sets 5 and 5, and under Medium both
			// handlers expect 5.
			switch (Difficulty)
			{
				case ((int)Difficulties.Easy):
					this._ballSpeed.Value = (decimal)1;
					this._dropRate.Value = (decimal)2;
					break;
				case ((int)Difficulties.Medium):
					this._ballSpeed.Value = (decimal)5;
					this._dropRate.Value = (decimal)5;
					break;
				case ((int)Difficulties.Hard):
					this._ballSpeed.Value = (decimal)10;
					this._dropRate.Value = (decimal)10;
					break;
			}
		}

        #endregion

        #region Track Updates
		/// <summary>
		/// Both track handlers share this guard. Setting a track from its text box raises the
		/// track's ValueChanged, and that nested call returns at once instead of writing the text
		/// back.
		/// </summary>
		private bool _valueChanging = false;
		private void upperSideTrackChangedHandler(Object sender, EventArgs e)
		{
			if (this._valueChanging)
			{
				return;
			}
			this._valueChanging = true;

			if (sender == this._upperSideMask)
			{
				int value;
				// Text that doesn't parse changes nothing. With the range 0 to 30, 0 becomes 1, 45
				// becomes 30 and 12 stays 12.
				if (Int32.TryParse(this._upperSideMask.Text, out value))
				{
					// Entered values are raised to at least 1 and then to the track's Minimum, and
					// lowered to its Maximum.
					value = Math.Max(1, value);
					this._upperSideTrack.Value = Math.Min(this._upperSideTrack.Maximum, Math.Max(this._upperSideTrack.Minimum, value));
				}
			}
			else if (sender == this._upperSideTrack)
			{
				// Moving the track rewrites the text box, and the guard stops the TextChanged that
				// follows from parsing it back.
				this._upperSideMask.Text = this._upperSideTrack.Value.ToString();
			}
			this._valueChanging = false;
		}
		private void lowerSideTrackChangedHandler(Object sender, EventArgs e)
		{
			if (this._valueChanging)
			{
				return;
			}
			this._valueChanging = true;

			if (sender == this._lowerSideMask)
			{
				int value;
				if (Int32.TryParse(this._lowerSideMask.Text, out value))
				{
					// This is the same clamp as on the upper side, using the lower track's own
					// Minimum and Maximum.
					value = Math.Max(1, value);
					this._lowerSideTrack.Value = Math.Min(this._lowerSideTrack.Maximum, Math.Max(this._lowerSideTrack.Minimum, value));
				}
			}
			else if (sender == this._lowerSideTrack)
			{
				this._lowerSideMask.Text = this._lowerSideTrack.Value.ToString();
			}
			this._valueChanging = false;
		}
		#endregion

		#region Quick & Dirty

		private void _ballSpeed_ValueChanged(object sender, EventArgs e)
		{
			// This only checks a preset level: a speed other than that level's preset (1, 5 or 10)
			// moves the selection to Custom. Custom and other indexes are left alone.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case ((int)Difficulties.Easy):
					if (_ballSpeed.Value != 1)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
				case ((int)Difficulties.Medium):
					if (_ballSpeed.Value != 5)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
				case ((int)Difficulties.Hard):
					if (_ballSpeed.Value != 10)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
			}
		}

		private void _dropRate_ValueChanged(object sender, EventArgs e)
		{
			// The same rule applies to drop rate, with presets 2, 5 and 10.
			switch (_comboBoxDifficulty.SelectedIndex)
			{
				case ((int)Difficulties.Easy):
					if (_dropRate.Value != 2)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
				case ((int)Difficulties.Medium):
					if (_dropRate.Value != 5)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
				case ((int)Difficulties.Hard):
					if (_dropRate.Value != 10)
						this._comboBoxDifficulty.SelectedIndex = (int)Difficulties.Custom;
					break;
			}
		}

		#endregion
	}
}
