/*
 * Reads and writes a store kept under one root directory, going to the disk or database on every
 * call with nothing cached. Settings and client records come from SQL queries over one connection
 * to csdb.ttl, which the constructor creates and Dispose closes. Scripts, screens, channel sets
 * and favorites are found by file name under fixed sub-directories through getPathOfFile and
 * loaded into Bgc objects. Screen queries follow a chain: the screen file names its channel set,
 * and that set is loaded and passed back into the screen. Adding a client writes a row to the main
 * database, then creates a per-client directory holding a copy of a template database and writes
 * the same row there.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;


/// <summary>
/// This is a real-time version of the database.
/// This mean that there is no memory version, but the database is accessed in real-time.
/// </summary>

namespace  DorleRio
{

    public class DorleRioRealTime  : IDisposable
    {
        /// <summary>
        /// Base for every file lookup and for the Clients and Presets paths. Sub-directories are
        /// joined with a backslash, so paths are built in Windows form.
        /// </summary>
        private string _dbRootDirectory;
        /// <summary>
        /// The single connection used by all Settings and Clients queries except the per-client
        /// database. It is closed only in Dispose, so no query works after disposal.
        /// </summary>
        private WeldezoDbConnection _dbConnection;
        /// <summary>
        /// Every WriteLineIf in this class tests LogLevel &gt; 10, so with the value 10 those
        /// traces never print. Raising the constant above 10 turns them on.
        /// </summary>
        private const int LogLevel = 10;

       // dbRootDirectory is the directory holding the db-file (csdb.ttl).
       // Scripts, screens, channel sets, presets and client data are in sub-directories of it.
         public DorleRioRealTime(string dbRootDirectory)
        {
            _dbRootDirectory = dbRootDirectory;
            // Avoids a doubled or missing separator. For example, "C:\db" gives "C:\db\csdb.ttl",
            // and "C:\db\" also gives "C:\db\csdb.ttl".
            string postFix = dbRootDirectory.EndsWith(@"\") ? "csdb.ttl" : @"\csdb.ttl";
            _dbConnection = new WeldezoDbConnection(_dbRootDirectory + postFix);
        }

        public ICollection<InstrumentInfo> createMissingCiUsableInstrumentsInScreen(string screenFileName)
        {
            BgcScreen screen = new BgcScreen(getPathOfScreen(screenFileName));
            System.Diagnostics.Trace.WriteLine("DorleRio.createMissingCiConnectionsInScreen 010 : screenFileName     : " + screen.FileName);
            // The channel set is not passed in by the caller. It is the file named inside the
            // screen, looked up under Channels.
            BgcChannelConfiguration channelConfiguration = new BgcChannelConfiguration(getPathOfChannelSet(screen.ChannelSetFileName));
            // The screen's instrument list is filled from the channel set first, and only then is
            // the screen asked for the missing instruments.
            screen.fillInstrumentInfoList(channelConfiguration.getChannelSet());
            var missingList  = screen.createMissingCiUsableInstruments();

            return(missingList);
        }

        public void createConnectionInstrumentInScreen(string screenFileName, string targetApplication, string connectionInstrumentContent)
        {
            BgcScreen screen = new BgcScreen(getPathOfScreen(screenFileName));

            System.Diagnostics.Trace.WriteLine("DorleRio.createConnectionInstrumentInScreen 010 : screenFileName     : " + screen.FileName);
            // Only the screen file is loaded here. No channel set is read before the connection
            // instrument is created.
            screen.createConnectionInstrument(targetApplication, connectionInstrumentContent);
        }

        public List<CiChannelInfo> getChannelInfoOfActiveScreen()
        {
            // The screen name comes from the ODScreen1FileName column of Settings, so this always
            // reflects the OD screen, not the RR one.
            return (getOnlyCiChannelInfoSetOfScreenFile(getActiveScreen01FileName()));
        }


        public List<InstrumentInfo> getAllChannelInfoSetOfScreenFile(string screenFileName)
        {
            System.Diagnostics.Trace.WriteLineIf(LogLevel > 10, "getAllChannelInfoSetOfScreenFile 000 : screen file:" + screenFileName);
            System.Diagnostics.Trace.WriteLineIf(LogLevel > 10, "getAllChannelInfoSetOfScreenFile 001 : path:" + getPathOfScreen(screenFileName));

            BgcScreen screen = new BgcScreen(getPathOfScreen(screenFileName));
            BgcChannelConfiguration channelConfiguration = new BgcChannelConfiguration(getPathOfChannelSet(screen.ChannelSetFileName));

            // Same chain as getOnlyCiChannelInfoSetOfScreenFile. The only difference is that this
            // one fills and returns the InstrumentInfo list instead of the CiChannelInfo list.
            screen.fillInstrumentInfoList(channelConfiguration.getChannelSet());
            return (screen.InstrumentInfoList);
        }

        public List<CiChannelInfo> getOnlyCiChannelInfoSetOfScreenFile(string screenFileName)
        {
            System.Diagnostics.Trace.WriteLineIf(LogLevel > 10, "getOnlyCiChannelInfoSetOfScreenFile 000 : screen file:" + screenFileName);
            System.Diagnostics.Trace.WriteLineIf(LogLevel > 10, "getOnlyCiChannelInfoSetOfScreenFile 001 : path:" + getPathOfScreen(screenFileName));

            BgcScreen screen = new BgcScreen(getPathOfScreen(screenFileName));
            BgcChannelConfiguration channelConfiguration = new BgcChannelConfiguration(getPathOfChannelSet(screen.ChannelSetFileName));

            screen.fillChannelInfoList(channelConfiguration.getChannelSet());
            return (screen.ChannelInfoList);
        }

        public List<string> getScreenFileNamesOfScriptFile(string scriptFileName)
        {
            BgcScript script = new BgcScript(getPathOfScript(scriptFileName));

            return (script.ScreenFileNameList);
        }


        public FavoriteInfo getFavoriteInfo(string  fName)
        {
            BgcFavorite favorite = new BgcFavorite(getPathOfFavorite(fName));
            return (favorite.Info);
        }

        public List<FavoriteInfo> getFavoriteInfoListForConnectionInstrument(string ciName)
        {
            List<FavoriteInfo> favorites = new List<FavoriteInfo>();

            // Searches Presets and all its sub-folders. Only the bare file name is passed on, so
            // getFavoriteInfo finds the file again through getPathOfFile. If two folders hold the
            // same name, both lookups return whichever entry is listed first.
            foreach (var name in Directory.GetFileSystemEntries(_dbRootDirectory + @"\Presets", "*.fvr", SearchOption.AllDirectories))
            {
                FavoriteInfo info = getFavoriteInfo(Path.GetFileName(name));
                // Favorites with no screen name are skipped before any screen file is opened. Any
                // other favorite costs one screen load.
                if (!String.IsNullOrEmpty(info.ScreenFileName) && hasScreenConnectionInstrument(info.ScreenFileName, ciName))
                {
                    favorites.Add(info);
                }
            }

            return favorites;
        }


        public string getPathOfScript(string fileName)
        {
            return getPathOfFile(fileName, "Scripts");
        }

        public string getPathOfScreen(string fileName)
        {
            return getPathOfFile(fileName, "Screens");
        }

        public string getPathOfChannelSet(string fileName)
        {
            return getPathOfFile(fileName, "Channels");
        }

        public string getPathOfFavorite(string fileName)
        {
            return getPathOfFile(fileName, "Presets");
        }

        /// <summary>
        /// fileName is used as a search pattern, so it is matched in the given sub-directory and
        /// all below it.
        /// </summary>
        public string getPathOfFile(string fileName, string rootDirectory)
        {
            string dir = _dbRootDirectory + @"\" + rootDirectory;
            string[] files = Directory.GetFileSystemEntries(dir, fileName, SearchOption.AllDirectories);

            // Exactly one hit is the expected case and returns without tracing.
            if(files.Length == 1)
            {
                return (files[0]);
            }

            // Two or more hits are traced as warnings and the first is returned; the order of
            // entries is not guaranteed by Directory.GetFileSystemEntries. With zero hits the
            // warning reports 0 and files[0] then throws IndexOutOfRangeException.
            System.Diagnostics.Trace.WriteLine($"WARNING: Found {files.Length} files with name: {fileName} in {dir}");
            foreach (string file in files)
            {
                System.Diagnostics.Trace.WriteLine("WARNING: " + file);
            }
            System.Diagnostics.Trace.WriteLine("");

            return(files[0]);
        }

        public BgcClient getActiveClient()
        {
            // Two steps: the id is read from Settings.LastClientID, then that row is read from
            // Clients.
            int clientID = getActiveClientID();
            return (getClientByID(clientID)); 
        }

        public string getActiveScreen01FileName()
        {
            return(getActiveScreen01FileName_OD());
        }

        public string getActiveChannelsetFilename()
        {
            return(getActiveChannelsetFilename_OD());
        }


        private BgcClient getClientByID(int clientID)
        {
            BgcClient client = null;
            string firstName = "";
            string lastName = "";

            DateTime? readBday;
            readBday = null;

            // clientID is an int, so it is put straight into the SQL text instead of being passed
            // as a parameter.
            string sql = $"SELECT Firstname, Lastname, Birthdate FROM Clients WHERE Clientid = {clientID}";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                // The result of Read is not checked. If no row matches, the first column access
                // throws, the outer catch swallows the error, and a client with empty names and a
                // null birthday is built.
                dataReader.Read();
                try
                {
                    firstName = dataReader[0].ToString();
                    lastName = dataReader[1].ToString();

                    try
                    {
                        // A database NULL arrives as DBNull, not null, so it passes this test. The
                        // cast below then fails, and the inner catch leaves the birthday null
                        // while the names are kept.
                        if (dataReader[2] != null)
                        {
                            readBday = (DateTime?)dataReader[2];
                        }
                    }
                    catch
                    {
                        readBday = null;
                    }
                }
                catch
                {
                }

                client = new BgcClient(clientID, firstName, lastName, readBday);
            }

            return (client);
        }

        public int insertNewClient(ref BgcClient newClient)
        {

            // Figure out database template file 
            string tmplFile = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "ClSn.dat");
            // The template is checked before anything is written, so a missing template leaves
            // both databases untouched.
            if( ! File.Exists(tmplFile) )
            {
                throw new FileNotFoundException("Client database template not found.", tmplFile);
            }

            // Insert 'template client' into database (as identifier)
            string sql = "INSERT INTO Clients (Firstname, Lastname, Birthdate) VALUES( @firstname, @lastname, @birthday )";
            // OleDb binds parameters by position, not by name. The AddWithValue calls must follow
            // the same order as the column list.
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            {
                command.Parameters.AddWithValue("@firstname", newClient.FirstName);
                command.Parameters.AddWithValue("@lastname", newClient.LastName);
                command.Parameters.AddWithValue("@birthday", newClient.Birthday);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    System.Diagnostics.Trace.WriteLine("Error Generated. Details: " + e.ToString());
                }
            }

            // fetch entry
            BgcClientList cl = getClients();
            var newClient2 = newClient;
            // The new client is found again by first name, last name and birthday, because the
            // insert does not return the generated id. If the same three values already exist, the
            // match with the highest id is taken. If no row matches, newClient becomes null and the
            // next use of it throws.
            newClient = cl.FindAll(cl2 => cl2.FirstName == newClient2.FirstName && cl2.LastName == newClient2.LastName && cl2.Birthday == newClient2.Birthday).OrderByDescending(cl2 => cl2.ID).FirstOrDefault();


            // Create directory structure
            string path = _dbRootDirectory + @"\Clients\"+ newClient.ID.ToString();
            // The directory name is the id just read back from the main database, for example
            // Clients\42 for id 42.
            Directory.CreateDirectory(path);

            // copy file (template) to sql-versio
            string dbFile = path + @"\ClSn.dat";
            // File.Copy without overwrite throws if ClSn.dat already exists in that directory.
            // That happens after the main row has been inserted.
            File.Copy(tmplFile, dbFile);

            // Insert data into dbfile 
            WeldezoDbConnection db = new WeldezoDbConnection(dbFile);

            sql = "INSERT INTO Clients (Firstname, Lastname, Birthdate) VALUES( @firstname, @lastname, @birthday )";
            using (OleDbCommand command = new OleDbCommand(sql, db.Connection))
            {
                command.Parameters.AddWithValue("@firstname", newClient.FirstName);
                command.Parameters.AddWithValue("@lastname", newClient.LastName);
                command.Parameters.AddWithValue("@birthday", newClient.Birthday);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (System.Data.SqlClient.SqlException e)
                {
                    System.Diagnostics.Trace.WriteLine("Error Generated. Details: " + e.ToString());
                }
            }

            db.Close();
            // Through ref, the caller's variable now holds the client read back from the database,
            // and this returns its id.
            return (newClient.ID);
        }

        public BgcClientList getClients()
        {
            BgcClientList cl = new BgcClientList();

            string sql = "SELECT Clientid, Firstname, Lastname, Birthdate FROM Clients";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            {
                // The reader is closed when the loop ends.
                using (OleDbDataReader dataReader = command.ExecuteReader())

                while (dataReader.Read())
                {
                    // Clientid is cast directly to int. A NULL or a column of another numeric type
                    // would throw here.
                    int nn = (int)dataReader[0];
                    string fn = dataReader[1].ToString();
                    string ln = dataReader[2].ToString();
                    string bdstr= dataReader[3].ToString();
                    DateTime? bd;
                    bd = null;
                    DateTime dt;
                    // The birthday is parsed from its text form, unlike getClientByID, which
                    // casts. An empty or unparsable value gives a null birthday instead of an
                    // error.
                    if( DateTime.TryParse(dataReader[3].ToString(), out dt))
                    {
                        bd = dt;
                    }

                    BgcClient client = new BgcClient(nn, fn, ln, bd);
                    cl.Add(client);
                }
            }

            return (cl);
        }

        private int getActiveClientID()
        {
            int cid;

            // Settings is read as a single-row table: only the first row returned is used. With no
            // rows, Read returns false and the index access throws.
            string sql = "SELECT LastClientID FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                dataReader.Read();
                cid = (int)dataReader[0];
            }

            return (cid);
        }

        public void setActiveClient(int clientID)
        {
            // There is no WHERE clause, so every row of Settings gets the new id. The single-row
            // readers above then see it whichever row they read.
            string sql = $"UPDATE Settings SET LastClientID = @clientID";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            {
                command.Parameters.AddWithValue("@clientID", clientID);
                command.ExecuteNonQuery();
            }
        }

        //Gammel, dårlig kode af script, som kun giver 1. script!!!
        public string getActiveScriptFileName()
        {
            string scriptFileName;
            string sql = "SELECT ScriptFileName FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                dataReader.Read();
                scriptFileName = dataReader[0].ToString();
            }

            return (scriptFileName);
        }

        private string getActiveScreen01FileName_OD()
        {
            string screenFileName;
            string sql = "SELECT ODScreen1FileName FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                // As with the other Settings readers, only the first row is used. A NULL column
                // comes back as an empty string, because DBNull.ToString() returns "".
                dataReader.Read();
                screenFileName = dataReader[0].ToString();
            }

            return (screenFileName);
        }

        private string getActiveScreen01Filename_RR()
        {
            string screenFileName;
            string sql = "SELECT RRScreen1FileName FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                dataReader.Read();
                screenFileName = dataReader[0].ToString();
            }

            return (screenFileName);
        }

        private string getActiveChannelsetFilename_OD()
        {
            string activeChannelSetFileName;
            string sql = "SELECT ODChannelSetFileName FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                dataReader.Read();
                activeChannelSetFileName = dataReader[0].ToString();
            }

            return (activeChannelSetFileName);
        }

        public void setScreenSizeForScreenInFavorite(string favoriteFileName, int screenWidth, int screenHeight)
        {
            BgcFavorite favorite = new BgcFavorite(getPathOfFavorite(favoriteFileName));
            BgcScreen screen = new BgcScreen(getPathOfScreen(favorite.Info.ScreenFileName));
        }

        private string getActiveChannelsetFilename_RR()
        {
            string activeChannelSetFileName;
            string sql = "SELECT RRChannelSetFileName FROM Settings";
            using (OleDbCommand command = new OleDbCommand(sql, _dbConnection.Connection))
            using (OleDbDataReader dataReader = command.ExecuteReader())
            {
                dataReader.Read();
                activeChannelSetFileName = dataReader[0].ToString();
            }

            return (activeChannelSetFileName);
        }

        public void Dispose()
        {
            // Closes the shared connection. Afterwards, every method that queries Settings or
            // Clients fails, while the file-only methods still work.
            _dbConnection.Close();
            System.Diagnostics.Trace.WriteLine("CLOSE DB " + _dbRootDirectory + " ------------------------------------------------------------");
        }

        public bool hasScriptConnectionInstrument(string scriptFileName, string connectionInstrumentTarget)
        {
            BgcScript script = new BgcScript(getPathOfScript(scriptFileName));
            // Screens are checked in script order, and the loop stops at the first screen that
            // matches. Each check loads one screen file.
            foreach (var screenFileName in script.ScreenFileNameList)
            {
                if (hasScreenConnectionInstrument(screenFileName, connectionInstrumentTarget))
                {
                    return (true);
                }
            }

            return (false);
        }

        public bool hasScreenConnectionInstrument(string screenFileName, string connectionInstrumentTarget)
            {
                BgcScreen screen = new BgcScreen(getPathOfScreen(screenFileName));
                // Prefix match: a target "App" matches a screen whose target is "AppServer". An
                // empty target matches any screen that has a non-null target, and a screen with no
                // target never matches.
                return (screen.ConnectionInstrumentTarget != null && screen.ConnectionInstrumentTarget.StartsWith(connectionInstrumentTarget));
            }
    }
}
