/*
 * Loads a screen database file through WeldezoDbConnection and builds two lists from it.
 * ControlInfo rows become InstrumentInfo entries, with channel number and description looked up in
 * the per-type instrument tables. The first ConnectionInstrument row's input list becomes
 * CiChannelInfo entries. The constructor does all the loading and closes its connection;
 * afterwards both lists can be completed from a channel set. The two write methods each open their
 * own connection to the same file, and both take new control IDs from tables cached at
 * construction, not from a fresh read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Threading;

namespace DorleRio
{
    public class BgcScreen
    {
        /// <summary>
        /// Path of the screen database; both write methods reopen this file with a new connection.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// ControlInfo rows as loaded in the constructor; createMissingCiUsableInstruments takes
        /// its highest ControlID from this cached copy, and rows inserted later by SQL do not
        /// appear in it.
        /// </summary>
        private WeldezoDbTable _controlInfo;
        /// <summary>
        /// Bargraph table, used as the channel lookup for bar graph instruments in both fill
        /// passes.
        /// </summary>
        private WeldezoDbTable _barGraph;

        public string FileName { get { return _fileName; } }

        /// <summary>
        /// One entry per channel-bearing control, except that a MultiLine control adds one entry
        /// per used channel, so an InstrumentID can appear several times here.
        /// </summary>
        public List<InstrumentInfo> InstrumentInfoList { get; internal set; } = new List<InstrumentInfo>();
        /// <summary>
        /// Built from the ConnectionInstrument input list; only groups whose instrument ID is in
        /// InstrumentInfoList and whose type is not Link get an entry.
        /// </summary>
        public List<CiChannelInfo> ChannelInfoList { get; internal set; } = new List<CiChannelInfo>();

        /// <summary>
        /// Groups the per-type tables for the lifetime of the constructor and is handed by ref to
        /// both fill passes; testTables is searched in list order for types that have no case of
        /// their own.
        /// </summary>
        private struct diagram
        {
            public WeldezoDbTable lineGraph;
            public WeldezoDbTable growingShape;
            public WeldezoDbTable scale;
            public WeldezoDbTable percent;
            public WeldezoDbTable multiLine;
            public List<WeldezoDbTable> testTables;

        }

        /// <summary>
        /// Only the first ScreenInfo row is read, for ChannelSet, MaxControlID and Description.
        /// </summary>
        private WeldezoDbTable _screenInfo;
        /// <summary>
        /// TargetApplication of the first ConnectionInstrument row; it stays null when that table
        /// has no rows.
        /// </summary>
        public string ConnectionInstrumentTarget { get; private set; }
        private WeldezoDbTable _connectionInstrument;

        /// <summary>
        /// Every listed table must exist in the file, because connectWithTable runs a select on
        /// each one. The known-instruments pass must run before the connection-instrument pass,
        /// since the latter looks instruments up in InstrumentInfoList by ID.
        /// </summary>
        public BgcScreen(string screenFileWithPath)
        {
            _fileName = screenFileWithPath;
            WeldezoDbConnection dbc = new WeldezoDbConnection(_fileName);

            _screenInfo = dbc.connectWithTable("ScreenInfo");
            _controlInfo = dbc.connectWithTable("ControlInfo");
            _connectionInstrument = dbc.connectWithTable("ConnectionInstrument");

            /* instruments used here, to get further channel information */
            _barGraph = dbc.connectWithTable("Bargraph");
            diagram diagram;
            diagram.lineGraph = dbc.connectWithTable("Linegraph");
            diagram.growingShape = dbc.connectWithTable("GrowingShape");
            diagram.scale = dbc.connectWithTable("Scale");
            diagram.percent = dbc.connectWithTable("PercentageInstrument");
            diagram.multiLine = dbc.connectWithTable("MultiLine");
            diagram.testTables = new List<WeldezoDbTable>();
            diagram.testTables.Add(dbc.connectWithTable("BBPacer"));
            diagram.testTables.Add(dbc.connectWithTable("Correlation"));
            diagram.testTables.Add(dbc.connectWithTable("DVD"));
            diagram.testTables.Add(dbc.connectWithTable("EPGroupImages"));
            diagram.testTables.Add(dbc.connectWithTable("EPInstrument"));
            diagram.testTables.Add(dbc.connectWithTable("FilledGraph"));
            diagram.testTables.Add(dbc.connectWithTable("History"));
            diagram.testTables.Add(dbc.connectWithTable("Label"));
            diagram.testTables.Add(dbc.connectWithTable("Link"));
            diagram.testTables.Add(dbc.connectWithTable("Movie"));
            diagram.testTables.Add(dbc.connectWithTable("MultiBandInstrument"));
            diagram.testTables.Add(dbc.connectWithTable("MultiBandSubsets"));
            diagram.testTables.Add(dbc.connectWithTable("MultiLine"));
            // The backticks quote the table name inside the generated select statement.
            diagram.testTables.Add(dbc.connectWithTable("`Numeric`"));
            diagram.testTables.Add(dbc.connectWithTable("NumericChild"));
            diagram.testTables.Add(dbc.connectWithTable("Pacer"));
            diagram.testTables.Add(dbc.connectWithTable("PacerChild"));
            diagram.testTables.Add(dbc.connectWithTable("PaletteAnimation"));
            diagram.testTables.Add(dbc.connectWithTable("PeriodicInstrument"));
            diagram.testTables.Add(dbc.connectWithTable("PictureInstrument"));
            diagram.testTables.Add(dbc.connectWithTable("SEAInstr"));
            diagram.testTables.Add(dbc.connectWithTable("SettingsInstr"));
            diagram.testTables.Add(dbc.connectWithTable("SignalAsThreshold"));
            diagram.testTables.Add(dbc.connectWithTable("STFTInstrument"));
            diagram.testTables.Add(dbc.connectWithTable("TemplatedLinegraph"));
            diagram.testTables.Add(dbc.connectWithTable("ZScore"));

            // Requires at least one ScreenInfo row; indexing an empty Rows collection throws and
            // the screen cannot be built.
            ChannelSetFileName = _screenInfo.Table.Rows[0]["ChannelSet"].ToString();

            fillInstrumentInfoListWithKnownInstruments(ref diagram);
            fillInstrumentInfoListWithConnectionInstrumentProperties(ref diagram);

            // The loaded DataTables stay usable after closing, because Fill copied their rows into
            // memory.
            dbc.Close();
        }
        public string ChannelSetFileName { get; private set; }

        /// <summary>
        /// Hands the channel set to each InstrumentInfo; what gets filled in is decided by
        /// InstrumentInfo.fillWithChannelSet.
        /// </summary>
        internal void fillInstrumentInfoList(WELDEZO.ChannelSet channelSet)
        {
            foreach(InstrumentInfo ii in InstrumentInfoList)
            {
                ii.fillWithChannelSet(channelSet);
            }
        }

        /// <summary>
        /// Same as fillInstrumentInfoList, but for the connection-instrument channel entries.
        /// </summary>
        internal void fillChannelInfoList(WELDEZO.ChannelSet channelSet)
        {
            foreach(CiChannelInfo cicItem in ChannelInfoList)
            {
                cicItem.fillWithChannelSet(channelSet);
            }
        }

        /// <summary>
        /// Appends a control of type 30 at 10,10 with size 50 by 50, then its ConnectionInstrument
        /// row with connection type 1, then raises MaxControlID to the new ID. Each statement
        /// stands alone: an OleDbException is only traced, and the next statement still runs.
        /// </summary>
        internal void createConnectionInstrument(string targetApplication, string connectionInstrumentContent)
        {
            Trace.WriteLine("BgcScreen.createConnectionInstrument 000");
            // The new ID is the MaxControlID cached at construction plus one, e.g. a cached 41
            // gives 42; the UPDATE below does not change the cached row.
            int controlID = 1 + int.Parse(_screenInfo.Table.Rows[0]["MaxControlID"].ToString());
            int left = 10;
            int top = 10;
            int width = 50;
            int height = 50;

            WeldezoDbConnection db = new WeldezoDbConnection(_fileName);
            using (OleDbCommand controlInfoInsert = new OleDbCommand(
                "INSERT INTO ControlInfo (ControlID, Type, `Left`, `Top`, `Width`, `Height` ) " +
                "VALUES( @cid, @tp, @lft, @top, @w, @h )", db.Connection))
            {
                controlInfoInsert.Parameters.AddWithValue("@cid", controlID);
                controlInfoInsert.Parameters.AddWithValue("@tp", 30);
                controlInfoInsert.Parameters.AddWithValue("@lft", left);
                controlInfoInsert.Parameters.AddWithValue("@top", top);
                controlInfoInsert.Parameters.AddWithValue("@w", width);
                controlInfoInsert.Parameters.AddWithValue("@h", height);

                try
                {
                    controlInfoInsert.ExecuteNonQuery();
                }
                catch (OleDbException err)
                {
                    Trace.WriteLine("Error Generated. Details: " + err.ToString());
                }
            }
            // Reuses controlID, so this row and the ControlInfo row describe the same control.
            using (OleDbCommand connectionInstrumentInsert = new OleDbCommand(
                "INSERT INTO ConnectionInstrument (ControlID, ConnectionType, TargetApplication, InputInstruments ) " +
                "VALUES( @cid, @typ, @tgt, @ii )", db.Connection))
            {
                connectionInstrumentInsert.Parameters.AddWithValue("@cid", controlID);
                connectionInstrumentInsert.Parameters.AddWithValue("@typ", 1);
                connectionInstrumentInsert.Parameters.AddWithValue("@tgt", targetApplication);
                connectionInstrumentInsert.Parameters.AddWithValue("@ii", connectionInstrumentContent);

                try
                {
                    connectionInstrumentInsert.ExecuteNonQuery();
                }
                catch (OleDbException err)
                {
                    Trace.WriteLine("Error Generated. Details: " + err.ToString());
                }
            }
            // The statement has no WHERE clause, so every ScreenInfo row gets the new maximum.
            using (OleDbCommand screenInfoUpdate = new OleDbCommand(
                "UPDATE ScreenInfo SET MaxControlID=@max", db.Connection))
            {
                screenInfoUpdate.Parameters.AddWithValue("@max", controlID);
                try
                {
                    screenInfoUpdate.ExecuteNonQuery();
                }
                catch (OleDbException err)
                {
                    Trace.WriteLine("Error Generated. Details: " + err.ToString());
                }
            }
            db.Close();
            Trace.WriteLine("BgcScreen.createConnectionInstrument 999");
        }

        /// <summary>
        /// Keeps one usable instrument per ChannelConfig and creates a bar graph on the same
        /// channel for each ChannelConfig that has none. Returns the usable instruments, new ones
        /// included. The file is changed through SQL only; InstrumentInfoList and the cached tables
        /// stay as loaded.
        /// </summary>
        public ICollection<InstrumentInfo> createMissingCiUsableInstruments()
        {
            Trace.WriteLine("BgcScreen.createMissingCiUsableInstruments 000");
            List<InstrumentInfo> viIIsToCreate = new List<InstrumentInfo>();
            List<InstrumentInfo> viCiIIsUsable = new List<InstrumentInfo>();

            // First pass: the first usable instrument seen for a ChannelConfig represents it, and
            // later ones with an equal config are dropped.
            foreach (InstrumentInfo inin in InstrumentInfoList)
            {
                if (inin.IsCiUsable)
                {
                    if (!viCiIIsUsable.Exists(e => e.ChannelConfig.Equals(inin.ChannelConfig)))
                    {
                        viCiIIsUsable.Add(inin);
                    }
                }
            }
            // Second pass: the first unusable instrument of each remaining ChannelConfig becomes
            // the template for one new bar graph, and repeats within this pass are skipped as
            // well.
            foreach (InstrumentInfo inin in InstrumentInfoList)
            {
                if (!inin.IsCiUsable)
                {
                    // Channel configs that already have a usable instrument get no new bar graph.
                    if (!viIIsToCreate.Exists(e => e.ChannelConfig.Equals(inin.ChannelConfig)) && !viCiIIsUsable.Exists(e => e.ChannelConfig.Equals(inin.ChannelConfig)))
                    {
                        viIIsToCreate.Add(inin);
                    }
                }
            }


            /* define coordinates of start positin */
            int left = 200;
            int top = 200;
            int widthOfBar = 200;
            int heightOfBar = 100;

            // Highest existing ControlID in the cached ControlInfo table; each new bar graph takes
            // the next value. With no ControlInfo rows, Compute yields DBNull, which
            // Convert.ToInt32 rejects with an exception.
            int maxControlID = Convert.ToInt32(_controlInfo.Table.Compute("max([ControlID])", string.Empty));

            WeldezoDbConnection db = new WeldezoDbConnection(_fileName);
            foreach (InstrumentInfo inin in viIIsToCreate)
            {
                using (OleDbCommand controlInfoInsert = new OleDbCommand(
                    "INSERT INTO ControlInfo (ControlID, Type, `Left`, `Top`, `Width`, `Height` ) " +
                    "VALUES( @cid, @tp, @lft, @top, @w, @h )", db.Connection))
                {
                    // Incremented before the insert, so the first new control gets the old maximum
                    // plus one, e.g. 57 when the highest was 56.
                    maxControlID += 1;
                    controlInfoInsert.Parameters.AddWithValue("@cid", maxControlID);
                    controlInfoInsert.Parameters.AddWithValue("@tp", 5); // bar graph
                    controlInfoInsert.Parameters.AddWithValue("@lft", left);
                    controlInfoInsert.Parameters.AddWithValue("@top", top);
                    controlInfoInsert.Parameters.AddWithValue("@w", widthOfBar);
                    controlInfoInsert.Parameters.AddWithValue("@h", heightOfBar);

                    try
                    {
                        controlInfoInsert.ExecuteNonQuery();
                    }
                    catch (OleDbException err)
                    {
                        Trace.WriteLine("Error Generated. Details: " + err.ToString());
                    }
                }
                // write to bar graph table
                using (OleDbCommand barGraphInsert = new OleDbCommand(
                    "INSERT INTO Bargraph (ControlID, ChannelNumber, ChannelDescription, Name, Color, BackgroundColor, AutoScaling, YMax, ShowInMA ) " +
                    "VALUES( @cid, @cn, @cd, @nm, @col, @back, @as, @ymax, @showma )", db.Connection))
                {
                    // The name joins the control ID and the channel description, e.g. "57: Channel
                    // A".
                    string cicName = string.Format("{0}: {1}", maxControlID, inin.ChannelDescription);

                    barGraphInsert.Parameters.AddWithValue("@cid", maxControlID); // = controlID
                    barGraphInsert.Parameters.AddWithValue("@cn", inin.ChannelNumber);
                    barGraphInsert.Parameters.AddWithValue("@cd", inin.ChannelDescription); // no other description retreivable, but better than empty
                    barGraphInsert.Parameters.AddWithValue("@nm", cicName); // typical name of an instrument
                    // Every created bar graph gets the same fixed colours, auto scaling, a YMax of
                    // 100 and ShowInMA set.
                    barGraphInsert.Parameters.AddWithValue("@col", 0xC08000);
                    barGraphInsert.Parameters.AddWithValue("@back", 0x80FFFF);
                    barGraphInsert.Parameters.AddWithValue("@as", true);
                    barGraphInsert.Parameters.AddWithValue("@ymax", 100);
                    barGraphInsert.Parameters.AddWithValue("@showma", true);

                    // The Bargraph insert gets up to 10 attempts, 100 ms apart, and any exception
                    // counts as a failed try. After 10 failures the ControlInfo row and its ID
                    // remain, but no bar graph row exists and nothing is added to the result.
                    int tries = 0;
                    bool doWork = true;
                    do
                    {
                        try
                        {
                            barGraphInsert.ExecuteNonQuery();
                            // The new bar graph copies channel and config from its template, so it
                            // is returned in place of the unusable instrument.
                            InstrumentInfo iiNew = new InstrumentInfo(maxControlID, cicName, InstrumentInfo.EInstrumentType.BarGraph);
                            iiNew.Channel = inin.Channel;
                            iiNew.ChannelConfig = inin.ChannelConfig;
                            iiNew.ChannelDescription = inin.ChannelDescription;
                            iiNew.ChannelNumber = inin.ChannelNumber;
                            viCiIIsUsable.Add(iiNew);
                            doWork = false;
                        }
                        catch (Exception err)
                        {
                            Trace.WriteLine("Error Generated. Details: " + err.ToString());
                            Thread.Sleep(100); // sleep for 100 milliseconds
                            tries++;
                            if (tries == 10) doWork = false;
                        }
                    } while (doWork);
                }
                // advance to next position
                left += widthOfBar + 15;
                // Each bar moves 215 units to the right, so the left edges run 200, 415, ... 1490.
                // The eighth would be 1705, so it wraps instead: left goes back to 200 and top
                // grows by 115, giving seven bars per row.
                if (left >= 1500)
                {
                    left = widthOfBar;
                    top += heightOfBar + 15;
                }
            }
            // Runs even when nothing was created. Description, taken from the cached first row,
            // still gets " HV" appended, and MaxControlID is then the unchanged maximum. With no
            // WHERE clause, every ScreenInfo row is updated.
            using (OleDbCommand screenInfoUpdate = new OleDbCommand(
                "UPDATE ScreenInfo SET Description=@des, MaxControlID=@max, ScreenType=@stp", db.Connection))
            {
                screenInfoUpdate.Parameters.AddWithValue("@des", _screenInfo.Table.Rows[0]["Description"].ToString() + " HV");
                screenInfoUpdate.Parameters.AddWithValue("@max", maxControlID);
                screenInfoUpdate.Parameters.AddWithValue("@stp", 0);
                try
                {
                    screenInfoUpdate.ExecuteNonQuery();
                }
                catch (OleDbException err)
                {
                    Trace.WriteLine("Error Generated. Details: " + err.ToString());
                }
            }
            db.Close();
            Trace.WriteLine("BgcScreen.createMissingCiUsableInstruments 999");
            // Holds the first-pass instruments plus each bar graph whose insert succeeded.
            return viCiIIsUsable;
        }




        /// <summary>
        /// Turns each ControlInfo row into InstrumentInfo entries. Types with their own table take
        /// channel number and description from the row with the same ControlID there, and MultiLine
        /// yields one entry per channel. Label, Link and PictureInstrument are left out, and any
        /// other type is looked up in testTables.
        /// </summary>
        private void fillInstrumentInfoListWithKnownInstruments(ref diagram diagram)
        {
            foreach (DataRow row in _controlInfo.Table.Rows)
            {
                // ControlID and Type must parse as integers, or the whole constructor fails.
                int instrumentId = int.Parse(row["ControlID"].ToString());
                string instrumentName = row["Name"].ToString();
                int type = int.Parse(row["Type"].ToString());
                InstrumentInfo.EInstrumentType instrumentType = (InstrumentInfo.EInstrumentType)int.Parse(row["Type"].ToString());
                InstrumentInfo instrumentInfo = new InstrumentInfo(instrumentId, instrumentName, instrumentType);
                DataTable tab = null;
                switch (instrumentInfo.InstrumentType)
                {
                    case InstrumentInfo.EInstrumentType.MultiLine:
                        // The ControlID is compared as a quoted literal in the DataTable filter
                        // expression.
                        DataRow[] matchesMultiLine = diagram.multiLine.Table.Select(string.Format("ControlID ='{0}'", instrumentInfo.InstrumentID));
                        if (matchesMultiLine != null && matchesMultiLine.Length > 0)
                        {
                            // Reads Channel1 to Channel8 from the first matching row. A channel
                            // number of 0 or less marks an unused channel and adds no entry, and
                            // every entry repeats the control's ID and name.
                            for (int i = 1; i <= 8; i++)
                            {
                                InstrumentInfo instrumentInfoForMulti = new InstrumentInfo(instrumentId, instrumentName, instrumentType);
                                instrumentInfoForMulti.ChannelNumber = int.Parse(matchesMultiLine[0][string.Format("Channel{0}Number", i)].ToString());
                                instrumentInfoForMulti.ChannelDescription = matchesMultiLine[0][string.Format("Channel{0}Description", i)].ToString();
                                if (instrumentInfoForMulti.ChannelNumber > 0)
                                {
                                    InstrumentInfoList.Add(instrumentInfoForMulti);
                                }
                            }
                        }
                        break;
                    case InstrumentInfo.EInstrumentType.LineGraph:
                        tab = diagram.lineGraph.Table;
                        break;
                    case InstrumentInfo.EInstrumentType.BarGraph:
                        tab = _barGraph.Table;
                        break;
                    case InstrumentInfo.EInstrumentType.GrowingShape:
                        tab = diagram.growingShape.Table;
                        break;
                    case InstrumentInfo.EInstrumentType.Scale:
                        tab = diagram.scale.Table;
                        break;
                    case InstrumentInfo.EInstrumentType.Percent:
                        tab = diagram.percent.Table;
                        break;
                    case InstrumentInfo.EInstrumentType.Label:
                        break;
                    case InstrumentInfo.EInstrumentType.Link:
                        break;
                    case InstrumentInfo.EInstrumentType.PictureInstrument:
                        break;
                    default:
                        // Tables are tried in list order, and the first one holding the ControlID
                        // decides. The break leaves the search whether or not the parse succeeds,
                        // so a control found in no table is never added.
                        foreach (WeldezoDbTable tableItem in diagram.testTables)
                        {
                            DataRow[] matches = tableItem.Table.Select(string.Format("ControlID ='{0}'", instrumentInfo.InstrumentID));
                            if (matches != null && matches.Length > 0)
                            {
                                try
                                {
                                    instrumentInfo.ChannelNumber = int.Parse(matches[0]["ChannelNumber"].ToString());
                                    instrumentInfo.ChannelDescription = matches[0]["ChannelDescription"].ToString();
                                    InstrumentInfoList.Add(instrumentInfo);
                                    break;
                                }
                                catch (Exception err)
                                {
                                    // An unparsable row drops this instrument instead of failing
                                    // the whole load.
                                    Trace.WriteLine(err.Message);
                                    break;
                                }
                            }
                        }
                        break;
                }

                // Types with their own table are added even without a matching row; such an entry
                // then carries no channel data from that table.
                if (tab != null)
                {
                    DataRow[] matches = tab.Select(string.Format("ControlID ='{0}'", instrumentInfo.InstrumentID));
                    if (matches != null && matches.Length > 0)
                    {
                        instrumentInfo.ChannelNumber = int.Parse(matches[0]["ChannelNumber"].ToString());
                        instrumentInfo.ChannelDescription = matches[0]["ChannelDescription"].ToString();
                    }
                    InstrumentInfoList.Add(instrumentInfo);
                }
            }
        }

        /// <summary>
        /// Parses the first ConnectionInstrument row's InputInstruments value. It is wrapped in
        /// &lt;&lt; &gt;&gt; and holds space-separated groups of instrument ID, export index and
        /// platform config index. Each group becomes a CiChannelInfo if its instrument is in
        /// InstrumentInfoList.
        /// </summary>
        private void fillInstrumentInfoListWithConnectionInstrumentProperties(ref diagram diagram)
        {
            if (_connectionInstrument.Table.Rows.Count > 0)
            {
                DataRow row = _connectionInstrument.Table.Rows[0];
                int id = int.Parse(row["ControlID"].ToString());
                ConnectionInstrumentTarget = row["TargetApplication"].ToString();
                string connInstrumentContent = row["InputInstruments"].ToString();
                // Trace.Assert reports a failed check but does not stop execution.
                System.Diagnostics.Trace.Assert(connInstrumentContent.StartsWith("<<") && connInstrumentContent.EndsWith(">>"));
                // E.g. "<<12 0 3 15 1 4>>" gives the tokens 12, 0, 3, 15, 1, 4 and two groups,
                // (12,0,3) and (15,1,4).
                string[] tokens = connInstrumentContent.Substring(2, connInstrumentContent.Length - 4).Split(' ');
                for (int i = 0; i < tokens.Length; i++)
                {
                    string tok = tokens[i];
                    if (string.IsNullOrWhiteSpace(tok))
                        continue;
                    // A group is read only if all three of its tokens are there.
                    if (i + 2 < tokens.Length)
                    {
                        // The first two reads advance i, and the for loop's own increment then
                        // steps past the third token to the start of the next group.
                        int instrumentID = int.Parse(tokens[i++]);
                        int exportIndex = int.Parse(tokens[i++]);
                        int platformConfigIndex = int.Parse(tokens[i]);
                        CiChannelInfo cicItem = new CiChannelInfo(instrumentID, exportIndex, platformConfigIndex);
                        // lookup instrument, if known
                        if (InstrumentInfoList.Exists(ii => ii.InstrumentID == cicItem.InstrumentID))
                        {
                            // For a MultiLine ID, Find returns the entry for its lowest used
                            // channel, the first one added.
                            InstrumentInfo instrumentInfo = InstrumentInfoList.Find(ii => ii.InstrumentID == cicItem.InstrumentID);
                            cicItem.InstrumentName = instrumentInfo.InstrumentName;
                            cicItem.InstrumentType = instrumentInfo.InstrumentType;
                            DataTable tab = null;
                            switch (cicItem.InstrumentType)
                            {
                                case InstrumentInfo.EInstrumentType.LineGraph:
                                    tab = diagram.lineGraph.Table;
                                    break;
                                case InstrumentInfo.EInstrumentType.BarGraph:
                                    tab = _barGraph.Table;
                                    break;
                                case InstrumentInfo.EInstrumentType.GrowingShape:
                                    tab = diagram.growingShape.Table;
                                    break;
                                case InstrumentInfo.EInstrumentType.Scale:
                                    tab = diagram.scale.Table;
                                    break;
                                case InstrumentInfo.EInstrumentType.Percent:
                                    tab = diagram.percent.Table;
                                    break;
                                // A Link entry only triggers a warning; with tab left null, it is
                                // not added to ChannelInfoList.
                                case InstrumentInfo.EInstrumentType.Link:
                                    Trace.WriteLine("WARNING: Couldn't process Link instruments");
                                    break;
                                // A listed instrument of any other type, such as MultiLine or a
                                // test table type, keeps the channel that the known instruments
                                // pass read for it.
                                default:
                                    cicItem.ChannelNumber = instrumentInfo.ChannelNumber;
                                    cicItem.ChannelDescription = instrumentInfo.ChannelDescription;
                                    ChannelInfoList.Add(cicItem);
                                    break;
                            }
                            if (tab != null)
                            {
                                // Channel data is read again from the type's own table; without a
                                // matching row, the entry is still added.
                                DataRow[] matches = tab.Select(string.Format("ControlID ='{0}'", cicItem.InstrumentID));
                                if (matches != null && matches.Length > 0)
                                {
                                    cicItem.ChannelNumber = int.Parse(matches[0]["ChannelNumber"].ToString());
                                    cicItem.ChannelDescription = matches[0]["ChannelDescription"].ToString();
                                }
                                ChannelInfoList.Add(cicItem);
                            }
                        }
                    }
                }

            }
        }
    }
}
