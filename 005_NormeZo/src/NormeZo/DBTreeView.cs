/*
 * Shows the database's clients as a lazily loaded tree. A background worker first builds one
 * collapsed node per client, each holding a placeholder child. Expanding a client starts a second
 * worker that builds its scripts, sessions and games groups off the UI thread, then swaps the
 * finished node in at the old position. Every node's Name carries a marker such as ##CLIENT## or
 * ##SESSION## with IDs, and the menu, search and lazy-load code dispatch on these markers while
 * Tag holds the DataRow or ReadingSession. _refreshingNodesByWorker and _refreshQueue allow one
 * running refresh per client node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using NormeZo.Analyse ;

namespace NormeZo
{
    public class DBTreeView : TreeView
    {
        /// <summary>
        /// Menu for session, script and game nodes; the handlers it calls act on SelectedNode.
        /// </summary>
        private ContextMenuStrip _contextMenuNormal;
        /// <summary>
        /// Menu for the scripts and games group nodes, whose handler opens a comparison dialog.
        /// </summary>
        private ContextMenuStrip _contextMenuComparison;
        /// <summary>
        /// Builds the whole client list; refreshDB starts it and IsBusy reports it.
        /// </summary>
        private BackgroundWorker _bgwCreateTree;
        /// <summary>
        /// Holds the client nodes; findClientNode and the refresh handlers look clients up here,
        /// and _bgwCreateTree_DoWork replaces it when a full build ends.
        /// </summary>
        private TreeNode _rootNode;
        /// <summary>
        /// Maps each running client worker to the client node it is rebuilding; the entry is
        /// removed in worker_RunWorkerCompleted, and a non-empty map makes IsBusy true.
        /// </summary>
        private Hashtable _refreshingNodesByWorker;
        /// <summary>
        /// Client IDs whose refresh was asked for while their node was still being rebuilt; one is
        /// taken each time a refresh completes.
        /// </summary>
        private Queue<int> _refreshQueue;
        private IContainer components;

        /// <summary>
        /// True while the full build or any client refresh runs; refreshDB does nothing then.
        /// </summary>
        public bool IsBusy { get { return _bgwCreateTree.IsBusy || _refreshingNodesByWorker.Count > 0; } }

        public DBTreeView()
        {
            InitializeComponent();
            _rootNode = new TreeNode();
            _refreshingNodesByWorker = new Hashtable();
            _refreshQueue = new Queue<int>();

            _bgwCreateTree = new BackgroundWorker();
            _bgwCreateTree.WorkerReportsProgress = true;
            // Only DoWork runs on a pool thread; ProgressChanged and RunWorkerCompleted are raised
            // on the UI thread that called RunWorkerAsync, so those handlers may change nodes.
            _bgwCreateTree.DoWork += new DoWorkEventHandler(_bgwCreateTree_DoWork);
            _bgwCreateTree.ProgressChanged += new ProgressChangedEventHandler(_bgwCreateTree_ProgressChanged);
            _bgwCreateTree.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bgwCreateTree_RunWorkerCompleted);

            _contextMenuNormal = new ContextMenuStrip();
            _contextMenuNormal.Items.Add(Resource.S_StatsModule_ContextMenu_Delete).Click += new EventHandler(deleteNode);
            ToolStripItem exportItem = _contextMenuNormal.Items.Add(Resource.S_CSV_Export);
            exportItem.Click += new EventHandler(exportNode);
            // The licence flag is read once, when the control is constructed.
            exportItem.Enabled = Program.License.IsServiceSubscriptionLicenseValid;

            _contextMenuComparison = new ContextMenuStrip();
            ToolStripItem compareItem = _contextMenuComparison.Items.Add(Resource.S_Compare_Session6);
            compareItem.Click += new EventHandler(showComparison);
            compareItem.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
        }

        private void _bgwCreateTree_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The finished root replaces the gray progress placeholder that refreshDB added;
            // BeginUpdate and EndUpdate keep the view from repainting for each change.
            BeginUpdate();
            Nodes.Clear();
            Nodes.Add(_rootNode);
            _rootNode.Expand();
            EndUpdate();
        }

        private void _bgwCreateTree_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Nodes[0] is the placeholder from refreshDB; if the view holds no node the
                // indexer throws and the catch drops the update.
                Nodes[0].Text = string.Format("{0}%", e.ProgressPercentage);
                Invalidate();                
            }
            catch
            {
                // Nothing.
            }
        }

        private void _bgwCreateTree_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and builds a detached tree; it enters the view only in
            // _bgwCreateTree_RunWorkerCompleted.
            _rootNode = createRootNode();
        }        

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The context-menu handlers act on SelectedNode, so a right click first selects
                // the node under the pointer; over empty space GetNodeAt gives null and the
                // handlers return at once.
                SelectedNode = GetNodeAt(e.Location);
            }
            base.OnMouseDown(e);
        }


        /// <summary>
        /// Walks each group of the client and runs deleteNode on every node in it, so each goes
        /// through the same marker dispatch as a menu click; the client's own row is left in place.
        /// An unloaded client has only the dummy child, which has no children, so nothing is
        /// deleted.
        /// </summary>
        public void deleteClient(long clientID, TreeNode clientNode)
        {
            if (clientNode == null) return; // not in the tree (it is being built again): nothing to delete here
            // Copies of the collections are walked: deleting a node removes it, and an emptied
            // group, from the collection.
            foreach (TreeNode node1 in new ArrayList(clientNode.Nodes))
            {
                foreach (TreeNode node2 in new ArrayList(node1.Nodes))
                {
                    // deleteNode reads only SelectedNode, so it is set before each call.
                    this.SelectedNode = node2;
                    this.deleteNode(this, null);
                }
            }
        }

        #region context menu event handler

        /// <summary>
        /// Markers are matched with Contains. Group nodes (##SCRIPTSNODE##, ##SESSIONSNODE##,
        /// ##GAMESNODE##) and ##ERROR##SESSION nodes match none of the four branches, so choosing
        /// Delete on them does nothing.
        /// </summary>
        private void deleteNode(object sender, System.EventArgs e)
        {
            if (this.SelectedNode == null)
                return;

            if (this.SelectedNode.Name.Contains("##CLIENT##"))
            {
                // delete client
                this.deleteClient((int)(this.SelectedNode.Tag as DataRow)["CLIENTID"], this.SelectedNode);
            }
            else if (this.SelectedNode.Name.Contains("##SESSION##"))
            {
                // delete session node
                // first check whether this is part of a script node
                if (this.SelectedNode.Parent.Name.Contains("##SCRIPT##")) // is this a script node?
                {
                    // A session inside a script can only go with the whole script, through
                    // deleteScriptNode.
                    MessageBox.Show(Resource.S_CannotDeleteSingleSessionFromScript, Resource.S_Error, 
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    this.deleteSessionNode(this.SelectedNode);
                }
            }
            else if (this.SelectedNode.Name.Contains("##SCRIPT##"))
            {
                // delete script node
                this.deleteScriptNode(this.SelectedNode);
            }
            else if (this.SelectedNode.Name.Contains("##GAME##"))
            {
                // delete game node
                this.deleteGameNode(this.SelectedNode);
            }
        }

        /// <summary>
        /// Client and group nodes export nothing; only session, script and game nodes reach an
        /// exporter.
        /// </summary>
        private void exportNode(object sender, System.EventArgs e)
        {
            if (this.SelectedNode == null)
                return;

            if (this.SelectedNode.Name.Contains("##CLIENT##"))
            {
                return;
            }

            if (this.SelectedNode.Name.Contains("##SESSION##"))
            {
                // export session node
                this.exportSessionNode(this.SelectedNode);
            }
            else if (this.SelectedNode.Name.Contains("##SCRIPT##"))
            {
                // export script node
                this.exportScriptNode(this.SelectedNode);
            }
            else if (this.SelectedNode.Name.Contains("##GAME##"))
            {
                // export game node
                this.exportGameNode(this.SelectedNode);
            }
        }

        /// <summary>
        /// Opens the selection dialog for the chosen group node; a null result means nothing is
        /// shown. Scripts go to showScriptComparison, games to showSessionComparison.
        /// </summary>
        public void showComparison(object sender, System.EventArgs e)
        {
            if (this.SelectedNode == null)
                return;

            if ( this.SelectedNode.Name.Contains("##SCRIPTSNODE##") )
            {
                ScriptFourStepComparisonDisplay.ComparisonParameters numbers
                    = ScriptFourStepComparisonDisplay.ShowComparisonSelectionDialog( this.SelectedNode,
                                                                                     ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts  );
                if (numbers != null)
                {
                    Program.MainWnd.StatisticsModule.showScriptComparison(numbers);
                }
            }
            else if (this.SelectedNode.Name.Contains("##GAMESNODE##"))
            {
                ScriptFourStepComparisonDisplay.ComparisonParameters numbers
                    = ScriptFourStepComparisonDisplay.ShowComparisonSelectionDialog( this.SelectedNode,
                                                                                     ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Games   );
                if (numbers != null)
                {
                    Program.MainWnd.StatisticsModule.showSessionComparison(numbers);
                }
            }
        }
        #endregion

        #region some delete functions of nodes

        private void deleteSessionNode(TreeNode node)
        {
            // Session nodes hold a ReadingSession in Tag, whose ID keys the row.
            DBManager.deleteRowFromTable("BB_READING_SESSION", "SESSION_ID", (node.Tag as ReadingSession).ID);
            TreeNode parent = node.Parent;
            node.Remove(); // remove from parent
            // An emptied parent is removed as well, so the last session of a script takes the
            // script node with it, and the last one of the sessions group removes that group from
            // the client.
            if (parent.Nodes.Count == 0)
            {
                parent.Remove();
            }
        }

        private void exportSessionNode(TreeNode node)
        {            
            // The wait cursor is set on both the application and the control; the export's
            // exceptions are caught, so the reset below runs after success and failure alike.
            Application.UseWaitCursor = true;
            this.UseWaitCursor = true;
            try
            {
                MelvariaConnector.Exporter.exportSession((ReadingSession)node.Tag, true, true);
                MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // The failure is traced and its message shown; the user is not asked to retry.
                System.Diagnostics.Trace.WriteLine(ex);
                MessageBox.Show(Resource.S_CsvExportError + "\n" + ex.Message, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.UseWaitCursor = false;
            this.UseWaitCursor = false;
        }

        /// <summary>
        /// Deletes the script row, then each session through deleteSessionNode, always taking
        /// Nodes[0] because each call removes that node. Example: a script with three sessions
        /// takes three calls; the third finds the script node empty and removes it, then the check
        /// below removes the scripts group if that was its only script.
        /// </summary>
        private void deleteScriptNode(TreeNode node)
        {
            DBManager.deleteRowFromTable("BB_READING_SCRIPT", "SCRIPT_ID", (node.Tag as DataRow)["SCRIPT_ID"]);
            TreeNode parent = node.Parent;
            while (node.Nodes.Count > 0)
            {
                deleteSessionNode(node.Nodes[0]);
            }
            if (parent.Nodes.Count == 0)
            {
                parent.Remove();
            }
        }

        private void exportScriptNode(TreeNode node)
        {
            Application.UseWaitCursor = true;
            this.UseWaitCursor = true;
            try
            {
                // Script nodes hold the raw DataRow in Tag, converted here.
                MelvariaConnector.Exporter.exportScript(ReadingScript.FromDataRow((DataRow)node.Tag), true, true);
                MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                MessageBox.Show(Resource.S_CsvExportError + "\n" + ex.Message, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.UseWaitCursor = false;
            this.UseWaitCursor = false;
        }

        private void deleteGameNode(TreeNode node)
        {
            // A game also owns one session row, named by ASSOCIATED_SESSION_ID, which is deleted
            // with it.
            DBManager.deleteRowFromTable("BB_THERAPY_GAME", "GAME_ID", (node.Tag as DataRow)["GAME_ID"]);
            DBManager.deleteRowFromTable("BB_READING_SESSION", "SESSION_ID", (node.Tag as DataRow)["ASSOCIATED_SESSION_ID"]);
            TreeNode parent = node.Parent;
            node.Remove(); // remove from parent
            if (parent.Nodes.Count == 0)
            {
                parent.Remove();
            }
        }

        private void exportGameNode(TreeNode node)
        {
            Application.UseWaitCursor = true;
            this.UseWaitCursor = true;
            DBManager dbm = new DBManager();                        
            // Loads the game's session with the columns a full ReadingSession needs; the ID is
            // appended straight into the SQL text.
            dbm.fillData( "select STARTTIME, CLIENT_ID, SESSION_ID, SESSIONTYPE, SESSION_NAME, NBPOINTS, INTERVAL, DATA, NOTES," +
                          " BOUNDS, DURATION, ASSOCIATED_SCRIPT_ID, SENSITIVITY, ADDITIONALFLAGS, DEVICEID, MX, MY, LTX," +
                          " LTY, LBX, LBY, RTX, RTY, RBX, RBY from BB_READING_SESSION where SESSION_ID=" +
                          (node.Tag as DataRow)["ASSOCIATED_SESSION_ID"] ) ;            
            
            // With no matching session row nothing is exported and no message appears.
            if (dbm.Data.Rows.Count > 0)
            {
                ReadingSession session = ReadingSession.FromDataRow(dbm.Data.Rows[0]);
                // The game data are read by the same session ID.
                Games.GameSession game = DBManager.readGameSession((int)dbm.Data.Rows[0]["SESSION_ID"]);
                try
                {
                    MelvariaConnector.Exporter.exportGame(session, game, true, true);
                    MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                    MessageBox.Show(Resource.S_CsvExportError + "\n" + ex.Message, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            Application.UseWaitCursor = false;
            this.UseWaitCursor = false;
        }

        #endregion

        #region print functions for script nodes
        /// <summary>
        /// Each print handler builds a four-step statistics display for the selected node's script
        /// and opens one dialog of its PrintEngine.
        /// </summary>
        private void doPrintDialog(object sender, EventArgs e)
        {
            StatsDisplayScriptFourStep disp = new StatsDisplayScriptFourStep((ReadingScript)this.SelectedNode.Tag);
            disp.PrintEngine.ShowPrintDialog();
        }

        private void doPrintPreview(object sender, EventArgs e)
        {
            StatsDisplayScriptFourStep disp = new StatsDisplayScriptFourStep(ReadingScript.FromDataRow((DataRow)this.SelectedNode.Tag));
            disp.PrintEngine.ShowPreview();
        }

        private void doPageSettings(object sender, EventArgs e)
        {
            StatsDisplayScriptFourStep disp = new StatsDisplayScriptFourStep((ReadingScript)this.SelectedNode.Tag);
            disp.PrintEngine.ShowPageSettings();
        }
        #endregion

        /// <summary>
        /// Clears the selection first, so after a search without a match no node is selected.
        /// </summary>
        public void findNode( string str)
        {
            this.SelectedNode  =  null  ;
            findNode( this.Nodes, str ) ;
        }

        /// <summary>
        /// Depth-first in display order; the first node whose Name or Text contains the text,
        /// ignoring case, is selected and the search stops. Only loaded nodes are searched, so
        /// unloaded clients are matched only by their own name or text. Example: searching
        /// "##client##12" lowercases both sides and hits "##CLIENT##12" or "##CLIENT##120",
        /// whichever comes first.
        /// </summary>
        private bool findNode( TreeNodeCollection nodes, string str)
        {
            foreach ( TreeNode node in nodes )
            {
                if ( node.Name.ToLower().Contains(str.ToLower()) || node.Text.ToLower().Contains(str.ToLower()) )
                {
                    this.SelectedNode  =  node  ;
                    // Expanding the parent shows the match inside its group.
                    if ( node.Parent != null)
                        node.Parent.Expand();

                    return true;
                }

                if ( findNode( node.Nodes, str ) == true )
                    return true  ;
            }

            return false ;
        }

        /// <summary>
        /// Looks only at the direct children of _rootNode, by the exact key built by
        /// buildClientNode, and returns null when the client is not listed.
        /// </summary>
        public TreeNode findClientNode(int clientID)
        {
            string nodeName = string.Format("##CLIENT##{0}", clientID);
            TreeNode[] nodes = _rootNode.Nodes.Find(nodeName, false);
            if (nodes.Length > 0) return nodes[0];
            else return null;
        }

        /// <summary>
        /// Builds the scripts group: each script node lists its sessions in the order stored in the
        /// script, numbered from 01.
        /// </summary>
        private TreeNode buildScriptsNode(int clientID)
        {
            TreeNode scriptsNode = new TreeNode(Resource.S_DBTreeView_ScriptsNode);
            scriptsNode.Name = "##SCRIPTSNODE##";
            scriptsNode.ContextMenuStrip = _contextMenuComparison;

            DBManager db = new DBManager();
            db.fillData("select * from BB_READING_SCRIPT where CLIENT_ID=" + clientID + " order by NAME DESC, SCRIPT_ID");
            // Primary keys let Rows.Find look sessions up by SESSION_ID below.
            DataColumn[] keyCol = { db.Data.Columns["SCRIPT_ID"] };
            db.Data.PrimaryKey = keyCol;

            DBManager dbs = new DBManager();
            dbs.fillData("select * from BB_READING_SESSION where CLIENT_ID=" + clientID + " order by STARTTIME");
            DataColumn[] key = { dbs.Data.Columns["SESSION_ID"] };
            dbs.Data.PrimaryKey = key;

            for (int iScripts = 0; iScripts < db.Data.Rows.Count; iScripts++)
            {
                DataRow row = db.Data.Rows[iScripts];
                ReadingScript script = ReadingScript.FromDataRow(row);
                if ((int)row["CLIENT_ID"] != clientID) continue;

                // STARTTIME is stored as DateTime.ToBinary output and converted back for the
                // label.
                TreeNode curScript = new TreeNode(DateTime.FromBinary((long)row["STARTTIME"]).ToString() + " - " + script.Name);
                // The name reads ##SCRIPT##<starttime>##<name>##, which the ##SCRIPT## dispatch in
                // deleteNode and exportNode matches.
                curScript.Name = "##SCRIPT##" + row["STARTTIME"].ToString() + "##" + script.Name + "##";
                curScript.Tag = row;

                // SESSION_IDS is a blob of session IDs; a position in this array gives the number
                // shown.
                long[] ids = BlobConverter.byteArrayToLongArray((byte[])row["SESSION_IDS"]);
                for (int iSessions = 0; iSessions < ids.Length; iSessions++)
                {
                    // Searched only among this client's sessions.
                    DataRow sessionRow = dbs.Data.Rows.Find(ids[iSessions]);
                    if (sessionRow != null)
                    {
                        TreeNode curSession = new TreeNode();
                        curSession.Tag = (ReadingSession)sessionRow;
                        if ( Properties.Settings.Default.ShowMeasurementTypeAsDepictedInScript  &&
                             sessionRow.IsNull("SESSIONTYPENAME") == false                                          )
                        {
                            // {0:D2} pads to two digits: index 0 shows "01.", index 9 shows "10.".
                            curSession.Text = string.Format("{0:D2}. {1}", iSessions + 1, (string)sessionRow["SESSIONTYPENAME"]);
                        }
                        else
                        {
                            curSession.Text = string.Format("{0:D2}. {1}", iSessions + 1, ReadModule.getTypeString((int)sessionRow["SESSIONTYPE"]));
                        }
                        curSession.Name = "##SESSION##" + sessionRow["SESSION_ID"].ToString();
                        curSession.ContextMenuStrip = _contextMenuNormal;
                        curScript.Nodes.Add(curSession);
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format( "{0}: DBTreeManager.buildScriptsNode() - Could not find Session with ID {1} for " +
                                                                          "Client {2} (Script ID {3}). Maybe there is a wrong client ID here. Will take session " +
                                                                          "{1} anyway if it exists at all.",
                                                                          DateTime.Now, ids[iSessions], clientID, script.ID));
                        // A session stored under another client is taken by ID alone and listed
                        // with its type string.
                        DBManager dbTest = DBManager.getSessions(null, "SESSION_ID=" + ids[iSessions].ToString());
                        if (dbTest.Data.Rows.Count > 0)
                        {
                            // Ausweichlösung falls der Client der Session falsch zugeordnet wurde.
                            sessionRow = dbTest.Data.Rows[0];
                            TreeNode curSession = new TreeNode();
                            curSession.Tag = (ReadingSession)sessionRow;
                            curSession.Text = string.Format("{0:D2}. {1}", iSessions + 1, ReadModule.getTypeString((int)sessionRow["SESSIONTYPE"]));
                            curSession.Name = "##SESSION##" + sessionRow["SESSION_ID"].ToString();
                            curSession.ContextMenuStrip = _contextMenuNormal;
                            curScript.Nodes.Add(curSession);
                        }
                        else
                        {
                            // The session does not exist at all: a red error node without a
                            // context menu is shown in its place, and its name matches no delete
                            // or export marker.
                            System.Diagnostics.Trace.WriteLine(string.Format("{0}: It doesn't...", DateTime.Now));
                            TreeNode curSession = new TreeNode();
                            curSession.Tag = (ReadingSession)sessionRow;
                            curSession.ForeColor = System.Drawing.Color.Red;
                            curSession.Text = Resource.S_StatsModule_ErrorNoSession;
                            curSession.Name = "##ERROR##SESSION";
                            curScript.Nodes.Add(curSession);
                        }
                    }
                }
                curScript.ContextMenuStrip = _contextMenuNormal;
                scriptsNode.Nodes.Add(curScript);
            }
            return scriptsNode;
        }

        /// <summary>
        /// Builds the sessions group from sessions that belong to no script or game and are not
        /// balance meditation tests, ordered by SESSIONTYPE descending, then start time.
        /// </summary>
        private TreeNode buildSessionsNode(int clientID)
        {
            TreeNode sessionsNode = new TreeNode(Resource.S_DBTreeView_SessionsNode);
            sessionsNode.Name = "##SESSIONSNODE##";
            DBManager db = new DBManager();
            db.fillData("select * from BB_READING_SESSION where CLIENT_ID=" + clientID + " order by SESSIONTYPE DESC, STARTTIME");
            DataColumn[] key = { db.Data.Columns["SESSION_ID"] };
            db.Data.PrimaryKey = key;

            for (int iSessions = 0; iSessions < db.Data.Rows.Count; iSessions++)
            {
                DataRow row = db.Data.Rows[iSessions];
                ReadingSession session = ReadingSession.FromDataRow(row);
                if ((int)row["CLIENT_ID"] != clientID) // Exception Solution Number 15
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBTreeView.buildSessionsNode 015: Session[{1}] wrong client ID => continue;", DateTime.Now, iSessions));
                    continue;
                }

                // die Sessions die zu Skripten und Spielen gehören (ASSOC_SCRIPT_ID) von der generellen Liste filtern.
                bool bInScript;
                // A DBNull value prints as an empty string, so a missing ASSOCIATED_SCRIPT_ID
                // counts, like 0, as not in a script.
                if (row["ASSOCIATED_SCRIPT_ID"].ToString().Equals(""))
                    bInScript = false;
                else if ((int)row["ASSOCIATED_SCRIPT_ID"] == 0) // nicht in einem Script/Spiel
                    bInScript = false;
                else
                    bInScript = true;

                // Kein Script/Spiel und Kein Meditationstest
                if ((bInScript == false) &&
                        ((((int)row["SESSIONTYPE"])
                          & (int)MelvariaController.ScriptTypeFlags.IsBalanceMeditationFlag) <= 0))
                {
                    TreeNode curSession = new TreeNode();
                    curSession.Name = "##SESSION##" + row["SESSION_ID"].ToString();
                    curSession.Tag = (ReadingSession)ReadingSession.FromDataRow(row);
                    curSession.Text = DateTime.FromBinary((long)row["STARTTIME"]).ToString() + " - " + ReadModule.getTypeString((int)row["SESSIONTYPE"]);
                    curSession.ContextMenuStrip = _contextMenuNormal;
                    sessionsNode.Nodes.Add(curSession);
                }
            }
            return sessionsNode;
        }

        /// <summary>
        /// Builds the games group: one node per game, labelled with its session's start time and
        /// the game TYPE.
        /// </summary>
        private TreeNode buildGamesNode(int clientID)
        {
            TreeNode gamesNode = new TreeNode(Resource.S_DBTreeView_GamesNode);
            gamesNode.Name = "##GAMESNODE##";
            gamesNode.ContextMenuStrip = _contextMenuComparison;

            DBManager db = new DBManager();
            db.fillData("select * from BB_THERAPY_GAME where CLIENT_ID=" + clientID + " order by TYPE DESC, GAME_ID");
            DataColumn[] keyCol = { db.Data.Columns["GAME_ID"] };
            db.Data.PrimaryKey = keyCol;

            DBManager dbss = new DBManager();
            // Only start times are needed, for the labels of the games.
            dbss.fillData("select STARTTIME, SESSION_ID from BB_READING_SESSION where CLIENT_ID=" + clientID + " order by STARTTIME");
            DataColumn[] key = { dbss.Data.Columns["SESSION_ID"] };
            dbss.Data.PrimaryKey = key;

            for (int iGames = 0; iGames < db.Data.Rows.Count; iGames++)
            {
                DataRow row = db.Data.Rows[iGames];
                if ((int)row["CLIENT_ID"] != clientID) continue;

                // The label reads STARTTIME from this row, so each game's associated session is
                // expected among this client's sessions.
                DataRow session = dbss.Data.Rows.Find(row["ASSOCIATED_SESSION_ID"]);
                TreeNode curGame = new TreeNode();
                // The name reads ##GAME##<id>##<TYPE>; the game row in Tag supplies the IDs for
                // delete and export.
                curGame.Name = "##GAME##" + row["GAME_ID"].ToString() + "##" + row["TYPE"].ToString();
                curGame.Tag = (DataRow)row;
                curGame.Text = string.Format("{0} : {1}", DateTime.FromBinary((long)session["STARTTIME"]), row["TYPE"]);
                curGame.ContextMenuStrip = _contextMenuNormal;
                gamesNode.Nodes.Add(curGame);
            }
            return gamesNode;
        }

        /// <summary>
        /// Builds a client node with only the groups asked for; createRootNode asks for none,
        /// giving an unloaded client.
        /// </summary>
        private TreeNode buildClientNode(DataRow clientInfo, bool doScripts, bool doSessions, bool doGames)
        {
            TreeNode curClient = new TreeNode();
            curClient.Tag = (DataRow)clientInfo;
            curClient.Text = string.Format("{0}, {1}", clientInfo["LASTNAME"], clientInfo["FIRSTNAME"]);
            int clientID = (int)clientInfo["CLIENTID"];
            curClient.Name = string.Format("##CLIENT##{0}", clientID);

            if (doScripts)
                curClient.Nodes.Add(buildScriptsNode(clientID));
            if (doSessions)
                curClient.Nodes.Add(buildSessionsNode(clientID));
            if (doGames)
                curClient.Nodes.Add(buildGamesNode(clientID));

            // A client with no group gets one nameless dummy child, which OnBeforeExpand takes as
            // the sign that the client still needs loading.
            if (curClient.Nodes.Count == 0)
            {
                // dummy node to always show the expander.
                TreeNode curSession = new TreeNode();
                curSession.Name = "#DUMMY#";
                curClient.Nodes.Add(curSession);
            }
            return curClient;
        }

        /// <summary>
        /// DoWork handler for a client refresh. args must follow the order set in
        /// refreshClientNode: ID, name, three group flags, client row. It builds a detached node
        /// off the UI thread and hands it back through e.Result.
        /// </summary>
        private void refreshClientNodeInternal(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bgw = (BackgroundWorker)sender;

            object[] args = (object[])e.Argument;
            int clientID = (int)args[0];
            string clientName = (string)args[1];
            bool doScripts = (bool)args[2];
            bool doSessions = (bool)args[3];
            bool doGames = (bool)args[4];
            DataRow clientData = (DataRow)args[5];

            TreeNode curClient = new TreeNode(clientName);
            curClient.Name = string.Format("##CLIENT##{0}", clientID);
            curClient.Tag = (DataRow)clientData;

            // CancellationPending is checked before and after each group; a cancelled run returns
            // without setting e.Result.
            if ( bgw != null &&  bgw.CancellationPending )
            {
                return;
            }

            if (doScripts)
            {
                TreeNode nNew = buildScriptsNode(clientID);
                curClient.Nodes.Add(nNew);
                doScripts = false;

                if (bgw != null && bgw.CancellationPending)
                {
                    return;
                }

                // Progress is fixed at 33, 66 and 99 after scripts, sessions and games; when only
                // games are asked for, it jumps straight to 99.
                if(bgw != null)  bgw.ReportProgress(33);
            }
            
            if (doSessions)
            {
                TreeNode nNew = buildSessionsNode(clientID);
                curClient.Nodes.Add(nNew);
                doSessions = false;

                if (bgw != null && bgw.CancellationPending)
                {
                    return;
                }

                if ( bgw != null )  bgw.ReportProgress(66);
            }
            
            if (doGames)
            {
                TreeNode nNew = buildGamesNode(clientID);
                curClient.Nodes.Add(nNew);
                doGames = false;

                if ( bgw != null && bgw.CancellationPending )
                {
                    return;
                }

                if ( bgw != null ) bgw.ReportProgress(99);
            }

            e.Result = curClient;
        }

        /// <summary>
        /// Runs on the create worker's thread: reads every client ordered by last name and adds
        /// each as an unloaded node.
        /// </summary>
        private TreeNode createRootNode()
        {
            TreeNode rootNode = new TreeNode(Resource.S_DBTreeView_ClientsNode);

            DBManager db = new DBManager();
            db.fillData("select * from CLIENTS order by LASTNAME");
            for (int iClients = 0; iClients < db.Data.Rows.Count; iClients++)
            {
                // Reported before each client is built. Example: with 12 clients, client 3 gives
                // 3/12*100 = 25, and the last report is 91; with no clients the loop never runs,
                // so no division happens.
                _bgwCreateTree.ReportProgress((int)((float)iClients / (float)db.Data.Rows.Count * 100));

                DataRow client = db.Data.Rows[iClients];

                rootNode.Nodes.Add(buildClientNode(client, false, false, false));
            }
            return rootNode;
        }

        /// <summary>
        /// Runs the same lazy-load check as a user expand by calling OnBeforeExpand directly.
        /// </summary>
        public void xxx(TreeNode node)
        {
            TreeViewCancelEventArgs ae = new TreeViewCancelEventArgs(node, false, TreeViewAction.Expand);
            this.OnBeforeExpand(ae);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // A client with exactly one child is treated as unloaded. This covers the dummy node,
            // and also a loaded client left with one group after deletions emptied the others;
            // either is cleared and reloaded with all three groups in the background, and the new
            // node is expanded when that completes.
            if (e.Node.Name.Contains("##CLIENT##") && e.Node.Nodes.Count == 1)
            {                
                e.Node.Nodes.Clear();
                int clientID = (int)(e.Node.Tag as DataRow)["CLIENTID"];
                refreshClientNode(clientID, true, true, true);
            }
            // Das hier sollte IMMER als letztes gemacht werden.
            base.OnBeforeExpand(e);
        }

        /// <summary>
        /// Shows a gray placeholder whose text _bgwCreateTree_ProgressChanged fills with the
        /// percentage, then builds the tree in the background.
        /// </summary>
        public void refreshDB()
        {
            if (this.IsBusy == true) return;
            Nodes.Clear();
            Nodes.Add("");
            Nodes[0].ForeColor = Color.Gray;
            _bgwCreateTree.RunWorkerAsync();
        }

        /// <summary>
        /// Starts a background rebuild of one client node, or queues it when that node is already
        /// being rebuilt.
        /// </summary>
        public void refreshClientNode(int clientID, bool doScripts, bool doSessions, bool doGames)
        {
            // Paired with StopLogicalOperation in worker_RunWorkerCompleted.
            System.Diagnostics.Trace.CorrelationManager.StartLogicalOperation(
                    string.Format("refreshClientNode( {0}, {1}, {2}, {3} )",
                                  clientID,
                                  doScripts,
                                  doSessions,
                                  doGames));
            BackgroundWorker bgwRefreshClientNode = new BackgroundWorker();
            bgwRefreshClientNode.WorkerReportsProgress = true;
            bgwRefreshClientNode.WorkerSupportsCancellation = true;
            bgwRefreshClientNode.DoWork += new DoWorkEventHandler(refreshClientNodeInternal);
            bgwRefreshClientNode.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            bgwRefreshClientNode.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            TreeNode curClient = findClientNode(clientID);

            // A client missing from the tree is read from CLIENTS, built with the asked groups and
            // appended after the other clients; an unknown ID ends the call.
            if (curClient == null)
            {
                DBManager db = new DBManager();
                db.fillData("select * from CLIENTS where CLIENTID=" + clientID);
                if (db.Data.Rows.Count <= 0)
                {
                    return;
                }
                curClient = buildClientNode(db.Data.Rows[0], doScripts, doSessions, doGames);
                _rootNode.Nodes.Add(curClient);
            }
            // Taken before the text is replaced by the progress label below, so the rebuilt node
            // gets the client's real name back.
            string clientName = curClient.Text;

            // Only one worker per client node at a time; the request is queued and the worker
            // created above is not started.
            if (_refreshingNodesByWorker.ContainsValue(curClient)) // is this node updated in background currently?
            {
                _refreshQueue.Enqueue(clientID);
                return;
            }

            // The mapping must exist before RunWorkerAsync, as both progress and completion
            // handlers look the node up by worker.
            _refreshingNodesByWorker.Add(bgwRefreshClientNode, curClient); // remembers that the client node is processed in background
            BeginUpdate();
            curClient.Nodes.Clear();
            curClient.Text = string.Format("{0} {1}%", Resource.S_StatsModule_NodeUpdating, 0);
            EndUpdate();
            Invalidate();

            // Order must match the unpacking in refreshClientNodeInternal.
            object[] args = { clientID, clientName, doScripts, doSessions, doGames, curClient.Tag };
            bgwRefreshClientNode.RunWorkerAsync(args);
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The new node is inserted at the old index so the client order is kept. On error the
            // client is put back unloaded, as the first load builds it, so that the next expand
            // loads it again, and the error is shown.
            if (e.Error == null && e.Cancelled == false)
            {
                BeginUpdate();
                TreeNode oldNode = (TreeNode)_refreshingNodesByWorker[(BackgroundWorker)sender];
                TreeNode newNode = (TreeNode)e.Result;
                int index = _rootNode.Nodes.IndexOf(oldNode);
                // A full reload meanwhile has built a new root without the old node: it already
                // holds the client as it is now.
                if (index >= 0)
                {
                oldNode.Remove();
                _rootNode.Nodes.Insert(index, newNode);
                newNode.Expand();                
                }
                EndUpdate();
            }
            else if (e.Error != null)
            {
                TreeNode oldNode = (TreeNode)_refreshingNodesByWorker[(BackgroundWorker)sender];
                int index = _rootNode.Nodes.IndexOf(oldNode);
                if (index >= 0)
                {
                    oldNode.Remove();
                    _rootNode.Nodes.Insert(index, buildClientNode((DataRow)oldNode.Tag, false, false, false));
                }
                NotifyForm.Show(e.Error.Message);
            }
            
            // Removed whatever the outcome, which clears IsBusy and the ContainsValue check for
            // this node.
            _refreshingNodesByWorker.Remove((BackgroundWorker)sender);

            if (_refreshQueue.Count > 0) // is any other client node waiting to be processed?
            {
                // One queued client is replayed per completed refresh, always with all three
                // groups, whatever the original request asked for.
                int clientID = _refreshQueue.Dequeue();
                refreshClientNode(clientID, true, true, true);
            }
            System.Diagnostics.Trace.CorrelationManager.StopLogicalOperation();
        }

        /// <summary>
        /// Writes the percentage into the client node being rebuilt; if that node is no longer
        /// among the root's children its Index is -1, the indexer throws and the catch drops the
        /// update.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BeginUpdate();
            TreeNode curClient = (TreeNode)_refreshingNodesByWorker[(BackgroundWorker)sender];            
            try
            {
                _rootNode.Nodes[curClient.Index].Text = curClient.Text = string.Format("{0} {1}%", Resource.S_StatsModule_NodeUpdating, e.ProgressPercentage);
            }
            catch
            { ; }            
            EndUpdate();            
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only turns HideSelection off, so the selected node stays highlighted while focus is
        /// elsewhere, such as in an open context menu or dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.HideSelection = false;
            this.ResumeLayout(false);
        }
    }
}
