/*
 * A settings panel for an enemy boxing game that adds enemy count, enemy speed and spawn delay
 * inputs to a base advanced-options control. The difficulty combo box and the three numeric inputs
 * keep each other in step: picking a difficulty fills in preset values, and moving any value off
 * the preset for the selected index switches the combo box to index 3.
 * optionsReferDatabaseInformation builds the name-to-control map, and saveOptions walks that map
 * to write one XML child element per control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace NormeZo.Games
{
    /// <summary>
    /// The panel's controls are created in InitializeComponent; the difficulty combo box, the
    /// victory-condition controls and the sound checkbox come from the base class.
    /// </summary>
    public class EnemyBoxingAdvancedOptions : GameMetaAdvancedOptions
    {
        private IContainer components;
        private GroupBox _EnemyBoxingOptionsGroupBox;
        private Label _maxEnemiesLabel;
        private Label _enemySpawnLabel;
        private Label _enemySpawnUnitLabel;
        private Label label2;
        private Label label1;
        /// <summary>
        /// This input is hidden, has a default of 3 and is left out of _optionsControls, so
        /// saveOptions never writes it; only afterStartSpawnDelay reads it.
        /// </summary>
        private NumericUpDown _spawnDelayAfterStart;
        private Label _enemySpeedLabel;
        /// <summary>
        /// The three public inputs each accept 1 to 10, as set in InitializeComponent.
        /// </summary>
        public NumericUpDown _maxEnemies;
        public NumericUpDown _enemySpawnMultiplicator;
        public NumericUpDown _moveSpeedMultiplicator;

        public EnemyBoxingAdvancedOptions()
        {
            // The controls must exist before loadDefaultSettings is handed this panel.
            this.InitializeComponent();
            this.loadDefaultSettings(this);
        }


        public int maxEnemies
        {
            get
            {
                // Converts the decimal control value to int for callers.
                return (int)_maxEnemies.Value;
            }
        }

        public int spawnDelayMultiplicator
        {
            get
            {
                return (int)_enemySpawnMultiplicator.Value;
            }
        }

        public int afterStartSpawnDelay
        {
            get
            {
                return (int)_spawnDelayAfterStart.Value;
            }
        }

        public int moveSpeedMultiplicator
        {
            get
            {
                return (int)_moveSpeedMultiplicator.Value;
            }
        }

        private void EnemyBoxingAdvancedOptions_Load(object sender, EventArgs e)
        {
            // The difficulty handler is attached on Load rather than in InitializeComponent, so
            // presets are applied only to selections made after the panel loads.
            this._comboBoxDifficulty.SelectedIndexChanged += new EventHandler(this.difficultyChangedHandler);
            this._maxEnemiesLabel.Text = Program.Resource.GetString("S_EnemyBoxingAdvancedOptions_maxEnemies", Program.Culture);
            this._enemySpeedLabel.Text = Program.Resource.GetString("S_EnemyBoxingAdvancedOptions_EnemySpeed", Program.Culture);
            this._enemySpawnLabel.Text = Program.Resource.GetString("S_EnemyBoxingAdvancedOptions_EnemySpawnDelay", Program.Culture);
            this._enemySpawnUnitLabel.Text = Program.Resource.GetString("S_EnemyBoxingAdvancedOptions_EnemySpawnDelay_Unit", Program.Culture);
            // Unlike the other labels, this text comes from a Resource property and is not looked
            // up with Program.Culture.
            this._EnemyBoxingOptionsGroupBox.Text = Resource.S_EnemyBoxingAdvancedOptions_EnemyBoxingOptionen_Text;
        }

        public override void optionsReferDatabaseInformation()
        {
            // A new dictionary is built on each call, so calling again does not throw on duplicate
            // keys. The keys also become the XML element names in saveOptions.
            this._optionsControls = new Dictionary<string, Control>();
            this._optionsControls.Add("maxEnemies", _maxEnemies);
            this._optionsControls.Add("EnemySpeed", _moveSpeedMultiplicator);
            this._optionsControls.Add("EnemySpawnDelay", _enemySpawnMultiplicator);
            this.optionsReferDatabaseInformation(this);
        }
        public override void loadDefaultSettings(GameMetaAdvancedOptions AdvancedOptions)
        {
            base.loadDefaultSettings(AdvancedOptions);
        }

        public override XElement saveOptions(string shortName)
        {
            // shortName becomes the root element's name, so it must be a valid XML name.
            XElement optionen = new XElement(shortName);
            foreach (KeyValuePair<string, Control> paar in _optionsControls)
            {
                // The exact runtime type is compared, so subclasses of these control types are
                // skipped. For example, _maxEnemies at 5 is written as a maxEnemies element with
                // text 5. A CheckBox writes true or false, and a ComboBox with no selection writes
                // -1.
                if (paar.Value.GetType() == typeof(NumericUpDown))
                {
                    optionen.Add(new XElement(new XElement(paar.Key, (int)(paar.Value as NumericUpDown).Value)));
                }
                else if (paar.Value.GetType() == typeof(TrackBar))
                {
                    optionen.Add(new XElement(new XElement(paar.Key, (paar.Value as TrackBar).Value)));
                }
                else if (paar.Value.GetType() == typeof(CheckBox))
                {
                    optionen.Add(new XElement(new XElement(paar.Key, (paar.Value as CheckBox).Checked)));
                }
                else if (paar.Value.GetType() == typeof(ComboBox))
                {
                    optionen.Add(new XElement(new XElement(paar.Key, (paar.Value as ComboBox).SelectedIndex)));
                }
            }
            return optionen;
        }

        private void difficultyChangedHandler(object sender, EventArgs e)
        {
            // The presets for max enemies, speed and spawn delay are 1/1/3 for einfach, 5/5/5 for
            // mittel and 6/10/2 for schwer. Any other value leaves the inputs unchanged. Each
            // assignment that changes a value raises that input's ValueChanged handler. Those
            // handlers check indices 0 to 2 against these same numbers, so applying a preset does
            // not switch the combo box away.
            switch (this.Difficulty)
            {
                case GameMetaAdvancedOptions.Schwierigkeit.einfach:
                    this._maxEnemies.Value = decimal.One;
                    this._moveSpeedMultiplicator.Value = decimal.One;
                    this._enemySpawnMultiplicator.Value = new decimal(3);
                    break;
                case GameMetaAdvancedOptions.Schwierigkeit.mittel:
                    this._maxEnemies.Value = new decimal(5);
                    this._moveSpeedMultiplicator.Value = new decimal(5);
                    this._enemySpawnMultiplicator.Value = new decimal(5);
                    break;
                case GameMetaAdvancedOptions.Schwierigkeit.schwer:
                    this._maxEnemies.Value = new decimal(6);
                    this._moveSpeedMultiplicator.Value = new decimal(10);
                    this._enemySpawnMultiplicator.Value = new decimal(2);
                    break;
            }
        }

        private void _maxEnemies_ValueChanged(object sender, EventArgs e)
        {
            // Indices 0, 1 and 2 expect 1, 5 and 6. For example, with index 2 selected, raising
            // the value to 7 fails the check against 6 and selects index 3. Any other index does
            // nothing, so edits are kept freely while index 3 is selected.
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (this._maxEnemies.Value != decimal.One)
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 1:
                    if (!(this._maxEnemies.Value == new decimal(5)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 2:
                    if (!(this._maxEnemies.Value == new decimal(6)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
            }
        }

        private void _moveSpeedMultiplicator_ValueChanged(object sender, EventArgs e)
        {
            // The same rule applies with speed presets of 1, 5 and 10 for indices 0, 1 and 2.
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (this._moveSpeedMultiplicator.Value != decimal.One)
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 1:
                    if (!(this._moveSpeedMultiplicator.Value == new decimal(5)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 2:
                    if (!(this._moveSpeedMultiplicator.Value == new decimal(10)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
            }
        }

        private void _enemySpawnMultiplicator_ValueChanged(object sender, EventArgs e)
        {
            // The same rule applies with spawn delay presets of 3, 5 and 2 for indices 0, 1 and 2.
            switch (this._comboBoxDifficulty.SelectedIndex)
            {
                case 0:
                    if (!(this._enemySpawnMultiplicator.Value == new decimal(3)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 1:
                    if (!(this._enemySpawnMultiplicator.Value == new decimal(5)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
                case 2:
                    if (!(this._enemySpawnMultiplicator.Value == new decimal(2)))
                    {
                        this._comboBoxDifficulty.SelectedIndex = 3;
                        break;
                    }
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the null check is what keeps this
            // from throwing.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The initial values of 1, 1 and 3 match the einfach preset. This method also wires the
        /// three ValueChanged handlers and the Load handler, hides the after-start delay row and
        /// reorders the base class's controls.
        /// </summary>
        private void InitializeComponent()
        {
            this._EnemyBoxingOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this._enemySpawnUnitLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._enemySpeedLabel = new System.Windows.Forms.Label();
            this._enemySpawnLabel = new System.Windows.Forms.Label();
            this._moveSpeedMultiplicator = new System.Windows.Forms.NumericUpDown();
            this._spawnDelayAfterStart = new System.Windows.Forms.NumericUpDown();
            this._enemySpawnMultiplicator = new System.Windows.Forms.NumericUpDown();
            this._maxEnemiesLabel = new System.Windows.Forms.Label();
            this._maxEnemies = new System.Windows.Forms.NumericUpDown();
            this.General.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).BeginInit();
            this._EnemyBoxingOptionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._moveSpeedMultiplicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._spawnDelayAfterStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._enemySpawnMultiplicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxEnemies)).BeginInit();
            this.SuspendLayout();
            // 
            // PointCheckBox
            // 
            this.PointCheckBox.Size = new System.Drawing.Size(71, 20);
            this.PointCheckBox.Text = "Punkte";
            // 
            // TimeCheckBox
            // 
            this.TimeCheckBox.Size = new System.Drawing.Size(52, 20);
            this.TimeCheckBox.Text = "Zeit";
            // 
            // General
            // 
            this.General.Text = "Siegbedingungen";
            // 
            // DifficultyLabel
            // 
            this.DifficultyLabel.Size = new System.Drawing.Size(87, 16);
            this.DifficultyLabel.Text = "Schwierigkeit";
            // 
            // soundCheck
            // 
            this.soundCheck.Location = new System.Drawing.Point(248, 243);
            this.soundCheck.Size = new System.Drawing.Size(76, 20);
            this.soundCheck.Text = "Sound?";
            // 
            // _EnemyBoxingOptionsGroupBox
            // 
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._enemySpawnUnitLabel);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this.label2);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this.label1);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._enemySpeedLabel);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._enemySpawnLabel);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._moveSpeedMultiplicator);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._spawnDelayAfterStart);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._enemySpawnMultiplicator);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._maxEnemiesLabel);
            this._EnemyBoxingOptionsGroupBox.Controls.Add(this._maxEnemies);
            this._EnemyBoxingOptionsGroupBox.Location = new System.Drawing.Point(6, 365);
            this._EnemyBoxingOptionsGroupBox.Name = "_EnemyBoxingOptionsGroupBox";
            this._EnemyBoxingOptionsGroupBox.Size = new System.Drawing.Size(349, 128);
            this._EnemyBoxingOptionsGroupBox.TabIndex = 10;
            this._EnemyBoxingOptionsGroupBox.TabStop = false;
            this._EnemyBoxingOptionsGroupBox.Text = "EnemyBoxing Options";
            // 
            // _enemySpawnUnitLabel
            // 
            this._enemySpawnUnitLabel.AutoSize = true;
            this._enemySpawnUnitLabel.Location = new System.Drawing.Point(272, 78);
            this._enemySpawnUnitLabel.Name = "_enemySpawnUnitLabel";
            this._enemySpawnUnitLabel.Size = new System.Drawing.Size(30, 16);
            this._enemySpawnUnitLabel.TabIndex = 1;
            this._enemySpawnUnitLabel.Text = "sec";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(272, 99);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(30, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "sec";
            this.label2.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 99);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(106, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "W8 before Spwn";
            this.label1.Visible = false;
            // 
            // _enemySpeedLabel
            // 
            this._enemySpeedLabel.AutoSize = true;
            this._enemySpeedLabel.Location = new System.Drawing.Point(14, 47);
            this._enemySpeedLabel.Name = "_enemySpeedLabel";
            this._enemySpeedLabel.Size = new System.Drawing.Size(94, 16);
            this._enemySpeedLabel.TabIndex = 1;
            this._enemySpeedLabel.Text = "Enemy Speed";
            // 
            // _enemySpawnLabel
            // 
            this._enemySpawnLabel.AutoSize = true;
            this._enemySpawnLabel.Location = new System.Drawing.Point(14, 73);
            this._enemySpawnLabel.Name = "_enemySpawnLabel";
            this._enemySpawnLabel.Size = new System.Drawing.Size(120, 16);
            this._enemySpawnLabel.TabIndex = 1;
            this._enemySpawnLabel.Text = "Enemy Spwndelay";
            // 
            // _moveSpeedMultiplicator
            // 
            this._moveSpeedMultiplicator.Location = new System.Drawing.Point(212, 45);
            this._moveSpeedMultiplicator.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._moveSpeedMultiplicator.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._moveSpeedMultiplicator.Name = "_moveSpeedMultiplicator";
            this._moveSpeedMultiplicator.Size = new System.Drawing.Size(54, 22);
            this._moveSpeedMultiplicator.TabIndex = 0;
            this._moveSpeedMultiplicator.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._moveSpeedMultiplicator.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._moveSpeedMultiplicator.ValueChanged += new System.EventHandler(this._moveSpeedMultiplicator_ValueChanged);
            // 
            // _spawnDelayAfterStart
            // 
            this._spawnDelayAfterStart.Location = new System.Drawing.Point(212, 97);
            this._spawnDelayAfterStart.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._spawnDelayAfterStart.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._spawnDelayAfterStart.Name = "_spawnDelayAfterStart";
            this._spawnDelayAfterStart.Size = new System.Drawing.Size(54, 22);
            this._spawnDelayAfterStart.TabIndex = 0;
            this._spawnDelayAfterStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._spawnDelayAfterStart.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._spawnDelayAfterStart.Visible = false;
            // 
            // _enemySpawnMultiplicator
            // 
            this._enemySpawnMultiplicator.Location = new System.Drawing.Point(212, 71);
            this._enemySpawnMultiplicator.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._enemySpawnMultiplicator.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._enemySpawnMultiplicator.Name = "_enemySpawnMultiplicator";
            this._enemySpawnMultiplicator.Size = new System.Drawing.Size(54, 22);
            this._enemySpawnMultiplicator.TabIndex = 0;
            this._enemySpawnMultiplicator.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._enemySpawnMultiplicator.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this._enemySpawnMultiplicator.ValueChanged += new System.EventHandler(this._enemySpawnMultiplicator_ValueChanged);
            // 
            // _maxEnemiesLabel
            // 
            this._maxEnemiesLabel.AutoSize = true;
            this._maxEnemiesLabel.Location = new System.Drawing.Point(14, 21);
            this._maxEnemiesLabel.Name = "_maxEnemiesLabel";
            this._maxEnemiesLabel.Size = new System.Drawing.Size(92, 16);
            this._maxEnemiesLabel.TabIndex = 1;
            this._maxEnemiesLabel.Text = "max. Enemies";
            // 
            // _maxEnemies
            // 
            this._maxEnemies.Location = new System.Drawing.Point(212, 19);
            this._maxEnemies.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._maxEnemies.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxEnemies.Name = "_maxEnemies";
            this._maxEnemies.Size = new System.Drawing.Size(54, 22);
            this._maxEnemies.TabIndex = 0;
            this._maxEnemies.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._maxEnemies.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._maxEnemies.ValueChanged += new System.EventHandler(this._maxEnemies_ValueChanged);
            // 
            // EnemyBoxingAdvancedOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._EnemyBoxingOptionsGroupBox);
            this.Name = "EnemyBoxingAdvancedOptions";
            this.Size = new System.Drawing.Size(370, 504);
            this.Load += new System.EventHandler(this.EnemyBoxingAdvancedOptions_Load);
            this.Controls.SetChildIndex(this.soundCheck, 0);
            this.Controls.SetChildIndex(this._comboBoxDifficulty, 0);
            this.Controls.SetChildIndex(this._EnemyBoxingOptionsGroupBox, 0);
            this.Controls.SetChildIndex(this.DifficultyLabel, 0);
            this.Controls.SetChildIndex(this.General, 0);
            this.General.ResumeLayout(false);
            this.General.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TimeHoursEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeMinutesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeSecondsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointEdit)).EndInit();
            this._EnemyBoxingOptionsGroupBox.ResumeLayout(false);
            this._EnemyBoxingOptionsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._moveSpeedMultiplicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._spawnDelayAfterStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._enemySpawnMultiplicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._maxEnemies)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
