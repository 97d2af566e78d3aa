/*
 * Provides the advanced options panel for the street police game. It registers six controls under
 * fixed keys, writes them to XML according to control type, and keeps them in step with the
 * difficulty combo box through preset values. The difficulty handler is attached on load. The
 * presets it writes equal the values the designer-side ValueChanged handlers compare against, so
 * applying a preset never switches the selection to CUSTOM.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    public partial class StreetPoliceAdvancedOptions : GameMetaAdvancedOptions
    {
        private Label _spawnFactorLabel;
        public NumericUpDown _spawnFactor;
        public NumericUpDown _levelScaleOption;
        private Label _levelScaleLabel;
        public CheckBox warningSound;
        public NumericUpDown spawnDelay;
        private Label spawnDelayLabel;
        public CheckBox _backgroundSound;
        public CheckBox carsColliding;
        private GroupBox _streetPoliceOptions;

        public StreetPoliceAdvancedOptions()
        {
            InitializeComponent();
            loadDefaultSettings(this);
        }

        public override void optionsReferDatabaseInformation()
        {
            // A new dictionary is built on each call, so repeated calls never hit duplicate keys;
            // the keys become the element names that saveOptions writes.
            _optionsControls = new Dictionary<string, Control>();
            _optionsControls.Add("SpawnFactor", _spawnFactor);
            _optionsControls.Add("LevelScaling", _levelScaleOption);
            _optionsControls.Add("SpawnDelay", spawnDelay);
            _optionsControls.Add("WarningSound", warningSound);
            _optionsControls.Add("BGSound", _backgroundSound);
            _optionsControls.Add("CarsColliding", carsColliding);

            // The inherited overload receives the filled map, so the entries must be added before
            // this call.
            optionsReferDatabaseInformation(this);
        }

        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            base.loadDefaultSettings(AdvancedOptions);
        }

        public override XElement saveOptions(string shortName)
        {
            // Reads _optionsControls, so it expects optionsReferDatabaseInformation to have run;
            // each entry becomes a child element named by its key, e.g.
            // <SpawnDelay>3</SpawnDelay>.
            XElement source = new XElement(shortName);

            foreach (KeyValuePair<string, Control> pair in _optionsControls)
            {
                // The exact type comparison means a control of a derived type matches no branch
                // and is left out; NumericUpDown values are cast to int, dropping any fraction.
                if (pair.Value.GetType() == typeof(NumericUpDown))
                    source.Add(
                        new XElement(new XElement(pair.Key, (int)(pair.Value as NumericUpDown).Value))
                        );

                else if (pair.Value.GetType() == typeof(TrackBar))
                    source.Add(
                        new XElement(new XElement(pair.Key, (pair.Value as TrackBar).Value))
                        );

                else if (pair.Value.GetType() == typeof(CheckBox))
                    source.Add(
                    new XElement(new XElement(pair.Key, (pair.Value as CheckBox).Checked))
                    );

                else if (pair.Value.GetType() == typeof(ComboBox))
                    source.Add(
                    new XElement(new XElement(pair.Key, (pair.Value as ComboBox).SelectedIndex))
                    );
            }

            return source;
        }

        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            // Difficulties other than the three presets leave all values as they are.
            switch ((AdvancedOptionsDifficulty)Difficulty)
            {
                case AdvancedOptionsDifficulty.EASY:
                    // Presets must stay within each control's Minimum/Maximum (1–10, 1–10, 1–5),
                    // since NumericUpDown throws outside that range.
                    _levelScaleOption.Value = 2;
                    _spawnFactor.Value = 2;
                    spawnDelay.Value = 5;
                    break;
                case AdvancedOptionsDifficulty.NORMAL:
                    _levelScaleOption.Value = 5;
                    _spawnFactor.Value = 5;
                    spawnDelay.Value = 3;
                    break;
                case AdvancedOptionsDifficulty.HARD:
                    _levelScaleOption.Value = 8;
                    _spawnFactor.Value = 8;
                    spawnDelay.Value = 1;
                    break;
            }
        }
    }
}
