namespace NormeZo.DeviceInput
{
    partial class DialogViewPropertyPresets
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label _label1;
        private System.Windows.Forms.TextBox _txtPresetName;
        private System.Windows.Forms.Button _btnAdd;
        private System.Windows.Forms.Button _btnDelete;
        private System.Windows.Forms.ListBox _listBoxPresets;
        private System.Windows.Forms.Button _btnClose;
        private System.Windows.Forms.Button _btnExport;
        private System.Windows.Forms.Button _btnImport;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._label1 = new System.Windows.Forms.Label();
            this._txtPresetName = new System.Windows.Forms.TextBox();
            this._btnAdd = new System.Windows.Forms.Button();
            this._btnDelete = new System.Windows.Forms.Button();
            this._listBoxPresets = new System.Windows.Forms.ListBox();
            this._btnClose = new System.Windows.Forms.Button();
            this._btnExport = new System.Windows.Forms.Button();
            this._btnImport = new System.Windows.Forms.Button();
            this.SuspendLayout();

            // 
            // label1
            // 
            this._label1.AutoSize = true;
            this._label1.Location = new System.Drawing.Point(12, 21);
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(222, 13);
            this._label1.TabIndex = 0;
            this._label1.Text = "Please_enter_the_name_of_the_new_preset:";
            // 
            // txtPresetName
            // 
            this._txtPresetName.Location = new System.Drawing.Point(12, 48);
            this._txtPresetName.Name = "_txtPresetName";
            this._txtPresetName.Size = new System.Drawing.Size(194, 20);
            this._txtPresetName.TabIndex = 1;
            this._txtPresetName.TextChanged += new System.EventHandler(this._txtPresetName_TextChanged);
            // 
            // btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(226, 46);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(75, 23);
            this._btnAdd.TabIndex = 2;
            this._btnAdd.Text = "_Add_";
            this._btnAdd.UseVisualStyleBackColor = true;
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // btnDelete
            // 
            this._btnDelete.Location = new System.Drawing.Point(226, 130);
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.Size = new System.Drawing.Size(75, 23);
            this._btnDelete.TabIndex = 5;
            this._btnDelete.Text = "_Delete_";
            this._btnDelete.UseVisualStyleBackColor = true;
            this._btnDelete.Click += new System.EventHandler(this._btnDelete_Click);
            // 
            // listBoxPresets
            // 
            this._listBoxPresets.FormattingEnabled = true;
            this._listBoxPresets.Location = new System.Drawing.Point(12, 84);
            this._listBoxPresets.Name = "_listBoxPresets";
            this._listBoxPresets.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._listBoxPresets.Size = new System.Drawing.Size(194, 277);
            this._listBoxPresets.Sorted = true;
            this._listBoxPresets.TabIndex = 4;
            this._listBoxPresets.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // btnClose
            // 
            this._btnClose.Location = new System.Drawing.Point(226, 338);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(75, 23);
            this._btnClose.TabIndex = 7;
            this._btnClose.Text = "_Close_";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // btnExport
            // 
            this._btnExport.Location = new System.Drawing.Point(226, 205);
            this._btnExport.Name = "_btnExport";
            this._btnExport.Size = new System.Drawing.Size(75, 23);
            this._btnExport.TabIndex = 8;
            this._btnExport.Text = "_Export_";
            this._btnExport.UseVisualStyleBackColor = true;
            this._btnExport.Click += new System.EventHandler(this._btnExport_Click);
            // 
            // btnImport
            // 
            this._btnImport.Location = new System.Drawing.Point(226, 236);
            this._btnImport.Name = "_btnImport";
            this._btnImport.Size = new System.Drawing.Size(75, 23);
            this._btnImport.TabIndex = 9;
            this._btnImport.Text = "_Import_";
            this._btnImport.UseVisualStyleBackColor = true;
            this._btnImport.Click += new System.EventHandler(this._btnImport_Click);
            // 
            // DialogViewPropertyPresets
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(315, 375);
            this.ControlBox = false;
            this.Controls.Add(this._btnImport);
            this.Controls.Add(this._btnExport);
            this.Controls.Add(this._btnClose);
            this.Controls.Add(this._btnDelete);
            this.Controls.Add(this._listBoxPresets);
            this.Controls.Add(this._btnAdd);
            this.Controls.Add(this._txtPresetName);
            this.Controls.Add(this._label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DialogViewPropertyPresets";
            this.Text = "DialogAddViewPropertiesToPresets";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
