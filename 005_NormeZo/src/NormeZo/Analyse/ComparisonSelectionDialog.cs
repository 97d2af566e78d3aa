/*
 * Builds, in code, a fixed-size dialog that lists each child of a group node whose Tag is a
 * DataRow, with two radio buttons for the kind of comparison. Every change to a check box
 * re-evaluates the OK button after the check has taken effect. On OK, the checked entries become a
 * ComparisonParameters object: loaded scripts, or the sessions behind the checked games, sorted by
 * start time. The dialog then closes with DialogResult.OK. Cancel closes it and leaves Parameters
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NormeZo.Analyse
{
    /// <summary>
    /// Selection behind ScriptFourStepComparisonDisplay.ShowComparisonSelectionDialog: the
    /// scripts or games under a client's group node, checked by the user, and the kind of
    /// comparison. OK is enabled for two or more entries of one script name or game type.
    /// </summary>
    public class ComparisonSelectionDialog : Form
    {
        private TreeNode _groupNode;
        private ScriptFourStepComparisonDisplay.ComparisonParameters.InputType _inputType;
        private CheckedListBox _list;
        private RadioButton _rbGradient;
        private RadioButton _rbChange;
        private Button _buttonOK;

        /// <summary>
        /// Filled when the dialog ends with OK.
        /// </summary>
        public ScriptFourStepComparisonDisplay.ComparisonParameters Parameters { get; private set; }

        public ComparisonSelectionDialog(TreeNode groupNode, ScriptFourStepComparisonDisplay.ComparisonParameters.InputType inputType)
        {
            _groupNode = groupNode;
            _inputType = inputType;
            bool isScripts = inputType == ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts;

            // The caption is "parent - group" when the group node has a parent, for example "A -
            // Scripts", and just the group's text for a root node.
            Text = (groupNode.Parent != null ? groupNode.Parent.Text + " - " : "") + groupNode.Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 360);

            _list = new CheckedListBox();
            _list.CheckOnClick = true;
            _list.Bounds = new Rectangle(10, 10, 400, 250);
            // Only nodes tagged with a DataRow are listed, which is what lets the Entry
            // constructor cast Tag without a check.
            foreach (TreeNode node in groupNode.Nodes)
                if (node.Tag is DataRow)
                    _list.Items.Add(new Entry(node));
            // ItemCheck fires before CheckedItems changes, so updateOK is posted with BeginInvoke
            // and runs once the new check state is visible.
            _list.ItemCheck += (s, e) => BeginInvoke((Action)updateOK);

            _rbGradient = new RadioButton();
            _rbGradient.Text = isScripts ? Resource.S_Compare_Script3 : Resource.S_Compare_Session4;
            _rbGradient.Bounds = new Rectangle(10, 270, 400, 22);
            // Gradient is preselected, so one kind is always chosen; createParameters picks Change
            // only when that button is checked.
            _rbGradient.Checked = true;
            _rbChange = new RadioButton();
            _rbChange.Text = isScripts ? Resource.S_Compare_Script4 : Resource.S_Compare_Session5;
            _rbChange.Bounds = new Rectangle(10, 295, 400, 22);

            _buttonOK = new Button();
            _buttonOK.Text = Resource.S_NotifyForm_ButtonOK_Text;
            _buttonOK.Bounds = new Rectangle(220, 325, 90, 25);
            // Starts disabled because nothing is checked yet; updateOK is the only place that
            // enables it.
            _buttonOK.Enabled = false;
            _buttonOK.Click += buttonOK_Click;
            Button buttonCancel = new Button();
            buttonCancel.Text = Resource.S_NotifyForm_ButtonCancel_Text;
            buttonCancel.Bounds = new Rectangle(320, 325, 90, 25);
            // This DialogResult closes the modal dialog without a click handler, so Parameters
            // stays null.
            buttonCancel.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { _list, _rbGradient, _rbChange, _buttonOK, buttonCancel });
            AcceptButton = _buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// A list entry: the tree node, shown with its text, and the script name or game type
        /// that must match among the checked entries.
        /// </summary>
        private class Entry
        {
            public TreeNode Node;
            public string Kind;
            public Entry(TreeNode node)
            {
                Node = node;
                DataRow row = (DataRow)node.Tag;
                // Kind comes from the NAME column when the table has one, else from TYPE. A row
                // with neither column makes the DataRow indexer throw.
                Kind = row.Table.Columns.Contains("NAME") ? row["NAME"].ToString() : row["TYPE"].ToString();
            }
            public override string ToString() { return Node.Text; }
        }

        private void updateOK()
        {
            // Example: three checked entries with kinds "A", "A", "B" give two distinct kinds, so
            // OK stays disabled. Two "A" entries enable it.
            var kinds = _list.CheckedItems.Cast<Entry>().Select(entry => entry.Kind).Distinct().Count();
            _buttonOK.Enabled = _list.CheckedItems.Count >= 2 && kinds == 1;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The finally block restores the cursor even if loading throws. In that case
            // DialogResult and Close below are never reached.
            Cursor = Cursors.WaitCursor;
            try
            {
                Parameters = createParameters(_list.CheckedItems.Cast<Entry>().ToList());
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Loads the checked scripts, or the sessions the checked games were played in, ordered
        /// by start time.
        /// </summary>
        private ScriptFourStepComparisonDisplay.ComparisonParameters createParameters(List<Entry> entries)
        {
            var scp = new ScriptFourStepComparisonDisplay.ComparisonParameters();
            scp.m_inputType = _inputType;
            scp.m_comparisonType = _rbChange.Checked
                ? ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Change
                : ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Gradient;
            scp.parentNode = _groupNode;

            if (_inputType == ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts)
            {
                // Sorting puts the earliest script at index 0. That script names the comparison
                // and its session count sizes the chart grid.
                scp.m_scripts = entries.Select(entry => ReadingScript.FromDataRow((DataRow)entry.Node.Tag))
                                       .OrderBy(script => script.StartTime).ToArray();
                scp.m_scriptType = new ScriptFourStepComparisonDisplay.ComparisonParameters.ScriptType
                {
                    RealName = scp.m_scripts[0].RealName,
                    Name = scp.m_scripts[0].Name
                };
                scp.m_sessionType = scp.m_scripts[0].Name;
                // Three rows (fluctuation, velocity, area), one column per session of the first
                // script. The comparison display fills these cells later.
                scp.m_chartParameter = new ScriptFourStepComparisonDisplay.ComparisonParameters.ChartParameter[3, scp.m_scripts[0].Sessions.Count];
            }
            else
            {
                var games = new List<KeyValuePair<ReadingSession, string>>();
                foreach (Entry entry in entries)
                {
                    DataRow row = (DataRow)entry.Node.Tag;
                    long sessionID;
                    // Convert.ToString turns DBNull into "", so a game without a session id fails
                    // to parse and is skipped. A game whose session row is missing is skipped too,
                    // so m_games can be shorter than the checked list, even empty.
                    if (!long.TryParse(Convert.ToString(row["ASSOCIATED_SESSION_ID"]), out sessionID))
                        continue;
                    DBManager manager = new DBManager();
                    manager.fillData("select * from BB_READING_SESSION where SESSION_ID = @0", sessionID);
                    if (manager.Data.Rows.Count == 0)
                        continue;
                    string info = row.Table.Columns.Contains("GAMESPECIFICDATA") ? row["GAMESPECIFICDATA"].ToString() : "";
                    games.Add(new KeyValuePair<ReadingSession, string>(ReadingSession.FromDataRow(manager.Data.Rows[0]), info));
                }
                // The pairs are sorted together so that m_sessionsInfo keeps the same index as
                // m_games.
                games = games.OrderBy(game => game.Key.StartTime).ToList();
                scp.m_games = games.Select(game => game.Key).ToArray();
                scp.m_sessionsInfo = games.Select(game => game.Value).ToArray();
                // This uses the first checked entry's Kind. updateOK only enabled OK when all
                // checked kinds were equal.
                scp.m_sessionType = entries[0].Kind;
                scp.m_chartParameter = new ScriptFourStepComparisonDisplay.ComparisonParameters.ChartParameter[1, 1];
            }
            return scp;
        }
    }
}
