/*
 * Shows a dialog for editing an existing patient record that belongs to a ClientModule. The
 * constructor translates the labels, restores the saved window bounds and fills the controls from
 * a dictionary keyed by upper-case field names. On accept, buttonUpdate_Click checks the height,
 * weight and zip entries, builds a dictionary with the same keys, and hands it to the parent
 * module together with the stored row index. Closing the form writes its size and position back to
 * the settings. The Resize handler catches maximizing and switches instead between a 90% size and
 * the saved bounds.
 */
namespace NormeZo
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Drawing;

  public class ChangedPatient : System.Windows.Forms.Form
  {
    /// <summary>
    /// Receives the edited data in buttonUpdate_Click and also provides the MDI parent for this
    /// form.
    /// </summary>
    private NormeZo.ClientModule _parentModule;

    /// <summary>
    /// Stored unchanged from the constructor and returned through setSelectedIndex just before
    /// patientUpdated.
    /// </summary>
    private int _selectedIndex = 0;

    /// <summary>
    /// Flips each time the Resize handler catches a maximize, so the next maximize takes the other
    /// branch.
    /// </summary>
    private bool _windowMaximized = false;
    /// <summary>
    /// Bounds restored on every second caught maximize; starts from the saved setting and is
    /// refreshed at each ResizeBegin.
    /// </summary>
    private Rectangle _savedBoundsRectangle;

    private System.ComponentModel.IContainer components = null;
    private TextBox _textBoxCustomPatientID;
    private Label _labelCustomPatientID;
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

    public ChangedPatient(ClientModule parentModule, Dictionary<string, string> formerPatientData, int selectedIndex)
    {
      this.InitializeComponent();
      this._labelCustomPatientID.Text = Program.Resource.GetString("S_ChangedPatient_labelCustomPatientID_Text", Program.Culture);
      this._buttonDelete.Text = Program.Resource.GetString("S_ChangedPatient_buttonDelete_Text", Program.Culture);
      this._labelLastName.Text = Program.Resource.GetString("S_ChangedPatient_labelLastName_Text", Program.Culture);
      this._buttonAdd.Text = Program.Resource.GetString("S_ChangedPatient_buttonAdd_Text", Program.Culture);
      this._labelFirstName.Text = Program.Resource.GetString("S_ChangedPatient_labelFirstName_Text", Program.Culture);
      this._labelGender.Text = Program.Resource.GetString("S_ChangedPatient_labelGender_Text", Program.Culture);
      this._labelBirthDay.Text = Program.Resource.GetString("S_ChangedPatient_labelBirthDay_Text", Program.Culture);
      this._labelAdressPlace.Text = Program.Resource.GetString("S_ChangedPatient_labelAdressPlace_Text", Program.Culture);
      this._labelAdressStreet.Text = Program.Resource.GetString("S_ChangedPatient_labelAdressStreet_Text", Program.Culture);

      // Appends the current unit in brackets, because the entered numbers are read in that unit
      // and converted on save.
      _labelWeight.Text = Program.Resource.GetString("S_ChangedPatient_labelWeight_Text", Program.Culture) + " [" + Program.WeightUnit + "]";
      _labelHeight.Text = Program.Resource.GetString("S_ChangedPatient_labelHeight_Text", Program.Culture) + " [" + Program.HeightUnit + "]";

      this._checkBoxExport.Text = Program.Resource.GetString("S_ClientModule_labelExport_Text", Program.Culture);

      this.Text = Program.Resource.GetString("S_ChangedPatient_Text", Program.Culture);
      // Items are added in a fixed order, so indexes 0 to 3 match the GENDER value, which is
      // stored as SelectedIndex.
      this._comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture));
      this._comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture));
      this._comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture));
      this._comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture));

      this.Bounds = Properties.Settings.Default.CM_CPBounds;
      // Manual start position makes the form keep the Location restored from settings instead of
      // letting Windows choose one.
      this.StartPosition = FormStartPosition.Manual;
      this.Location = Properties.Settings.Default.CM_CPLocation;
      _savedBoundsRectangle = Properties.Settings.Default.CM_CPBounds;
      this._parentModule = parentModule;
      this.MdiParent = parentModule.MdiParent;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this._selectedIndex = selectedIndex;
      // Must run after the gender items exist, otherwise setting SelectedIndex for GENDER would
      // throw ArgumentOutOfRangeException.
      this.fillControlsWithClientData(formerPatientData);

      // Computed after filling, so a record already marked visible shows a locked, ticked box;
      // only unticked records under a valid subscription can be ticked.
      _checkBoxExport.Enabled = !_checkBoxExport.Checked && Program.License.IsServiceSubscriptionLicenseValid;
    }

    /// <summary>
    /// Unknown keys are ignored and missing keys leave the designer defaults. A GENDER outside 0 to
    /// 3, a non-numeric GENDER or an unparsable BIRTHDAY throws here, inside the constructor.
    /// </summary>
    private void fillControlsWithClientData(Dictionary<string, string> data)
    {
      foreach (KeyValuePair<string, string> dict in data)
      {
        switch (dict.Key)
        {
          case "FIRSTNAME":
            _textBoxFirstName.Text = dict.Value;
            break;
          case "LASTNAME":
            _textBoxLastName.Text = dict.Value;
            break;
          case "GENDER":
            _comboBoxGender.SelectedIndex = Convert.ToInt32(dict.Value);
            break;
          case "BIRTHDAY":
            _dateTimePickerBirthDay.Value = DateTime.Parse(dict.Value);
            break;
          case "CUSTOMPATIENTID":
            _textBoxCustomPatientID.Text = dict.Value;
            break;
          case "STREET":
            _textBoxStreet.Text = dict.Value;
            break;
          case "HOUSENUMBER":
            _textBoxHouseNumber.Text = dict.Value;
            break;
          case "ZIPCODE":
            _textBoxZipCode.Text = dict.Value;
            break;
          case "CITY":
            _textBoxPlace.Text = dict.Value;
            break;
          case "HEIGHT":
            _textBoxHeight.Text = dict.Value;
            break;
          case "WEIGHT":
            _textBoxWeight.Text = dict.Value;
            break;
          case "DBPISVISIBLE":
            _checkBoxExport.Checked = Convert.ToBoolean(dict.Value);
            break;
        }
      }
    }

    private void buttonUpdate_Click(object o, EventArgs e)
    {
      // Every early return below resets the cursor before showing its warning, so the form never
      // stays in the wait state.
      this.Cursor = Cursors.WaitCursor;

      // Test for larger/smaller input
      if (_textBoxHeight.Text.Length >= 9)
      {
        Cursor = Cursors.Default;
        NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Height);
        return;
      }
      double weightValue;
      // Parsed as double here but as float below. Nine or more characters, or a value above 125
      // after ReconvertKilogramm, shows the weight warning for the active unit system. Only the
      // length case stops the save; an over-limit value just warns and goes on.
      if (_textBoxWeight.Text.Length >= 9 || (double.TryParse(_textBoxWeight.Text, out weightValue) && Program.ReconvertKilogramm(weightValue) > 125))
      {
        switch (Program.UnitSystem)
        {
          case Program.UnitSystemType.Metric:
            NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Weight);
            break;
          case Program.UnitSystemType.Anglo:
            NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_WeightAnglo);
            break;
        }

        if (_textBoxWeight.Text.Length >= 9)
        {
          Cursor = Cursors.Default;
          return;
        }
      }
      if (_textBoxZipCode.Text.Length >= 9)
      {
        Cursor = Cursors.Default;
        NotifyForm.Show(Resource.S_NewPatient_TooLongIntWarning_Zip);
        return;
      }

      // Test for right input
      float height = 0, weight = 0;
      int zip = 0;

      // An empty box fails to parse but is accepted and leaves the value at 0; only non-empty text
      // that does not parse is rejected.
      bool heightParsed = float.TryParse(_textBoxHeight.Text, out height);
      bool weightParsed = float.TryParse(_textBoxWeight.Text, out weight);
      bool zipParsed = int.TryParse(_textBoxZipCode.Text, out zip);

      if (!heightParsed && (_textBoxHeight.Text != ""))
      {
        Cursor = Cursors.Default;
        NotifyForm.Show(Program.Resource.GetString("S_NewPatient_Height_Warning", Program.Culture));
        return;
      }
      if (!weightParsed && (_textBoxWeight.Text != ""))
      {
        Cursor = Cursors.Default;
        NotifyForm.Show(Program.Resource.GetString("S_NewPatient_Weight_Warning", Program.Culture));
        return;
      }
      if (!zipParsed && (_textBoxZipCode.Text != ""))
      {
        Cursor = Cursors.Default;
        NotifyForm.Show(Program.Resource.GetString("S_NewPatient_ZipCode_Warning", Program.Culture));
        return;
      }

      // Uses the same keys that fillControlsWithClientData reads, so the parent can reopen the
      // dialog with this dictionary. BIRTHDAY is a short date string in the current culture, which
      // DateTime.Parse reads back.
      Dictionary<string, string> dict = new Dictionary<string, string>();
      dict.Add("LASTNAME", _textBoxLastName.Text);
      dict.Add("FIRSTNAME", _textBoxFirstName.Text);
      dict.Add("GENDER", _comboBoxGender.SelectedIndex.ToString());
      dict.Add("BIRTHDAY", _dateTimePickerBirthDay.Value.ToShortDateString());
      dict.Add("CUSTOMPATIENTID", _textBoxCustomPatientID.Text);
      dict.Add("STREET", _textBoxStreet.Text);
      dict.Add("HOUSENUMBER", _textBoxHouseNumber.Text);
      dict.Add("ZIPCODE", _textBoxZipCode.Text);
      dict.Add("CITY", _textBoxPlace.Text);
      // The entry is scaled by 10 before conversion: 175.5 in the box becomes 1755 passed to
      // ReconvertHeight, and an empty box yields the conversion of 0. WEIGHT below follows the
      // same pattern.
      dict.Add("HEIGHT", (Program.ReconvertHeight(height * 10)).ToString());
      dict.Add("WEIGHT", (Program.ReconvertKilogramm(weight * 10)).ToString());
      dict.Add("DBPISVISIBLE", _checkBoxExport.Checked.ToString());

      // Sets the index first, so patientUpdated applies the data to the row this dialog was opened
      // for.
      this._parentModule.setSelectedIndex(this._selectedIndex);

      this._parentModule.patientUpdated(dict);

      this.Cursor = Cursors.Default;

      this.Close();
    }

    private void buttonCancel_Click(object o, EventArgs e)
    {
      this.Close();
    }

    private void ChangedPatient_FormClosing(object sender, FormClosingEventArgs e)
    {
      // When the form is not in Normal state, RestoreBounds keeps the saved size at the normal
      // size rather than the maximized one.
      Properties.Settings.Default.CM_CPBounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
      Properties.Settings.Default.CM_CPStartPosition = this.StartPosition;
      Properties.Settings.Default.CM_CPLocation = this.WindowState == FormWindowState.Normal ? this.Location : this.RestoreBounds.Location;
      Properties.Settings.Default.Save();
    }

    private void ChangedPatient_Resize(object sender, EventArgs e)
    {
      if (this.WindowState == FormWindowState.Maximized)
      {
        if (!_windowMaximized)
        {
          // The first caught maximize places the form at the origin with 90% of its client area,
          // for example 1000x800 becomes 900x720. Resetting WindowState to Normal means the form
          // never stays maximized.
          this.Bounds = new Rectangle(0, 0, (int)(ClientRectangle.Size.Width * 0.9f), (int)(ClientRectangle.Size.Height * 0.9f));
          _windowMaximized = !_windowMaximized;
          this.WindowState = FormWindowState.Normal;
        }
        else
        {
          // The second caught maximize returns to the bounds captured at the last ResizeBegin, or
          // to the saved setting if none was captured.
          this.Bounds = _savedBoundsRectangle;
          _windowMaximized = !_windowMaximized;
          this.WindowState = FormWindowState.Normal;
        }
      }
    }

    private void ChangedPatient_ResizeBegin(object sender, EventArgs e)
    {
      // Captures the bounds before a user move or resize, so the next restoring toggle can return
      // to them.
      _savedBoundsRectangle = Bounds;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The delete button runs the cancel handler and is CancelButton, so Escape
    /// closes without saving; the add button runs buttonUpdate_Click and is AcceptButton, so Enter
    /// submits.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangedPatient));
      this._textBoxCustomPatientID = new System.Windows.Forms.TextBox();
      this._labelCustomPatientID = new System.Windows.Forms.Label();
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
      // _textBoxCustomPatientID
      // 
      resources.ApplyResources(this._textBoxCustomPatientID, "_textBoxCustomPatientID");
      this._textBoxCustomPatientID.Name = "_textBoxCustomPatientID";
      // 
      // _labelCustomPatientID
      // 
      resources.ApplyResources(this._labelCustomPatientID, "_labelCustomPatientID");
      this._labelCustomPatientID.Name = "_labelCustomPatientID";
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
      this._buttonAdd.Click += new System.EventHandler(this.buttonUpdate_Click);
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
      // ChangedPatient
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
      this.Name = "ChangedPatient";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangedPatient_FormClosing);
      this.ResizeBegin += new System.EventHandler(this.ChangedPatient_ResizeBegin);
      this.Resize += new System.EventHandler(this.ChangedPatient_Resize);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
