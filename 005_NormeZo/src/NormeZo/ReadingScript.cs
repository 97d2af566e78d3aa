/*
 * Holds one measurement script: its name, owning client, start time and a list of ReadingSession
 * objects. The list is filled either from a text script file by read or from a database row by
 * FromDataRow. read builds the session list from the count line, then hands each numbered line to
 * the matching session. FromDataRow loads each session by ID, then the client name, then the
 * scalar columns. Count mirrors the list length after either loader and bounds the loops in
 * IsDataValid and IsFreeingOfValuesLocked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace NormeZo
{
    public class ReadingScript : IDisposable
    {
        /// <summary>
        /// Backing flag for IsFreeingOfValuesLocked; the setter also pushes the value into the
        /// sessions.
        /// </summary>
        private bool _isFreeingOfValuesLocked;

        public long ID { get; set; }
        public int ClientID { get; private set; }
        public string ClientName { get; set; }
        public string Notes { get; private set; }
        public string RealName { get; private set; }
        public string Name
        {
            get
            {
                // Names with the "#MTS#" prefix are looked up as resources keyed by the text after
                // the last '#': RealName "#MTS#Foo" reads key "S_ScriptName_Foo" in
                // Program.Culture.
                if (RealName.StartsWith("#MTS#"))
                    return Program.Resource.GetString("S_ScriptName_" + RealName.Substring(RealName.LastIndexOf('#') + 1), Program.Culture);
                return RealName;
            }
        }
        public int Count { get; private set; }
        public DateTime StartTime { get; private set; }
        public List<ReadingSession> Sessions { get; private set; }
        public bool IsDataValid
        {
            get
            {
                // A script with no session list counts as invalid. Otherwise every one of the
                // first Count sessions must exist and report valid data, so Count 0 with an empty
                // list is valid.
                if (Sessions == null)
                    return false;
                else
                {
                    for (int i=0; i<Count; i++)
                        if (Sessions[i] == null || !Sessions[i].IsDataValid)
                            return false;
                }

                return true;
            }
        }
        public bool IsFreeingOfValuesLocked
        {
            get { return _isFreeingOfValuesLocked; }
            set
            {
                _isFreeingOfValuesLocked = value;
                // Only the first Count sessions are touched, and null entries are skipped.
                for (int i = 0; i < Count; i++)
                    if (Sessions[i] != null)
                        Sessions[i].IsFreeingOfValuesLocked = value;
            }
        }
        public bool IsFourStepProtocol { get; private set; }

        #region Constructor/Destructor
        public ReadingScript()
        {
            RealName = "";
            Count = 0;
            IsFourStepProtocol = false;
            // Sessions stays null until read or FromDataRow runs.
            StartTime = DateTime.Now;
        }

        public void Dispose()
        {
            if (Sessions != null)
                Sessions.Clear();
        }
        #endregion

        #region Session Management
        public void reset()
        {
            StartTime = System.DateTime.Now;
            // ID goes to -1 and StartTime to now, and each session is reset as well, so Sessions
            // must already be loaded.
            ID = -1;
            foreach (ReadingSession sess in Sessions)
            {
                sess.reset();
            }
        }

        public void reset(int clientID)
        {
            // Same as reset() but also reassigns the owning client.
            reset();
            ClientID = clientID;
        }

        public bool read ( string fileName )
        {
            try
            {
                using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
                {
                    string line;
                    // Lines are matched by substring in any order, but the count line must come
                    // before any session line, because it creates the list those lines index into.
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Length > 0)
                        {
                            if (line.Contains("Messscriptname="))
                            {
                                int index = line.IndexOf('=');
                                RealName = line.Substring(index + 1).Normalize();
                            }
                            else if (line.Contains("anzahl_messungen="))
                            {
                                int index = line.IndexOf('=');
                                // The text after the first '=' must parse as an integer. The list
                                // is rebuilt with that many blank sessions, discarding any loaded
                                // before.
                                Count = int.Parse(line.Substring(index + 1));
                                Sessions = new List<ReadingSession>(Count);
                                for (int i = 0; i < Count; i++)
                                    Sessions.Add(new ReadingSession());
                            }
                            else if (line.Contains("(") && line.Contains(")"))
                            {
                                int from = line.IndexOf('(');
                                int to = line.IndexOf(')');
                                // The number between the first '(' and ')' is 1-based: a line
                                // containing "(3)" goes to Sessions[2]. A number outside 1..Count
                                // throws and ends the read.
                                int sessionID = int.Parse(line.Substring(from + 1, to - from - 1)) - 1;
                                Sessions[sessionID].readLineFromScriptFile(line);
                            }
                        }
                    }
                }
                // Set only when the whole file was read without an exception.
                IsFourStepProtocol = RealName.StartsWith("#MTS#") && Sessions.Count == 4;
            }
            catch ( Exception ex )
            {
                NotifyForm.Show("Fehler beim Lesen von " + fileName + ":\n" + ex.Message );
                return false;
            }
            return true;
        }
        #endregion

        #region Static

        public override string ToString ()
        {
            return Name;
        }

        public static int CompareScriptsByRealName(ReadingScript left, ReadingScript right)
        {
            // Matches Comparison<ReadingScript>, so it can be passed to List.Sort to order scripts
            // by RealName.
            return left.RealName.CompareTo(right.RealName);
        }

        public static ReadingScript FromDataRow(DataRow row)
        {
            // Passing null makes the other overload create its own DBManager on first need.
            return FromDataRow(row, null);
        }
        
        public static ReadingScript FromDataRow(DataRow row, DBManager db)
        {
            ReadingScript script = new ReadingScript();

            // load sessions
            long[] sessionIDs = BlobConverter.byteArrayToLongArray((byte[])row["SESSION_IDS"]);
            // SESSION_IDS is a blob of session IDs; the list keeps their order.
            script.Sessions = new List<ReadingSession>(sessionIDs.Length);
            foreach (long id in sessionIDs)
            {
                // One DBManager is created lazily and reused for every query below, so db.Data is
                // overwritten by each fillData.
                if (db == null) db = new DBManager();
                db.fillData("select * from BB_READING_SESSION where SESSION_ID=" + id);
                ReadingSession session;
                // A missing or unreadable session row is replaced by a blank ReadingSession,
                // keeping the list length equal to the number of IDs.
                try
                {
                    session = ReadingSession.FromDataRow(db.Data.Rows[0], db);
                }
                catch
                {
                    session = new ReadingSession();
                }
                script.Sessions.Add(session);
            }

            script.ID = (int)row["SCRIPT_ID"];
            script.ClientID = (int)row["CLIENT_ID"];
            if (db == null) db = new DBManager();
            db.fillData("select * from CLIENTS where CLIENTID=" + row["CLIENT_ID"]);
            // A missing client is not tolerated: the failed lookup becomes an ArgumentException
            // naming the client ID.
            try
            {
                script.ClientName = db.Data.Rows[0]["FIRSTNAME"] + " " + db.Data.Rows[0]["LASTNAME"];
            }
            catch
            {
                throw new ArgumentException("Kein Client mit ID " + row["CLIENT_ID"] + " gefunden!");
            }
            // STARTTIME is read as the 64-bit form produced by DateTime.ToBinary.
            script.StartTime = DateTime.FromBinary((long)row["STARTTIME"]);
            script.RealName = row["NAME"].ToString();
            script.Notes = row["NOTES"].ToString();
            // Count and IsFourStepProtocol are derived from the loaded sessions, the same way read
            // does.
            script.Count = script.Sessions.Count;
            script.IsFourStepProtocol = script.RealName.StartsWith("#MTS#") && script.Sessions.Count == 4;

            return script;
        }
        #endregion
    }
}
