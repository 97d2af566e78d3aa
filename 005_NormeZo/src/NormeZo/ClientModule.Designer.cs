namespace NormeZo
{
    partial class ClientModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientModule));
            this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._dgvProbands = new System.Windows.Forms.DataGridView();
            this._groupBoxClient = new System.Windows.Forms.GroupBox();
            this._buttonResults = new System.Windows.Forms.Button();
            this._checkBoxExport = new System.Windows.Forms.CheckBox();
            this._buttonConnect = new System.Windows.Forms.Button();
            this._buttonFind = new System.Windows.Forms.Button();
            this._textBoxHouseNumber = new System.Windows.Forms.TextBox();
            this._textBoxZipCode = new System.Windows.Forms.TextBox();
            this._textBoxPlace = new System.Windows.Forms.TextBox();
            this._textBoxStreet = new System.Windows.Forms.TextBox();
            this._textBoxWeight = new System.Windows.Forms.TextBox();
            this._textBoxHeight = new System.Windows.Forms.TextBox();
            this._labelAdressPlace = new System.Windows.Forms.Label();
            this._labelAdressStreet = new System.Windows.Forms.Label();
            this._labelWeight = new System.Windows.Forms.Label();
            this._labelHeight = new System.Windows.Forms.Label();
            this._buttonDelete = new System.Windows.Forms.Button();
            this._buttonUpdate = new System.Windows.Forms.Button();
            this._textBoxCustomPatientID = new System.Windows.Forms.TextBox();
            this._labelClientID = new System.Windows.Forms.Label();
            this._buttonNew = new System.Windows.Forms.Button();
            this._buttonLogout = new System.Windows.Forms.Button();
            this._buttonLogin = new System.Windows.Forms.Button();
            this._dateTimePickerBirthDay = new System.Windows.Forms.DateTimePicker();
            this._textBoxFind = new System.Windows.Forms.TextBox();
            this._comboBoxGender = new System.Windows.Forms.ComboBox();
            this._labelLastName = new System.Windows.Forms.Label();
            this._labelFirstName = new System.Windows.Forms.Label();
            this._labelGender = new System.Windows.Forms.Label();
            this._labelBirthDay = new System.Windows.Forms.Label();
            this._textBoxFirstName = new System.Windows.Forms.TextBox();
            this._textBoxLastName = new System.Windows.Forms.TextBox();
            this._bsData = new System.Windows.Forms.BindingSource(this.components);
            this._tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dgvProbands)).BeginInit();
            this._groupBoxClient.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._bsData)).BeginInit();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel1
            // 
            resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
            this._tableLayoutPanel1.Controls.Add(this._dgvProbands, 0, 0);
            this._tableLayoutPanel1.Controls.Add(this._groupBoxClient, 1, 0);
            this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
            // 
            // _dgvProbands
            // 
            this._dgvProbands.AllowUserToAddRows = false;
            this._dgvProbands.AllowUserToDeleteRows = false;
            this._dgvProbands.AllowUserToResizeRows = false;
            this._dgvProbands.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._dgvProbands.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this._dgvProbands, "_dgvProbands");
            this._dgvProbands.Name = "_dgvProbands";
            this._dgvProbands.ReadOnly = true;
            this._dgvProbands.RowHeadersVisible = false;
            this._dgvProbands.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dgvProbands.StandardTab = true;
            this._dgvProbands.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvProbands_CellDoubleClick);
            this._dgvProbands.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._dgvProbands_CellFormatting);
            this._dgvProbands.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this._dgvProbands_CellParsing);
            this._dgvProbands.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this._dgvProbands_CellValueChanged);
            this._dgvProbands.SelectionChanged += new System.EventHandler(this.dgvProbands_SelectionChanged);
            this._dgvProbands.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._dgvProbands_MouseDoubleClick);
            // 
            // _groupBoxClient
            // 
            resources.ApplyResources(this._groupBoxClient, "_groupBoxClient");
            this._groupBoxClient.Controls.Add(this._buttonResults);
            this._groupBoxClient.Controls.Add(this._checkBoxExport);
            this._groupBoxClient.Controls.Add(this._buttonConnect);
            this._groupBoxClient.Controls.Add(this._buttonFind);
            this._groupBoxClient.Controls.Add(this._textBoxHouseNumber);
            this._groupBoxClient.Controls.Add(this._textBoxZipCode);
            this._groupBoxClient.Controls.Add(this._textBoxPlace);
            this._groupBoxClient.Controls.Add(this._textBoxStreet);
            this._groupBoxClient.Controls.Add(this._textBoxWeight);
            this._groupBoxClient.Controls.Add(this._textBoxHeight);
            this._groupBoxClient.Controls.Add(this._labelAdressPlace);
            this._groupBoxClient.Controls.Add(this._labelAdressStreet);
            this._groupBoxClient.Controls.Add(this._labelWeight);
            this._groupBoxClient.Controls.Add(this._labelHeight);
            this._groupBoxClient.Controls.Add(this._buttonDelete);
            this._groupBoxClient.Controls.Add(this._buttonUpdate);
            this._groupBoxClient.Controls.Add(this._textBoxCustomPatientID);
            this._groupBoxClient.Controls.Add(this._labelClientID);
            this._groupBoxClient.Controls.Add(this._buttonNew);
            this._groupBoxClient.Controls.Add(this._buttonLogout);
            this._groupBoxClient.Controls.Add(this._buttonLogin);
            this._groupBoxClient.Controls.Add(this._dateTimePickerBirthDay);
            this._groupBoxClient.Controls.Add(this._textBoxFind);
            this._groupBoxClient.Controls.Add(this._comboBoxGender);
            this._groupBoxClient.Controls.Add(this._labelLastName);
            this._groupBoxClient.Controls.Add(this._labelFirstName);
            this._groupBoxClient.Controls.Add(this._labelGender);
            this._groupBoxClient.Controls.Add(this._labelBirthDay);
            this._groupBoxClient.Controls.Add(this._textBoxFirstName);
            this._groupBoxClient.Controls.Add(this._textBoxLastName);
            this._groupBoxClient.Name = "_groupBoxClient";
            this._groupBoxClient.TabStop = false;
            this._groupBoxClient.Enter += new System.EventHandler(this._groupBoxClient_Enter);
            // 
            // _buttonResults
            // 
            resources.ApplyResources(this._buttonResults, "_buttonResults");
            this._buttonResults.Name = "_buttonResults";
            this._buttonResults.UseVisualStyleBackColor = true;
            this._buttonResults.Click += new System.EventHandler(this._buttonResults_Click);
            // 
            // _checkBoxExport
            // 
            resources.ApplyResources(this._checkBoxExport, "_checkBoxExport");
            this._checkBoxExport.Name = "_checkBoxExport";
            this._checkBoxExport.UseVisualStyleBackColor = true;
            // 
            // _buttonConnect
            // 
            resources.ApplyResources(this._buttonConnect, "_buttonConnect");
            this._buttonConnect.Name = "_buttonConnect";
            this._buttonConnect.UseVisualStyleBackColor = true;
            this._buttonConnect.Click += new System.EventHandler(this._buttonConnect_Click);
            // 
            // _buttonFind
            // 
            resources.ApplyResources(this._buttonFind, "_buttonFind");
            this._buttonFind.Name = "_buttonFind";
            this._buttonFind.UseVisualStyleBackColor = true;
            this._buttonFind.Click += new System.EventHandler(this._buttonFind_Click);
            // 
            // _textBoxHouseNumber
            // 
            resources.ApplyResources(this._textBoxHouseNumber, "_textBoxHouseNumber");
            this._textBoxHouseNumber.Name = "_textBoxHouseNumber";
            // 
            // _textBoxZipCode
            // 
            resources.ApplyResources(this._textBoxZipCode, "_textBoxZipCode");
            this._textBoxZipCode.Name = "_textBoxZipCode";
            // 
            // _textBoxPlace
            // 
            resources.ApplyResources(this._textBoxPlace, "_textBoxPlace");
            this._textBoxPlace.Name = "_textBoxPlace";
            // 
            // _textBoxStreet
            // 
            resources.ApplyResources(this._textBoxStreet, "_textBoxStreet");
            this._textBoxStreet.Name = "_textBoxStreet";
            // 
            // _textBoxWeight
            // 
            resources.ApplyResources(this._textBoxWeight, "_textBoxWeight");
            this._textBoxWeight.Name = "_textBoxWeight";
            // 
            // _textBoxHeight
            // 
            resources.ApplyResources(this._textBoxHeight, "_textBoxHeight");
            this._textBoxHeight.Name = "_textBoxHeight";
            // 
            // _labelAdressPlace
            // 
            resources.ApplyResources(this._labelAdressPlace, "_labelAdressPlace");
            this._labelAdressPlace.Name = "_labelAdressPlace";
            // 
            // _labelAdressStreet
            // 
            resources.ApplyResources(this._labelAdressStreet, "_labelAdressStreet");
            this._labelAdressStreet.Name = "_labelAdressStreet";
            // 
            // _labelWeight
            // 
            resources.ApplyResources(this._labelWeight, "_labelWeight");
            this._labelWeight.Name = "_labelWeight";
            // 
            // _labelHeight
            // 
            resources.ApplyResources(this._labelHeight, "_labelHeight");
            this._labelHeight.Name = "_labelHeight";
            // 
            // _buttonDelete
            // 
            resources.ApplyResources(this._buttonDelete, "_buttonDelete");
            this._buttonDelete.Name = "_buttonDelete";
            this._buttonDelete.UseVisualStyleBackColor = true;
            this._buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // _buttonUpdate
            // 
            resources.ApplyResources(this._buttonUpdate, "_buttonUpdate");
            this._buttonUpdate.Name = "_buttonUpdate";
            this._buttonUpdate.UseVisualStyleBackColor = true;
            this._buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // _textBoxCustomPatientID
            // 
            resources.ApplyResources(this._textBoxCustomPatientID, "_textBoxCustomPatientID");
            this._textBoxCustomPatientID.Name = "_textBoxCustomPatientID";
            // 
            // _labelClientID
            // 
            resources.ApplyResources(this._labelClientID, "_labelClientID");
            this._labelClientID.Name = "_labelClientID";
            // 
            // _buttonNew
            // 
            resources.ApplyResources(this._buttonNew, "_buttonNew");
            this._buttonNew.Name = "_buttonNew";
            this._buttonNew.UseVisualStyleBackColor = true;
            this._buttonNew.Click += new System.EventHandler(this.NewButton_Pressed);
            // 
            // _buttonLogout
            // 
            resources.ApplyResources(this._buttonLogout, "_buttonLogout");
            this._buttonLogout.Name = "_buttonLogout";
            this._buttonLogout.UseVisualStyleBackColor = true;
            this._buttonLogout.Click += new System.EventHandler(this._buttonLogout_Click);
            // 
            // _buttonLogin
            // 
            resources.ApplyResources(this._buttonLogin, "_buttonLogin");
            this._buttonLogin.Name = "_buttonLogin";
            this._buttonLogin.UseVisualStyleBackColor = true;
            this._buttonLogin.Click += new System.EventHandler(this._buttonLogin_Click);
            // 
            // _dateTimePickerBirthDay
            // 
            resources.ApplyResources(this._dateTimePickerBirthDay, "_dateTimePickerBirthDay");
            this._dateTimePickerBirthDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._dateTimePickerBirthDay.Name = "_dateTimePickerBirthDay";
            this._dateTimePickerBirthDay.Value = new System.DateTime(2010, 8, 17, 0, 0, 0, 0);
            // 
            // _textBoxFind
            // 
            resources.ApplyResources(this._textBoxFind, "_textBoxFind");
            this._textBoxFind.Name = "_textBoxFind";
            this._textBoxFind.TextChanged += new System.EventHandler(this.textBoxFind_TextChanged);
            // 
            // _comboBoxGender
            // 
            this._comboBoxGender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._comboBoxGender, "_comboBoxGender");
            this._comboBoxGender.FormattingEnabled = true;
            this._comboBoxGender.Name = "_comboBoxGender";
            // 
            // _labelLastName
            // 
            resources.ApplyResources(this._labelLastName, "_labelLastName");
            this._labelLastName.Name = "_labelLastName";
            // 
            // _labelFirstName
            // 
            resources.ApplyResources(this._labelFirstName, "_labelFirstName");
            this._labelFirstName.Name = "_labelFirstName";
            // 
            // _labelGender
            // 
            resources.ApplyResources(this._labelGender, "_labelGender");
            this._labelGender.Name = "_labelGender";
            // 
            // _labelBirthDay
            // 
            resources.ApplyResources(this._labelBirthDay, "_labelBirthDay");
            this._labelBirthDay.Name = "_labelBirthDay";
            // 
            // _textBoxFirstName
            // 
            resources.ApplyResources(this._textBoxFirstName, "_textBoxFirstName");
            this._textBoxFirstName.Name = "_textBoxFirstName";
            // 
            // _textBoxLastName
            // 
            resources.ApplyResources(this._textBoxLastName, "_textBoxLastName");
            this._textBoxLastName.Name = "_textBoxLastName";
            // 
            // _bsData
            // 
            this._bsData.Sort = "";
            // 
            // ClientModule
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel1);
            this.Name = "ClientModule";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClientModule_FormClosing);
            this.ResizeBegin += new System.EventHandler(this.ClientModule_ResizeBegin);
            this.VisibleChanged += new System.EventHandler(this.ClientModule_VisibleChanged);
            this.Resize += new System.EventHandler(this.ClientModule_Resize);
            this._tableLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dgvProbands)).EndInit();
            this._groupBoxClient.ResumeLayout(false);
            this._groupBoxClient.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._bsData)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel1;
        private System.Windows.Forms.DataGridView _dgvProbands;
        private System.Windows.Forms.BindingSource _bsData;
        private System.Windows.Forms.GroupBox _groupBoxClient;
        private System.Windows.Forms.Button _buttonLogout;
        private System.Windows.Forms.Button _buttonLogin;
        private System.Windows.Forms.DateTimePicker _dateTimePickerBirthDay;
        private System.Windows.Forms.TextBox _textBoxFind;
        private System.Windows.Forms.ComboBox _comboBoxGender;
        private System.Windows.Forms.Label _labelLastName;
        private System.Windows.Forms.Label _labelFirstName;
        private System.Windows.Forms.Label _labelGender;
        private System.Windows.Forms.Label _labelBirthDay;
        private System.Windows.Forms.TextBox _textBoxFirstName;
        private System.Windows.Forms.TextBox _textBoxLastName;
        private System.Windows.Forms.Button _buttonNew;
        private System.Windows.Forms.Label _labelClientID;
        private System.Windows.Forms.TextBox _textBoxCustomPatientID;
        private System.Windows.Forms.Button _buttonDelete;
        private System.Windows.Forms.Button _buttonUpdate;
        private System.Windows.Forms.Label _labelHeight;
        private System.Windows.Forms.Label _labelAdressStreet;
        private System.Windows.Forms.Label _labelWeight;
        private System.Windows.Forms.TextBox _textBoxZipCode;
        private System.Windows.Forms.TextBox _textBoxStreet;
        private System.Windows.Forms.TextBox _textBoxWeight;
        private System.Windows.Forms.TextBox _textBoxHeight;
        private System.Windows.Forms.Label _labelAdressPlace;
        private System.Windows.Forms.TextBox _textBoxHouseNumber;
        private System.Windows.Forms.TextBox _textBoxPlace;
        private System.Windows.Forms.Button _buttonFind;
        private System.Windows.Forms.Button _buttonConnect;
        private System.Windows.Forms.CheckBox _checkBoxExport;
        private System.Windows.Forms.Button _buttonResults;
    }
}
