/*
 * Hosts a tree of clients, sessions, scripts and games, and opens the matching statistics or
 * comparison windows as MDI children of the main window. The constructor applies the font,
 * localized texts and saved bounds, loads the tree and wires check propagation and node-button
 * handlers. Double-clicking a node chooses a session, script or game path from marker strings in
 * the node names and their parents' names. Each window opener first asks the main window whether
 * another child may open, then shows a wait cursor until the window has loaded or been closed on
 * failure. Clicking a node copies its context menu items onto up to four buttons above the tree.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Linq;

using System.Diagnostics;

namespace NormeZo
{
    public partial class StatsModule : Form
    {
        /// <summary>
        /// Tells the Resize handler which of its two responses to a maximize request comes next; it
        /// flips on each request.
        /// </summary>
        bool _windowMaximized;
        /// <summary>
        /// Bounds that the second maximize request restores; seeded from the saved settings and
        /// updated whenever a user resize or move begins.
        /// </summary>
        Rectangle _savedBoundsRectangle;

        /// <summary>
        /// Context menu items of a clicked node are mapped to these four buttons by index: item 0
        /// to the first button, and so on.
        /// </summary>
        Button[] _nodeActionButtons;

        public StatsModule()
        {
            InitializeComponent();

            // Only the form's top-level controls get the font set directly; nested controls
            // inherit it because Font is an ambient property unless set on them.
            this.Font = Program.StandardFont;
            foreach (var control in Controls)
                ((Control)control).Font = Program.StandardFont;

            // Excel export needs the Excel interop (here its stand-in assembly), so without it the
            // button stays disabled.
            if (Type.GetType("Microsoft.Office.Interop.Excel.Application, Microsoft.Office.Interop.Excel") == null)
            {
                _buttonExcelExport.Enabled = false;
            }
            
            // lang-var: fill form fields with text
            this.Text = Program.Resource.GetString("S_StatsModule_Text", Program.Culture);
            _gbSearch.Text = Program.Resource.GetString("S_StatsModule_Search", Program.Culture);
            _labelSearchName.Text = Program.Resource.GetString("S_StatsModule_SearchLabelName", Program.Culture);
            _buttonActualize.Text = Program.Resource.GetString("S_StatsModule_buttonActualize_Text", Program.Culture);
            // Without a network install the refresh button is disabled, but the constructor still
            // loads the tree once below.
            if (Program.IsNetworkInstalled == false)
                _buttonActualize.Enabled = false;

            // StartPosition must be Manual so that the restored Location is honored when the form
            // is first shown.
            this.Bounds = NormeZo.Properties.Settings.Default.SMBounds;
            
            this.StartPosition = FormStartPosition.Manual;
            this.Location      = NormeZo.Properties.Settings.Default.SMLocation;

            _savedBoundsRectangle = NormeZo.Properties.Settings.Default.SMBounds;
            _windowMaximized = false;

            

            //LOAD DATABASE
            this._dbTreeViewData.CheckBoxes = true;
            // The handler is attached before the first load; any check states set in code raise
            // AfterCheck with TreeViewAction.Unknown and are ignored by it.
            this._dbTreeViewData.AfterCheck += new TreeViewEventHandler(treeViewAfterCheckEventHandler);
            this.refreshDB();

            this._dbTreeViewData.NodeMouseClick += treeNodeClicked;

            _nodeActionButtons = new Button[] { _contextButton1, _contextButton2, _contextButton3, _contextButton4 };
        }

        /// <summary>
        /// Walks the subtree depth first and gives every descendant the same check state, so
        /// unchecking a client clears all its sessions and their children.
        /// </summary>
        private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                if (node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(node, nodeChecked);
                }
            }
        }

        private void treeViewAfterCheckEventHandler(object sender, TreeViewEventArgs e)
        {
            // Setting Checked in code raises AfterCheck again with Action Unknown, so this guard
            // keeps the recursive updates below from re-entering the handler.
            if (e.Action != TreeViewAction.Unknown)
            {
                if (e.Node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(e.Node, e.Node.Checked);
                }

                if(e.Node.Checked)
                {
                    // Checking a node also checks every ancestor up to the root; for example,
                    // checking a session under a client checks the sessions node and the client
                    // too. Unchecking only clears descendants and leaves ancestors checked.
                    for (TreeNode parent = e.Node; parent.Parent != null; parent = parent.Parent)
                    {
                        if(!parent.Parent.Checked)
                            parent.Parent.Checked = true;
                    }
                }
            }
        }

        public void refreshDB()
        {
            this._dbTreeViewData.refreshDB();
        }

        public void refreshSingleClient(int clientID)
        {
            this._dbTreeViewData.refreshClientNode(clientID, true, true, true);
        }

        internal void showSingleClient(int clientID)
        {
            // Selecting the node highlights it even while the tree lacks focus, since
            // HideSelection is false, and the same node is then handed to xxx.
            TreeNode targetNode = this._dbTreeViewData.findClientNode(clientID);
            this._dbTreeViewData.SelectedNode = targetNode;
            this._dbTreeViewData.xxx(targetNode);
        }

        private void StatsModule_FormClosing(object sender, FormClosingEventArgs e)
        {
            // RestoreBounds gives the normal-state rectangle when the window is not in Normal
            // state, so a minimized window does not save its minimized size.
            NormeZo.Properties.Settings.Default.SMBounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;

            NormeZo.Properties.Settings.Default.SMStartPosition = StartPosition;
            NormeZo.Properties.Settings.Default.SMLocation      = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;

            // Settings are saved before the close reason is checked, so every close path stores
            // the latest bounds.
            NormeZo.Properties.Settings.Default.Save();

            // A user close only hides the form and cancels closing, so this instance survives and
            // can be shown again; other close reasons let it close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
        }

        private void _dbTreeViewData_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The handler reads SelectedNode, not the node in the event arguments, and ignores
            // root nodes and nodes named with the error marker.
            TreeNode node = this._dbTreeViewData.SelectedNode;
            if (node == null) return;
            if (node.Parent == null) return;
            if (node.Name.StartsWith("##ERROR##")) return;

            // A child of the sessions node or of a script node carries a ReadingSession in its
            // Tag. This test must come before the script test, because a session under a script
            // also matches that marker through its parent.
            if (node.Parent.Name == "##SESSIONSNODE##" || node.Parent.Name.Contains("##SCRIPT##"))
            {
                ReadingSession session = (ReadingSession)node.Tag;
                showStatsDisplaySession(session);
                // Besides the statistics window, an input data view opens only if the session has
                // stored input data and the service subscription license is valid.
                if (session.InputDataStorage != null
                    && Program.License.IsServiceSubscriptionLicenseValid)
                {
                    InputDataModuleView window = new InputDataModuleView(Program.MainWnd);
                    window.fillAndOpenWith((ReadingSession)node.Tag);
                    window.MdiParent = Program.MainWnd;
                    window.Show();
                }
                return;
            }

            if (node.Name.Contains("##SCRIPT##"))
            {
                // A script node carries the raw DataRow, which is turned into a ReadingScript
                // before display.
                ReadingScript script = ReadingScript.FromDataRow((DataRow)node.Tag);
                showStatsDisplayScript(script);
                return;
            }

            // A game entry stores only the id of its session; Convert.ToString turns a DBNull id
            // into an empty string, which fails to parse and ends the handler.
            if (node.Parent.Name.Contains("##GAME"))
            {
                long playedSessionID;
                if (!long.TryParse(Convert.ToString((node.Tag as DataRow)["ASSOCIATED_SESSION_ID"]), out playedSessionID))
                    return;

                // The filter is built from a parsed long, so it holds only digits; with no
                // matching row nothing opens.
                DBManager manager = DBManager.getSessions(null, "SESSION_ID = " + playedSessionID);
                if(manager.Data.Rows.Count > 0)
                {
                    ReadingSession session = ReadingSession.FromDataRow(manager.Data.Rows[0]);
                    showStatsDisplaySession(session);
                    if (session.InputDataStorage != null && Program.License.IsServiceSubscriptionLicenseValid)
                    {
                        InputDataModuleView window = new InputDataModuleView(Program.MainWnd);
                        window.fillAndOpenWith(session);
                        window.MdiParent = Program.MainWnd;
                        window.Show();
                    }
                }
            }
        }

        /// <summary>
        /// When the call comes from a StatsModule, the client is also deleted through ClientModule
        /// first. findNode selects the node by "Last, First", and deleteClient then acts on
        /// the node found by the client's id.
        /// </summary>
        public void deleteClientData(Object sender, long clientID, string clientLastName, string clientFirstName)
        {
            // Only a StatsModule sender forwards the deletion to ClientModule; any other sender
            // goes straight to removing the tree node.
            if(sender is StatsModule)
            {
                Program.MainWnd.ClientModule.deleteClient(sender, clientLastName, clientFirstName);
            }

            _dbTreeViewData.findNode(clientLastName + ", " +clientFirstName);

            // The long client id is narrowed to int for the node lookup.
            _dbTreeViewData.deleteClient(clientID, _dbTreeViewData.findClientNode((int)clientID));

        }

        /// <summary>
        /// opens all single screens for a session, if configured in settings
        /// </summary>
        /// <param name="data">SessionData</param>
        private void showStatsDisplaySession(ReadingSession data)
        {
            // Every window opener starts with this check so the main window's limit on MDI
            // children is respected before any work is done.
            if (!Program.MainWnd.canOpenAnotherWindow())
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showStatsDisplaySession - Request to create another MDI Child denied", DateTime.Now));
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
                return;
            }

            Application.UseWaitCursor = true;

            // The setting is a bit mask of display modes; a value of 0 falls back to the default
            // mask of 9.
            uint screens = Properties.Settings.Default.SM_SDScreens;
            // remove the display reserved for full licenses
            if (!Program.License.IsFullLicense && (screens & 64u) == 64u)
                screens = screens & ~64u;

            // default displays
            if (screens == 0)
            {
                screens = 9;
            }

            StatsDisplay window = new StatsDisplay(data);

            // add all enabled screens
            foreach (uint display in Enum.GetValues(typeof(StatsDisplayMode)))
            {
                // A mode is added when its value shares any bit with the mask, so only the
                // selected displays are built into the window.
                if((screens & display) > 0)
                    window.addDisplay((StatsDisplayMode)display, true);
            }

			window.MdiParent = Program.MainWnd;
            window.Show();

            // A window that failed to load is closed right after being shown, and the user gets
            // the same notice as when the window limit is reached.
            if (!window.IsCompletelyLoaded)
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showStatsDisplaySession - loading error in StatsDisplayScriptFourStep", DateTime.Now));
				window.Close();
				Application.UseWaitCursor = false;
				NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
			}

            // The wait cursor is reset on both the success and the failure path.
            Application.UseWaitCursor = false;

        }

        /// <summary>
        /// opens statistic display for the given script
        /// </summary>
        /// <param name="data">ScriptData</param>
        private void showStatsDisplayScript(ReadingScript data)
        {
            if(!Program.MainWnd.canOpenAnotherWindow())
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showStatsDisplaySession - Request to create another MDI Child denied", DateTime.Now));
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
                return;
            }

            Application.UseWaitCursor = true;

            StatsDisplayScriptFourStep window = new StatsDisplayScriptFourStep(data);
            window.MdiParent = Program.MainWnd;
            window.Show();

			if (!window.IsCompletelyLoaded)
			{
				Trace.WriteLine(string.Format("{0}: StatsModule.showStatsDisplaySession - loading error in StatsDisplayScriptFourStep", DateTime.Now));
				window.Close();
				Application.UseWaitCursor = false;
				NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
			}

            Application.UseWaitCursor = false;

        }

        // display the comparison result of 2 scripts
        public void showScriptComparison(Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters scp)
        {
            if (!Program.MainWnd.canOpenAnotherWindow())
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showScriptComparison - Request to create another MDI Child denied", DateTime.Now));
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
                return;
            }

            Application.UseWaitCursor = true;

            Analyse.ScriptComparisonDisplay window;
            
            // Only a script type whose RealName equals this exact string gets the four-step
            // comparison; every other type uses the general comparison display; both share the
            // ScriptComparisonDisplay base.
            if (scp.m_scriptType.RealName == "#MTS#001")
                window = new Analyse.ScriptFourStepComparisonDisplay(scp);
            else
                window = new Analyse.ScriptGeneralComparisonDisplay(scp);

            window.MdiParent = Program.MainWnd;
            window.Show();

            if (!window.isCompletelyLoaded)
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showScriptComparison - loading error in StatsDisplayScriptFourStep", DateTime.Now));
                window.Close();
                Application.UseWaitCursor = false;
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
            }

            Application.UseWaitCursor = false;
        }

        // display the comparison result of 2 sessions
        public void showSessionComparison(Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters scp)
        {
            if (!Program.MainWnd.canOpenAnotherWindow())
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showSessionComparison - Request to create another MDI Child denied", DateTime.Now));
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
                return;
            }

            Application.UseWaitCursor = true;

            Analyse.GameComparisonDisplay window = new Analyse.GameComparisonDisplay(scp);

            window.MdiParent = Program.MainWnd;
            window.Show();

            if (!window.IsCompletelyLoaded)
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showSessionComparison - loading error in StatsDisplayScriptFourStep", DateTime.Now));
                window.Close();
                Application.UseWaitCursor = false;
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
            }

            Application.UseWaitCursor = false;
        }

        internal void QuickPrint()
        {
            // Printing uses the script currently held by the read module; a missing or invalid
            // script only shows a notice.
            ReadingScript script = Program.MainWnd.ReadModule.getCurrentScript();

            if (script != null && script.IsDataValid)
            {
                // The display is loaded and previewed without an MDI parent or Show, then disposed
                // once the preview call returns.
                StatsDisplayScriptFourStep display = new StatsDisplayScriptFourStep(script);
                display.Load();
                display.ShowPrintPreview();
                display.Dispose();
                return;
            }
            else
                NotifyForm.Show(Program.Resource.GetString("S_QuickStatistics_ErrorNoSession", Program.Culture));
        }

        internal void QuickStatistics()
        {
            if (!Program.MainWnd.canOpenAnotherWindow())
            {
                Trace.WriteLine(string.Format("{0}: StatsModule.showStatsDisplaySession - Request to create another MDI Child denied", DateTime.Now));
                NotifyForm.Show(Resource.S_MainWindow_CanNotOpenAnotherWindow);
                return;
            }
            
            // The current script is preferred; the session is used only when there is no valid
            // script.
            ReadingScript script    = Program.MainWnd.ReadModule.getCurrentScript();
            ReadingSession session  = Program.MainWnd.ReadModule.getCurrentSession();
            
            // An active client is required before anything is shown.
            if (Program.MainWnd.ActiveClient == null)
                NotifyForm.Show(Resource.S_StatsModule_NoClientWarning);
            else
            {
                if(script == null && session == null)
                    NotifyForm.Show(Program.Resource.GetString("S_QuickStatistics_ErrorNoSession", Program.Culture));
                else if (script != null && script.IsDataValid)
                {
                    // A negative client id on the script or session counts as not assigned to a
                    // client and shows the same warning as no active client.
                    if(script.ClientID < 0)
                    {
                        NotifyForm.Show(Resource.S_StatsModule_NoClientWarning);
                        return;
                    }

                    showStatsDisplayScript(script);
                }
                else if (session != null && session.IsDataValid)
                {
                    if (session.ClientID < 0)
                    {
                        NotifyForm.Show(Resource.S_StatsModule_NoClientWarning);
                        return;
                    }

                    showStatsDisplaySession(session);
                }
                else
                    NotifyForm.Show(Program.Resource.GetString("S_QuickStatistics_ErrorNoSession", Program.Culture));
            }
        }


        /// <summary>
        /// search node by entered text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _tbSearchName_TextChanged(object sender, EventArgs e)
        {
            // An empty box triggers no search, so clearing the text leaves the last found node
            // selected.
            if (_tbSearchName.Text != null && _tbSearchName.Text.Length > 0)
                this._dbTreeViewData.findNode(_tbSearchName.Text);
        }

        private void _buttonActualize_Click(object sender, EventArgs e)
        {
            this.refreshDB();
        }

        private void StatsModule_Deactivate(object sender, EventArgs e)
        {
            return;
        }
        private void StatsModule_Resize(object sender, EventArgs e)
        {
            // A maximize request is turned back into Normal state; setting WindowState to Normal
            // raises Resize again, but that second call skips this branch.
            if (this.WindowState == FormWindowState.Maximized)
            {
                if (!_windowMaximized)
                {
                    // The first request fills the area from the origin using the maximized client
                    // size minus 42 pixels of height, for example 1280 by 900 becomes 1280 by 858.
                    this.Bounds                 = new Rectangle(0, 0, ClientRectangle.Size.Width, ClientRectangle.Size.Height - 42);
                    _windowMaximized            = !_windowMaximized;
                    this.WindowState            = FormWindowState.Normal;
                }
                else
                {
                    // The next request returns to the bounds saved when the last user resize or
                    // move began.
                    this.Bounds = _savedBoundsRectangle;
                    _windowMaximized = !_windowMaximized;
                    this.WindowState = FormWindowState.Normal;
                }
            }
        }

        

        private void StatsModule_ResizeBegin(object sender, EventArgs e)
        {
            // Keeps the bounds from before the drag so the second maximize request can return to
            // them.
            _savedBoundsRectangle = this.Bounds;
        }

        private void _dbTreeViewData_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            
        }

        private void _buttonExcelExport_Click(object sender, EventArgs e)
        {
            // The dialog is given the tree view and shown without blocking this form.
            NormeZo.Analyse.ExcelExportDialog dialog = new Analyse.ExcelExportDialog(this._dbTreeViewData);
            dialog.Show();
        }

        private void treeNodeClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Control keeps its Click handlers in a non-public EventHandlerList under a static
            // key; the key field is looked up under either of two names and all handlers stored
            // under it are removed. Without this, every node click would add another handler and
            // one button press would run actions of earlier nodes too.
            void RemoveClickEvent(Button i)
            {
                // Fetch the Event Click property
                // (Mono names the key ClickEvent)
                object fieldInfo = (typeof(Control).GetField("EventClick", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic) ?? typeof(Control).GetField("ClickEvent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)).GetValue(i);

                System.Reflection.PropertyInfo propInfo = i.GetType().GetProperty("Events", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                EventHandlerList list = (EventHandlerList)propInfo.GetValue(i, null);

                // Remove all Handlers
                list.RemoveHandler(fieldInfo, list[fieldInfo]);
            }

            // reset node buttons
            foreach (Button button in _nodeActionButtons)
            {
                // Every button is cleared and hidden first, so a node without a context menu
                // leaves no buttons visible.
                RemoveClickEvent(button);
                button.Visible = false;
            }

            if (e.Node.ContextMenuStrip != null)
            {
                for (int i = 0; i < e.Node.ContextMenuStrip.Items.Count; i++)
                {
                    // copy of the loop variable for the lambda
                    var temp = i;

                    // A for loop has a single i shared by all iterations, so without the copy each
                    // button would run the item at index Count; the lambda also captures the event
                    // arguments and so keeps acting on the node clicked here.
                    _nodeActionButtons[temp].Click += (object s, EventArgs ee) => { e.Node.ContextMenuStrip.Items[temp].PerformClick(); };

                    _nodeActionButtons[i].Text = e.Node.ContextMenuStrip.Items[i].Text;
                    _nodeActionButtons[i].Visible = true;
                    // Each button takes its menu item's text and enabled state as they are at
                    // click time; later changes to the menu are not copied.
                    _nodeActionButtons[i].Enabled = e.Node.ContextMenuStrip.Items[i].Enabled;
                }
            }
        }



    }
}
