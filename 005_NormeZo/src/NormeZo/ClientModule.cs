/*
 * Lists clients from the clients table in a read-only grid and shows the current row's fields in
 * editors, all fed through one BindingSource so the grid position and the editors follow the same
 * row. The editor bindings never write back: an edit is taken as a dictionary by selectedData,
 * goes to a ChangedPatient dialog and comes back through patientUpdated, which writes the row,
 * saves the table and passes it on to the client database. New clients come from the NewClient
 * dialog or from outside callers through CreateNewClient; login activates the selected client for
 * the read and trainings modules. Heights and weights are stored in tenths and converted by the
 * binding handlers. ConnectWithOtherModules has to be called once the other modules exist, so that
 * a running measurement locks this form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Helper;

namespace NormeZo {
    public partial class ClientModule :Form {
        /// <summary>
        /// Loaded clients table; its Data is the source of _bsData and it is loaded again on
        /// connect.
        /// </summary>
        public DBManager _dbCommonData;
        /// <summary>
        /// Dialogs; _NewPatient is created in the constructor and again on each press of New,
        /// _ChangedPatient on each update.
        /// </summary>
        private Form _NewPatient, _ChangedPatient;
        /// <summary>
        /// Toggled by ClientModule_Resize: true while the form has the enlarged size from the first
        /// maximize, false after the saved bounds are restored.
        /// </summary>
        private bool _windowMaximized;
        /// <summary>
        /// Last bounds seen while not enlarged; ClientModule_Resize restores them on the second
        /// maximize.
        /// </summary>
        private Rectangle _savedBoundsRectangle;

        /// <summary>
        /// Exposes the grid itself, not a copy, so callers can read its rows and selection.
        /// </summary>
        public DataGridView dgvProbands {
            get {
                return _dgvProbands;
            }
        }

        /// <summary>
        /// The order matters: controls exist only after InitializeComponent, the columns exist only
        /// after the grid is bound, and the editor bindings need the BindingSource to have its
        /// data.
        /// </summary>
        public ClientModule() {
            Trace.WriteLine(string.Format("{0}: ClientModule.ctor 000", DateTime.Now));
            InitializeComponent();

            _labelAdressPlace.Text = Program.Resource.GetString("S_ClientModule_labelAdressPlace_Text", Program.Culture);
            _labelAdressStreet.Text = Program.Resource.GetString("S_ClientModule_labelAdressStreet_Text", Program.Culture);
            // The unit name from Program is appended in brackets, so the label matches the unit
            // that the height and weight bindings convert into.
            _labelWeight.Text = Program.Resource.GetString("S_ClientModule_labelWeight_Text", Program.Culture) + " [" + Program.WeightUnit + "]";
            _labelHeight.Text = Program.Resource.GetString("S_ClientModule_labelHeight_Text", Program.Culture) + " [" + Program.HeightUnit + "]";
            _buttonDelete.Text = Program.Resource.GetString("S_ClientModule_buttonDelete_Text", Program.Culture);
            _buttonUpdate.Text = Program.Resource.GetString("S_ClientModule_buttonUpdate_Text", Program.Culture);
            _buttonNew.Text = Program.Resource.GetString("S_ClientModule_buttonNew_Text", Program.Culture);
            _buttonLogout.Text = Program.Resource.GetString("S_ClientModule_buttonLogout_Text", Program.Culture);
            _buttonConnect.Text = Program.Resource.GetString("S_ClientModule_buttonConnect_Text", Program.Culture);
            _buttonLogin.Text = Program.Resource.GetString("S_ClientModule_buttonLogin_Text", Program.Culture);
            _labelLastName.Text = Program.Resource.GetString("S_ClientModule_labelLastName_Text", Program.Culture);
            _labelFirstName.Text = Program.Resource.GetString("S_ClientModule_labelFirstName_Text", Program.Culture);
            _labelGender.Text = Program.Resource.GetString("S_ClientModule_labelGender_Text", Program.Culture);
            _labelBirthDay.Text = Program.Resource.GetString("S_ClientModule_labelBirthday_Text", Program.Culture);
            _labelClientID.Text = Program.Resource.GetString("S_ChangedPatient_labelCustomPatientID_Text", Program.Culture);
            _checkBoxExport.Text = Program.Resource.GetString("S_ClientModule_labelExport_Text", Program.Culture);
            _buttonResults.Text = Resource.S_ClientModule_buttonResults_Text;
            // The results button is hidden and disabled here and nothing else in this class shows
            // it again.
            _buttonResults.Visible = false;
            _buttonResults.Enabled = false;
            _buttonFind.Text = Program.Resource.GetString("S_ClientModule_buttonFind_Text", Program.Culture);
            Text = Program.Resource.GetString("S_ClientModule_Text", Program.Culture);
            _groupBoxClient.Text = Resource.S_ClientModule_labelClient;

            // Without a network install there is nothing to connect to, so Connect starts
            // disabled.
            if(!Program.IsNetworkInstalled) {
                _buttonConnect.Enabled = false;
            }

            // The item order is the stored gender number: index 0 to 3 is what the SelectedIndex
            // binding and the grid's gender formatting map to.
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture));
            _comboBoxGender.Items.Add(Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture));

            // Manual start position is needed, or the form would ignore the saved Location and be
            // placed by Windows.
            Bounds = Properties.Settings.Default.CMBounds;
            StartPosition = FormStartPosition.Manual;
            Location = Properties.Settings.Default.CMLocation;
            _savedBoundsRectangle = Properties.Settings.Default.CMBounds;

            _dbCommonData = DBManager.getClients();

            // The grid is bound to the BindingSource and not to the table, so grid selection moves
            // the same position the editor bindings read.
            _bsData.DataSource = _dbCommonData.Data;
            _dgvProbands.DataSource = _bsData;
            // Columns exist only once the grid is bound, so the arrangement has to come after the
            // DataSource line.
            arrangeColumns();
            // Mono binds the grid again when its handle is created (first shown) and makes its columns anew,
            // in the table's order and all shown; they are arranged again then.
            _dgvProbands.DataBindingComplete += (s, e) => { if(_dgvProbands.Columns["GENDER"].Visible) arrangeColumns(); };

            // Index 0 is set before the gender binding is added and stays as the choice when there
            // is no row to show.
            _comboBoxGender.SelectedIndex = 0;

            // Every binding below uses DataSourceUpdateMode.Never, so typing into an editor
            // changes nothing in the table; the values are read only by selectedData.
            Binding bd;

            bd = new Binding("Text", _bsData, "FIRSTNAME", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxFirstName.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "LASTNAME", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxLastName.DataBindings.Add(bd);

            // The stored gender is turned into a combo index by bdGender_Format; "-" becomes -1,
            // which shows no choice.
            bd = new Binding("SelectedIndex", _bsData, "GENDER", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            bd.Format += new ConvertEventHandler(bdGender_Format);
            bd.Parse += new ConvertEventHandler(bdGender_Parse);
            _comboBoxGender.DataBindings.Add(bd);

            // The stored birthday is parsed into a DateTime for the picker by bdBirthDay_Format.
            bd = new Binding("Value", _bsData, "BIRTHDAY", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            bd.Format += new ConvertEventHandler(bdBirthDay_Format);
            bd.Parse += new ConvertEventHandler(bdBirthDay_Parse);
            _dateTimePickerBirthDay.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "CUSTOMPATIENTID", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxCustomPatientID.DataBindings.Add(bd);

            // HEIGHT is held in tenths; bdHeight_Format divides by ten and converts to the display
            // unit.
            bd = new Binding("Text", _bsData, "HEIGHT", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            bd.Format += new ConvertEventHandler(bdHeight_Format);
            bd.Parse += new ConvertEventHandler(bdHeight_Parse);
            _textBoxHeight.DataBindings.Add(bd);

            // WEIGHT is held in tenths as well; bdWeight_Format divides by ten and converts.
            bd = new Binding("Text", _bsData, "WEIGHT", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            bd.Format += new ConvertEventHandler(bdWeight_Format);
            bd.Parse += new ConvertEventHandler(bdWeight_Parse);
            _textBoxWeight.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "STREET", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxStreet.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "HOUSENUMBER", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxHouseNumber.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "ZIPCODE", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxZipCode.DataBindings.Add(bd);

            bd = new Binding("Text", _bsData, "CITY", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _textBoxPlace.DataBindings.Add(bd);

            // The export check box shows the DBPISVISIBLE flag of the current row.
            bd = new Binding("Checked", _bsData, "DBPISVISIBLE", true);
            bd.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            _checkBoxExport.DataBindings.Add(bd);

            // Built once so that one exists from the start; NewButton_Pressed replaces it with a
            // fresh dialog each time.
            _NewPatient = new NewClient(this);
            _NewPatient.Hide();

            // Only the form's direct children get the font here (the table layout panel); nested
            // controls inherit it unless they set their own.
            Font = Program.StandardFont;
            foreach(Control c in Controls) {
                c.Font = Program.StandardFont;
            }

            Trace.WriteLine(string.Format("{0}: ClientModule.ctor 999", DateTime.Now));
        }

        /// <summary>
        /// Hides the detail columns, gives the shown headers localized text and moves columns by
        /// index, so the result depends on the column order of the clients table.
        /// </summary>
        private void arrangeColumns() {
            _dgvProbands.Columns["CLIENTID"].Visible = true;
            _dgvProbands.Columns["GENDER"].Visible = false;
            _dgvProbands.Columns["HEIGHT"].Visible = false;
            _dgvProbands.Columns["WEIGHT"].Visible = false;
            _dgvProbands.Columns["STREET"].Visible = false;
            _dgvProbands.Columns["HOUSENUMBER"].Visible = false;
            _dgvProbands.Columns["ZIPCODE"].Visible = false;
            _dgvProbands.Columns["CITY"].Visible = false;
            _dgvProbands.Columns["CITY"].Visible = false;
            _dgvProbands.Columns["DBPISID"].Visible = false;
            _dgvProbands.Columns["DBPISVISIBLE"].Visible = false;

            // The custom ID column sizes to its content instead of taking a share of the Fill
            // width.
            _dgvProbands.Columns["CUSTOMPATIENTID"].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            // The matching below upper-cases the header text and compares it with column names,
            // which works only while the header still holds the generated column name;
            // lower-casing here does not change that match.
            foreach(DataGridViewColumn dgvc in _dgvProbands.Columns) {
                switch(dgvc.DataPropertyName) {
                    case "ID":
                        dgvc.FillWeight = 30f;
                        dgvc.Resizable = DataGridViewTriState.False;
                        break;
                    case "GENDER":
                        break;
                }
                dgvc.HeaderText = dgvc.HeaderText.ToLower();
            }

            foreach(DataGridViewColumn dgvcItem in _dgvProbands.Columns) {
                // Only these six names get a localized header; any other column is hidden by the
                // default case, and GENDER stays hidden from above, which is what the
                // DataBindingComplete handler checks for.
                switch(dgvcItem.HeaderText.ToUpper()) {
                    case "CLIENTID":
                        _dgvProbands.Columns["CLIENTID"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellID", Program.Culture);
                        break;
                    case "CUSTOMPATIENTID":
                        _dgvProbands.Columns["CUSTOMPATIENTID"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellClientID", Program.Culture);
                        break;
                    case "FIRSTNAME":
                        _dgvProbands.Columns["FIRSTNAME"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellGivenName", Program.Culture);
                        break;
                    case "LASTNAME":
                        _dgvProbands.Columns["LASTNAME"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellFamilyName", Program.Culture);
                        break;
                    case "GENDER":
                        _dgvProbands.Columns["GENDER"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellGender", Program.Culture);
                        break;
                    case "BIRTHDAY":
                        _dgvProbands.Columns["BIRTHDAY"].HeaderCell.Value = Program.Resource.GetString("S_ClientModule_HeaderCellBirthday", Program.Culture);
                        break;
                    default:
                        dgvcItem.Visible = false;
                        break;
                }
            }

            // Column 0 is autosized before the moves, so the setting goes with whichever column is
            // first at this point.
            _dgvProbands.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            // Each move clones a column, inserts the clone at the target and removes the original,
            // which the insert pushed one place right: clone of 3 into 0, then RemoveAt(4), moves
            // column 3 to 0. The fourth step moves 5 to 3; the last inserts the clone of 0 at 4,
            // and removing index 0 leaves it at 3.
            DataGridViewColumn column;
            column = (DataGridViewColumn)_dgvProbands.Columns[3].Clone();
            _dgvProbands.Columns.Insert(0, column);
            _dgvProbands.Columns.RemoveAt(4);

            column = (DataGridViewColumn)_dgvProbands.Columns[3].Clone();
            _dgvProbands.Columns.Insert(1, column);
            _dgvProbands.Columns.RemoveAt(4);

            column = (DataGridViewColumn)_dgvProbands.Columns[3].Clone();
            _dgvProbands.Columns.Insert(2, column);
            _dgvProbands.Columns.RemoveAt(4);

            column = (DataGridViewColumn)_dgvProbands.Columns[5].Clone();
            _dgvProbands.Columns.Insert(3, column);
            _dgvProbands.Columns.RemoveAt(6);

            column = (DataGridViewColumn)_dgvProbands.Columns[0].Clone();
            _dgvProbands.Columns.Insert(4, column);
            _dgvProbands.Columns.RemoveAt(0);
            // Mono's Clone copies the column's display position, so each column is shown where it stands.
            foreach(DataGridViewColumn c in _dgvProbands.Columns) c.DisplayIndex = c.Index;
        }

        /// <summary>
        /// Subscribed to both modules' StopMeasurement in ConnectWithOtherModules; undoes
        /// startMeasurementEvent control by control.
        /// </summary>
        private void stopMeasurementEvent(object sender, EventArgs e) {
            Auxiliary.WriteLine("ClientModule.stopMeasurementEvent 000");

            _groupBoxClient.Enabled = true;
            _buttonDelete.Enabled = true;
            _buttonUpdate.Enabled = true;
            _buttonNew.Enabled = true;
            _buttonLogout.Enabled = true;
            _buttonConnect.Enabled = true;
            _buttonLogin.Enabled = true;
            _dgvProbands.Enabled = true;

            Auxiliary.WriteLine("ClientModule.stopMeasurementEvent 999");
        }

        /// <summary>
        /// While a measurement runs, the list and every client button are disabled, so no client
        /// can be selected, logged in, edited or deleted until StopMeasurement is raised.
        /// </summary>
        private void startMeasurementEvent(object sender, EventArgs e) {
            Auxiliary.WriteLine("ClientModule.startMeasurementEvent 000");

            _groupBoxClient.Enabled = false;
            _buttonDelete.Enabled = false;
            _buttonUpdate.Enabled = false;
            _buttonNew.Enabled = false;
            _buttonLogout.Enabled = false;
            _buttonConnect.Enabled = false;
            _buttonLogin.Enabled = false;
            _dgvProbands.Enabled = false;

            Auxiliary.WriteLine("ClientModule.startMeasurementEvent 999");
        }

        /// <summary>
        /// Turns the stored value into the combo index: "2" gives 2 and selects the third item, "-"
        /// gives -1 and no selection; any other text that is not a number throws from int.Parse.
        /// </summary>
        private void bdGender_Format(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(int)) return;
            if(e.Value.ToString() == "-")
                e.Value = "-1";
            e.Value = int.Parse(e.Value.ToString());
        }

        /// <summary>
        /// Turns the combo choice back into its displayed text when a string is wanted.
        /// </summary>
        private void bdGender_Parse(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            e.Value = _comboBoxGender.SelectedItem.ToString();
        }

        /// <summary>
        /// The stored birthday is text; it is parsed with the current culture.
        /// </summary>
        private void bdBirthDay_Format(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(DateTime)) return;
            e.Value = DateTime.Parse(e.Value.ToString());
        }

        /// <summary>
        /// Writes the picker date back as a short date string in the current culture.
        /// </summary>
        private void bdBirthDay_Parse(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            e.Value = _dateTimePickerBirthDay.Value.ToShortDateString();
        }

        /// <summary>
        /// Stored tenths become display units: 1755 turns into 175.5 before ConvertHeight, and the
        /// converted value is shown with "N0", that is rounded to whole numbers with the culture's
        /// group separators.
        /// </summary>
        private void bdHeight_Format(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            string numberFormat = "N0";
            switch(Program.UnitSystem) {
                case Program.UnitSystemType.Metric:
                    numberFormat = "N0";
                    break;
                case Program.UnitSystemType.Anglo:
                    numberFormat = "N0";
                    break;
            }
            e.Value = Convert.ToDouble(e.Value.ToString())/10.0d;
            double hcheck = Program.ConvertHeight(Convert.ToDouble(e.Value.ToString()));
            hcheck.ToString(numberFormat);
            e.Value = Program.ConvertHeight(Convert.ToDouble(e.Value.ToString())).ToString(numberFormat);
        }

        /// <summary>
        /// Reverse of bdHeight_Format: the text is reconverted, rounded to whole units by "N0",
        /// then multiplied by ten; if ReconvertHeight returns 175.6 the result is "1760", so the
        /// tenth is lost.
        /// </summary>
        private void bdHeight_Parse(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            string numberFormat = "N0";
            switch(Program.UnitSystem) {
                case Program.UnitSystemType.Metric:
                    numberFormat = "N0";
                    break;
                case Program.UnitSystemType.Anglo:
                    numberFormat = "N0";
                    break;
            }
            e.Value = Program.ReconvertHeight(Convert.ToDouble(e.Value.ToString())).ToString(numberFormat);
            e.Value = ((int)(Math.Round(Convert.ToDouble(e.Value.ToString()))*10.0d)).ToString();
        }

        /// <summary>
        /// Same as height: 725 tenths become 72.5, are converted with ConvertKilogramm and shown
        /// with no decimals.
        /// </summary>
        private void bdWeight_Format(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;

            e.Value = Convert.ToDouble(e.Value.ToString())/10.0d;
            e.Value = Program.ConvertKilogramm(Convert.ToDouble(e.Value.ToString())).ToString("N0");
        }

        /// <summary>
        /// Unlike height, the reconverted weight keeps its decimals until after the multiplication:
        /// 72.54 becomes 725.4 and is rounded to "725", so tenths survive.
        /// </summary>
        private void bdWeight_Parse(object sender, ConvertEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            e.Value = Program.ReconvertKilogramm(Convert.ToDouble(e.Value.ToString())).ToString();
            e.Value = ((int)Math.Round(Convert.ToDouble(e.Value.ToString())*10.0d)).ToString();
        }

        /// <summary>
        /// A close by the user only hides the form and cancels the close, so the same instance and
        /// its bindings stay alive; the bounds are saved on every close request.
        /// </summary>
        public void ClientModule_FormClosing(object sender, FormClosingEventArgs e) {
            Trace.WriteLine(string.Format("{0}: ClientModule.ClientModule_FormClosing", DateTime.Now));
            if(e.CloseReason == CloseReason.UserClosing) {
                Hide();
                e.Cancel = true;
            }

            // When maximized or minimized, RestoreBounds holds the normal size, so that is what is
            // saved instead of the current bounds.
            Properties.Settings.Default.CMBounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;

            Properties.Settings.Default.CMStartPosition = this.StartPosition;
            Properties.Settings.Default.CMLocation = this.WindowState == FormWindowState.Normal ? this.Location : this.RestoreBounds.Location;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Writes the dictionary into the row of the first selected grid row after the user
        /// confirms; a grid row must be selected, and the client must still be in the BindingSource
        /// or an exception is thrown.
        /// </summary>
        public void patientUpdated(Dictionary<string, string> patientData) {
            if(MessageBox.Show(Program.Resource.GetString("S_ClientModule_NotifyFormChangeClientText", Program.Culture), Program.Resource.GetString("S_ClientModule_NotifyFormChangeClientAcceptText", Program.Culture), MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;
            int currentsRowsID = (int)_dgvProbands.SelectedRows[0].Cells["CLIENTID"].Value;
            UseWaitCursor = true;
            int index = _bsData.Find("CLIENTID", currentsRowsID);
            if(index < 0) throw new Exception(Resource.S_ClientModule_ClientUpdateNoClientWarning);
            // Keys are applied one by one; an unknown key throws MissingFieldException after the
            // earlier keys are already written to the row but before UpdateDB saves anything.
            foreach(KeyValuePair<string, string> kvp in patientData) {
                switch(kvp.Key) {
                    case "FIRSTNAME":
                        ((DataRowView)_bsData[index]).Row["FIRSTNAME"] = kvp.Value;
                        break;
                    case "LASTNAME":
                        ((DataRowView)_bsData[index]).Row["LASTNAME"] = kvp.Value;
                        break;
                    case "GENDER":
                        ((DataRowView)_bsData[index]).Row["GENDER"] = kvp.Value;
                        break;
                    case "BIRTHDAY":
                        ((DataRowView)_bsData[index]).Row["BIRTHDAY"] = kvp.Value;
                        break;
                    case "CUSTOMPATIENTID":
                        ((DataRowView)_bsData[index]).Row["CUSTOMPATIENTID"] = kvp.Value;
                        break;
                    case "STREET":
                        ((DataRowView)_bsData[index]).Row["STREET"] = kvp.Value;
                        break;
                    case "HOUSENUMBER":
                        ((DataRowView)_bsData[index]).Row["HOUSENUMBER"] = kvp.Value;
                        break;
                    case "ZIPCODE":
                        if(kvp.Value != "")
                            ((DataRowView)_bsData[index]).Row["ZIPCODE"] = Convert.ToInt32(kvp.Value);
                        else
                            ((DataRowView)_bsData[index]).Row["ZIPCODE"] = 0;
                        break;
                    case "CITY":
                        ((DataRowView)_bsData[index]).Row["CITY"] = kvp.Value;
                        break;
                    case "HEIGHT":
                        // Empty text stores 0; otherwise the value is cut, not rounded, to an int:
                        // "1755.9" stores 1755.
                        if(kvp.Value != "")
                            ((DataRowView)_bsData[index]).Row["HEIGHT"] = (int)Convert.ToDouble(kvp.Value);
                        else
                            ((DataRowView)_bsData[index]).Row["HEIGHT"] = 0;
                        break;
                    case "WEIGHT":
                        if(kvp.Value != "")
                            ((DataRowView)_bsData[index]).Row["WEIGHT"] = (int)Convert.ToDouble(kvp.Value);
                        else
                            ((DataRowView)_bsData[index]).Row["WEIGHT"] = 0;
                        break;
                    case "DBPISVISIBLE":
                        if(kvp.Value != "")
                            ((DataRowView)_bsData[index]).Row["DBPISVISIBLE"] = Convert.ToBoolean(kvp.Value);
                        else
                            ((DataRowView)_bsData[index]).Row["DBPISVISIBLE"] = 0;
                        break;
                    default:
                        throw new MissingFieldException(Program.Resource.GetString("S_ClientModule_UnknownClientDataException_Text", Program.Culture));
                }
            }
            // The table is saved first; then the saved row with the same CLIENTID is looked up and
            // passed to the client database.
            _dbCommonData.UpdateDB();
            DBManager.getClients();

            DataRow activeRow = null;
            foreach(DataRow dataRow in _dbCommonData.Data.Rows) {
                if(int.Parse(dataRow["CLIENTID"].ToString()) == currentsRowsID) {
                    activeRow = dataRow;
                    break;
                }
            }
            Program.clientsDb_UpdateDb(ref activeRow);

            Program.MainWnd.refreshDB(true);
            UseWaitCursor = false;
            // The position is moved back to the edited client, as refreshing can move the
            // BindingSource.
            _bsData.Position = _bsData.Find("CLIENTID", currentsRowsID);
        }

        /// <summary>
        /// The row is passed to the client database before it is added and saved, and the client is
        /// selected before the optional login, because the login handler needs exactly one selected
        /// row.
        /// </summary>
        public void CreateNewClient(Client newClient, bool doActivate) {
            DataRow newData = extractClientData(newClient);
            Program.clientsDb_UpdateDb(ref newData);
            _dbCommonData.Data.Rows.Add(newData);
            _dbCommonData.UpdateDB();
            _bsData.Position = _bsData.Find("CLIENTID", newData["CLIENTID"]);
            // Mono's grid misses the move to the first row of an empty list (the position moves before
            // the grid has the row), so the row is also selected by its ID.
            selectClient((int)newData["CLIENTID"]);
            Program.MainWnd.ReadModule.getClients();
            if(doActivate) _buttonLogin_Click(this, new EventArgs());
            Program.MainWnd.refreshDB(true);
        }

        /// <summary>
        /// A client without an ID (0 or less) gets the lowest ID free in the list; a non-empty
        /// ZipCode that is not a number throws from Convert.ToInt32; Height and Weight are copied
        /// as they are, so callers pass tenths.
        /// </summary>
        private DataRow extractClientData(Client client) {
            DataRow newRow = _dbCommonData.Data.NewRow();
            if(client.ID <= 0) {
                newRow["CLIENTID"] = this.getFreeID();
            } else {
                newRow["CLIENTID"] = client.ID;
            }
            newRow["FIRSTNAME"] = client.FirstName;
            newRow["LASTNAME"] = client.LastName;
            newRow["GENDER"] = client.GenderAsNumber;
            newRow["BIRTHDAY"] = client.BirthDayAsString;
            newRow["CUSTOMPATIENTID"] = client.CustomClientID;
            newRow["STREET"] = client.Street;
            newRow["HOUSENUMBER"] = client.Housenumber;
            if(client.ZipCode != "")
                newRow["ZIPCODE"] = Convert.ToInt32(client.ZipCode);
            else
                newRow["ZIPCODE"] = 0;
            newRow["CITY"] = client.City;
            newRow["HEIGHT"] = client.Height;
            newRow["WEIGHT"] = client.Weight;
            newRow["DBPISVISIBLE"] = client.IsExportable;
            // The link to the shared client database (-1: none) stays with a client taken from there.
            newRow["DBPISID"] = client.DbPisID > 0 ? client.DbPisID : -1;
            return newRow;
        }

        private void textBoxFind_TextChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Selects only the row whose grid index matches and deselects every other; an index
        /// outside the grid leaves nothing selected.
        /// </summary>
        public void setSelectedIndex(int index) {
            foreach(DataGridViewRow row in _dgvProbands.Rows) {
                if(row.Index != index) {
                    row.Selected = false;
                } else {
                    row.Selected = true;
                }
            }
        }

        /// <summary>
        /// Snapshot of the editors with exactly the keys patientUpdated handles: GENDER as the
        /// combo index, BIRTHDAY as a culture short date, HEIGHT and WEIGHT as the displayed
        /// whole-unit text.
        /// </summary>
        private Dictionary<string, string> selectedData() {
            Dictionary<string, string> selData = new Dictionary<string, string> {
                {"FIRSTNAME", _textBoxFirstName.Text},
                {"LASTNAME", _textBoxLastName.Text},
                {"CUSTOMPATIENTID", _textBoxCustomPatientID.Text},
                {"GENDER", _comboBoxGender.SelectedIndex.ToString()},
                {"BIRTHDAY", _dateTimePickerBirthDay.Value.ToShortDateString()},
                {"STREET", _textBoxStreet.Text},
                {"HOUSENUMBER", _textBoxHouseNumber.Text},
                {"ZIPCODE", _textBoxZipCode.Text},
                {"CITY", _textBoxPlace.Text},
                {"HEIGHT", _textBoxHeight.Text},
                {"WEIGHT", _textBoxWeight.Text},
                {"DBPISVISIBLE", _checkBoxExport.Checked.ToString()}
            };
            return selData;
        }

        /// <summary>
        /// Lowest positive CLIENTID not in the loaded list, so gaps are reused: with IDs 1, 2 and 4
        /// it returns 3, with no rows it returns 1.
        /// </summary>
        public int getFreeID() {
            int CommonDBid = 0;
            while(_bsData.Find("CLIENTID", ++CommonDBid) != -1)
                ;

            return CommonDBid;
        }

        /// <summary>
        /// Asks the database for the highest CLIENTID plus one, so gaps are not reused: IDs 1, 2
        /// and 4 give 5; an empty table gives DBNull and so 1.
        /// </summary>
        public static int getFreeIDFromDb() {
            DBManager commonDB = new DBManager();

            commonDB.fillData(string.Format("select MAX({0}) from {1}", "CLIENTID", "CLIENTS"));
            if(!(commonDB.Data.Rows[0][0] is DBNull)) return int.Parse(commonDB.Data.Rows[0][0].ToString())+1;
            else return 1;
        }

        private void dgvProbands_SelectionChanged(object sender, EventArgs e) {
            int i = _dgvProbands.SelectedRows.Count;
        }

        /// <summary>
        /// Names in rows that are not selected show their first two characters and five stars:
        /// "Anna" gives "An*****", "A" gives "A******", an empty name seven stars. Only the display
        /// changes; the cell Value keeps the full name for search and for Client.
        /// </summary>
        private void _dgvProbands_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if(!_dgvProbands.Rows[e.RowIndex].Selected) {
                if(_dgvProbands.Columns[e.ColumnIndex].Name == "FIRSTNAME" || _dgvProbands.Columns[e.ColumnIndex].Name == "LASTNAME") {
                    string displayName = e.Value.ToString();
                    displayName = string.Format("{0}{1}*****",
                            displayName.Length > 0 ? displayName[0] : '*',
                            displayName.Length > 1 ? displayName[1] : '*');
                    e.Value = displayName;
                    e.FormattingApplied = true;
                }
            }
            // Gender numbers 0 to 3 or their localized texts become the localized text; HEIGHT is
            // shown through ConvertHeight.
            if(e.DesiredType != typeof(string)) return;
            switch(_dgvProbands.Columns[e.ColumnIndex].DataPropertyName) {
                case "GENDER":
                    if(e.Value.ToString() == "0" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture);
                    } else if(e.Value.ToString() == "1" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture);
                    } else if(e.Value.ToString() == "2" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture);
                    } else if(e.Value.ToString() == "3" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture);
                    }

                    break;
                case "HEIGHT":
                    e.Value = Program.ConvertHeight(float.Parse(e.Value.ToString())).ToString();

                    break;
            }
        }

        /// <summary>
        /// Same gender mapping and height conversion as in cell formatting, for values parsed from
        /// cell input.
        /// </summary>
        private void _dgvProbands_CellParsing(object sender, DataGridViewCellParsingEventArgs e) {
            if(e.DesiredType != typeof(string)) return;
            switch(_dgvProbands.Columns[e.ColumnIndex].DataPropertyName) {
                case "GENDER":
                    if(e.Value.ToString() == "0" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender0", Program.Culture);
                    } else if(e.Value.ToString() == "1" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender1", Program.Culture);
                    } else if(e.Value.ToString() == "2" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender2", Program.Culture);
                    } else if(e.Value.ToString() == "3" || e.Value.ToString() == Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture)) {
                        e.Value = Program.Resource.GetString("S_ClientModule_Gender3", Program.Culture);
                    }

                    break;
                case "HEIGHT":
                    e.Value = Program.ConvertHeight(float.Parse(e.Value.ToString())).ToString();

                    break;
            }
        }

        /// <summary>
        /// Invalidating the whole grid repaints every cell, so the name masking is drawn again
        /// after a change.
        /// </summary>
        private void _dgvProbands_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
            _dgvProbands.Invalidate();
        }

        /// <summary>
        /// A new modal NewClient dialog each time, replacing the one from the constructor.
        /// </summary>
        private void NewButton_Pressed(object sender, EventArgs e) {
            _NewPatient = new NewClient(this);
            _NewPatient.ShowDialog();
        }

        /// <summary>
        /// Needs exactly one selected row; the dialog gets the editor snapshot and the grid index
        /// of that row and is shown without blocking.
        /// </summary>
        private void buttonUpdate_Click(object sender, EventArgs e) {
            if(_dgvProbands.SelectedRows.Count == 0) {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_NotifyFormNoClientSelected", Program.Culture));
                return;
            }
            if(_dgvProbands.SelectedRows.Count == 1) {
                int selIndex = -1;
                for(int i = 0; i < _dgvProbands.SelectedRows.Count; i++) {
                    if(_dgvProbands.SelectedRows[i].Selected) {
                        selIndex = _dgvProbands.SelectedRows[i].Index;
                        break;
                    }
                }
                _ChangedPatient = new ChangedPatient(this, selectedData(), selIndex);
                _ChangedPatient.Visible = true;
            } else {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_NotifyFormMoreThanOneClient", Program.Culture));
            }
        }

        public void deleteClient(object sender, string lastName, string firstName) {
            // Finds the client by searching for the last name (the search matches whole cell
            // values only), keeps the rows of that last and first name selected and deletes them.
            _textBoxFind.Text = lastName;
            // Passing the sender on to buttonDelete_Click below keeps a call from the statistics
            // module from calling back into it.
            _buttonFind_Click(sender, null);
            foreach(DataGridViewRow row in _dgvProbands.Rows)
                if(row.Selected && !(string.Equals(row.Cells["LASTNAME"].Value?.ToString(), lastName, StringComparison.OrdinalIgnoreCase)
                                     && string.Equals(row.Cells["FIRSTNAME"].Value?.ToString(), firstName, StringComparison.OrdinalIgnoreCase)))
                    row.Selected = false;
            buttonDelete_Click(sender, null);
        }

        /// <summary>
        /// After confirmation, each selected client is deleted from the client database by its
        /// DBPISID, from the statistics module unless the sender is StatsModule, and from the list;
        /// errors while removing a list row are ignored.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e) {
            if(MessageBox.Show(Program.Resource.GetString("S_ClientModule_NotifyFormDeleteText", Program.Culture), Program.Resource.GetString("S_ClientModule_NotifyFormDeleteAcceptText", Program.Culture), MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;

            List<int> deletedIDs = new List<int>();
            foreach(DataGridViewRow row in _dgvProbands.SelectedRows) {
                deletedIDs.Add((int)row.Cells["CLIENTID"].Value);
                Program.clientsDb_DeleteClient(int.Parse(row.Cells["DBPISID"].Value.ToString()));
                if(!(sender is StatsModule)) {
                    Program.MainWnd.StatisticsModule.deleteClientData(this, (int)row.Cells["CLIENTID"].Value, row.Cells["LASTNAME"].Value.ToString(), row.Cells["FIRSTNAME"].Value.ToString());
                }
                try {
                    if(_bsData.Count > 0)
                        _bsData.RemoveAt(row.Index);
                } catch {
                }
            }

            // A deleted active client is logged out (its options saved) while its row still exists.
            if(Program.MainWnd.ActiveClient != null && deletedIDs.Contains(Program.MainWnd.ActiveClient.ID))
                Program.MainWnd.ActiveClient = null;
            _dbCommonData.UpdateDB();

            // remove all trainings which have no client
            HashSet<int> clientsInClDb = new HashSet<int>();
            // Column 0 of the clients table is taken as its client ID.
            foreach(DataRow clientRow in _dbCommonData.Data.Rows)
                clientsInClDb.Add((int)clientRow[0]);

            DBManager trainings = DBManager.getScripts();
            BindingSource bs = new BindingSource();
            bs.DataSource = trainings.Data;

            // Rows removed through the BindingSource leave its view but stay in Rows as deleted
            // rows, so the view index lags behind i by the count removed: with rows 1 and 3
            // orphaned, i = 1 removes at 1 and i = 3 removes at 2.
            int numRemovedDelete = 0;
            for(int i = 0; i < trainings.Data.Rows.Count; i++)
                if(!clientsInClDb.Contains((int)trainings.Data.Rows[i][4])) {
                    bs.RemoveAt(i - numRemovedDelete);
                    numRemovedDelete++;
                }
            trainings.UpdateDB();
            // The results tree deletes only the sessions and games of client nodes it has expanded.
            foreach(int id in deletedIDs) {
                // The sessions and games of each deleted ID are deleted from their tables
                // directly.
                DBManager.deleteRowFromTable(DBManager.TableSessions, "CLIENT_ID", id);
                DBManager.deleteRowFromTable(DBManager.TableGames, "CLIENT_ID", id);
            }
            Program.MainWnd.refreshDB(true);
        }

        /// <summary>
        /// Logging out clears the active client, resets the read module's client index and clears
        /// the grid selection.
        /// </summary>
        private void _buttonLogout_Click(object sender, EventArgs e) {
            Program.MainWnd.ActiveClient = null;
            Program.MainWnd.ReadModule.setClientIndex(-1);
            _dgvProbands.ClearSelection();
        }

        /// <summary>
        /// Reloads the clients table and rebinds it; showing the form again raises VisibleChanged,
        /// which reselects the active client.
        /// </summary>
        private void _buttonConnect_Click(object sender, EventArgs e) {
            Hide();
            _dbCommonData = DBManager.getClients();

            _dgvProbands.DataSource = _bsData;
            _bsData.DataSource = _dbCommonData.Data;

            Show();
        }

        /// <summary>
        /// Raised by ActivateClient only while a TrainingsModule is open as an MDI child, with the
        /// previous and the new client.
        /// </summary>
        public event ActiveProbandChangedEventHandler ActiveProbandChanged;

        public delegate void ActiveProbandChangedEventHandler(object sender, TrainingsModule.ActiveClientChangedEventArgs args);

        /// <summary>
        /// Needs exactly one selected row. If the diagnostic manager is logging for another client,
        /// the user must confirm; No reselects the current active client and stops, Yes stops the
        /// logging before the switch.
        /// </summary>
        private void _buttonLogin_Click(object sender, EventArgs e) {
            if(_dgvProbands.SelectedRows.Count <= 0) {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_DBNoClientText", Program.Culture));
                return;
            } else if(_dgvProbands.SelectedRows.Count > 1) {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_DBMoreThanOneClient", Program.Culture));
                return;
            }

            Client target = new Client(_dgvProbands.SelectedRows[0]);

            if(Program.ConnectorToDiagnosticManager.IsLogging && !Program.ConnectorToDiagnosticManager.IsActiveOrRequestedClient(target)) {
                NotifyForm reallyNew = new NotifyForm(Resource.S_ReallyNewClient_DiagnosticManager, Resource.S_DiagnosticManagerConnection);
                reallyNew.setTwoButtonsLayout();
                reallyNew.setButtonTexts(Resource.S_Yes, Resource.S_No);
                reallyNew.ShowDialog();

                if(reallyNew.Result != DialogResult.OK) {
                    selectClient(Program.MainWnd.ActiveClient.ID);
                    return;
                } else {
                    Program.ConnectorToDiagnosticManager.StopLogging();
                }
            }
            ActivateClient(target);
        }

        /// <summary>
        /// Same one-row check as login; the statistics window is restored if minimized, brought up
        /// and shown for that client's ID.
        /// </summary>
        private void _buttonResults_Click(object sender, EventArgs e) {
            if(_dgvProbands.SelectedRows.Count <= 0) {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_DBNoClientText", Program.Culture));
                return;
            } else if(_dgvProbands.SelectedRows.Count > 1) {
                NotifyForm.Show(Program.Resource.GetString("S_ClientModule_DBMoreThanOneClient", Program.Culture));
                return;
            }

            Client target = new Client(_dgvProbands.SelectedRows[0]);

            if(Program.MainWnd.StatisticsModule.WindowState == FormWindowState.Minimized)
                Program.MainWnd.StatisticsModule.WindowState = FormWindowState.Normal;
            Program.MainWnd.StatisticsModule.Show();
            Program.MainWnd.StatisticsModule.BringToFront();
            Program.MainWnd.StatisticsModule.showSingleClient(target.ID);
        }

        /// <summary>
        /// The read module gets the client first; the event is raised while ActiveClient still
        /// holds the previous client, so the arguments carry old and new before ActiveClient is
        /// replaced.
        /// </summary>
        private void ActivateClient(Client newClient) {
            ReadModule readmodule = null;
            TrainingsModule trainingsmodule = null;
            foreach(Form mdiChild in Program.MainWnd.MdiChildren) {
                if(mdiChild is ReadModule)
                    readmodule = (ReadModule)mdiChild;
                if(mdiChild is TrainingsModule)
                    trainingsmodule = (TrainingsModule)mdiChild;
            }

            if(readmodule != null)
                readmodule.setClient(newClient, true);
            if(trainingsmodule != null) {
                if(ActiveProbandChanged != null)
                    ActiveProbandChanged(this,
                        new TrainingsModule.ActiveClientChangedEventArgs(
                            Program.MainWnd.ActiveClient,
                            newClient)
                        );
            }
            Program.MainWnd.ActiveClient = newClient;
        }



        /// <summary>
        /// On showing, only rows whose CLIENTID equals the active client's ID stay selected; with
        /// no active client nothing is selected.
        /// </summary>
        private void ClientModule_VisibleChanged(object sender, EventArgs e) {
            if(Visible) {
                foreach(DataGridViewRow row in _dgvProbands.Rows) {
                    row.Selected = false;
                    if(Program.MainWnd.ActiveClient != null &&
                        (int)row.Cells["CLIENTID"].Value == Program.MainWnd.ActiveClient.ID)
                        row.Selected = true;
                }
            }
            Trace.WriteLine(string.Format("{0}: ClientModule.ClientModule_VisibleChanged : Visible {1}", DateTime.Now, Visible));
        }

        private void _groupBoxClient_Enter(object sender, EventArgs e) {

        }

        /// <summary>
        /// Maximizing is turned into two sizes: the first sets the bounds to the client area minus
        /// 42 pixels of height at 0,0 and the flag to true, the next restores the saved bounds and
        /// clears the flag; both return to Normal.
        /// </summary>
        private void ClientModule_Resize(object sender, EventArgs e) {
            if(WindowState == FormWindowState.Maximized) {
                if(!_windowMaximized) {
                    Rectangle bounds = new Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42);
                    this.Bounds = bounds;

                    this._windowMaximized = !this._windowMaximized;
                    this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                } else {
                    this.Bounds = this._savedBoundsRectangle;
                    this._windowMaximized = !this._windowMaximized;
                    this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
            }
            // Setting WindowState to Normal raises Resize again; the flag keeps the enlarged
            // bounds from overwriting the saved ones, while restored or user-set bounds are saved.
            if(!_windowMaximized)
                _savedBoundsRectangle = this.Bounds;
        }

        private void ClientModule_ResizeBegin(object sender, EventArgs e) {

        }

        internal void ChangeClientFromExtern(Client newClient) {
            // Calls from other threads are marshalled to the UI thread. Both paths activate the
            // client after adding it: AddClientFromExtern logs in only a client it creates.
            if(this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => {
                    this.AddClientFromExtern(newClient, true);
                    this.ActivateClient(newClient);
                }));
                return;
            }
            this.AddClientFromExtern(newClient, true);
            this.ActivateClient(newClient);
        }

        /// <summary>
        /// Marshals to the UI thread like ChangeClientFromExtern and leaves the work to
        /// AddClientFromExternI.
        /// </summary>
        internal void AddClientFromExtern(Client newClient, bool doActivate) {
            if(this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => {
                    this.AddClientFromExternI(newClient, doActivate);
                }));
                return;
            }
            this.AddClientFromExternI(newClient, doActivate);
        }

        /// <summary>
        /// A client counts as existing when first name, last name and birthday text match a grid
        /// row exactly; an existing one only gets that row's ID and its data in the table is not
        /// changed.
        /// </summary>
        internal void AddClientFromExternI(Client newClient, bool doActivate) {
            if(!this.IsClientExisting(newClient)) {
                newClient.setNextFreeID();
                // The table holds tenths; a client from outside holds whole units.
                newClient.Height *= 10; newClient.Weight *= 10;
                this.CreateNewClient(newClient, doActivate);
                newClient.Height /= 10; newClient.Weight /= 10;
            } else {
                newClient.ID = this.FindClientID(newClient);
            }
        }

        /// <summary>
        /// Marshals to the UI thread when called from another thread.
        /// </summary>
        public void UpdateClientFromExtern(Client client, bool isFromClientDb) {
            if(this.InvokeRequired) {
                this.Invoke(new MethodInvoker(() => {
                    this.UpdateClientFromExternI(client, isFromClientDb);
                }));
                return;
            }
            this.UpdateClientFromExternI(client, isFromClientDb);
        }

        /// <summary>
        /// Like patientUpdated without a dialog: the Client holds whole units, so height and weight
        /// are stored times ten, and an update that came from the client database is not written
        /// back to it.
        /// </summary>
        private void UpdateClientFromExternI(Client client, bool isFromClientDb) {
            int currentsRowsID = client.ID;
            UseWaitCursor = true;
            int index = _bsData.Find("CLIENTID", currentsRowsID);
            if(index < 0) throw new Exception(Resource.S_ClientModule_ClientUpdateNoClientWarning);
            ((DataRowView)_bsData[index]).Row["FIRSTNAME"] = client.FirstName;
            ((DataRowView)_bsData[index]).Row["LASTNAME"] = client.LastName;
            ((DataRowView)_bsData[index]).Row["GENDER"] = client.Gender;
            ((DataRowView)_bsData[index]).Row["BIRTHDAY"] = client.BirthDay;
            ((DataRowView)_bsData[index]).Row["CUSTOMPATIENTID"] = client.CustomClientID;
            ((DataRowView)_bsData[index]).Row["STREET"] = client.Street;
            ((DataRowView)_bsData[index]).Row["HOUSENUMBER"] = client.Housenumber;
            ((DataRowView)_bsData[index]).Row["ZIPCODE"] = !string.IsNullOrEmpty(client.ZipCode) ? int.Parse(client.ZipCode) : 0;
            ((DataRowView)_bsData[index]).Row["CITY"] = client.City;
            ((DataRowView)_bsData[index]).Row["HEIGHT"] = client.Height * 10;
            ((DataRowView)_bsData[index]).Row["WEIGHT"] = client.Weight * 10;
            ((DataRowView)_bsData[index]).Row["DBPISVISIBLE"] = client.IsExportable;
            _dbCommonData.UpdateDB();
            DBManager.getClients();

            DataRow activeRow = null;
            foreach(DataRow dataRow in _dbCommonData.Data.Rows) {
                if(int.Parse(dataRow["CLIENTID"].ToString()) == currentsRowsID) {
                    activeRow = dataRow;
                    break;
                }
            }
            if(!isFromClientDb)
                Program.clientsDb_UpdateDb(ref activeRow);

            Program.MainWnd.refreshDB(true);
            UseWaitCursor = false;
            _bsData.Position = _bsData.Find("CLIENTID", currentsRowsID);
        }

        /// <summary>
        /// Matches on raw cell values, case-sensitive, of first name, last name and birthday text,
        /// not on the masked display.
        /// </summary>
        public bool IsClientExisting(Client newClient) {
            foreach(DataGridViewRow dgvRow in _dgvProbands.Rows) {
                Client row = new Client(dgvRow);
                if(row.FirstName == newClient.FirstName && row.LastName == newClient.LastName &&
                    row.BirthDayAsString == newClient.BirthDayAsString) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same match as the instance version, but over table rows instead of grid rows.
        /// </summary>
        public static bool IsClientExisting(Client newClient, DataRowCollection dataRows) {
            foreach(DataRow dgvRow in dataRows) {
                Client row = new Client(dgvRow);
                if(row.FirstName == newClient.FirstName && row.LastName == newClient.LastName &&
                    row.BirthDayAsString == newClient.BirthDayAsString) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the ID of the first grid row with the same first name, last name and birthday
        /// text, or -1.
        /// </summary>
        public int FindClientID(Client newClient) {
            foreach(DataGridViewRow dgvRow in _dgvProbands.Rows) {
                Client row = new Client(dgvRow);
                if(row.FirstName == newClient.FirstName && row.LastName == newClient.LastName &&
                    row.BirthDayAsString == newClient.BirthDayAsString) {
                    return row.ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Selects every row in which some cell, hidden columns included, equals the search text as
        /// a whole, ignoring case: "smith" selects "Smith" but not "Smithson"; raw values are
        /// compared, so masked names are found.
        /// </summary>
        private void _buttonFind_Click(object sender, EventArgs e) {
            _dgvProbands.ClearSelection();

            string text = _textBoxFind.Text.ToLower();

            for(int i = 0; i < _dgvProbands.Rows.Count; i++) {
                for(int j = 0; j < _dgvProbands.ColumnCount; j++) {
                    if(_dgvProbands.Rows[i].Cells[j].Value != null &&
                        text.CompareTo(_dgvProbands.Rows[i].Cells[j].Value.ToString().ToLower()) == 0) {
                        _dgvProbands.Rows[i].Selected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the BindingSource to the client and selects its grid row; an unknown ID leaves no
        /// row selected.
        /// </summary>
        public void selectClient(int clientID) {
            _bsData.Position = _bsData.Find("CLIENTID", clientID);
            _dgvProbands.ClearSelection();
            for(int i = 0; i < _dgvProbands.Rows.Count; i++) {
                if(_dgvProbands.Rows[i].Cells["CLIENTID"].Value != null &&
                    clientID == (int)_dgvProbands.Rows[i].Cells["CLIENTID"].Value) {
                    _dgvProbands.Rows[i].Selected = true;
                    break;
                }
            }
        }

        private void _dgvProbands_MouseDoubleClick(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// Double-clicking a cell logs in the selected client, with the same checks as the login
        /// button.
        /// </summary>
        private void _dgvProbands_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            _buttonLogin_Click(this, new EventArgs());
        }

        /// <summary>
        /// ReadModule and TrainingsModule of the main window must exist before this runs; each call
        /// adds the handlers again.
        /// </summary>
        internal void ConnectWithOtherModules() {
            Program.MainWnd.ReadModule.StartCountdown += new EventHandler(startMeasurementEvent);
            Program.MainWnd.ReadModule.StopMeasurement += new EventHandler(stopMeasurementEvent);

            Program.MainWnd.TrainingsModule.StartMeasurement += new EventHandler(startMeasurementEvent);
            Program.MainWnd.TrainingsModule.StopMeasurement += new EventHandler(stopMeasurementEvent);
        }
    }
}
