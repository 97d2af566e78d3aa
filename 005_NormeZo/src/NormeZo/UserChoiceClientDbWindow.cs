/*
 * Dialog asking which client-database transfers to allow: exporting new clients, exporting
 * existing clients, and importing. The constructor fills all texts from Resource and pre-checks
 * the export-new and import boxes from saved settings. OK writes those two choices back to
 * Properties.Settings and sets ClientsDb_ShouldContact when any box is ticked. The export-old
 * choice is not stored; the caller reads it through doExportOldClients after the dialog closes.
 * Cancel only clears ClientsDb_ShouldContact.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NormeZo {
    public class UserChoiceClientDbWindow : Form {

        // ----- dialog declaration:
        private System.Windows.Forms.TextBox _textBoxDeclaration;
        /// <summary>
        /// Not bound to any setting; it starts unchecked each time the dialog is created.
        /// </summary>
        private System.Windows.Forms.CheckBox _checkBoxExportOld;

        // ----- export choice
        private System.Windows.Forms.CheckBox _checkBoxExportNew;

        // ----- import choice
        private System.Windows.Forms.CheckBox _checkBoxImport;

         // ----- buttons
        private System.Windows.Forms.Button _buttonOK;
        private System.Windows.Forms.Button _buttonCancel;

        /// <summary>
        /// Designer container; no components are added to it, so it stays null, which Dispose
        /// allows for.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // ---------------

        public UserChoiceClientDbWindow(bool flag) {
            // Must run first so the controls exist; every text it sets is replaced below with a
            // Resource string.
            InitializeComponent();
            _checkBoxExportNew.Text = Resource.S_OptionsDialog_ExportNewClients;
            // Export-new and import reflect the last stored choice; export-old keeps its unchecked
            // default.
            _checkBoxExportNew.Checked = Properties.Settings.Default.ClientsDb_AutomaticExport;

            _checkBoxExportOld.Text = Resource.S_OptionsDialog_ExportOldClients;

            _checkBoxImport.Text = Resource.S_OptionsDialog_Import;
            _checkBoxImport.Checked = Properties.Settings.Default.ClientsDb_AutomaticImport;

            _textBoxDeclaration.Text = Resource.S_UserCoiceDeclaration;

            _buttonOK.Text = Resource.S_OK;
            _buttonCancel.Text = Resource.S_Cancel;

            Text = Resource.S_UserChoiceTitle;
        }

        /// <summary>
        /// The only way the export-old choice leaves the form.
        /// </summary>
        internal bool doExportOldClients () {
            return _checkBoxExportOld.Checked;
        }

        private void _buttonOK_Click ( object sender, EventArgs e ) {
            // Settings are only assigned here; nothing in this form calls Save.
            Properties.Settings.Default.ClientsDb_AutomaticExport = _checkBoxExportNew.Checked;
            Properties.Settings.Default.ClientsDb_AutomaticImport = _checkBoxImport.Checked;
            // Contact is wanted if any of the three boxes is ticked, including the export-old box
            // that is not stored.
            Properties.Settings.Default.ClientsDb_ShouldContact = _checkBoxExportNew.Checked || _checkBoxImport.Checked || _checkBoxExportOld.Checked;
            Close();
        }

        private void _buttonCancel_Click ( object sender, EventArgs e ) {
            // Export and import settings stay as they were; only contact is turned off.
            Properties.Settings.Default.ClientsDb_ShouldContact = false;
            Close();
        }

        protected override void Dispose ( bool disposing ) {
            // Disposes designer-held components before the form itself.
            if ( disposing && ( components != null ) ) {
                components.Dispose ();
            }
            base.Dispose ( disposing );
        }

        private void InitializeComponent () {
            this._buttonOK = new System.Windows.Forms.Button();
            this._checkBoxExportOld = new System.Windows.Forms.CheckBox();
            this._checkBoxExportNew = new System.Windows.Forms.CheckBox();
            this._textBoxDeclaration = new System.Windows.Forms.TextBox();
            this._checkBoxImport = new System.Windows.Forms.CheckBox();
            this._buttonCancel = new System.Windows.Forms.Button();
            // Layout is suspended while all six controls are configured and added, then resumed
            // once at the end.
            this.SuspendLayout();
            // 
            // _buttonOK
            // 
            this._buttonOK.Location = new System.Drawing.Point(124, 219);
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.Size = new System.Drawing.Size(75, 23);
            // Tab order: text box 0 (not a tab stop), export-old 1, export-new 2, import 3, OK 4,
            // Cancel 5.
            this._buttonOK.TabIndex = 4;
            this._buttonOK.Text = "_buttonOK";
            this._buttonOK.UseVisualStyleBackColor = true;
            this._buttonOK.Click += new System.EventHandler(this._buttonOK_Click);
            // 
            // _checkBoxExportOld
            // 
            this._checkBoxExportOld.AutoSize = true;
            // The three check boxes share x = 30 and stack at y 130, 153 and 177, below the text
            // box that spans y 20 to 120.
            this._checkBoxExportOld.Location = new System.Drawing.Point(30, 130);
            this._checkBoxExportOld.Name = "_checkBoxExportOld";
            this._checkBoxExportOld.Size = new System.Drawing.Size(134, 17);
            this._checkBoxExportOld.TabIndex = 1;
            this._checkBoxExportOld.Text = "EXport Old  bla bla bla ";
            this._checkBoxExportOld.UseVisualStyleBackColor = true;
            // 
            // _checkBoxExportNew
            // 
            this._checkBoxExportNew.AutoSize = true;
            this._checkBoxExportNew.Location = new System.Drawing.Point(30, 153);
            this._checkBoxExportNew.Name = "_checkBoxExportNew";
            this._checkBoxExportNew.Size = new System.Drawing.Size(137, 17);
            this._checkBoxExportNew.TabIndex = 2;
            this._checkBoxExportNew.Text = "EXport New bla bla bla ";
            this._checkBoxExportNew.UseVisualStyleBackColor = true;
            // 
            // _textBoxDeclaration
            // 
            this._textBoxDeclaration.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._textBoxDeclaration.CausesValidation = false;
            this._textBoxDeclaration.Location = new System.Drawing.Point(30, 20);
            this._textBoxDeclaration.Multiline = true;
            this._textBoxDeclaration.Name = "_textBoxDeclaration";
            this._textBoxDeclaration.ReadOnly = true;
            this._textBoxDeclaration.Size = new System.Drawing.Size(374, 100);
            this._textBoxDeclaration.TabIndex = 0;
            this._textBoxDeclaration.TabStop = false;
            this._textBoxDeclaration.Text = "Bla bla bla";
            // 
            // _checkBoxImport
            // 
            this._checkBoxImport.AutoSize = true;
            this._checkBoxImport.Location = new System.Drawing.Point(30, 177);
            this._checkBoxImport.Name = "_checkBoxImport";
            this._checkBoxImport.Size = new System.Drawing.Size(138, 17);
            this._checkBoxImport.TabIndex = 3;
            this._checkBoxImport.Text = "Import Other bla bla bla ";
            this._checkBoxImport.UseVisualStyleBackColor = true;
            // 
            // _buttonCancel
            // 
            this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonCancel.Location = new System.Drawing.Point(227, 219);
            this._buttonCancel.Name = "_buttonCancel";
            this._buttonCancel.Size = new System.Drawing.Size(75, 23);
            this._buttonCancel.TabIndex = 5;
            this._buttonCancel.Text = "_buttonCancel";
            this._buttonCancel.UseVisualStyleBackColor = true;
            this._buttonCancel.Click += new System.EventHandler(this._buttonCancel_Click);
            // 
            // UserChoiceClientDbWindow
            // 
            this.AcceptButton = this._buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._buttonCancel;
            // Client area 434 x 257 fits the 374-pixel-wide text box at x 30 and the buttons at y
            // 219.
            this.ClientSize = new System.Drawing.Size(434, 257);
            this.Controls.Add(this._buttonCancel);
            this.Controls.Add(this._checkBoxImport);
            this.Controls.Add(this._checkBoxExportNew);
            this.Controls.Add(this._checkBoxExportOld);
            this.Controls.Add(this._textBoxDeclaration);
            this.Controls.Add(this._buttonOK);
            this.Name = "UserChoiceClientDbWindow";
            this.Text = "UserChoiceClientDbWindow";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
