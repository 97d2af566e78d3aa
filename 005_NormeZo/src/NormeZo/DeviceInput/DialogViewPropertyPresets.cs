using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using Helper;
using NormeZo.Properties;

namespace NormeZo.DeviceInput
{
    /// <summary>
    /// A window that is used to edit presets for the view properties
    /// of the used data input module.
    /// </summary>
    public partial class DialogViewPropertyPresets : Form
    {
        /// <summary>
        /// The name of the preset that has been added to the preset list.
        /// </summary>
        public string PresetName { get; private set; }

        /// <summary>
        /// A list of all presets that have to be removed from the preset list.
        /// </summary>
        public List<string> RemovablePresets { get; private set; } = new List<string>();

        private List<InputDataModuleView.ViewProperties> _presetList;

        private InputDataModuleView.ViewProperties _currentProperties;

        /// <summary>
        /// The constructor of DialogViewPropertyPresets.
        /// </summary>
        /// <param name="presetList">List of all presets (reference) that which should be added to.</param>
        /// <param name="currentProperties">Properties that should be added => have a look at addNewProperty(...).</param>
        public DialogViewPropertyPresets(ref List<InputDataModuleView.ViewProperties> presetList, InputDataModuleView.ViewProperties currentProperties)
        {
            InitializeComponent();
            _btnAdd.Enabled = false;
            _btnDelete.Enabled = false;
            _btnExport.Enabled = false;
            _btnAdd.Text = Resource.S_PresetBtnAdd;
            _btnDelete.Text = Resource.S_PresetBtnDelete;
            _btnExport.Text = Resource.S_PresetBtnExport;
            _btnImport.Text = Resource.S_PresetBtnImport;
            _btnClose.Text = Resource.S_PresetBtnClose;
            this.Text = Resource.S_PresetTitle;
            _label1.Text = Resource.S_PresetLabel1;

            _presetList = presetList;
            _currentProperties = currentProperties;
            _presetList.Sort((a, b) => string.Compare(a.Name, b.Name));

            foreach (InputDataModuleView.ViewProperties prop in _presetList) // fill the list view
                this._listBoxPresets.Items.Add(prop.Name);
        }

        /// <summary>
        /// Adds the current view properties to the preset list
        /// under the name entered in the text box.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void _btnAdd_Click(object sender, EventArgs e)
        {
            string name = _txtPresetName.Text;
            InputDataModuleView.ViewProperties newProp = _currentProperties;
            if (!addNewProperty(ref newProp, name, false))
                return;
            _txtPresetName.Text = "";
            _listBoxPresets.ClearSelected();
        }

        /// <summary>
        /// Deletes the selected presets from the preset list after confirmation.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void _btnDelete_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(Resource.S_PresetReallyDelete, Resource.S_PresetDeleteHeader, MessageBoxButtons.YesNoCancel);
            if (result != DialogResult.Yes)
            {
                _listBoxPresets.ClearSelected();
                return;
            }

            List<string> selectedPresets = _listBoxPresets.SelectedItems.Cast<string>().ToList(); // create a new list, so that no collection is modified
            RemovablePresets.AddRange(selectedPresets);
            foreach (string item in selectedPresets)
            {
                if (_listBoxPresets.Items.Contains(item))
                    _listBoxPresets.Items.Remove(item);
                int index = _presetList.FindIndex(p => p.Name == item);
                if (index != -1)
                    _presetList.RemoveAt(index);
            }
            _txtPresetName.Text = "";
            _listBoxPresets.ClearSelected();
        }

        /// <summary>
        /// Close button.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void _btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Changes to the text box content will cause a change to the button
        /// ability which is now able to add the viewProperty to the preset list.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void _txtPresetName_TextChanged(object sender, EventArgs e)
        {
            this._btnAdd.Enabled = !string.IsNullOrWhiteSpace(this._txtPresetName.Text);
            this._listBoxPresets.ClearSelected();
        }

        /// <summary>
        /// Changes in the selection will cause a change to the button ability
        /// which is now able to delete the selected preset from the preset list.
        /// </summary>
        /// <param name="sender">...</param>
        /// <param name="e">...</param>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this._btnDelete.Enabled = this._listBoxPresets.SelectedItems.Count > 0;
            this._btnExport.Enabled = this._listBoxPresets.SelectedItems.Count == 1;
            this._txtPresetName.Text = "";
        }

        private void _btnExport_Click(object sender, EventArgs e)
        {
            string presetName = (string)_listBoxPresets.SelectedItems[0];
            var viewProperties = _presetList.Find(p => p.Name == presetName);

            try
            {
                // generate a default filename for export
                var now = DateTime.Now;
                string initialFile = string.Format("NormeZo Preset - {6} - {0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}.dat",
                                                   now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, presetName);

                // try to get the export directory from last save time, if none then get desktop directory
                string initialDirectory = null;
                if (Settings.Default.PresetExportDirectory != null && Settings.Default.PresetExportDirectory.Length > 0)
                    initialDirectory = Settings.Default.PresetExportDirectory;
                else
                    initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                SaveFileDialog openDialog = new SaveFileDialog
                {
                    Filter = $"{Resource.S_MainWindow_PresetFiles} (*.dat)|*.dat"
                             + $"| {Resource.S_MainWindow_AllFiles} (*.*)|*.*",
                    RestoreDirectory = true, AddExtension = true, AutoUpgradeEnabled = true,
                    CheckFileExists = false, CheckPathExists = true, OverwritePrompt = false,
                    InitialDirectory = initialDirectory, FileName = initialFile
                };

                if (openDialog.ShowDialog() == DialogResult.OK)
                {
                    // save path for next time
                    Settings.Default.PresetExportDirectory = Path.GetDirectoryName(openDialog.FileName);
                    Settings.Default.Save();

                    // write file
                    byte[] outData;
                    BinaryFormatter formatter = new BinaryFormatter();
                    using (var memoryStream = new MemoryStream())
                    {
                        formatter.Serialize(memoryStream, viewProperties);
                        outData = memoryStream.ToArray();
                    }
                    File.WriteAllBytes(openDialog.FileName, outData);
                }
            }
            catch (Exception ex)
            {
                NotifyForm.Show(ex.Message);
            }

            _listBoxPresets.ClearSelected();
            _txtPresetName.Text = "";
        }

        private void _btnImport_Click(object sender, EventArgs e)
        {
            // try to get the export directory from last save time, if none then get desktop directory
            string initialDirectory = null;
            if (Settings.Default.PresetExportDirectory != null && Settings.Default.PresetExportDirectory.Length > 0)
                initialDirectory = Settings.Default.PresetExportDirectory;
            else
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            OpenFileDialog openDialog = new OpenFileDialog
            {
                Filter = $"{Resource.S_MainWindow_PresetFiles} (*.dat)|*.dat"
                         + $"| {Resource.S_MainWindow_AllFiles} (*.*)|*.*",
                RestoreDirectory = true, AddExtension = true, AutoUpgradeEnabled = true,
                CheckFileExists = false, CheckPathExists = true,
                InitialDirectory = initialDirectory
            };

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                // save path for next time
                Settings.Default.PresetExportDirectory = Path.GetDirectoryName(openDialog.FileName);
                Settings.Default.Save();

                // read file
                try
                {
                    byte[] inData = File.ReadAllBytes(openDialog.FileName);
                    BinaryFormatter formatter = new BinaryFormatter { Binder = new PresetSerializationBinder() };
                    using (var memoryStream = new MemoryStream(inData))
                    {
                        var newProp = (InputDataModuleView.ViewProperties)formatter.Deserialize(memoryStream);
                        string name = newProp.Name;
                        if (!addNewProperty(ref newProp, name, true))
                            return;
                    }
                }
                catch
                {
                    MessageBox.Show(string.Format(Resource.S_PresetImportError, Path.GetFileName(openDialog.FileName)),
                                    Resource.S_PresetImportHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            _listBoxPresets.ClearSelected();
            _txtPresetName.Text = "";
        }

        /// <summary>
        /// Internal method that is used in btnAdd button and import button.
        /// </summary>
        /// <param name="newProp">New preset properties that should be added</param>
        /// <param name="newName">Name of the new preset</param>
        /// <param name="doRename">Shall the name be changed by a number e.g. "My Preset 1" in case of a name conflict</param> 
        /// <returns>True if preset is added otherwise false</returns>
        private bool addNewProperty(ref InputDataModuleView.ViewProperties newProp, string newName, bool doRename)
        {
            if (doRename)
            {
                // rename the name if it exsists e.g. "My Preset" => "My Preset 1"
                int i = 1;
                while (_presetList.Exists(p => p.Name == newName))
                {
                    newName = $"{newProp.Name} {i}";
                    i++;
                }
                if ((i > 1) && (MessageBox.Show(string.Format(Resource.S_PresetImportRename, newProp.Name, newName),
                                                Resource.S_PresetImportHeader, MessageBoxButtons.OKCancel) != DialogResult.OK))
                {
                    this.PresetName = null;
                    return false;
                }
            }
            else // don't rename, shift it to overwrite if it exsits
            {
                if (_presetList.Exists(p => p.Name == newName))
                {
                    DialogResult result = MessageBox.Show(String.Format(Resource.S_PresetOverwrite, newName), Resource.S_PresetAddHeader, MessageBoxButtons.OKCancel);
                    if (result != DialogResult.OK)
                    {
                        this.PresetName = null;
                        return false;
                    }
                }
            }
            this.PresetName = newName;
            RemovablePresets.RemoveAll(name => name == newName); // added again after a removal: no longer removable
            newProp.Name = newName;

            int index = _presetList.FindIndex(p => p.Name == newName);
            if (index != -1) // element exits => override it
            {
                _presetList[index] = newProp.Clone();
            }
            else // element does not exits => add it and update the listbox
            {
                _presetList.Add(newProp.Clone());
                _listBoxPresets.Items.Clear();
                _presetList.Sort((a, b) => string.Compare(a.Name, b.Name));
                foreach (var item in _presetList)
                    this._listBoxPresets.Items.Add(item.Name);
            }
            return true;
        }

        /// <summary>
        /// Restricts the types that may be created when reading a preset file (an imported one or
        /// one in data/presets) to those a preset holds: the view properties, their lists and
        /// arrays, colours, strings and primitive values.
        /// </summary>
        internal sealed class PresetSerializationBinder : SerializationBinder
        {
            private static readonly Type[] _allowedTypes =
            {
                typeof(InputDataModuleView.ViewProperties), typeof(InputDataConnectionView.ViewProperties),
                typeof(WELDEZO_DeviceInput.WeldezoConnectionView.ViewProperties), typeof(ChannelInputViewController.ViewProperties),
                typeof(ChannelInputViewController.ViewProperties.GraphicStyleType), typeof(System.Drawing.Color), typeof(string)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !isAllowedType(type))
                    throw new SerializationException("Type not allowed in preset file: " + typeName);
                return type;
            }

            private static bool isAllowedType(Type type)
            {
                if (type.IsArray)
                    return isAllowedType(type.GetElementType());
                if (type.IsGenericType)
                    return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(isAllowedType);
                return type.IsPrimitive || _allowedTypes.Contains(type);
            }
        }
    }
}
