/*
 * Provides a dialog that collects a new client's personal data, checks the height, weight and zip
 * entries, converts them to stored units and hands the finished Client to the owning ClientModule.
 * The file also defines the Client record, which is shared with database rows and grids. The
 * dialog restores its bounds from application settings when it is built and writes them back when
 * it closes. It intercepts maximizing so that it toggles between a reduced size and the size saved
 * when the last resize began. Client maps its gender enum to localized strings, letters or digits,
 * loads its sensitivity from the client table on first use, and reads or replaces per-game therapy
 * options stored there as XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace NormeZo
{
    public class NewClient : Form
    {
        /// <summary>
        /// Receives the finished client at the end of buttonAdd_Click.
        /// </summary>
        ClientModule _parentModule;
        /// <summary>
        /// Chooses which of the two sizes NewPatient_Resize applies the next time the form is
        /// maximized.
        /// </summary>
        bool _windowMaximized = false;
        /// <summary>
        /// The bounds NewPatient_Resize returns to on every second maximize; set here and again
        /// each time a resize begins.
        /// </summary>
        Rectangle _savedBoundsRectangle;

        private System.ComponentModel.IContainer components = null;
        private DateTimePicker _dateTimePickerBirthDay;
        private Button _buttonDelete;
        private ComboBox _comboBoxGender;
        private Label _labelLastName;
        private Button _buttonAdd;
        private Label _labelFirstName;
        private Label _labelGender;
        private Label _labelBirthDay;
        private TextBox _textBoxFirstName;
        private TextBox _textBoxLastName;
        private Label _labelCustomPatientID;
        private TextBox _textBoxCustomPatientID;
        private TextBox _textBoxHouseNumber;
        private TextBox _textBoxZipCode;
        private TextBox _textBoxPlace;
        private TextBox _textBoxStreet;
        private TextBox _textBoxWeight;
        private TextBox _textBoxHeight;
        private Label _labelAdressPlace;
        private Label _labelAdressStreet;
        private Label _labelWeight;
        private Label _labelHeight;
        private CheckBox _checkBoxExport;

        public NewClient(ClientModule parentModule)
        {
            // Must run first, because every control assigned below is created there.
            InitializeComponent();
            
            _buttonDelete.Text = Program.Resource.GetString("S_NewPatient_buttonDelete_Text", Program.Culture);
            _labelLastName.Text = Program.Resource.GetString("S_NewPatient_labelLastName_Text", Program.Culture);
            _buttonAdd.Text = Program.Resource.GetString("S_NewPatient_buttonAdd_Text", Program.Culture);
            _labelFirstName.Text = Program.Resource.GetString("S_NewPatient_labelFirstName_Text", Program.Culture);
            _labelGender.Text = Program.Resource.GetString("S_NewPatient_labelGender_Text", Program.Culture);
            _labelBirthDay.Text = Program.Resource.GetString("S_NewPatient_labelBirthday_Text", Program.Culture);
            _labelCustomPatientID.Text = Program.Resource.GetString("S_NewPatient_labelCustomPatientID_Text", Program.Culture);
            _labelAdressPlace.Text = Program.Resource.GetString("S_NewPatient_labelAdressPlace_Text", Program.Culture);
            _labelAdressStreet.Text = Program.Resource.GetString("S_NewPatient_labelAdressStreet_Text", Program.Culture);
            // The unit from Program is appended in brackets because the entry is typed in that
            // unit and converted back in buttonAdd_Click.
            _labelWeight.Text = Program.Resource.GetString("S_NewPatient_labelWeight_Text", Program.Culture) + " [" + Program.WeightUnit + "]";
            _labelHeight.Text = Program.Resource.GetString("S_NewPatient_labelHeight_Text", Program.Culture) + " [" + Program.HeightUnit + "]";
            _checkBoxExport.Text = Program.Resource.GetString("S_ClientModule_labelExport_Text", Program.Culture);
            Text = Program.Resource.GetString("S_NewPatient_Text", Program.Culture);


            this.Bounds = Properties.Settings.Default.CM_NPBounds;
            // Manual start position is required, otherwise the Location restored from settings
            // would be replaced by the default placement.
            StartPosition = FormStartPosition.Manual;
            Location = Properties.Settings.Default.CM_NPLocation;
            // Seeds the saved bounds so the second maximize toggle has a size even if no resize
            // has begun yet.
            _savedBoundsRectangle = Properties.Settings.Default.CM_NPBounds;
            _parentModule = parentModule;

            MaximizeBox = false;
            MinimizeBox = false;

            // Item order matters: each index equals a Genders value, and buttonAdd_Click stores
            // the index as a digit string that GenderAsString parses.
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture));

            // Index 0 is the no-gender entry, which buttonAdd_Click refuses, so the user has to
            // choose explicitly.
            _comboBoxGender.SelectedIndex = 0;

            // Export can only be toggled when the subscription license is valid and exchange is
            // possible. The initial check comes from the auto-export setting, gated by the license
            // alone.
            _checkBoxExport.Enabled = Program.License.IsServiceSubscriptionLicenseValid && Program.clientsDb_IsExchangePossible();
            _checkBoxExport.Checked = Properties.Settings.Default.ClientsDb_AutomaticExport && Program.License.IsServiceSubscriptionLicenseValid;

            // Set global form font:
            Font = Program.StandardFont;
            // Every control is a direct child of the form (see InitializeComponent), so this one
            // loop reaches all of them.
            foreach (Control ctrl in Controls)
            {
                ctrl.Font = Program.StandardFont;
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Each check below that aborts resets the cursor before returning, so the wait cursor
            // does not stick.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // A height entry of nine or more characters, such as "123456789", is refused before
            // any parsing.
            if ((_textBoxHeight.Text != "") && (_textBoxHeight.Text.Length >= 9))
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Height);
                return;
            }
            if (_comboBoxGender.SelectedIndex == 0)
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Resource.S_NewPatient_NoGender);
                return;
            }
            try
            {
                if (_textBoxWeight.Text != "" && (_textBoxWeight.Text.Length >= 9 || Program.ReconvertKilogramm(Convert.ToDouble(_textBoxWeight.Text)) > 125.0))
                {
                    NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Weight);
                    if (_textBoxWeight.Text.Length >= 9)
                    {
                        Cursor = System.Windows.Forms.Cursors.Default;
                        return;
                    }
                }
            }
            catch (Exception )
            {
            }
            // Same nine-character limit as height, applied to the zip code text.
            if (_textBoxZipCode.Text != "" && _textBoxZipCode.Text.Length >= 9)
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Zip);
                return;
            }

            float floatWeightValue = 0;
            float floatHeightValue = 0;
            int floatZipValue = 0;

            // These results only reject non-empty text that does not parse. Empty boxes pass here
            // and become 0 further down.
            bool done_height = float.TryParse(_textBoxHeight.Text, out floatHeightValue);
            bool done_weight = float.TryParse(_textBoxWeight.Text, out floatWeightValue);
            bool done_zip = int.TryParse(_textBoxZipCode.Text, out floatZipValue);
      
            if (!done_height && _textBoxHeight.Text != "")
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Program.Resource.GetString("S_NewPatient_Height_Warning", Program.Culture));
                return;
            }

            if (!done_weight && _textBoxWeight.Text != "")
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Program.Resource.GetString("S_NewPatient_Weight_Warning", Program.Culture));
                return;
            }

            if (!done_zip && _textBoxZipCode.Text != "")
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                NotifyForm.Show(Program.Resource.GetString("S_NewPatient_ZipCode_Warning", Program.Culture));
                return;
            }

            // ID -1 marks a client not yet stored. This constructor also picks a default export
            // flag, which is overwritten a few lines below.
            Client newClient = new Client(-1);
            newClient.LastName = _textBoxLastName.Text;
            newClient.FirstName = _textBoxFirstName.Text;
            // Stores "1", "2" or "3"; the GenderAsString setter maps these digits to Male, Female
            // or Diverse.
            newClient.GenderAsString = _comboBoxGender.SelectedIndex.ToString();
            // The date travels as a short date string that the setter parses again, so the time of
            // day is dropped.
            newClient.BirthDayAsString = _dateTimePickerBirthDay.Value.ToShortDateString();
            newClient.CustomClientID = _textBoxCustomPatientID.Text;
            newClient.Street = _textBoxStreet.Text;
            newClient.Housenumber = _textBoxHouseNumber.Text;
            newClient.ZipCode = _textBoxZipCode.Text;
            newClient.City = _textBoxPlace.Text;
            newClient.IsExportable = _checkBoxExport.Checked;

            try
            {
                // Height is converted back from the display unit and stored as an integer in
                // tenths. For example, a converted 175.36 gives 1753.6, which rounds to 1754. An
                // empty box makes float.Parse throw, and the height becomes 0.
                newClient.Height = (int)Math.Round(Program.ReconvertHeight(float.Parse(_textBoxHeight.Text)) * 10);
            }
            catch (Exception )
            {
                newClient.Height = 0;
            }
            try
            {
                // Weight follows the same tenths scheme. A converted 72.45 kg gives 724.5, which
                // Math.Round rounds to the even 724.
                newClient.Weight = (int)Math.Round(Program.ReconvertKilogramm(float.Parse(_textBoxWeight.Text)) * 10);
            }
            catch (Exception)
            {
                newClient.Weight = 0;
            }

            _parentModule.CreateNewClient(newClient, true);
            Cursor = System.Windows.Forms.Cursors.Default;
            // Closing raises FormClosing, which saves this dialog's bounds.
            this.Close();
        }

        /// <summary>
        /// Wired to _buttonDelete, which is also the form's CancelButton, so Escape closes the
        /// dialog without saving the client.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void NewPatient_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the form is not in Normal state, RestoreBounds supplies the normal-state
            // rectangle, so a maximized size is never stored.
            Properties.Settings.Default.CM_NPBounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            Properties.Settings.Default.CM_NPStartPosition = this.StartPosition;
            Properties.Settings.Default.CM_NPLocation = this.WindowState == FormWindowState.Normal ? this.Location : this.RestoreBounds.Location;
            // Persisting here lets the next instance of the dialog open where this one closed.
            Properties.Settings.Default.Save();
        }

        private void NewPatient_Resize(object sender, EventArgs e)
        {
            // Maximizing is intercepted and the form goes straight back to Normal, alternating
            // between two sizes. The first time, the form moves to the origin at 90% of the
            // current client area; for example, 1000x700 becomes 900x630. The next time, it
            // returns to _savedBoundsRectangle.
            if (WindowState == FormWindowState.Maximized)
            {
                if (!_windowMaximized)
                {
                    Bounds = new Rectangle(0, 0, (int)(ClientRectangle.Size.Width * 0.9f), (int)(ClientRectangle.Size.Height * 0.9f));
                    _windowMaximized = !_windowMaximized;

                    WindowState = FormWindowState.Normal;
                }
                else
                {
                    Bounds = _savedBoundsRectangle;
                    _windowMaximized = !_windowMaximized;
                    WindowState = FormWindowState.Normal;
                }
            }
        }

        private void NewPatient_ResizeBegin(object sender, EventArgs e)
        {
           // ResizeBegin fires when the user starts moving or resizing, so this keeps the bounds
           // from before the drag.
           _savedBoundsRectangle = this.Bounds;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires the Add and Cancel clicks, FormClosing, ResizeBegin and
        /// Resize, and makes Enter trigger Add through AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewClient));
            this._dateTimePickerBirthDay = new System.Windows.Forms.DateTimePicker();
            this._buttonDelete = new System.Windows.Forms.Button();
            this._comboBoxGender = new System.Windows.Forms.ComboBox();
            this._labelLastName = new System.Windows.Forms.Label();
            this._buttonAdd = new System.Windows.Forms.Button();
            this._labelFirstName = new System.Windows.Forms.Label();
            this._labelGender = new System.Windows.Forms.Label();
            this._labelBirthDay = new System.Windows.Forms.Label();
            this._textBoxFirstName = new System.Windows.Forms.TextBox();
            this._textBoxLastName = new System.Windows.Forms.TextBox();
            this._labelCustomPatientID = new System.Windows.Forms.Label();
            this._textBoxCustomPatientID = new System.Windows.Forms.TextBox();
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
            this._checkBoxExport = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _dateTimePickerBirthDay
            // 
            this._dateTimePickerBirthDay.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._dateTimePickerBirthDay, "_dateTimePickerBirthDay");
            this._dateTimePickerBirthDay.Name = "_dateTimePickerBirthDay";
            this._dateTimePickerBirthDay.Value = new System.DateTime(2010, 8, 17, 0, 0, 0, 0);
            // 
            // _buttonDelete
            // 
            this._buttonDelete.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._buttonDelete, "_buttonDelete");
            this._buttonDelete.Name = "_buttonDelete";
            this._buttonDelete.UseVisualStyleBackColor = true;
            this._buttonDelete.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // _comboBoxGender
            // 
            this._comboBoxGender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxGender.FormattingEnabled = true;
            resources.ApplyResources(this._comboBoxGender, "_comboBoxGender");
            this._comboBoxGender.Name = "_comboBoxGender";
            // 
            // _labelLastName
            // 
            resources.ApplyResources(this._labelLastName, "_labelLastName");
            this._labelLastName.Name = "_labelLastName";
            // 
            // _buttonAdd
            // 
            resources.ApplyResources(this._buttonAdd, "_buttonAdd");
            this._buttonAdd.Name = "_buttonAdd";
            this._buttonAdd.UseVisualStyleBackColor = true;
            this._buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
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
            // _labelCustomPatientID
            // 
            resources.ApplyResources(this._labelCustomPatientID, "_labelCustomPatientID");
            this._labelCustomPatientID.Name = "_labelCustomPatientID";
            // 
            // _textBoxCustomPatientID
            // 
            resources.ApplyResources(this._textBoxCustomPatientID, "_textBoxCustomPatientID");
            this._textBoxCustomPatientID.Name = "_textBoxCustomPatientID";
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
            // _checkBoxExport
            // 
            resources.ApplyResources(this._checkBoxExport, "_checkBoxExport");
            this._checkBoxExport.Name = "_checkBoxExport";
            this._checkBoxExport.UseVisualStyleBackColor = true;
            // 
            // NewClient
            // 
            this.AcceptButton = this._buttonAdd;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._buttonDelete;
            this.Controls.Add(this._checkBoxExport);
            this.Controls.Add(this._textBoxHouseNumber);
            this.Controls.Add(this._textBoxZipCode);
            this.Controls.Add(this._textBoxPlace);
            this.Controls.Add(this._textBoxStreet);
            this.Controls.Add(this._textBoxWeight);
            this.Controls.Add(this._textBoxHeight);
            this.Controls.Add(this._labelAdressPlace);
            this.Controls.Add(this._labelAdressStreet);
            this.Controls.Add(this._labelWeight);
            this.Controls.Add(this._labelHeight);
            this.Controls.Add(this._textBoxCustomPatientID);
            this.Controls.Add(this._labelCustomPatientID);
            this.Controls.Add(this._dateTimePickerBirthDay);
            this.Controls.Add(this._buttonDelete);
            this.Controls.Add(this._comboBoxGender);
            this.Controls.Add(this._labelLastName);
            this.Controls.Add(this._buttonAdd);
            this.Controls.Add(this._labelFirstName);
            this.Controls.Add(this._labelGender);
            this.Controls.Add(this._labelBirthDay);
            this.Controls.Add(this._textBoxFirstName);
            this.Controls.Add(this._textBoxLastName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "NewClient";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewPatient_FormClosing);
            this.ResizeBegin += new System.EventHandler(this.NewPatient_ResizeBegin);
            this.Resize += new System.EventHandler(this.NewPatient_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
    /// <summary>
    /// Holds one client's record. It derives from EventArgs, so it can be passed directly as event
    /// data.
    /// </summary>
    public class Client: EventArgs
    {

        /// <summary>
        /// The numeric values go into the GENDER column through GenderAsNumber and match the order
        /// of the dialog's combo box items.
        /// </summary>
        public enum Genders
        {
            None = 0,
            Male = 1,
            Female = 2,
            Diverse = 3
        }
        #region private variables

        private int _id;
        private String _lastName;
        private String _firstName;
        private Genders _gender;
        public Genders Gender
        {
            get { return _gender; }
            set { _gender = value; }
        }
        public String GenderAsString
        {
            get
            {
                switch (_gender)
                {
                    case Genders.Male:
                        return Resource.S_ClientModule_Gender1;
                    case Genders.Female:
                        return Resource.S_ClientModule_Gender2;
                    case Genders.Diverse:
                        return Resource.S_ClientModule_Gender3;
                    default:
                        return Resource.S_ClientModule_Gender0;
                }
            }
            // Accepts the localized label, a single letter or a digit, compared exactly and
            // case-sensitively; "M", null or anything else yields None.
            set
            {
                if (value == Resource.S_ClientModule_Gender1 || value == "m" || value == "1")
                    Gender = Genders.Male;
                else if (value == Resource.S_ClientModule_Gender2 || value == "w" || value == "2")
                    Gender = Genders.Female;
                else if (value == Resource.S_ClientModule_Gender3 || value == "d" || value == "3")
                    Gender = Genders.Diverse;
                else 
                    Gender = Genders.None;
            }
        }
        public int GenderAsNumber
        {
            get { return (int)_gender; }
        }

        private DateTime _birthDay;
        private double _weight;
        private double _height;
        private float _sensitivity;
        #endregion

        #region public interfaces
        public int ID
        {
            get { return _id;}
            set { _id = value; }
        }
        public String LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }
        public String FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }
        public DateTime BirthDay
        {
            get { return _birthDay; }
            set { _birthDay = value; }
        }
        public String BirthDayAsString
        {
            get { return _birthDay.ToShortDateString(); }
            // Parsed with DateTime.Parse under the current culture. A format error is rethrown as
            // a FormatException whose message has a prefix and the original text appended.
            set
            {
                try
                {
                    _birthDay = DateTime.Parse(value);
                }
                catch (FormatException ex)
                {
                    throw new FormatException("Fehler: Falsches Datumsformat!\n" + ex.Message);
                }
            }
        }
        public double Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Serialises the load-on-first-read in the Sensitivity getter against writes from other
        /// threads.
        /// </summary>
        readonly object sensitivityLocker = new object();
        public float Sensitivity
        {
            get
            {
                lock (sensitivityLocker)
                {
                    // Zero or less counts as not loaded, so setting a value of zero or below
                    // causes a reload from the client table on the next read.
                    if (_sensitivity <= 0)//Should only happen the first time
                    {
                        DBManager db = DBManager.getClients(new[] { "CLIENTID", "SENSITIVITY" },
                            string.Format("CLIENTID={0}", ID));
                        if (db.Data.Rows.Count > 0 && db.Data.Rows[0]["SENSITIVITY"].ToString() != "")
                        {
                            // This unboxing cast only works if the column holds a boxed float.
                            _sensitivity = (float)db.Data.Rows[0]["SENSITIVITY"];
                        }
                        else
                        {
                            // A missing row or an empty value falls back to 24.
                            _sensitivity = 24f;//Default
                        }
                    }
                    return _sensitivity;
                }
            }
            set
            {
                lock (sensitivityLocker)
                {
                    _sensitivity = value;

                }
            }
        }
        public String CustomClientID { get; set; }
        public String Street { get; set; }
        public String Housenumber {set;get;}
        public String ZipCode { get; set; }
        public String City { get; set; }
        public int DbPisID { get; set; }
        public bool IsExportable { get; set; }
        #endregion

        //create a new client with the given ID
        public Client(int id)
        {
            this._id = id;

            // New clients start as exportable only when auto-export is enabled and the
            // subscription license is valid.
            IsExportable = Properties.Settings.Default.ClientsDb_AutomaticExport && Program.License.IsServiceSubscriptionLicenseValid;
        }
        //create a client from a dataRow of a dgv
        public Client(DataRowView row): this(row.Row) {}

        /// <summary>
        /// Expects the columns CLIENTID, FIRSTNAME, LASTNAME, BIRTHDAY, GENDER, WEIGHT, HEIGHT and
        /// SENSITIVITY; DBPISID and DBPISVISIBLE are optional. Address fields and CustomClientID
        /// are not read and stay null.
        /// </summary>
        public Client(DataRow row)
        {
            this._id = int.Parse(row["CLIENTID"].ToString());
            FirstName = row["FIRSTNAME"].ToString();
            LastName = row["LASTNAME"].ToString();
            // Uses the property setters, so date parsing and gender mapping apply; a bad date
            // makes this constructor throw a FormatException.
            BirthDayAsString = row["BIRTHDAY"].ToString();
            GenderAsString = row["GENDER"].ToString();
            if (!string.IsNullOrEmpty(row["WEIGHT"].ToString()))
            {
                // Reverses the tenths storage: 724 becomes 72.4, which rounds to 72, so fractional
                // units are lost on reload.
                Weight = Math.Round(float.Parse(row["WEIGHT"].ToString()) / 10);
            }
            if (!string.IsNullOrEmpty(row["HEIGHT"].ToString()))
            {
                Height = Math.Round(float.Parse(row["HEIGHT"].ToString()) / 10);
            }
            lock (sensitivityLocker)
            {
                // Same default of 24 as the lazy getter; a non-empty value must be a boxed float
                // to pass the cast.
                _sensitivity = (row["SENSITIVITY"].ToString() != "" ? (float)row["SENSITIVITY"] : 24f);
              
            }
            // DBNull gives -1; if the column is missing, DbPisID stays 0.
            if (row.Table.Columns.Contains("DBPISID"))
                DbPisID = (row["DBPISID"] is DBNull) ? -1 : Convert.ToInt32(row["DBPISID"]);
            // This constructor does not chain to Client(int), so IsExportable stays false when the
            // column is missing.
            if (row.Table.Columns.Contains("DBPISVISIBLE"))
                IsExportable = !(row["DBPISVISIBLE"] is DBNull) && Convert.ToBoolean(row["DBPISVISIBLE"]);
        }

        /// <summary>
        /// The grid row must be bound to a DataRowView, or the cast throws.
        /// </summary>
        public Client(DataGridViewRow row) : this((System.Data.DataRowView)row.DataBoundItem) {}

        public Dictionary<string, string> AsDictionary()
        {
            // Keys match the client table columns. GENDER is written as a number, and ID, HEIGHT
            // and WEIGHT are formatted with the current culture.
            return new Dictionary<string, string>
                {
                    {"CLIENTID", ID.ToString()},
                    {"LASTNAME", LastName},
                    {"FIRSTNAME", FirstName},
                    {"GENDER", GenderAsNumber.ToString()},
                    {"BIRTHDAY", BirthDayAsString},
                    {"CUSTOMPATIENTID", CustomClientID},
                    {"STREET", Street},
                    {"HOUSENUMBER", Housenumber},
                    {"ZIPCODE", ZipCode},
                    {"CITY", City},
                    {"HEIGHT", Height.ToString()},
                    {"WEIGHT", Weight.ToString()},
                    {"DBPISID", DbPisID.ToString()},
                    {"DBPISVISIBLE", IsExportable.ToString() }
                };
        }

        /// <summary>
        /// Saves the therapy options of a game for this client
        /// </summary>
        /// <param name="gameOptions"></param>
        public void saveGameOptions(System.Xml.Linq.XElement gameOptions)
        {
            // A null element means there is nothing to store.
            if (gameOptions == null)
            {
                return;
            }
            DBManager db = null;
            // On failure the query is retried once after a three-second pause; if the retry also
            // throws, the exception propagates. Inside the catch, db is still null because the
            // assignment never completed, so the first trace line is always written.
            try
            {
                 db = DBManager.getClients(new[] { "CLIENTID", "THERAPYOPTIONS" },
                                                           String.Format("CLIENTID='{0}'", ID));
            }
            catch
            {
                if (db == null)
                {
                    Trace.WriteLine(String.Format("{0}: Client.saveGameOptions 101 : {1}", DateTime.Now, "db == null" ));
                }
                System.Threading.Thread.Sleep(3000);
                Trace.WriteLine(String.Format("{0}: Client.saveGameOptions 109", DateTime.Now));
                db = DBManager.getClients(new[] { "CLIENTID", "THERAPYOPTIONS" },
                                                           String.Format("CLIENTID='{0}'", ID));
            }
            // Requires a row for this ID; an empty result throws here.
            String clientGameOptionsString = db.Data.Rows[0]["THERAPYOPTIONS"].ToString();
            System.Xml.Linq.XElement clientGameOptions;
            try
            {
                // Empty or unparsable XML is replaced by a fresh TherapyOptions root, so its old
                // content is lost when the save completes.
                clientGameOptions = System.Xml.Linq.XElement.Parse(clientGameOptionsString);
            }
            catch
            {
                clientGameOptions = new System.Xml.Linq.XElement("TherapyOptions"); ;
            }
            // Removes the first child element that has the same name before the new one is added.
            // Saving a new GameA element therefore replaces the previous GameA entry.
            System.Xml.Linq.XElement element = clientGameOptions.Element(gameOptions.Name);
            if (element != null)
            {
                element.Remove();
            }
            clientGameOptions.Add(gameOptions);
            // The whole options document is written back as a string and stored with UpdateDB.
            db.Data.Rows[0]["THERAPYOPTIONS"] = clientGameOptions.ToString();
            db.UpdateDB();
        }
        public System.Xml.Linq.XElement getGameOptions(String gameShortName)
        {
            // Unlike saveGameOptions, this query is not retried, and an empty result throws at
            // Rows[0].
            DBManager db = DBManager.getClients(new[] { "CLIENTID", "THERAPYOPTIONS" },
                                                           String.Format("CLIENTID='{0}'", ID));
            String clientGameOptionsString = db.Data.Rows[0]["THERAPYOPTIONS"].ToString();
            System.Xml.Linq.XElement clientGameOptions;
            try
            {
                clientGameOptions = System.Xml.Linq.XElement.Parse(clientGameOptionsString);
            }
            catch
            {
                clientGameOptions = new System.Xml.Linq.XElement("TherapyOptions"); ;
            }
            // Returns null when no child element has that name, including when the stored XML
            // could not be parsed.
            return clientGameOptions.Element(gameShortName);

        }
        #region Overrides
        public override int GetHashCode()
        {
            // Combines the first name, last name and birth date, and throws a
            // NullReferenceException if either name is null, as for a client built with
            // Client(int) whose names were never set.
            return this._firstName.GetHashCode() + (this._lastName.GetHashCode() + this._birthDay.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // A non-Client argument falls back to the base Equals, which compares references.
            if (!(obj is Client))
                return base.Equals(obj);
            return (this == ((Client)obj));
        }

        public static bool operator == (Client left, Client right)
        {
            // Nulls are replaced by blank Client(-1) instances, so null == null is true. A null
            // also equals a client with ID -1, null names, the default birth date and gender None.
            Client leftERR = left ?? new Client(-1);
            Client rightERR = right ?? new Client(-1);
            // Birth dates are compared as short date strings, so times within the same day count
            // as equal.
            return
                leftERR.ID == rightERR.ID &&
                leftERR.BirthDayAsString == rightERR.BirthDayAsString &&
                leftERR.FirstName == rightERR.FirstName &&
                leftERR.Gender == rightERR.Gender &&
                leftERR.LastName == rightERR.LastName;
        }

        public static bool operator != (Client a, Client b)
        {
            return !(a == b);
        }

        public override String ToString()
        {
            return String.Format("{0} {1} {2}", FirstName, LastName, BirthDayAsString);
        }

        internal void setNextFreeID()
        {
            // Replaces the current ID with the next free ID supplied by the main window's client
            // module.
            _id = Program.MainWnd.ClientModule.getFreeID();
        }
        #endregion
    }
}
