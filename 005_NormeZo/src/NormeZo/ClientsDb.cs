/*
 * Keeps a local client table (rows loaded through DBManager) in step with a shared Firebird
 * CLIENTS table whose file path is read from the registry. connectToDatabase opens the connection
 * and runs checkMetaData, which adds the MBP_STATE column if it is missing, registers ProgramId in
 * the META entry USED_BY and applies the version steps. synchronizeWithAllClientsDatabase first
 * pushes visible local rows out and stores each shared CLIENTID in the row's DBPISID column. It
 * then optionally pulls shared clients back in and records the time in MBP_LAST_UPDATE, which the
 * "newer" import mode uses as its cutoff. Per-client MBP_STATE and NB_REFERENCES record whether
 * this program uses, or has deleted, each shared client.
 */
using System;
using FirebirdSql.Data.FirebirdClient;
using Helper;
using System.Diagnostics;
using System.Collections.Generic;

namespace NormeZo
{
    public class ClientsDb
    {
        /// <summary>
        /// A null value means not connected, because isDbConnected tests only this field; connect
        /// failures reset it through close.
        /// </summary>
        private FbConnection _connection = null;

        /// <summary>
        /// META entity that holds the last sync time as an "s"-format string; it is created empty,
        /// which reads back as DateTime(0).
        /// </summary>
        public const string MetaTable_LastUpdate = "MBP_LAST_UPDATE";

        public const string ClientTable_State = "MBP_STATE";

        /// <summary>
        /// Written into the USED_BY list and into MODIFY_PROG of each client this program stamps.
        /// </summary>
        public const string ProgramId = "MBP";

        /// <summary>
        /// Per-client MBP_STATE values: 0 is the column default for rows not yet taken up,
        /// addReference sets 1, and deleteClientFromDb sets -1. The usable-client queries exclude
        /// only -1.
        /// </summary>
        private const int UsageState_None = 0;
        private const int UsageState_Used = 1;
        private const int UsageState_Deleted = -1;

        public enum SynchronizationMode
        {
            None,
            UseAllClients,
            UseOnlyUsableClients,
            UseOnlyUsableAndNewerClients
        };

        /// <summary>
        /// Set from DB_VERSION in checkMetaData and raised by each update step, so the next
        /// threshold check sees the new value.
        /// </summary>
        private int _currentDbversion = 0;
        /// <summary>
        /// Set in checkMetaData; it ends true only when USED_BY already existed and, after
        /// ProgramId is added, holds more than one comma-separated name.
        /// </summary>
        private bool _isExchangePossible = false;
        private string _id = null;

        public bool isDbConnected()
        {
            return _connection != null;
        }

        public string UniqueID
        {
            get
            {
                // Read once and cached; an empty result (no DB_UNIQUE_ID entry) is cached as well
                // and is not re-read after a reconnect.
                if (_id == null)
                {
                    _id = getUniqueID();
                }
                return _id;
            }
        }

        public bool isExchangePossible()
        {
            return _isExchangePossible;
        }

        ////////////////////////////////

        private string Username = "sysdba";
        private string Password = "masterkey";
        private string DbHost = "localhost";
        private string CharSet = "UNICODE_FSS";

        /// <summary>
        /// Does nothing if a connection is already open or the registry value is missing. Any
        /// failure while opening or checking metadata is traced and the connection is closed, so
        /// callers see isDbConnected false instead of an exception.
        /// </summary>
        public void connectToDatabase()
        {
            if (isDbConnected())
            {
                return;
            }

            string dbPath = Auxiliary.GetRegistryValue("SOFTWARE\\Normefen\\", "AllClientsDatabasePath");
            if (dbPath == null)
            {
                return;
            }

            CharSet = "UNICODE_FSS";

            FbConnectionStringBuilder csBuilder = new FbConnectionStringBuilder();
            csBuilder.UserID = Username;
            csBuilder.Password = Password;
            // Firebird's "host:path" form, so the file is opened through the server on DbHost.
            csBuilder.Database = DbHost + ":" + dbPath;
            csBuilder.Charset = CharSet;

            try
            {
                _connection = new FbConnection(csBuilder.ToString());
                _connection.Open();

                // Must run right after Open, because it may add the MBP_STATE column that the
                // later client queries read.
                checkMetaData();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: DBManager: Couldnt open clientsdb : {1}", DateTime.Now, ex.Message));
                close();
            }
        }

        /// <summary>
        /// Errors from Close are traced, not rethrown.
        /// </summary>
        public void close()
        {
            try
            {
                if (_connection != null)
                {
                    _connection.Close();
                    _connection = null;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: DBManager: Couldnt close clientsdb : {1}", DateTime.Now, ex.Message));
            }
        }

        /// <summary>
        /// Exports first, then optionally imports, in a single pass. DBPISID values written during
        /// export are saved before the import, so the import matches these rows by id instead of
        /// creating duplicates. Any exception is traced and skips setLastUpdateDate, so the next
        /// "newer" import keeps the older cutoff.
        /// </summary>
        public void synchronizeWithAllClientsDatabase(SynchronizationMode mode, bool doImportFromClientDb)
        {
            if (!isDbConnected())
            {
                return;
            }

            try
            {
                // first export creation/modification from MBP to BiaDb

                // get client of MBP
                Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 000 : check NormeZo", DateTime.Now)); 
                DBManager mbpClients = DBManager.getClients();

                // from EvdeTia to ClientDatabase
                foreach (System.Data.DataRow mbpClient in mbpClients.Data.Rows)
                {
                    Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 110 : MBP -> DB : {1} {2} :   ", DateTime.Now, mbpClient["FIRSTNAME"], mbpClient["LASTNAME"])); 

                    // Rows whose DBPISVISIBLE converts to false are never exported.
                    if (!isVisibleForDbPis(mbpClient))
                    {
                        Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 120 :    export prohibited", DateTime.Now)); 
                        continue;
                    }

                    // Existence is checked by DBPISID first and then by name and birthday, so a
                    // row matched either way is not inserted again.
                    if (!isClientExistingInDb(mbpClient))
                    {                       
                        Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 130 :    not in DB", DateTime.Now)); 
                        // new in MBP
                        mbpClient["DBPISID"] = insertIntoDb(mbpClient);
                    }
                    else
                    {
                        // is already existing in MBP
                        Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 140 :    already in DB", DateTime.Now)); 
                        // A row matched only by name and birthday gets the shared id, so later
                        // runs can match it by id.
                        if (string.IsNullOrEmpty(mbpClient["DBPISID"].ToString ()))
                        {
                            mbpClient["DBPISID"] = getDbPisClientID(mbpClient);                            
                        }
                    }
                }
                Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 150 : before updateDB (MBP)", DateTime.Now));
                // Saves the DBPISID values assigned above; the import below keeps working on the
                // same mbpClients table.
                mbpClients.UpdateDB();

                Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 151 : before updateDB (MBP)", DateTime.Now));

                // then import modification/creation from BiaDb to MBP
                if (doImportFromClientDb)
                {
                    // Level 0 silences the per-client traces, which need level 1 or 11.
                    importFromAllClientsDatabase(mode, mbpClients, 0 /* silent*/);
                }

                // Reached only when nothing above threw.
                setLastUpdateDate();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: synchronizeWithAllClientsDatabase EXCEPTION : {1}\n{2}", DateTime.Now, ex.Message, ex.StackTrace));
            }
            Trace.WriteLineIf(false, string.Format("{0}: synchronizeWithAllClientsDatabase 999", DateTime.Now));
        }

        /// <summary>
        /// Loads a fresh client table and uses level 1, which enables the create and update traces
        /// but not the detail traces gated at 11.
        /// </summary>
        public void importFromAllClientsDatabase(SynchronizationMode mode)
        {
            if (!isDbConnected())
            {
                return;
            }

            DBManager mbpClients = DBManager.getClients();
            importFromAllClientsDatabase(mode, mbpClients, 1 /* verbose*/);
        }

        /// <summary>
        /// For each shared client selected by mode, looks for a local row whose DBPISID equals the
        /// shared CLIENTID, then either creates a local client or overwrites the found row.
        /// Matching here uses the id only, not names. All table changes are saved by one UpdateDB
        /// at the end.
        /// </summary>
        private void importFromAllClientsDatabase(SynchronizationMode mode, DBManager mbpClients, int logPrint)
        {
            // from ClientDatabase to EvdeTia

            List<DbPisConnector> dbClients = null;

            switch (mode)
            {
                case SynchronizationMode.UseAllClients:
                        dbClients = getAllClients();
                        break;
                case SynchronizationMode.UseOnlyUsableClients:
                        dbClients = getAllUsableClients();
                        break;
                case SynchronizationMode.UseOnlyUsableAndNewerClients:
                        dbClients = getAllUsableAndNewerClients();
                        break;
            }

            Trace.WriteLineIf(logPrint >= 11, string.Format("{0}: importFromAllClientsDatabase 200 : (after getallClients) check ClientDatabase", DateTime.Now)); 
            // Start value for local CLIENTIDs on the path without an open ClientModule. It is
            // incremented per added row, so three new clients in one run get, for example, 57, 58
            // and 59.
            int freeId = ClientModule.getFreeIDFromDb();

            foreach (DbPisConnector dbClient in dbClients)
            {
                // check, if new client
                Client testClient = new Client(-1);
                testClient.FirstName = dbClient.getFirstName();
                testClient.LastName = dbClient.getLastName();
                testClient.BirthDay = dbClient.getBirthdate();

                Trace.WriteLineIf(logPrint >= 11, string.Format("{0}: importFromAllClientsDatabase 210 : DB -> MBP : DbClient {1:40}   :   ", DateTime.Now, dbClient)); 

                bool isNew = true;

                System.Data.DataRow foundRow = null;
                foreach (System.Data.DataRow mbpClient in mbpClients.Data.Rows)
                {
                    // DBNull maps to -1, and the dbId > 0 test keeps unlinked rows (null, 0 or
                    // negative) from matching any shared client.
                    int dbId = (mbpClient["DBPISID"] is DBNull) ? -1 : System.Convert.ToInt32(mbpClient["DBPISID"]);
                    if (dbId > 0 && dbId == dbClient.getDbClientId())
                    {
                        foundRow = mbpClient;
                        isNew = false;
                        Trace.WriteLineIf(logPrint >= 11, string.Format("{0}: importFromAllClientsDatabase 230 : DB -> MBP : Found MbpClient {1} {2} ({3})", DateTime.Now, mbpClient["FIRSTNAME"], mbpClient["LASTNAME"], dbId));
                        break;
                    }
                }
                
                if (isNew)
                {
                    // add new entry to EvdeTia DB/ClientModule
                    System.Data.DataRow newentry = mbpClients.Data.NewRow();
                    Trace.WriteLineIf(logPrint >= 1, string.Format("{0}: importFromAllClientsDatabase 250 : create in MBP from ClientDB : {1} {2}", DateTime.Now, dbClient.getFirstName(), dbClient.getLastName()));
                    dbClient.copyValuesInto(newentry);
                    newentry["DBPISID"] = dbClient.getDbClientId();
                    // Placeholder value; it is replaced with freeId only in the else branch below.
                    newentry["CLIENTID"] = 0;
                    newentry["DBPISVISIBLE"] = true;

                    // wenn gerade ein Client angezeigt wird, dann das im ClientModule machen, damit das Programm dass "imExport" mitbekommt
                    // oder im Modul, wenn CLIENT aktuell offen ist -> damit die anderen Parameter gleich mit rein kommen
                    if (Program.MainWnd.ClientModule != null)
                    {
                        Client newClient = new Client(newentry);
                        Program.MainWnd.ClientModule.AddClientFromExtern(newClient, false);
                    }
                    else
                    {
                        newentry["CLIENTID"] = freeId++;
                        mbpClients.Data.Rows.Add(newentry);
                    }

                    // Marks the shared client as used by this program and counts the reference, as
                    // an export would.
                    addReference(dbClient.getDbClientId());
                }
                else
                {
                    Trace.WriteLineIf(logPrint >= 1, string.Format("{0}: importFromAllClientsDatabase 300 : update in MBP from ClientDB : {1} {2}", DateTime.Now, dbClient.getFirstName(), dbClient.getLastName()));
                    // update bisheriger EvdeTia-Daten 
                    foundRow["DBPISVISIBLE"] = true;      // auch nach Update MBP von dieser Datenbank freigegeben haben

                    dbClient.copyValuesInto(foundRow);

                    // wenn gerade ein Client angezeigt wird, dann das im ClientModule machen, damit das Programm dass "imExport" mitbekommt
                    // oder im Modul, wenn CLIENT aktuell offen ist -> damit die anderen Parameter gleich mit rein kommen
                    if (Program.MainWnd.ClientModule != null)
                    {
                        // foundRow already holds the new values in mbpClients; the open module is
                        // sent the same data as well.
                        Program.MainWnd.ClientModule.UpdateClientFromExtern(new Client(foundRow), true);
                    }
                }
            }
            // One save for every row added or changed in the loop.
            mbpClients.UpdateDB();
        }

        /////////////////////////////////////////////////////////
        //   section : db setup
        /////////////////////////////////////////////////////////

        private void checkMetaData() 
        {
            // Queries Firebird's system table; the result is 1 when CLIENTS already has MBP_STATE
            // and null otherwise.
            FbCommand existingFieldStatement = new FbCommand("select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'CLIENTS' and rf.RDB$FIELD_NAME = 'MBP_STATE'", _connection);
            object existingField = existingFieldStatement.ExecuteScalar();
            if (existingField == null || (Int32)existingField != 1)
            {
                // DEFAULT 0 with NOT NULL gives every existing row UsageState_None.
                FbCommand addFieldStatement = new FbCommand("ALTER TABLE CLIENTS ADD MBP_STATE SMALLINT DEFAULT 0 NOT NULL;", _connection);
                addFieldStatement.ExecuteNonQuery();
            }

            object metaValue = getMetaValue(MetaTable_LastUpdate);
            if (metaValue == null)
            {
                // The empty value makes getLastUpdateDate return DateTime(0), so the first "newer"
                // import takes every non-deleted client.
                createMetaValue(MetaTable_LastUpdate, "");
                _isExchangePossible = false;
            }

            //////////////////////////////////

            metaValue = getMetaValue("USED_BY");
            if (metaValue == null)
            {
                createMetaValue("USED_BY", ProgramId);
            }
            else
            {
                string currentUsage = metaValue.ToString();

                // USED_BY is a comma-separated list of program ids; for example, "ABC" becomes
                // "ABC,MBP" below.
                string [] items = currentUsage.Split(',');
                
                bool containsMBP = false;
                foreach (string s in items)
                {
                   if (s.Trim() == ProgramId)
                   {
                       containsMBP = true;
                       break;                            
                   }
                }

                if (!containsMBP)
                {
                    // Without this branch an empty list would become ",MBP"; splitting "" yields
                    // one empty item, which does not match ProgramId.
                    if (currentUsage.Length == 0)
                    {
                        currentUsage = ProgramId;
                    }
                    else
                    {
                        currentUsage += ",MBP";
                    }
                    updateMetaValue("USED_BY", currentUsage);
                }

                // check, if exchange is possible
                _isExchangePossible = currentUsage.Split(',').Length > 1;
            }

            //////////////////////////////////

            _currentDbversion = 0;
            metaValue = getMetaValue("DB_VERSION");
            if (metaValue != null)
            {
                string value = metaValue.ToString();
                // A non-numeric value throws here; connectToDatabase catches it and closes the
                // connection.
                _currentDbversion = int.Parse(value);
            }

            // Steps run in ascending order, each only while the stored version is below its
            // threshold; a database without DB_VERSION runs both.
            if (_currentDbversion < 200608)
            {
                update200608();
            }

            if (_currentDbversion < 210127)
            {
                update210127();
            }
        }

        /// <summary>
        /// Inserts DB_VERSION. This has to happen before update210127, because that step uses
        /// updateMetaValue, which changes no row when the entity is absent.
        /// </summary>
        private void update200608()     // first DB version
        {
            string currentVersion = 200608.ToString();
            createMetaValue("DB_VERSION", currentVersion);
            _currentDbversion = int.Parse(currentVersion);
        }

        /// <summary>
        /// Builds a random 64-bit id from the first eight of ten random bytes and stores it as a
        /// decimal string, which may be negative. It then raises DB_VERSION.
        /// </summary>
        private void update210127()      // added usage information and id
        {
            // unique id
            var rnd = new System.Random();
            var bytes = new byte[10];
            rnd.NextBytes(bytes);
            long value = BitConverter.ToInt64(bytes, 0);

            string unqiueDbId = value.ToString();
            createMetaValue("DB_UNIQUE_ID", unqiueDbId);

            // update Db version
            string currentVersion = 210127.ToString();
            updateMetaValue("DB_VERSION", currentVersion);
            _currentDbversion = int.Parse(currentVersion);
        }

        /// <summary>
        /// Returns the stored DB_UNIQUE_ID as a string, or "" when the entry is missing.
        /// </summary>
        private string getUniqueID()
        {
            string uniqueId = "";

            object metaValue = getMetaValue("DB_UNIQUE_ID");
            if (metaValue != null)
            {
                uniqueId = ((string)metaValue);
            }

            return uniqueId;
        }

        //////////////////////////////////////////////////////

        private void createMetaValue(string entity, object value)
        {
            FbCommand statement = new FbCommand("insert into META (ENTITY, VAL) values (@1, @2);", _connection);
            statement.CommandType = System.Data.CommandType.Text;
            statement.Parameters.Add("@1", entity);
            statement.Parameters.Add("@2", value);
            statement.ExecuteNonQuery();
        }

        /// <summary>
        /// -1 marks a client with no shared link. The steps decrement NB_REFERENCES, mark the row
        /// deleted for this program so the usable queries skip it, and delete the row once no
        /// references remain. For example, a count of 1 becomes 0 and the row is deleted; a count
        /// of 2 becomes 1 and the row stays but is marked -1. The final timestamp update affects no
        /// row if the row was deleted.
        /// </summary>
        public void deleteClientFromDb(int dbPisClientID)
        {
            if (!isDbConnected())
            {
                return;
            }

            if (dbPisClientID == -1)
            {
                return;
            }

            FbCommand statement = new FbCommand("update CLIENTS set NB_REFERENCES = NB_REFERENCES - 1 where CLIENTID = @1;", _connection);
            statement.CommandType = System.Data.CommandType.Text;
            statement.Parameters.Add("@1", dbPisClientID);
            statement.ExecuteNonQuery();

            FbCommand statement2 = new FbCommand("update CLIENTS set MBP_STATE = @1 where CLIENTID = @2;", _connection);
            statement2.Parameters.Add("@1", UsageState_Deleted);
            statement2.Parameters.Add("@2", dbPisClientID);
            statement2.ExecuteNonQuery();

            FbCommand statement3 = new FbCommand("delete from CLIENTS where CLIENTID = @1 AND NB_REFERENCES <= 0;", _connection);
            statement3.CommandType = System.Data.CommandType.Text;
            statement3.Parameters.Add("@1", dbPisClientID);
            statement3.ExecuteNonQuery();

            setModificationTimestamp(dbPisClientID);
        }

        private bool isClientExistingInDb(System.Data.DataRow pd)
        {
            int id = getDbPisClientID(pd);
            return id != -1;
        }

        private bool isVisibleForDbPis(System.Data.DataRow pd)
        {
            return System.Convert.ToBoolean(pd["DBPISVISIBLE"]);
        }

        /// <summary>
        /// Looks up by DBPISID first, treating an empty value as 0, then by UTF-8 converted names
        /// plus birthday. Each lookup succeeds only on exactly one row, so several rows with the
        /// same name count as not found and the method returns -1.
        /// </summary>
        private int getDbPisClientID(System.Data.DataRow pd)
        {
            /////////////////////////////////////
            // search by id
            System.Data.DataTable foundByID = new System.Data.DataTable();
            FbDataAdapter forIdStatement = new FbDataAdapter("select CLIENTID from CLIENTS where CLIENTID = @1", _connection);

            string dbpisID = pd["DBPISID"].ToString();
            int id = string.IsNullOrEmpty(dbpisID) ? 0 : System.Convert.ToInt32(dbpisID);

            forIdStatement.SelectCommand.Parameters.Add("@1", id);
            forIdStatement.Fill(foundByID);

            if (foundByID.Rows.Count == 1)
            {
                // found
                return int.Parse(foundByID.Rows[0][0].ToString());
            }

            /////////////////////////////////////
            // search by name
            System.Data.DataTable foundByName = new System.Data.DataTable();
            FbDataAdapter forNamesStatement = new FbDataAdapter("select CLIENTID from CLIENTS where FIRSTNAME = @f and LASTNAME = @l and BIRTHDAY = @b", _connection);
            forNamesStatement.SelectCommand.Parameters.Add("@f", DbPisConverter.toUtf8(pd["FIRSTNAME"].ToString()));
            forNamesStatement.SelectCommand.Parameters.Add("@l", DbPisConverter.toUtf8(pd["LASTNAME"].ToString()));
            forNamesStatement.SelectCommand.Parameters.Add("@b", pd["BIRTHDAY"]);
            forNamesStatement.Fill(foundByName);

            if (foundByName.Rows.Count == 1)
            {
                // found
                return int.Parse(foundByName.Rows[0][0].ToString());
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 when disconnected or when the row is not visible. A client missing from the
        /// shared table is inserted and referenced. An existing one that this program had deleted
        /// is overwritten with the local values and referenced again. An existing, not deleted one
        /// is left unchanged. The result is the id looked up through the connector.
        /// </summary>
        private int insertIntoDb(System.Data.DataRow pisDoc)
        {
            if (!isDbConnected())
            {
                return -1;
            }

            if (!isVisibleForDbPis(pisDoc))
            {
                return -1;
            }

            DbPisConnector connector = new DbPisConnector(pisDoc);
            if (!connector.isClientExistingInDb(_connection))
            {
                Trace.WriteLine(string.Format("{0}: ClientsDb.insertIntoDb 100 : insert from MBP : {1}", DateTime.Now, rowToClientString(pisDoc)));

                connector.insertIntoDb(_connection);                
                addReference(connector.getDbClientId());
            }
            else
            {
                // check, if previously deleted
                if (isClientDeletedForMBP(connector.getDbClientId()))
                {
                    Trace.WriteLine(string.Format("{0}: ClientsDb.insertIntoDb 200 : reconnect from MBP : {1}", DateTime.Now, rowToClientString(pisDoc)));

                    // it was deleted, so let them be the same as in MBP (copy all values from MBP to database)
                    connector.updateDb(_connection);
                    addReference(connector.getDbClientId());
                }
            }
            return connector.getDbClientId(_connection);
        }

        /// <summary>
        /// Returns early when MBP_STATE is already 1, so repeated calls do not raise NB_REFERENCES
        /// more than once. From 0 or -1 it sets 1, adds one reference and stamps the row. A missing
        /// row reads as 0, and the updates then affect nothing.
        /// </summary>
        private void addReference(int dbClientId)
        {
            FbCommand stateStatement = new FbCommand("select MBP_STATE from CLIENTS where CLIENTID = @1;", _connection);
            stateStatement.Parameters.Add("@1", dbClientId);
            object result = stateStatement.ExecuteScalar();

            int preset = 0;
            if (result != null)
            {
                preset = System.Convert.ToInt32(result);
            }         

            if (preset == UsageState_Used)
            {
                return;
            }

            FbCommand stateUpdateStatement = new FbCommand("update CLIENTS set MBP_STATE = @1 where CLIENTID = @2;", _connection);
            stateUpdateStatement.Parameters.Add("@1", UsageState_Used);
            stateUpdateStatement.Parameters.Add("@2", dbClientId);
            stateUpdateStatement.ExecuteNonQuery();

            FbCommand referenceUpdateStatement = new FbCommand("update CLIENTS set NB_REFERENCES = NB_REFERENCES + 1 where CLIENTID = @1;", _connection);
            referenceUpdateStatement.Parameters.Add("@1", dbClientId);
            referenceUpdateStatement.ExecuteNonQuery();

            setModificationTimestamp(dbClientId);
        }

        /// <summary>
        /// Returns false when disconnected, when the row is missing or when the query fails; only a
        /// stored -1 gives true.
        /// </summary>
        private bool isClientDeletedForMBP(int dbPisClientId)
        {
            try
            {
                if (!isDbConnected())
                {
                    return false;
                }

                FbCommand stateStatement = new FbCommand("select MBP_STATE from CLIENTS where CLIENTID = @1;", _connection);
                stateStatement.Parameters.Add("@1", dbPisClientId);
                object result = stateStatement.ExecuteScalar();

                if (result != null)
                {
                    return System.Convert.ToInt32(result) == UsageState_Deleted;
                }
                return false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: isClientDeletedForMBP : EXCEPTION : {1}\n{2}", DateTime.Now, ex.Message, ex.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Builds "first last, date (id)" for trace lines; an empty DBPISID is shown as 0.
        /// </summary>
        public static string rowToClientString(System.Data.DataRow row)
        {
            string fn = row["FIRSTNAME"].ToString();
            string ln = row["LASTNAME"].ToString();
            string birthday = row["BIRTHDAY"].ToString();
            // A BIRTHDAY that cannot be parsed as a date is shown as the default date.
            DateTime dt;
            System.DateTime.TryParse(row["BIRTHDAY"].ToString(), out dt);
            string dbpisID = row["DBPISID"].ToString();
            int id = string.IsNullOrEmpty(dbpisID) ? 0 : System.Convert.ToInt32(dbpisID);
            return string.Format("{0} {1}, {2} ({3})", fn, ln, dt, id);
        }

        /// <summary>
        /// A row that already has a DBPISID is pushed through the connector and stamped with the id
        /// the connector returns. A row without one goes through insertIntoDb, which may link it by
        /// name or create it.
        /// </summary>
        public int updateDb(System.Data.DataRow pisDoc)
        {
            if (!isVisibleForDbPis(pisDoc))
            {
                return -1;
            }
            
            if (!isDbConnected())
            {
                return -1;
            }

            DbPisConnector connector = new DbPisConnector(pisDoc);
            int id = (pisDoc["DBPISID"] is DBNull) ? -1 : System.Convert.ToInt32(pisDoc["DBPISID"]);
            if (id != -1)
            {
                string fn = pisDoc["FIRSTNAME"].ToString();
                string ln = pisDoc["LASTNAME"].ToString();
                DateTime dt;
                System.DateTime.TryParse(pisDoc["BIRTHDAY"].ToString(), out dt);
                Trace.WriteLine(string.Format("{0}: ClientsDb.updateDb 200 : update from PIS : {1}", DateTime.Now, rowToClientString(pisDoc)));

                id = connector.updateDb(_connection);
                setModificationTimestamp(id);
                return id;
            }
            else
            {
                return insertIntoDb(pisDoc);
            }            
        }

        private void setModificationTimestamp(int dbPisClientId)
        {
            // update modify date & modifiing program
            FbCommand statement = new FbCommand("update CLIENTS set MODIFY_DATE = @1, MODIFY_PROG = @2 where CLIENTID = @3;", _connection);
            statement.CommandType = System.Data.CommandType.Text;
            statement.Parameters.Add("@1", DateTime.Now);
            statement.Parameters.Add("@2", ProgramId);
            statement.Parameters.Add("@3", dbPisClientId);
            statement.ExecuteNonQuery();
        }

        /// <summary>
        /// Takes every row, including clients this program marked as deleted.
        /// </summary>
        public List<DbPisConnector> getAllClients()
        {
            // clientid is only needed
            FbCommand clients = new FbCommand("select CLIENTID from CLIENTS;", _connection);
            clients.CommandType = System.Data.CommandType.Text;
            return getClients(clients);
        }

        public List<DbPisConnector> getAllUsableClients()
        {
            // clientid is only needed
            FbCommand clients = new FbCommand("select CLIENTID from CLIENTS where NOT MBP_STATE = @1;", _connection);
            clients.CommandType = System.Data.CommandType.Text;
            clients.Parameters.Add("@1", UsageState_Deleted);
            return getClients(clients);
        }

        /// <summary>
        /// Rows with no MODIFY_DATE are always included. After resetLastUpdateDate the cutoff is
        /// DateTime(0), so every non-deleted row qualifies.
        /// </summary>
        public List<DbPisConnector> getAllUsableAndNewerClients()
        {
            // clientid is only needed
            FbCommand clients = new FbCommand("select CLIENTID from CLIENTS where not MBP_STATE = @1 and ( MODIFY_DATE > @2 or MODIFY_DATE is null );", _connection);
            clients.CommandType = System.Data.CommandType.Text;
            clients.Parameters.Add("@1", UsageState_Deleted);
            clients.Parameters.Add("@2", getLastUpdateDate());
            return getClients(clients);
        }

        /// <summary>
        /// Reads all ids into a list first and creates the connectors afterwards, each from the
        /// connection and one id.
        /// </summary>
        private List<DbPisConnector> getClients(FbCommand statement)
        {
            // get all dbpisid's
            System.Data.DataTable docs = new System.Data.DataTable();
            FbDataAdapter queryData = new FbDataAdapter(statement);
            queryData.Fill(docs);

            // read id's
            var ids = new List<int>();
            for (int i = 0; i < docs.Rows.Count; i++)
            {
                ids.Add(System.Convert.ToInt32(docs.Rows[i][0]));
            }
            
            var result = new List<DbPisConnector>();

            // make entries of it
            foreach (var id in ids)
            {
                DbPisConnector connector = new DbPisConnector(_connection, id);
                result.Add(connector);
            }   
            return result;
        }

        /////////////////////////////////////////
        // section codebase setting

        private void setLastUpdateDate()
        {
            DateTime currentDate = DateTime.Now;

            // The "s" format, such as 2000-01-31T13:45:00, keeps local time to the second and has
            // no offset; getLastUpdateDate parses it back with Convert.ToDateTime.
            updateMetaValue(MetaTable_LastUpdate, currentDate.ToString("s"));
        }

        public void resetLastUpdateDate()
        {
            // DateTime(0) formats as 0001-01-01T00:00:00, the earliest possible cutoff.
            DateTime defaultDate = new DateTime(0);

            updateMetaValue(MetaTable_LastUpdate, defaultDate.ToString("s"));
        }

        private DateTime getLastUpdateDate()
        {
            // The empty value created in checkMetaData yields DateTime(0) below.
            string storedLastUpdate = getMetaValue(MetaTable_LastUpdate).ToString();
            if (storedLastUpdate.Length > 0)
            {
                return Convert.ToDateTime(storedLastUpdate);
            }
            
            return new DateTime(0);
        }

        /// <summary>
        /// ExecuteScalar returns null when no ENTITY row matches, and callers treat null as "entry
        /// missing".
        /// </summary>
        private object getMetaValue(string entityName)
        {
            FbCommand statement = new FbCommand("select VAL from META where ENTITY = @1;", _connection);
            statement.CommandType = System.Data.CommandType.Text;
            statement.Parameters.Add("@1", entityName);
            return statement.ExecuteScalar();
        }

        /// <summary>
        /// Changes no row, and raises no error, when the entity does not exist.
        /// </summary>
        private void updateMetaValue(string entityName, object value)
        {
            FbCommand statement = new FbCommand("update META set VAL = @1 where ENTITY = @2;", _connection);
            statement.CommandType = System.Data.CommandType.Text;
            statement.Parameters.Add("@1", value);
            statement.Parameters.Add("@2", entityName);
            statement.ExecuteNonQuery();
        }
    }
}
