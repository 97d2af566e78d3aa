/*
 * Wraps a Firebird database for the application: each DBManager instance opens its own connection
 * in the constructor, fills Data with one select through fillData, and writes the edited table
 * back with UpdateDB through a command builder that derives insert, update and delete statements
 * from that select. The static helpers follow this pattern by creating a fresh instance per read,
 * so the instance that read a table is also the one that writes it back. checkDB reads the stored
 * schema version from META, renumbers negative client ids and walks updateDB's ordered migration
 * steps. The remaining methods save and read recorded sessions and game results, merge another
 * database file into this one, load device calibration from a semicolon-separated export, and keep
 * a logo and view presets as blobs in the first META row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Drawing;

using FirebirdSql.Data.FirebirdClient;

using Microsoft.Win32;
using System.Windows.Forms;

using System.Runtime.Serialization; // ISerializable
using System.Runtime.Serialization.Formatters.Binary; // BinaryFormatter

using System.IO; // MemoryStream

namespace NormeZo
{
  /// <summary>
  /// Each instance holds one connection and one result table, and the static helpers create a new
  /// instance per call, so a method that reads two tables holds two connections at once.
  /// </summary>
  public class DBManager
  {
    #region names of DB tables
    /// <summary>
    /// Table names are spliced unquoted into SQL text, so they match the upper-case names that
    /// addColumnToTable and createTableSystemCalibration look up in the RDB$ system tables.
    /// </summary>
    public const string TableClients = "CLIENTS";
    public const string TableGames = "BB_THERAPY_GAME";
    public const string TableScripts = "BB_READING_SCRIPT";
    public const string TableSessions = "BB_READING_SESSION";
    public const string TableMeta = "META";
    public const string TableSystemCalibration = "SYSTEMCALIBRATION";
    public const string TableInputDataChannels = "INPUTDATA_CHANNELS";
    #endregion

    #region column indexes in table SystemCalibration
    /// <summary>
    /// Positions of the ten calibration values in every float array of length NbSysCal:
    /// getSystemCalibrationValues fills them in this order, saveSession reads session.SysCalList by
    /// them, and ImportCalibrationData stores CSV column positions at them. The SYSTEMCALIBRATION
    /// select lists its columns in the same order, so index 0 is MX and index 9 is RBY.
    /// </summary>
    public const int MX = 0;
    public const int MY = 1;
    public const int LTX = 2;
    public const int LTY = 3;
    public const int LBX = 4;
    public const int LBY = 5;
    public const int RTX = 6;
    public const int RTY = 7;
    public const int RBX = 8;
    public const int RBY = 9;
    #endregion

    /// <summary>
    /// Length of every calibration array and equal to the number of index constants above. updateDB
    /// also uses it as the factor applied to client weight and height.
    /// </summary>
    public const int NbSysCal = 10; //EvdeTia Pro 1.1 SysCal

    /// <summary>
    /// Opened in the constructor and kept for the instance's lifetime; it is closed only by the
    /// finalizer. Every command, transaction and adapter of this instance runs on it.
    /// </summary>
    private FbConnection _fbc;
    /// <summary>
    /// Replaced by each fillData call. UpdateDB writes Data back through whichever adapter the last
    /// fillData made, so calling UpdateDB before any fillData ends in UpdateDB's final exception
    /// after its retries.
    /// </summary>
    private FbDataAdapter _fbda;

    /// <summary>
    /// Derives the adapter's insert, update and delete statements from its select text; update and
    /// delete statements need the selected table's primary key among the columns.
    /// </summary>
    private FbCommandBuilder _fbcb;

    /// <summary>
    /// Target of the last migration step. checkDB runs updateDB only while the stored META version
    /// is below this value, and updateDB's last block sets the version to exactly this value, so a
    /// new step needs both a larger constant here and a new block at the end of updateDB.
    /// </summary>
    public const int NewestDatabaseVersion = 20220407;
    /// <summary>
    /// Built in the constructor from the user name, the password, the host and path joined as
    /// host:path, and the character set.
    /// </summary>
    private FbConnectionStringBuilder _fbcsb;
    /// <summary>
    /// Result of the latest fillData. Rows added, changed or deleted in it stay pending until
    /// UpdateDB; the static helpers hand the instance to callers, who edit Data and then call
    /// UpdateDB on the same instance.
    /// </summary>
    public DataTable Data { get; set; }

    /// <summary>
    /// Number of attempts UpdateDB makes before it throws; each failed attempt is followed by a 100
    /// ms pause.
    /// </summary>
    const int MaxUpdateTries = 5;

    /// <summary>
    /// Returns the host chosen by the last constructor that ran on the calling thread. ThreadStatic
    /// initializers run only once, so on another thread where no DBManager has been built yet the
    /// result is null.
    /// </summary>
    public static string GetDbHostName()
    {
      return DbHost;
    }

    /// <summary>
    /// Returns the path chosen by the last constructor on the calling thread: the registry path
    /// when one was found, or the given path while Import's ccc flag was 1. The ThreadStatic caveat
    /// for the host applies here as well.
    /// </summary>
    public static string GetDbPathName()
    {
      return DbPath;
    }

    #region database utility functions
    /// <summary>
    /// Shared by every thread. The constructor resets the user name to its default but takes both
    /// user name and password from the registry when present, and a password once read stays in
    /// place for later instances.
    /// </summary>
    static private string Username = "sysdba";
    static private string Password = "masterkey";
    // The host and path a constructor works out and the flag Import sets around opening the
    // imported file are kept per thread: DBManagers made at once on other threads (the statistics
    // tree's workers) set them between another's registry read and its open, which then opened
    // the fallback path or the imported file.
    [ThreadStatic] static private string DbHost = "127.0.0.1";
    [ThreadStatic] static private string DbPath = "C:\\Programme\\Normefen\\database.fdb";
    /// <summary>
    /// The constructor sets this value again on every call, so the connection string always uses
    /// this character set.
    /// </summary>
    static private string CharSet = "UNICODE_FSS";
    /// <summary>
    /// Import sets this to 1 right before it constructs the manager for the file being imported;
    /// while it is 1, the constructor keeps the path it was given instead of the registry path.
    /// </summary>
    [ThreadStatic] static private int ccc = 0;
    /// <summary>
    /// Shared across threads, so only the first constructor in the program run writes the path to
    /// the trace.
    /// </summary>
    static private bool isFirstOpen = true;

    /// <summary>
    /// Null or empty columns give "*"; for example {"A","B"} gives "A,B".
    /// </summary>
    static private string buildAttribsString(string[] columns)
    {
      string attribs = "*";
      if ((columns != null) && (columns.Length > 0))
      {
        attribs = string.Join(",", columns);
      }
      return attribs;
    }

    /// <summary>
    /// Every table read goes through here: a fresh DBManager, and so a fresh connection to the
    /// current database, runs "select &lt;columns&gt; from &lt;table&gt;", with " where
    /// &lt;condition&gt;" appended when a condition is given. The condition is inserted as raw SQL
    /// text, so callers quote and escape literals themselves, as getSystemCalibrationValues does by
    /// doubling apostrophes. Example: getMeta(null, "PROGRAM_NAME='X'") runs select * from META
    /// where PROGRAM_NAME='X'.
    /// </summary>
    static DBManager getTable(string tableName, string[] columns, string condition)
    {
      DBManager mgr = new DBManager();
      string attribs = buildAttribsString(columns);
      string selectCmd = string.Format("select {0} from {1}", attribs, tableName);
      if ((null != condition) && (condition.Length > 0))
      {
        selectCmd += string.Format(" where {0}", condition);
      }
      mgr.fillData(selectCmd);
      return mgr;
    }

    /// <summary>
    /// Each table has the same three overloads: columns and condition, columns only, or nothing.
    /// Null columns select every column, and a null or empty condition omits the where clause.
    /// </summary>
    public static DBManager getClients(string[] columns, string condition)
    {
      return getTable(TableClients, columns, condition);
    }

    public static DBManager getClients(string[] columns)
    {
      return getClients(columns, null);
    }

    public static DBManager getClients()
    {
      return getClients(null);
    }

    public static DBManager getSessions(string[] columns, string condition)
    {
      return getTable(TableSessions, columns, condition);
    }

    public static DBManager getSessions(string[] columns)
    {
      return getSessions(columns, null);
    }

    public static DBManager getSessions()
    {
      return getSessions(null);
    }

    public static DBManager getGames(string[] columns, string condition)
    {
      return getTable(TableGames, columns, condition);
    }

    public static DBManager getGames(string[] columns)
    {
      return getGames(columns, null);
    }

    public static DBManager getGames()
    {
      return getGames(null);
    }

    public static DBManager getScripts(string[] columns, string condition)
    {
      return getTable(TableScripts, columns, condition);
    }

    public static DBManager getScripts(string[] columns)
    {
      return getScripts(columns, null);
    }

    public static DBManager getScripts()
    {
      return getScripts(null);
    }

    public static DBManager getMeta(string[] columns, string condition)
    {
      return getTable(TableMeta, columns, condition);
    }

    public static DBManager getMeta(string[] columns)
    {
      return getMeta(columns, null);
    }

    public static DBManager getMeta()
    {
      return getMeta(null);
    }

    public static DBManager getSystemCalibration(string[] columns, string condition)
    {
      return getTable(TableSystemCalibration, columns, condition);
    }

    public static DBManager getSystemCalibration(string[] columns)
    {
      return getSystemCalibration(columns, null);
    }

    public static DBManager getSystemCalibration()
    {
      return getSystemCalibration(null);
    }

    ///<summary>Gets Calibration of Device associated with ID in the form of an array. 
    ///If unavailable, array elements all hold the default value.</summary>
    internal static float[] getSystemCalibrationValues(string deviceID)
    {
      // Every element starts at the same fallback value. The elements are overwritten only when
      // exactly one SYSTEMCALIBRATION row matches the device and that row has all ten columns.
      float[] SysCalList = new float[NbSysCal];
      //if no device ID is set, return default array
      for (int i = 0; i < NbSysCal; i++)
        SysCalList[i] = 10.737353f;
      if ((deviceID != null) && (deviceID != ""))
      {
        try
        {
          // Apostrophes in the id are doubled so that the id stays inside the quoted literal of
          // the where clause; for example O'B becomes O''B.
          DBManager dbManSysCalib = DBManager.getSystemCalibration(new string[] { "MX", "MY", "LTX", "LTY", "LBX", "LBY", "RTX", "RTY", "RBX", "RBY" },
                  "DEVICEID = '" + deviceID.Replace("'", "''") + "'");
          // Zero rows (an unknown device) or more than one row leave the fallback values in place.
          if ((1 == dbManSysCalib.Data.Rows.Count) && (dbManSysCalib.Data.Rows[0].ItemArray.Length == NbSysCal))
          {
            for (int i = 0; i < dbManSysCalib.Data.Rows[0].ItemArray.Length; i++)
            {
              // Values go through ToString and float.Parse in the current culture. If parsing
              // throws at some index, the earlier elements keep their parsed values and the rest
              // keep the fallback, because the catch below does not reset the array.
              SysCalList[i] = float.Parse(dbManSysCalib.Data.Rows[0][i].ToString());
            }
          }
        }
        catch (Exception) { /*Do nothing; Use default calibration */ }
      }
      return SysCalList;
    }

    public static DBManager getInputDataChannels(string[] columns, string condition)
    {
      return getTable(TableInputDataChannels, columns, condition);
    }

    public static DBManager getInputDataChannels(string[] columns)
    {
      return getInputDataChannels(columns, null);
    }

    public static DBManager getInputDataChannels()
    {
      return getInputDataChannels(null);
    }

    /// <summary>
    /// Adds a nullable column unless the catalog already lists it. The transaction on database's
    /// connection begins before the check and is committed in both branches, while the check itself
    /// runs on a separate new connection through mgr. Example: (mgr, sessions table, SENSITIVITY,
    /// Float) runs alter table ... add SENSITIVITY Float once; later calls only write a trace line.
    /// </summary>
    private static void addColumnToTable(DBManager database, string tableName, string columnName, string columnType)
    {
      FbTransaction ft = database.NewTransaction();
      DBManager mgr = new DBManager();
      // RDB$RELATION_FIELDS holds one row per column of each table, so zero rows means the column
      // is absent. Table and column names are compared exactly as passed.
      mgr.fillData(string.Format("select RDB$RELATION_FIELDS.RDB$FIELD_NAME from RDB$RELATION_FIELDS where RDB$RELATION_FIELDS.RDB$RELATION_NAME = '{0}' and RDB$RELATION_FIELDS.RDB$FIELD_NAME = '{1}'",
        tableName, columnName));
      if (0 == mgr.Data.Rows.Count)
      {
        FbCommand fc = new FbCommand(string.Format("alter table {0} add {1} {2}",
          tableName, columnName, columnType), ft.Connection, ft);
        fc.ExecuteNonQuery();
      }
      else
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.addColumnToTable() - Column {2} already in Table {1}, skipping...",
          System.DateTime.Now, tableName, columnName));
      }
      ft.Commit();
    }

    /// <summary>
    /// Variant for columns with a default: the default's ToString is spliced in after the type, and
    /// the column is declared not null. Example: FLOAT with default 1 gives alter table T add C
    /// FLOAT default 1 not null. Unlike the other overload, this one begins the transaction only
    /// when the column is missing.
    /// </summary>
    private static void addColumnToTable(DBManager database, string tableName, string columnName, string columnType, object defaultValue)
    {
      DBManager mgr = new DBManager();
      mgr.fillData(string.Format("select RDB$RELATION_FIELDS.RDB$FIELD_NAME from RDB$RELATION_FIELDS where RDB$RELATION_FIELDS.RDB$RELATION_NAME = '{0}' and RDB$RELATION_FIELDS.RDB$FIELD_NAME = '{1}'",
        tableName, columnName));
      if (0 == mgr.Data.Rows.Count)
      {
        FbTransaction ft = database.NewTransaction();
        FbCommand fc = new FbCommand(string.Format("alter table {0} add {1} {2} default {3} not null",
          tableName, columnName, columnType, defaultValue.ToString()), ft.Connection, ft);
        fc.ExecuteNonQuery();
        ft.Commit();
      }
      else
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.addColumnToTable() - Column {2} already in Table {1}, skipping...",
          System.DateTime.Now, tableName, columnName));
      }
    }

    /// <summary>
    /// Mirror of addColumnToTable: it drops the column only when the catalog lists it and otherwise
    /// writes a trace line, so repeating a drop changes nothing.
    /// </summary>
    private static void dropColumnFromTable(DBManager database, string tableName, string columnName)
    {
      DBManager mgr = new DBManager();
      mgr.fillData(string.Format("select RDB$RELATION_FIELDS.RDB$FIELD_NAME from RDB$RELATION_FIELDS where RDB$RELATION_FIELDS.RDB$RELATION_NAME = '{0}' and RDB$RELATION_FIELDS.RDB$FIELD_NAME = '{1}'",
        tableName, columnName));
      if (0 != mgr.Data.Rows.Count)
      {
        FbTransaction ft = database.NewTransaction();
        FbCommand fc = new FbCommand(string.Format("alter table {0} drop {1}",
          tableName, columnName), ft.Connection, ft);
        fc.ExecuteNonQuery();
        ft.Commit();
      }
      else
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.dropColumnFromTable() - Column {2} is not in Table {1}, nothing to do...",
          System.DateTime.Now, tableName, columnName));
      }
    }

    /// <summary>
    /// Creates SYSTEMCALIBRATION only when RDB$RELATIONS has no relation of that name; the count
    /// query returns one row holding 0 or 1. deviceid is the primary key, so each device has at
    /// most one calibration row, which matches getSystemCalibrationValues accepting exactly one row
    /// and ImportCalibrationData updating by DEVICEID.
    /// </summary>
    private static void createTableSystemCalibration(DBManager database)
    {
      DBManager mgr = new DBManager();
      mgr.fillData(string.Format("select count(RDB$RELATION_NAME) from RDB$RELATIONS where RDB$RELATION_NAME='SYSTEMCALIBRATION'"));
      if (int.Parse(mgr.Data.Rows[0][0].ToString()) == 0)
      {
        FbTransaction ft = database.NewTransaction();
        FbCommand fc = new FbCommand("create table SYSTEMCALIBRATION (deviceid VARCHAR(30) NOT NULL, calibrationdate TIMESTAMP NOT NULL, mx FLOAT DEFAULT 1 NOT NULL, my FLOAT DEFAULT 1 NOT NULL, ltx FLOAT DEFAULT 1 NOT NULL, lty FLOAT DEFAULT 1 NOT NULL, lbx FLOAT DEFAULT 1 NOT NULL, lby FLOAT DEFAULT 1 NOT NULL, rtx FLOAT DEFAULT 1 NOT NULL, rty FLOAT DEFAULT 1 NOT NULL, rbx FLOAT DEFAULT 1 NOT NULL, rby FLOAT DEFAULT 1 NOT NULL, PRIMARY KEY (deviceid) ) ", ft.Connection, ft);
        fc.ExecuteNonQuery();
        ft.Commit();
      }
    }

    /// <summary>
    /// Creates TEST without an existence check. If the table already exists the command throws, and
    /// the calling migration block returns false.
    /// </summary>
    private static void createTestTable(DBManager database)
    {
      FbTransaction ft = database.NewTransaction();
      FbCommand fc = new FbCommand("create table TEST (deviceid VARCHAR(30) NOT NULL, calibrationdate TIMESTAMP NOT NULL, mdl FLOAT DEFAULT 1 NOT NULL, lt FLOAT DEFAULT 1 NOT NULL, lb FLOAT DEFAULT 1 NOT NULL, rt FLOAT DEFAULT 1 NOT NULL, rb FLOAT DEFAULT 1 NOT NULL, PRIMARY KEY (deviceid) ) ", ft.Connection, ft);
      fc.ExecuteNonQuery();
      ft.Commit();
    }

    /// <summary>
    /// A failed drop, such as one on a missing table, is swallowed and the transaction is still
    /// committed, so a failed drop does not stop the migration.
    /// </summary>
    private static void dropTestTable(DBManager database)
    {
      FbTransaction ft = database.NewTransaction();
      try
      {
        FbCommand fc = new FbCommand("drop table TEST", ft.Connection, ft);
        fc.ExecuteNonQuery();
      }
      catch (Exception) { }
      ft.Commit();
    }

    /// <summary>
    /// Creates the table, a generator and a before-insert trigger in one transaction. An insert
    /// that leaves id null gets the next generator value, while saveSession draws the id itself
    /// from the same generator with gen_id, so both paths take numbers from one sequence.
    /// </summary>
    private static void createInputDataChannelsTable(DBManager database)
    {
      FbTransaction ft = database.NewTransaction();
      FbCommand cmd1 = new FbCommand("create table INPUTDATA_CHANNELS (id INTEGER NOT NULL, content BLOB NOT NULL, PRIMARY KEY (id) ) ", ft.Connection, ft);
      cmd1.ExecuteNonQuery();
      FbCommand cmd2 = new FbCommand("CREATE GENERATOR GEN_INPUTDATA_CHANNELS_ID;", ft.Connection, ft);
      cmd2.ExecuteNonQuery();
      FbCommand cmd3 = new FbCommand("CREATE OR ALTER TRIGGER INPUTDATA_CHANNELS_BI FOR INPUTDATA_CHANNELS ACTIVE BEFORE INSERT POSITION 0 AS BEGIN IF (NEW.id IS NULL) THEN NEW.id = GEN_ID(GEN_INPUTDATA_CHANNELS_ID,1); END",
        ft.Connection, ft);
      cmd3.ExecuteNonQuery();
      ft.Commit();
    }

    /// <summary>
    /// Reads the META row for the program name and, when there is none, adds an in-memory row with
    /// version 0 that only meta.UpdateDB below writes to the database. It then renumbers negative
    /// client ids and, when doUpdate is set and the stored version is below NewestDatabaseVersion,
    /// runs updateDB and stores the version it reached. updateDB's bool result is ignored: after a
    /// failure dbVersion holds the last completed step, that value is stored, and the next start
    /// resumes from there.
    /// </summary>
    public static void checkDB(bool doUpdate)
    {
      System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.checkDB 000: doUpdate = {1}", System.DateTime.Now, doUpdate.ToString()));
      int dbVersion = 0;
      DBManager meta = getMeta(null, "PROGRAM_NAME='EvdeTia Pro'");
      if (meta.Data.Rows.Count > 0)
      {
        // The cast requires DB_VERSION to come back as an int, that is, an integer column.
        dbVersion = (int)meta.Data.Rows[0]["DB_VERSION"];
      }
      else
      {
        DataRow dr = meta.Data.NewRow();
        dr["DB_VERSION"] = 0;
        dr["PROGRAM_NAME"] = "EvdeTia Pro";
        meta.Data.Rows.Add(dr);
      }
      System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.checkDB 010: dbVersion = {1}", System.DateTime.Now, dbVersion));
      changeNegativeClientIDs();

      // The & operator evaluates both sides; both are plain values here, so it behaves like &&.
      if (dbVersion < NewestDatabaseVersion & doUpdate)
      {
        updateDB(ref dbVersion);
        // Row 0 exists in both branches above: it is either the row that was read or the one just
        // added.
        meta.Data.Rows[0]["DB_VERSION"] = dbVersion;
      }
      try
      {
        // The update statement the command builder generates needs a key on META. When this write
        // throws, the handler below adds a primary key on PROGRAM_NAME and retries once with a
        // fresh read.
        meta.UpdateDB();
      }
      catch (Exception update_exception)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: Error updating DB-Table {1} - {2}{3}Trying to fix by adding Primary Key Constraint... ", System.DateTime.Now, DBManager.TableMeta, update_exception.Message, Environment.NewLine));
        try
        {
          FbTransaction ft = meta.NewTransaction();
          FbCommand fc = new FbCommand(
            string.Format("alter table {0} add constraint {1} primary key ({2})", DBManager.TableMeta, "PK_META_1", "PROGRAM_NAME"),
            ft.Connection, ft);
          fc.ExecuteNonQuery();
          ft.Commit();

          // The fresh read gives a new adapter and builder for the table that now has its key; the
          // missing row and the version are then set again on the new Data.
          meta = getMeta(null, "PROGRAM_NAME='EvdeTia Pro'");
          if (meta.Data.Rows.Count == 0)
          {
            DataRow dr = meta.Data.NewRow();
            dr["DB_VERSION"] = 0;
            dr["PROGRAM_NAME"] = "EvdeTia Pro";
            meta.Data.Rows.Add(dr);
          }
          meta.Data.Rows[0]["DB_VERSION"] = dbVersion;

          meta.UpdateDB();
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: ...success!", System.DateTime.Now));
        }
        catch (Exception ft_exception)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: ...failed. ( {1} )", System.DateTime.Now, ft_exception.Message));
        }
      }
      System.Diagnostics.Trace.WriteLine(string.Format("{0}: END DBManager.checkDB( doUpdate = {1} )", System.DateTime.Now, doUpdate.ToString()));
    }

    public static void checkDB() { checkDB(true); }

    /// <summary>
    /// Runs the migration blocks in ascending version order. Each block runs only while dbVersion
    /// is below its target and sets dbVersion to that target after its work, so a database at any
    /// version passes through every later block in turn; a stored version of 1, for instance, skips
    /// only the first block. An exception inside a block is traced, the method returns false, and
    /// dbVersion stays at the previous target. Work already committed inside that block remains,
    /// and because column additions and drops check the catalog first, rerunning the block skips
    /// those parts.
    /// </summary>
    public static bool updateDB(ref int dbVersion)
    {
      System.Diagnostics.Trace.WriteLine(string.Format("{0}: BEGIN DBManager.updateDB( dbVersion = {1} )", System.DateTime.Now, dbVersion));
      // One manager whose connection carries the transactions of most column changes; some blocks
      // build their own DBManager for steps that create or drop tables.
      DBManager mgr = new DBManager();
      // Every newer dbVersion must be larger than the last

      #region Von 0 auf 1 (Case i: dbVersion = 0;)
      if (dbVersion < 1)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 0->1", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableSessions, "SENSITIVITY", "Float");
          addColumnToTable(mgr, DBManager.TableClients, "SENSITIVITY", "Float");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 0->1 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion++;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case ii: 1 <= dbVersion < 20120706;
      // From here on each block assigns its target directly, so any stored value between two
      // targets is handled like the lower one.
      if (dbVersion < 20120706)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 1 -> 20120706", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableSessions, "ADDITIONALFLAGS", "Integer");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 1->20120706 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20120706;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case iii: 20120706 <= dbVersion < 20120927;
      if (dbVersion < 20120927)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20120706 -> 20120927", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableGames, "OPTIONS", "Blob sub_type 1");
          addColumnToTable(mgr, DBManager.TableClients, "THERAPYOPTIONS", "Blob sub_type 1");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20120706 -> 20120927 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20120927;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case iv: 20120927 <= dbVersion < 20130131;
      if (dbVersion < 20130131)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20120927 -> 20130131", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableGames, "GAMESPECIFICDATA", "Blob sub_type 1");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20120927 -> 20130131({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20130131;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case v: 20130131 <= dbVersion < 20140327;
      if (dbVersion < 20140327)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20130131 -> 20140327", System.DateTime.Now));
        // Removes scripts that point at data no longer present. A script is deleted when its
        // client id (column 4) is not among the client ids found in session rows, or when its
        // content lists a session id that no session row has.
        try
        {
          //################ SAMMELN DER VORHANDENEN DATEN ################
          DBManager bb_reading_session = DBManager.getSessions();
          //VORHANDENE ALLE CLIENT_IDs (für BB_READING_SCRIPT)
          HashSet<int> set_CLIENT_ID = new HashSet<int>();
          //VORHANDENE ALLE SESSION_IDs (für ASSOCIATED_SCRIPT_ID)
          HashSet<int> set_SESSION_ID = new HashSet<int>();

          // Session column 1 is read as the client id and column 2 as the session id; the casts
          // require int columns.
          foreach (DataRow dr in bb_reading_session.Data.Rows)
          {
            set_CLIENT_ID.Add((int)dr[1]);
            set_SESSION_ID.Add((int)dr[2]);
          }

          //################ LÖSCHEN DER INKONSISTENTEN DATEN ################
          bb_reading_session = DBManager.getScripts();

          // Removing through a BindingSource over the table deletes the row through its view.
          // Data.Rows keeps a deleted row, marked Deleted, so its indexes stay stable, while the
          // view drops it. The view index is therefore i - offset, where offset counts the rows
          // removed so far; after rows 1 and 3 are removed, for example, row 5 sits at view
          // position 3.
          BindingSource bb_reading_session_bindingsource = new BindingSource();
          bb_reading_session_bindingsource.DataSource = bb_reading_session.Data;

          int offset = 0;
          //KONSISTENZ PRÜFEN
          for (int i = 0; i < bb_reading_session.Data.Rows.Count; i++)
          {
            bool entfernen = false;

            //PRÜFEN OB CLIENT_ID NICHT EXISTIERT
            entfernen = !set_CLIENT_ID.Contains((int)bb_reading_session.Data.Rows[i][4]);
            //PRÜFEN OB IN CONTENT NICHT EXISTIERENDE SESSION_IDs VORHANDEN
            if (!entfernen)
              foreach (int id in Session_IDs_vonScript(bb_reading_session.Data.Rows[i]))
                if (!set_SESSION_ID.Contains(id))
                {
                  entfernen = true;
                  break;
                }
            //WENN INKONSISTENT
            if (entfernen)
            {
              bb_reading_session_bindingsource.RemoveAt(i - offset);
              offset++;
            }
          }
          // Sends the pending deletions as DELETE statements built by the command builder.
          bb_reading_session.UpdateDB();
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20130131 -> 20140327({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20140327;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case vi: 20140327 <= dbVersion < 20160212;
      if (dbVersion < 20160212)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20140327 -> 20160212", System.DateTime.Now));
        try
        {
          DBManager clients = DBManager.getClients();

          // Parses each client's WEIGHT and HEIGHT as whole numbers and multiplies them by
          // NbSysCal, that is by 10; a weight of 72 is stored as 720. int.Parse throws on a null
          // or fractional value, which fails this block before any row is written, because
          // UpdateDB runs only after the loop.
          foreach (DataRow dr in clients.Data.Rows)
          {
            int h = int.Parse(dr["WEIGHT"].ToString());
            h *= DBManager.NbSysCal;
            dr["WEIGHT"] = h;

            int k = int.Parse(dr["HEIGHT"].ToString());
            k *= DBManager.NbSysCal;
            dr["HEIGHT"] = k;
          }
          clients.UpdateDB();
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20140327 -> 20160212({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20160212;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case vii: 20160212 <= dbVersion < 20160406;
      if (dbVersion < 20160406)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20160212 -> 20160406", System.DateTime.Now));
        try
        {
          // createTestTable runs on its own new connection; the next block drops this table again.
          createTestTable(new DBManager());
          addColumnToTable(mgr, DBManager.TableSessions, "SESSION_NAME", "VARCHAR(30)");
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICEID", "VARCHAR(30)");
          // The overload with a default of 1 creates these columns as not null.
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICE_MDL", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICE_LT", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICE_LB", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICE_RT", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICE_RB", "FLOAT", 1);
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20160212 -> 20160406({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20160406;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case viii: 20160406 <= dbVersion < 20160407;
      if (dbVersion < 20160407)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20160406 -> 20160407", System.DateTime.Now));
        try
        {
          // A database that already passed the previous block has SESSION_NAME and DEVICEID, so
          // those two calls only write trace lines, and SESSION_NAME keeps its earlier type
          // because the check looks at the name only. The five DEVICE_* columns are dropped only
          // after the ten calibration columns are in place.
          DBManager mgrInternal = new DBManager();
          dropTestTable(mgrInternal);
          createTableSystemCalibration(mgrInternal);
          addColumnToTable(mgr, DBManager.TableSessions, "SESSION_NAME", "VARCHAR(60)");
          addColumnToTable(mgr, DBManager.TableSessions, "DEVICEID", "VARCHAR(30)");
          addColumnToTable(mgr, DBManager.TableSessions, "MX", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "MY", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "LTX", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "LTY", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "LBX", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "LBY", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "RTX", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "RTY", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "RBX", "FLOAT", 1);
          addColumnToTable(mgr, DBManager.TableSessions, "RBY", "FLOAT", 1);

          dropColumnFromTable(mgr, DBManager.TableSessions, "DEVICE_MDL");
          dropColumnFromTable(mgr, DBManager.TableSessions, "DEVICE_LT");
          dropColumnFromTable(mgr, DBManager.TableSessions, "DEVICE_LB");
          dropColumnFromTable(mgr, DBManager.TableSessions, "DEVICE_RT");
          dropColumnFromTable(mgr, DBManager.TableSessions, "DEVICE_RB");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20160406 -> 20160407({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20160407;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion
      #region Case ix: 20160407 <= dbVersion < 20200611;
      if (dbVersion < 20200611)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20160407 -> 20200611", System.DateTime.Now));
        try
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Kontakt zu ClientDb", System.DateTime.Now));
          addColumnToTable(mgr, DBManager.TableClients, "DBPISVISIBLE", "SMALLINT DEFAULT 0 NOT NULL;");
          addColumnToTable(mgr, DBManager.TableClients, "DBPISID", "SMALLINT DEFAULT -1 NOT NULL");
          addColumnToTable(mgr, DBManager.TableMeta, "CLIENTSDB_ID", "VARCHAR(100)");
        }
        catch (Exception e)
        {
          Properties.Settings.Default.Save();

          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20160407 -> 20200611({1})", System.DateTime.Now, e.Message));
          return false;
        }
        Properties.Settings.Default.Save();

        dbVersion = 20200611;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion
      #region Case x: 20200611 <= dbVersion < 20201112;
      if (dbVersion < 20201112)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20200611 -> 20201112", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableGames, "TARGETDATA", "BLOB");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20200611 -> 20201112 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20201112;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }

      #endregion
      #region Case xi: 20201112/20201125 <= dbVersion < 20210129;
      int Intermediate_Version = 20210129;
      if (dbVersion < Intermediate_Version)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update {1} -> {2}", System.DateTime.Now, dbVersion, Intermediate_Version));
        try
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Kontakt zu ClientDb", System.DateTime.Now));
          // These three additions repeat an earlier block. For a database that already passed that
          // block, the catalog check turns each call into a trace line, and only the version
          // changes.
          addColumnToTable(mgr, DBManager.TableClients, "DBPISVISIBLE", "SMALLINT DEFAULT 0 NOT NULL;");
          addColumnToTable(mgr, DBManager.TableClients, "DBPISID", "SMALLINT DEFAULT -1 NOT NULL");
          addColumnToTable(mgr, DBManager.TableMeta, "CLIENTSDB_ID", "VARCHAR(100)");
        }
        catch (Exception e)
        {
          Properties.Settings.Default.Save();
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update {1} -> {2} ({3})",
            System.DateTime.Now, dbVersion, Intermediate_Version, e.Message));
          return false;
        }
        Properties.Settings.Default.Save();
        dbVersion = Intermediate_Version;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case (12): 20210129 <= dbVersion < 20210309;
      if (dbVersion < 20210309)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20210129 -> 20210309", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableMeta, "LOGO", "BLOB");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20210129 -> 20210309 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20210309;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case xiii: 20210309 <= dbVersion < 20210827;
      if (dbVersion < 20210827)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20210309 -> 20210827", System.DateTime.Now));
        try
        {
          createInputDataChannelsTable(new DBManager());
          addColumnToTable(mgr, DBManager.TableSessions, "InputDataChannels", "INTEGER");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20210309 -> 20210827 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20210827;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion

      #region Case xiv: 20210827 <= dbVersion < 20220308;
      if (dbVersion < 20220308)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20210827 -> 20220308", System.DateTime.Now));
        try
        {
          FbTransaction ft = mgr.NewTransaction();
          FbCommand fc = new FbCommand("alter table bb_reading_session alter column inputdatachannels to inputdata_id", ft.Connection, ft);
          fc.ExecuteNonQuery();
          ft.Commit();
          addColumnToTable(mgr, DBManager.TableInputDataChannels, "ViewProperties", "Blob");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20210827 -> 20220308 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20220308;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion //Case xiv

      #region Case xv: 20220308 <= dbVersion < 20220315;
      if (dbVersion < 20220315)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update  20220308 -> 202203015", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableMeta, "VIEWPROPERTIES_LIST", "BLOB");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update  20220308 -> 202203015 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20220315;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion //Case xv 

      #region Case xvi: 20220315 <= dbVersion < 20220330;
      if (dbVersion < 20220330)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update  202203015 -> 202203030", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableInputDataChannels, "ASSOCIATED_SESSION_ID", "INTEGER NOT NULL");
          addColumnToTable(mgr, DBManager.TableInputDataChannels, "CLIENT_ID", "INTEGER NOT NULL");
          dropColumnFromTable(mgr, DBManager.TableSessions, "INPUTDATA_ID");


          // Each foreign key is added in its own transaction. With cascade on delete and update,
          // removing a session or client also removes its INPUTDATA_CHANNELS rows, and changed ids
          // carry over to them.
          FbTransaction ft1 = mgr.NewTransaction();
          FbCommand fc1 = new FbCommand(
            "ALTER TABLE INPUTDATA_CHANNELS ADD CONSTRAINT FK_INPUTDATA_CHANNELS_1 FOREIGN KEY (ASSOCIATED_SESSION_ID) REFERENCES BB_READING_SESSION (SESSION_ID) ON DELETE CASCADE ON UPDATE CASCADE;",
            ft1.Connection, ft1);
          fc1.ExecuteNonQuery();
          ft1.Commit();

          FbTransaction ft2 = mgr.NewTransaction();
          FbCommand fc2 = new FbCommand(
            "ALTER TABLE INPUTDATA_CHANNELS ADD CONSTRAINT FK_INPUTDATA_CHANNELS_2 FOREIGN KEY (CLIENT_ID) REFERENCES CLIENTS (CLIENTID) ON DELETE CASCADE ON UPDATE CASCADE;",
            ft2.Connection, ft2);
          fc2.ExecuteNonQuery();
          ft2.Commit();

        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update  20220308 -> 202203015 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = 20220330;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion //Case xvi

      #region Case xvii: 20220330 <= dbVersion < NewestDatabaseVersion;
      // The final block targets NewestDatabaseVersion itself, so after it runs the version equals
      // the constant that checkDB compares against.
      if (dbVersion < NewestDatabaseVersion)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - Starting update 20220330 -> 20220407", System.DateTime.Now));
        try
        {
          addColumnToTable(mgr, DBManager.TableSessions, "SESSIONTYPENAME", "BLOB SUB_TYPE TEXT");
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - failed update 20220330 -> 20220407 ({1})", System.DateTime.Now, e.Message));
          return false;
        }
        dbVersion = NewestDatabaseVersion;
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.updateDB() - successfully updated to dbVersion {1}", System.DateTime.Now, dbVersion));
      }
      #endregion //Case xvii

      System.Diagnostics.Trace.WriteLine(string.Format("{0}: END DBManager.updateDB( dbVersion = {1} )", System.DateTime.Now, dbVersion));
      return true;
    }

    /// <summary>
    /// Gives every client with a negative CLIENTID a new positive id above the current maximum and
    /// rewrites that id in the three tables that store a CLIENT_ID. The maximum starts at 0, so the
    /// new ids start at 1 when every existing id is negative. Example: ids 3, -1 and -5 give a
    /// maximum of 3, so -1 becomes 4 and -5 becomes 5, in row order.
    /// </summary>
    private static void changeNegativeClientIDs()
    {
      DBManager mgr = new DBManager();
      int newIDcnt = 0;
      bool changed = false;
      List<int> changingIDs = new List<int>();
      DBManager cmgr = getClients();
      foreach (object ir in cmgr.Data.Rows)
      {
        int id = int.Parse(((DataRow)ir)["CLIENTID"].ToString());
        if (id > newIDcnt) newIDcnt = id;
        if (id < 0)
        {
          changed = true;
          changingIDs.Add(id);
        }
      }
      if (!changed) return;
      newIDcnt++;
      foreach (int id in changingIDs)
      {
        int oldID = id;
        int newID = newIDcnt;
        newIDcnt++;
        // Each statement runs on mgr's connection without an explicit transaction, so the
        // provider's automatic transaction applies to each statement on its own.
        FbCommand fc = new FbCommand("update CLIENTS set CLIENTID = " + newID.ToString() + " where CLIENTID = " + oldID.ToString(), mgr._fbc);
        fc.ExecuteNonQuery();
        fc = new FbCommand("update BB_READING_SESSION set CLIENT_ID = " + newID.ToString() + " where CLIENT_ID = " + oldID.ToString(), mgr._fbc);
        fc.ExecuteNonQuery();
        fc = new FbCommand("update BB_THERAPY_GAME set CLIENT_ID = " + newID.ToString() + " where CLIENT_ID = " + oldID.ToString(), mgr._fbc);
        fc.ExecuteNonQuery();
        fc = new FbCommand("update BB_READING_SCRIPT set CLIENT_ID = " + newID.ToString() + " where CLIENT_ID = " + oldID.ToString(), mgr._fbc);
        fc.ExecuteNonQuery();
      }
      if (null != mgr._fbda) mgr.UpdateDB();
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Uses the database path configured on the main window; a registry value may override it.
    /// </summary>
    public DBManager() : this(Program.MainWnd.DbPath) { }

    /// <summary>
    /// Resolves the connection settings and opens the connection. Host and user name are reset to
    /// defaults, then the registry key for the program's version under HKLM SOFTWARE, or under the
    /// 32-bit Wow6432Node view, overrides user, password, host and path for each value present.
    /// While Import's ccc flag is 1, the given path wins over the registry path. If opening fails,
    /// a message box is shown and Application.Exit is requested, and the constructor still returns
    /// an instance whose connection is not open.
    /// </summary>
    public DBManager(string dbPath)
    {
      DbHost = "127.0.0.1"; //Defaultwert falls keine host in registry gefunden wird
      Username = "sysdba";
      DbPath = dbPath;
      const string RegUsrName = "DatabaseUser";
      const string RegHostname = "DatabaseHost";
      const string RegPath = "DatabaseFile";
      const string RegPw = "DatabasePassword";
      RegistryKey key;
      try
      {
        key = Registry.LocalMachine.OpenSubKey(string.Format("SOFTWARE\\Normefen\\EvdeTia Pro\\{0}", Program.ShortVersion));
        if (key == null)
        {
          key = Registry.LocalMachine.OpenSubKey(string.Format("SOFTWARE\\Wow6432Node\\Normefen\\EvdeTia Pro\\{0}", Program.ShortVersion));
        }
        if (key != null)
        {
          if (key.GetValue(RegUsrName) != null)
          {
            Username = key.GetValue(RegUsrName).ToString();
          }
          if (key.GetValue(RegPw) != null)
          {
            Password = key.GetValue(RegPw).ToString();
          }
          if (key.GetValue(RegHostname) != null)
          {
            DbHost = key.GetValue(RegHostname).ToString();
          }
          if (key.GetValue(RegPath) != null)
          {
            DbPath = key.GetValue(RegPath).ToString();
          }
        }
      }
      catch (Exception ee)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager Constr - Exception caught while trying to access Registry: {1}",
          System.DateTime.Now, ee.Message));

        // The fallback chains OpenSubKey calls, each of which returns null for a missing key, and
        // reads all four values once user name and password are both present.
        key = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Wow6432Node").OpenSubKey("Normefen").OpenSubKey("EvdeTia Pro").OpenSubKey(Program.ShortVersion);
        if ((key.GetValue(RegUsrName) != null) && (key.GetValue(RegPw) != null))
        {
          Username = key.GetValue(RegUsrName).ToString();
          Password = key.GetValue(RegPw).ToString();
          DbHost = key.GetValue(RegHostname).ToString();
          DbPath = key.GetValue(RegPath).ToString();
        }
      }

      if (ccc == 1) { DbPath = dbPath; }

      if (isFirstOpen)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager: Open {1}",
          System.DateTime.Now, DbPath));
        isFirstOpen = false;
      }
      CharSet = "UNICODE_FSS";
      _fbcsb = new FbConnectionStringBuilder();
      _fbcsb.UserID = Username;
      _fbcsb.Password = Password;
      _fbcsb.Database = DbHost + ":" + DbPath;
      _fbcsb.Charset = CharSet;
      try
      {
        _fbc = new FbConnection(_fbcsb.ToString());
        _fbc.Open();
      }
      catch (Exception e)
      {
        MessageBox.Show(Program.Resource.GetString("S_Database_ErrorOpenConn") + "\n" + e.Message + "\n",
        "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);

        Application.Exit();
      }
    }
    #endregion

    #region Destructor
    /// <summary>
    /// The connection is closed only when the garbage collector finalizes the instance. Exceptions
    /// from Close are swallowed, because an exception escaping a finalizer would end the process.
    /// </summary>
    ~DBManager()
    {
      try
      {
        if (null != _fbc)
        {
          _fbc.Close();
        }
      }
      catch
      {
      }
    }
    #endregion

    /// <summary>
    /// The transaction belongs to this instance's connection. Commands built with ft.Connection
    /// join it, and nothing is committed here; the caller commits.
    /// </summary>
    public FbTransaction NewTransaction()
    {
      return _fbc.BeginTransaction();
    }

    /// <summary>
    /// Does nothing when the connection is not open, leaving Data as it was, which is null on a new
    /// instance. Otherwise Data, adapter and command builder are all replaced, so earlier pending
    /// changes in the old Data are dropped.
    /// </summary>
    public void fillData(string selectCmd)
    {
      if (_fbc.State != ConnectionState.Open) { return; }

      Data = new DataTable();
      _fbda = new FbDataAdapter(selectCmd, _fbc);
      _fbcb = new FbCommandBuilder(_fbda);
      fillData();
    }

    /// <summary>
    /// Fills Data from a select whose values are bound as the parameters @0, @1, ...
    /// </summary>
    public void fillData(string selectCmd, params object[] values)
    {
      // Values are bound by position: the first is @0 and the second @1. For example,
      // fillData("select * from CLIENTS where CLIENTID = @0", 5) binds 5. Unlike the text-only
      // variant, the values never become part of the SQL text.
      if (_fbc.State != ConnectionState.Open) { return; }

      FbCommand cmd = new FbCommand(selectCmd, _fbc);
      for (int i = 0; i < values.Length; i++) { cmd.Parameters.AddWithValue("@" + i, values[i]); }
      Data = new DataTable();
      _fbda = new FbDataAdapter(cmd);
      _fbcb = new FbCommandBuilder(_fbda);
      fillData();
    }

    /// <summary>
    /// Reopens a connection that was closed, then replaces Data's rows with the adapter's result.
    /// </summary>
    private void fillData()
    {
      if (_fbc.State != ConnectionState.Open) { _fbc.Open(); }
      Data.Clear();
      _fbda.Fill(Data);
    }

    /// <summary>
    /// Finds the row through Data's primary key, sets one column, and writes the change at once.
    /// </summary>
    public void update(object pkValue, string updateColumnName, object updateColumnData)
    {
      Data.Rows.Find(pkValue)[updateColumnName] = updateColumnData;
      UpdateDB();
    }

    /// <summary>
    /// Writes all pending changes of Data through the adapter of the last fillData. The counter
    /// check passes for 0 through 4, so five attempts run; each reopens a closed connection first
    /// and is followed by a 100 ms pause when it fails. When every attempt fails, it throws a
    /// general exception whose message only points back to the trace lines written here.
    /// </summary>
    public void UpdateDB()
    {
      // Captured once before the loop so that the traced frame 1 is the method that called
      // UpdateDB.
      System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
      int numTries = 0;
      bool update_success = false;
      while (!update_success) // we don't want to fail immediately in case ther connection isn't open right now.
      {
        if (numTries++ >= MaxUpdateTries) break;
        // This shouldn't be necessary... but it doesn't work without it (probably the server kills the connection due to inactivity)
        try
        {
          if (_fbc.State != ConnectionState.Open) // reopen lost connection
          {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: DBManager.UpdateDB() - Connection was closed for some reason, reopening...", System.DateTime.Now));
            _fbc.Open();
          }
          _fbda.Update(Data);
          update_success = true;
        }
        catch (Exception e)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: Trying to update DB after {1}", System.DateTime.Now, trace.GetFrame(1).GetMethod().Name));
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: Try {1} of {2}...", System.DateTime.Now, numTries, DBManager.MaxUpdateTries));
          System.Diagnostics.Trace.WriteLine(string.Format("{0}: ...failed: {1}", System.DateTime.Now, e.Message));
          update_success = false;
          System.Threading.Thread.Sleep(100);
        }
      }
      if (!update_success)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: Updating failed, admitting defeat...", System.DateTime.Now));
        throw new Exception("Die ist hier nur, damit dem User das Erinnerungsfenster für den Fehlerbericht gezeigt wird. " +
          "Der eigentliche Fehler passierte in DBManager.UpdateDB() (siehe oben)");
      }
    }

    /// <summary>
    /// The key value goes in as a string parameter, while the table and column names are spliced
    /// into the text. The method opens its own connection and deletes every row with that key.
    /// </summary>
    public static void deleteRowFromTable(string tableName, string primaryKeyName, object primaryKeyValue)
    {
      DBManager mgr = new DBManager();
      FbCommand fc = new FbCommand("DELETE FROM " + tableName + " WHERE " + primaryKeyName + "=@PK", mgr._fbc);
      fc.Parameters.AddWithValue("@PK", primaryKeyValue.ToString());
      fc.ExecuteNonQuery();
    }

    /// <summary>
    /// Marks the row Deleted; UpdateDB then sends it as a DELETE.
    /// </summary>
    public void deleteData(object key)
    {
      Data.Rows.Find(key).Delete();
      UpdateDB();
    }

    /// <summary>
    /// Stores one recorded session as a BB_READING_SESSION row and, when present, its input data as
    /// an INPUTDATA_CHANNELS row. It returns false without writing when there is no active client,
    /// the session has no values, the generator yields a negative id, or the insert throws. On
    /// success it sets session.ID and session.ScriptID and refreshes the main window;
    /// saveGameSession relies on the ID set here.
    /// </summary>
    public static bool saveSession(ref ReadingSession session, long associatedScript)
    {
      Helper.Auxiliary.WriteLine("DBManager.saveSession 000");
      Helper.Auxiliary.WriteLine(string.Format(
        "DBManager.saveSession 010: ClientID: {0}; Date: {4}; Duration: {3}; Values: {2}",
        session.ClientID,
        session.ClientName,
        session.RealValues.Count,
        session.Duration.ToString(),
        session.StartTime.ToShortDateString(),
        DateTime.Now));

      // An active client in the main window is required, even though the row's client id is taken
      // from the session.
      if (Program.MainWnd.ActiveClient == null) { return false; }
      if (session.Values.Count == 0) return false;
      // BOUNDS blob: X, Y, Width and Height as four 4-byte ints in BitConverter's byte order, 16
      // bytes in all.
      Rectangle r = session.RealBounds;
      byte[] cByte = new byte[16];
      int cCnt = 0;
      foreach (byte b in BitConverter.GetBytes(r.X))
      {
        cByte[cCnt++] = b;
      }
      foreach (byte b in BitConverter.GetBytes(r.Y))
      {
        cByte[cCnt++] = b;
      }
      foreach (byte b in BitConverter.GetBytes(r.Width))
      {
        cByte[cCnt++] = b;
      }
      foreach (byte b in BitConverter.GetBytes(r.Height))
      {
        cByte[cCnt++] = b;
      }

      // A point after the first whose X or Y equals 0 is replaced by the point before it, so a run
      // of such points repeats the last complete one; the first point is kept even when it holds a
      // zero. The list is changed in place, so the caller's session also sees the filled points.
      for (int i = 0; i < session.RealValues.Count; i++)
      {
        if ((i <= 0) || ((session.RealValues[i].X != 0) && (session.RealValues[i].Y != 0))) { continue; }
        session.RealValues[i] = session.RealValues[i - 1];
      }

      PointF[] c = session.RealValues.ToArray();
      // DATA blob: eight bytes per point, X then Y as 4-byte floats; for example, 250 points give
      // 2000 bytes.
      byte[] cp = new byte[(4 * c.Length) * 2];
      cCnt = 0;
      foreach (PointF p in c)
      {
        foreach (byte b in BitConverter.GetBytes(p.X))
        {
          cp[cCnt++] = b;
        }
        foreach (byte b in BitConverter.GetBytes(p.Y))
        {
          cp[cCnt++] = b;
        }
      }

      DBManager mgr = new DBManager();
      // Draws the next session id from the generator, advancing it, before the insert, so that the
      // id is known for the script link and for the INPUTDATA_CHANNELS row.
      session.ID = mgr.getGeneratorValue("GEN_BB_READING_SESSION_ID");
      if (session.ID < 0)
      {
        return false;
      }
      session.ScriptID = associatedScript;
      try
      {
        FbCommand fc;
        // With a device id, the insert also stores the ten calibration values of
        // session.SysCalList at the MX..RBY indexes; without one, those columns keep their table
        // defaults.
        if ((null != session.DeviceID) && (session.DeviceID != ""))
        {
          fc = new FbCommand(
            "insert into BB_READING_SESSION (CLIENT_ID, STARTTIME, NBPOINTS, INTERVAL, SESSIONTYPE, DURATION, SENSITIVITY, NOTES, ADDITIONALFLAGS, BOUNDS, DATA, SESSION_ID, ASSOCIATED_SCRIPT_ID, DEVICEID, MX, MY, LTX, LTY, LBX, LBY, RTX, RTY, RBX, RBY, SESSIONTYPENAME ) values (@CID, @STT, @NBP, @INT, @STP, @DUR, @SNS, @NTS, @ADF, @BND, @DAT, @SID, @ASI, @DID, @MX, @MY, @LTX, @LTY, @LBX, @LBY, @RTX, @RTY, @RBX, @RBY,@STM )",
            mgr._fbc);
        }
        else
        {
          fc = new FbCommand(
            "insert into BB_READING_SESSION (CLIENT_ID, STARTTIME, NBPOINTS, INTERVAL, SESSIONTYPE, DURATION, SENSITIVITY, NOTES, ADDITIONALFLAGS, BOUNDS, DATA, SESSION_ID, ASSOCIATED_SCRIPT_ID, SESSIONTYPENAME ) values (@CID, @STT, @NBP, @INT, @STP, @DUR, @SNS, @NTS, @ADF, @BND, @DAT, @SID, @ASI,@STM )",
            mgr._fbc);
        }
        // Start time and duration are stored as tick counts (100-nanosecond units) in BIGINT
        // columns. Parameters are matched by name, so their order here need not follow the column
        // list.
        fc.Parameters.Add("@STT", FbDbType.BigInt).Value = session.StartTime.Ticks;
        fc.Parameters.Add("@CID", FbDbType.Integer).Value = session.ClientID;
        fc.Parameters.Add("@SID", FbDbType.Integer).Value = session.ID;
        fc.Parameters.Add("@STP", FbDbType.Integer).Value = ReadModule.getTypeMask(session.Type);
        fc.Parameters.Add("@NBP", FbDbType.Integer).Value = session.RealValues.Count;
        fc.Parameters.Add("@INT", FbDbType.Integer).Value = Program.MainWnd.BalanceBoard.Interval;
        fc.Parameters.Add("@DAT", FbDbType.Binary).Value = cp;
        fc.Parameters.Add("@NTS", FbDbType.Text).Value = session.Notes;
        fc.Parameters.Add("@BND", FbDbType.Binary).Value = cByte;
        fc.Parameters.Add("@DUR", FbDbType.BigInt).Value = session.Duration.Ticks;
        fc.Parameters.Add("@ASI", FbDbType.Integer).Value = session.ScriptID;
        fc.Parameters.Add("@SNS", FbDbType.Float).Value = session.Sensitivity;
        fc.Parameters.Add("@ADF", FbDbType.Integer).Value = session.ClientHoldingOnToSomething;
        fc.Parameters.Add("@STM", FbDbType.Text).Value = session.Type;
        if ((null != session.DeviceID) && (session.DeviceID != ""))
        {
          fc.Parameters.Add("@DID", FbDbType.Text).Value = session.DeviceID;
          fc.Parameters.Add("@MX", FbDbType.Float).Value = session.SysCalList[MX];
          fc.Parameters.Add("@MY", FbDbType.Float).Value = session.SysCalList[MY];
          fc.Parameters.Add("@LTX", FbDbType.Float).Value = session.SysCalList[LTX];
          fc.Parameters.Add("@LTY", FbDbType.Float).Value = session.SysCalList[LTY];
          fc.Parameters.Add("@LBX", FbDbType.Float).Value = session.SysCalList[LBX];
          fc.Parameters.Add("@LBY", FbDbType.Float).Value = session.SysCalList[LBY];
          fc.Parameters.Add("@RTX", FbDbType.Float).Value = session.SysCalList[RTX];
          fc.Parameters.Add("@RTY", FbDbType.Float).Value = session.SysCalList[RTY];
          fc.Parameters.Add("@RBX", FbDbType.Float).Value = session.SysCalList[RBX];
          fc.Parameters.Add("@RBY", FbDbType.Float).Value = session.SysCalList[RBY];
        }
        fc.ExecuteNonQuery();

      }
      catch (Exception ex)
      {
        Helper.Auxiliary.WriteLine(string.Format("DBManager.saveSession 200 : {0}", ex));
        return false;
      }

      // InputDataStorage write
      if (session.InputDataStorage != null && !session.InputDataStorage.isEmpty())
      {
        Helper.Auxiliary.WriteLine(string.Format("DBManager.saveSession 201 : save InputDataStorage {0}, sessionID={1}",
          session.InputDataStorage.NameTag, session.ID));
        // Loads the INPUTDATA_CHANNELS table to get an adapter and row schema for the new row. The
        // id is drawn from the generator here, so the table's trigger does not assign one.
        DBManager dbManIDC = getInputDataChannels();
        long idGenValue = dbManIDC.getGeneratorValue("GEN_INPUTDATA_CHANNELS_ID");

        byte[] v;
        BinaryFormatter inner_bf = new BinaryFormatter();
        using (MemoryStream msIDC = new MemoryStream())
        {
          // A worker thread that is still running gets up to 2000 ms to finish and is then
          // aborted. The reference is cleared before serialization, so the stored object carries
          // no thread.
          if (session.InputDataStorage.WaitThread != null)
          {
            Helper.Auxiliary.WriteLine("DBManager.saveSession 208 : before join InputDataStorage.WaitThread");
            session.InputDataStorage.WaitThread.Join(2000);
            Helper.Auxiliary.WriteLine("DBManager.saveSession 209 : after join InputDataStorage.WaitThread");
            if (session.InputDataStorage.WaitThread.IsAlive)
            {
              Helper.Auxiliary.WriteLine("DBManager.saveSession 210 : Abort InputDataStorage.WaitThread");
              try
              {
                session.InputDataStorage.WaitThread.Abort();
              }
              catch { }
            }
            session.InputDataStorage.WaitThread = null;
          }
          // The content column receives the BinaryFormatter bytes, so reading them back needs the
          // same serializable types.
          inner_bf.Serialize(msIDC, session.InputDataStorage);
          v = msIDC.ToArray();
        }

        DataRow newRowIDC = dbManIDC.Data.NewRow();
        newRowIDC["id"] = idGenValue;
        newRowIDC["ASSOCIATED_SESSION_ID"] = session.ID;
        newRowIDC["CLIENT_ID"] = session.ClientID;
        newRowIDC["content"] = v;

        // ViewProperties stays null when the session has no view settings.
        if (session.InputDataViewProperties != null)
        {
          inner_bf = new BinaryFormatter();
          byte[] viewprop;
          using (MemoryStream msVP = new MemoryStream())
          {
            inner_bf.Serialize(msVP, session.InputDataViewProperties);
            viewprop = msVP.ToArray();
          }
          newRowIDC["ViewProperties"] = viewprop;
        }


        dbManIDC.Data.Rows.Add(newRowIDC);
        dbManIDC.UpdateDB();
      }


      Program.MainWnd.refreshDB();
      Helper.Auxiliary.WriteLine(string.Format(
        "DBManager.saveSession 999"));
      return true;
    }

    /// <summary>
    /// Saves the underlying reading session with no script (id 0), then a BB_THERAPY_GAME row
    /// linked to it by ASSOCIATED_SESSION_ID. An empty session returns without writing anything,
    /// and a failed saveSession throws ArgumentException before the game row is built. The games
    /// table is loaded first to supply the new row's schema and adapter.
    /// </summary>
    public static void saveGameSession(ref ReadingSession session, NormeZo.Games.GameSession gameSession)
    {
      Helper.Auxiliary.WriteLine(string.Format(
          "DBManager.saveGameSession 000"));
      if (session.Values.Count == 0) { return; }
      DBManager mgr = getGames();
      if (!saveSession(ref session, 0)) { throw new ArgumentException("saveSession returns error"); }
      gameSession.AssociatedSessionID = session.ID;

      DataRow dr = mgr.Data.NewRow();
      // The game id comes from its own generator, separate from the session id sequence.
      gameSession.ID = mgr.getGeneratorValue("GEN_BB_THERAPY_GAME_ID");
      dr["GAME_ID"] = gameSession.ID;
      dr["CLIENT_ID"] = gameSession.ClientID;
      dr["ASSOCIATED_SESSION_ID"] = gameSession.AssociatedSessionID;
      dr["TYPE"] = gameSession.Type;
      dr["POINTS"] = gameSession.Points;
      dr["TIME"] = gameSession.PlayedTime.MilliSeconds; // Write in milliseconds for backwards compatibility
      dr["OPTIONS"] = gameSession.Options;
      // TARGETDATA is written only when both program flags are set; readGameSession accepts a
      // missing or null value.
      if ((Program.DoCalcGamePositions) && (Program.UseStableSampleRate))
      {
        dr["TARGETDATA"] = gameSession.AllActors.toBytes();
      }
      // additional SessionData
      if (gameSession is NormeZo.Games.GameSession_Addon1)
      {
        dr["GAMESPECIFICDATA"] = (gameSession as NormeZo.Games.GameSession_Addon1).GameSpecificData;
      }
      mgr.Data.Rows.Add(dr);
      mgr.UpdateDB();
      Program.MainWnd.refreshDB();
      Helper.Auxiliary.WriteLine(string.Format(
        "DBManager.saveGameSession 999"));
    }

    /// <summary>
    /// Rebuilds the game result tied to a session id from the first matching BB_THERAPY_GAME row,
    /// or returns null when there is none. A non-empty GAMESPECIFICDATA selects the
    /// GameSession_Addon1 subtype, because a null column reads as an empty string through ToString.
    /// TIME must be a BIGINT holding milliseconds, as saveGameSession writes it, and is handed to
    /// changeTime.
    /// </summary>
    public static NormeZo.Games.GameSession readGameSession(long associatedSessionID)
    {
      Helper.Auxiliary.WriteLine(string.Format(
        "DBManager.readGameSession 000"));
      DBManager mgr = new DBManager();
      mgr.fillData("select * from BB_THERAPY_GAME where ASSOCIATED_SESSION_ID=" + associatedSessionID);
      if (mgr.Data.Rows.Count == 0)
      {
        Helper.Auxiliary.WriteLine(string.Format(
          "DBManager.readGameSession 999 1"));
        return null;
      }
      DataRow dr = mgr.Data.Rows[0];
      NormeZo.Games.GameSession rGS = (dr["GAMESPECIFICDATA"].ToString() != "") ? new NormeZo.Games.GameSession_Addon1() : new NormeZo.Games.GameSession();
      rGS.ID = (int)dr["GAME_ID"];
      rGS.ClientID = (int)dr["CLIENT_ID"];
      rGS.AssociatedSessionID = (int)dr["ASSOCIATED_SESSION_ID"];
      rGS.Type = dr["TYPE"].ToString();
      rGS.Points = (int)dr["POINTS"];
      rGS.PlayedTime = new NormeZo.Games.GameTime(0, 0, 0);
      long ms = (long)dr["TIME"];
      rGS.PlayedTime.changeTime(ms);
      rGS.Options = dr["OPTIONS"].ToString();
      // The column check lets rows from a database that lacks TARGETDATA load as well.
      if ((dr.Table.Columns.Contains("TARGETDATA")) && (!(dr["TARGETDATA"] is DBNull)))
      {
        byte[] targetData = (byte[])dr["TARGETDATA"];
        rGS.AllActors.fillFromBytes(targetData);
      }
      // additional SessionData
      if (dr["GAMESPECIFICDATA"].ToString() != "")
      {
        (rGS as NormeZo.Games.GameSession_Addon1).GameSpecificData = dr["GAMESPECIFICDATA"].ToString();
      }
      Helper.Auxiliary.WriteLine(string.Format(
        "DBManager.readGameSession 999 9"));
      return rGS;
    }

    /// <summary>
    /// Replaces the adapter's update statement. Before the first fillData there is no adapter, so
    /// the call does nothing.
    /// </summary>
    public void setUpdateCommand(string cmdText)
    {
      if (null == _fbda)
      {
        return;
      }
      _fbda.UpdateCommand = new FbCommand(cmdText);
    }

    /// <summary>
    /// Advances the generator by one and returns the new value.
    /// </summary>
    public long getGeneratorValue(string generatorName)
    {
      return getGeneratorValue(generatorName, true);
    }

    public long getGeneratorValue(string generatorName, bool doIncrement)
    {
      return getGeneratorValue(generatorName, doIncrement ? 1 : 0);
    }

    /// <summary>
    /// gen_id(name, n) adds n to the generator and returns the result, so 1 hands out the next
    /// number and 0 reads the current value without changing it. rdb$database has exactly one row,
    /// so the scalar is that single result, cast to long.
    /// </summary>
    public long getGeneratorValue(string generatorName, int incrementAmount)
    {
      return (long)new FbCommand("select gen_id(" + generatorName + ", " + incrementAmount + ") from rdb$database", _fbc).ExecuteScalar();
    }

    #region script protocol handling
    /// <summary>
    /// Reads a script's column 1 blob as a list of session ids; Import writes this blob as
    /// consecutive 8-byte longs from BitConverter. Each long is cast to int.
    /// </summary>
    public static int[] Session_IDs_vonScript(DataRow script)
    {
      long[] ids = BlobConverter.byteArrayToLongArray((byte[])script[1]);
      int[] nids = new int[ids.Length];
      for (int u = 0; u < nids.Length; u++) nids[u] = (int)ids[u];
      return nids;
    }
    #endregion

    #region import
    /// <summary>
    /// Merges another database file into the current one and reports progress to the main window's
    /// import worker in eight equal phases of 12.5 percent each. Column 0 of the first META row
    /// must be equal in both files; otherwise only a log text is set. Clients are matched by
    /// columns 1, 2 and 3, and unmatched ones are copied with new ids. Games and scripts without a
    /// local twin get new ids and their sessions new generator ids, and id_mapping links old to new
    /// session ids. Sessions, games, scripts and then the remaining single sessions are copied in
    /// that order, and Klient.prot collects the per-client outcome for Importlog.
    /// </summary>
    public static void Import(string fileName)
    {
      //get lokal (clone of clients table, games, session, script)
      DBManager mgr = getMeta();
      // Setting ccc to 1 makes the constructor keep fileName instead of the registry path. It is
      // reset right afterwards, so later DBManagers on this thread open the local database again.
      ccc = 1;
      //get new db (clone of clients table, games, session, script)
      DBManager import_mgr = new DBManager(fileName);
      import_mgr.fillData("select * from " + TableMeta);
      ccc = 0;

      // import_db_name is the name of the folder that contains the file. For D:\a\siteA\x.fdb,
      // path is D:\a\siteA, up_path is D:\a, and the substring after up_path and its separator is
      // siteA.
      string path = Path.GetDirectoryName(fileName);
      string up_path = Path.GetDirectoryName(path);
      string import_db_name = path.Substring(up_path.Length + 1);

      /*
       * PRÜFE DB-VERSION
       */
      int sick = (int)mgr.Data.Rows[0][0];
      int sickimp = 0;
      if (import_mgr.Data.Rows.Count > 0)
        sickimp = (int)import_mgr.Data.Rows[0][0];
      // Mismatched versions end the import before any write, and the reason is left in Importlog.
      // A file with no META row counts as version 0.
      if (sick != sickimp)
      {
        // fehler
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(100);

        Importlog = Resource.S_ImportLog01 +
                    "\n\n" +
                    string.Format(Resource.S_ImportLog02, sick) +
                    "\n" +
                    string.Format(Resource.S_ImportLog03, sickimp) +
                    "\n\n" +
                    Resource.S_ImportLog04;
        mgr.Data.Clear();
        import_mgr.Data.Clear();
        return;
      }

      /*
       * PRÜFE JEDEN CLIENT DER NEUEN DB: 
       * WENN KLIENT BEREITS EXISTIERT (KD2.NACHNAME == NOK.NACHNAME && KD2.VORNAME == NOK.VORNAME  && KD2.GEBDATUM == NOK.GEBDATUM)
       */
      mgr.Data.Clear();
      // Klient.prot is static and cleared for each import, so it holds only this run's protocol.
      Klient.prot.Clear();

      //Updatebar laden
      float update_status = 0;
      Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * update_status));

      // idchange_co holds {local client id, imported client id} pairs for every imported client,
      // matched or new. Every later phase uses it to find the local owner, and rows whose client
      // is not in it are not copied.
      List<int[]> idchange_co = new List<int[]>();
      // Imported session ids that belong to a game or script; the last phase leaves them out of
      // the single-session list.
      HashSet<int> tobedeleted_sco = new HashSet<int>();

      /*
       * BEARBEITE CLIENTS
       */
      Program.MainWnd.backgroundWorkerImportDB.ReportProgress(0);
      mgr = getClients();
      ccc = 1;
      import_mgr.fillData("select * from " + TableClients);
      ccc = 0;

      // Next free client id: one above the local maximum, or 1 when the table is empty
      // (int.MinValue + 1 is negative) or when every id is negative.
      int max_client_id = int.MinValue;
      foreach (DataRow dr in mgr.Data.Rows)
      {
        max_client_id = Math.Max(max_client_id, (int)dr[0]);
      }
      max_client_id++;
      if (max_client_id <= 0)
        max_client_id = 1;

      bool clients_changed = false;

      update_status = 0;
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {

        update_status++;

        // The client phase covers 0 to 12.5 percent; with 8 imported clients, for example, p is
        // 0.0625 after the 4th and 6 is reported.
        float p = 0.000f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        bool cexists = false;
        int cexists_id = 0;
        foreach (DataRow dr_lokal in mgr.Data.Rows)
        {
          // The same client means equal strings in columns 1 and 2 and an equal DateTime in column
          // 3; the casts require these columns to be non-null in both rows.
          if (((string)dr_import[1] == (string)dr_lokal[1]) && ((string)dr_import[2] == (string)dr_lokal[2])
            && ((DateTime)dr_import[3] == (DateTime)dr_lokal[3]))
          {
            cexists_id = (int)dr_lokal[0];
            cexists = true;
            // For a matched client, the marker is appended to the local row, so an existing "A1"
            // becomes "A1/ siteA", and the row is queued for writing.
            if (doSetImportMarker)
            {
              string oldMarker = dr_lokal["CUSTOMPATIENTID"] as string;
              if ((oldMarker != null) && (oldMarker.Length > 0))
              {
                dr_lokal["CUSTOMPATIENTID"] = oldMarker + "/ " + import_db_name;
              }
              else
              {
                dr_lokal["CUSTOMPATIENTID"] = import_db_name;
              }
              clients_changed = true;
            }
            break;
          }
        }

        // client existiert bereits
        if (cexists)
        {
          idchange_co.Add(new int[] { cexists_id, (int)dr_import[0] });
          Klient.prot.Add(new Klient(cexists_id, dr_import[2] + ", " + dr_import[1], false));
        }
        else // client erstellen
        {
          // New clients take consecutive ids from max_client_id. All columns are copied by
          // position, so both CLIENTS tables need the same column order.
          idchange_co.Add(new int[] { max_client_id, (int)dr_import[0] });
          Klient.prot.Add(new Klient(max_client_id, dr_import[2] + ", " + dr_import[1], true));
          DataRow nrow = mgr.Data.NewRow();
          for (int i = 0; i < nrow.ItemArray.Length; i++)
          {
            nrow[i] = dr_import[i];
          }
          nrow[0] = max_client_id;
          if (doSetImportMarker)
          {
            string oldMarker = dr_import["CUSTOMPATIENTID"] as string;
            if ((oldMarker != null) && (oldMarker.Length > 0))
            {
              nrow["CUSTOMPATIENTID"] = oldMarker + "/ " + import_db_name;
            }
            else
            {
              nrow["CUSTOMPATIENTID"] = import_db_name;
            }
          }
          mgr.Data.Rows.Add(nrow);
          max_client_id++;
          clients_changed = true;
        }
      }
      if (clients_changed)
      {
        // -1 is reported before each write, outside the 0 to 100 range the phases use.
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(-1);
        mgr.UpdateDB();
      }
      //Clear
      mgr.Data.Clear();

      /*
       * CREATE LIST OF ALL EXISTING sessions-ids
       */
      HashSet<long> hs_session_existing = new HashSet<long>();
      // Column 0 of every local session, read as a long and used as a DateTime through FromBinary
      // further down. An imported session whose column 0 already exists locally is not copied in
      // the last phase.
      mgr = getSessions();

      update_status = 0;
      foreach (DataRow dr in mgr.Data.Rows)
      {
        update_status++;
        float p = 0.125f + 0.125f * update_status / mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        hs_session_existing.Add((long)dr[0]);
      }
      mgr.Data.Clear();

      /*
       * BEARBEITE GAME-SKRIPTE
       */
      List<int[]> idchange_GameSession = new List<int[]>();
      // id_mapping rows are {new session id, imported session id, local client id}. They are
      // filled for the sessions of new games and scripts, then used to copy those sessions and to
      // recognise them in the final phase.
      List<int[]> id_mapping = new List<int[]>();

      /*
       * BEARBEITE THERAPY-GAMES
       */
      mgr = getGames();
      ccc = 1;
      import_mgr.fillData("select * from " + TableGames);
      ccc = 0;

      // max_client_id is reused here as the next free game id, computed from games column 0 in the
      // same way.
      max_client_id = int.MinValue;
      foreach (DataRow dr in mgr.Data.Rows)
      {
        max_client_id = Math.Max(max_client_id, (int)dr[0]);
      }
      max_client_id++;
      if (max_client_id <= 0)
        max_client_id = 1;

      update_status = 0;
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.250f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        // Game column 5 is the client id and column 3 the linked session id; a local game with the
        // same client and an equal column 4 counts as the same game.
        int odi = (int)dr_import[5];
        int mdi = 0;
        bool exists = false;

        foreach (int[] a in idchange_co)
        {
          if (a[1] == odi)
          {
            mdi = a[0];
            exists = true;
            break;
          }
        }

        if (exists)
        {
          //WGÄ ZU PROTOKOLL HINZUFÜGEN
          tobedeleted_sco.Add((int)dr_import[3]);

          //PRÜFUNG SESSION
          bool erstellen = true;
          int vorhandeneTherapieSitzung_sessid = -1;
          // Local games were loaded once before this loop, so games created earlier in the loop
          // are not matched against.
          foreach (DataRow h in mgr.Data.Rows)
          {
            //WENN GEFUNDEN; NICHT ERSTELLEN, ZÄEHLER HOCH
            if (((int)h[5] == mdi) && ((long)h[4] == (long)dr_import[4]))
            {
              erstellen = false;
              vorhandeneTherapieSitzung_sessid = (int)h[0];
              break;
            }
          }
          //WENN NEU SEI HINZUFÜGEN
          int newSessionId;
          if (erstellen)
          {
            // Protocol entry for a new game: {true, imported session id, new game id, date text
            // that the session copy fills in}.
            Klient.getKlientMitID(mdi).games.Add(new object[] { true, (int)dr_import[3], max_client_id, "" });
            {
              {
                newSessionId = (int)mgr.getGeneratorValue("GEN_BB_READING_SESSION_ID");
                if (newSessionId < 0)
                {
                  System.Diagnostics.Trace.WriteLine(string.Format("{0}: Import: sessionId < 0; RETURN", System.DateTime.Now));
                  return;
                }
                System.Diagnostics.Trace.WriteLine(string.Format("{1}: Import: got GeneratorValue {0}", newSessionId, System.DateTime.Now));
              }
            }
            // {new game id, imported game id, local client id, new session id}, consumed by the
            // game copy phase.
            idchange_GameSession.Add(new int[] { max_client_id, (int)dr_import[0], mdi, newSessionId });

            id_mapping.Add(new int[] { newSessionId, (int)dr_import[3], mdi });
            max_client_id++;
          }
          else
          {
            // Entry for a game already present: {false, imported session id, local game id, date
            // text}.
            Klient.getKlientMitID(mdi).games.Add(new object[] { false, (int)dr_import[3], (int)vorhandeneTherapieSitzung_sessid, "" });
          }
        }
      }
      mgr.Data.Clear();

      /*
       * Bearbeite Skripte
       */
      List<object[]> idchange_Script = new List<object[]>();
      mgr = getScripts();
      ccc = 1;
      import_mgr.fillData("select * from " + TableScripts);
      ccc = 0;

      max_client_id = int.MinValue;
      foreach (DataRow dr in mgr.Data.Rows)
      {
        max_client_id = Math.Max(max_client_id, (int)dr[0]);
      }
      max_client_id++;
      if (max_client_id <= 0)
        max_client_id = 1;

      update_status = 0;
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.375f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        // Script column 4 is the client; column 5 is a long that is compared for the match and
        // shown as a date; column 1 is the list of session ids.
        int odi = (int)dr_import[4];
        int mdi = 0;
        bool exists = false;

        foreach (int[] a in idchange_co)
        {
          if (a[1] == odi)
          {
            mdi = a[0];
            exists = true;
            break;
          }
        }
        if (exists)
        {
          //GROBE PRÜFUNG
          int[] cids = Session_IDs_vonScript(dr_import);
          // Every session a script refers to goes into tobedeleted_sco, whether or not the script
          // itself is new.
          foreach (int x in cids)
            tobedeleted_sco.Add(x);

          //PRÜFUNG REIHENFOLGE
          bool erstellen = true;
          int vorhandeneTherapieSitzung_scriptid = -1;
          foreach (DataRow dr_lokal in mgr.Data.Rows)
          {
            if (((int)dr_lokal[4] == mdi) && ((long)dr_lokal[5] == (long)dr_import[5]))
            {
              vorhandeneTherapieSitzung_scriptid = (int)dr_lokal[0];
              erstellen = false;
              break;
            }
          }

          if (erstellen)
          {
            Klient.getKlientMitID(mdi).skripte.Add(new object[] { true, max_client_id, DateTime.FromBinary((long)dr_import[5]).ToString() });
            {
              {
                // Each referenced session gets a fresh generator id in list order, so newIds[i]
                // replaces cids[i] when the script content is rebuilt.
                int[] newIds = new int[cids.Length];
                for (int i = 0; i < cids.Length; i++)
                {
                  int newSessionId = (int)mgr.getGeneratorValue("GEN_BB_READING_SESSION_ID");
                  if (newSessionId < 0)
                  {
                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: Import: sessionId < 0; RETURN", System.DateTime.Now));
                    return;
                  }
                  System.Diagnostics.Trace.WriteLine(string.Format("{1}: Import: got GeneratorValue {0}", newSessionId, System.DateTime.Now));
                  newIds[i] = newSessionId;
                  id_mapping.Add(new int[] { newSessionId, cids[i], mdi });
                }
                // {new script id, imported script id, local client id, new session ids}.
                idchange_Script.Add(new object[] { max_client_id, (int)dr_import[0], mdi, newIds });
              }
            }
            max_client_id++;
          }
          else
          {
            Klient.getKlientMitID(mdi).skripte.Add(new object[] { false, vorhandeneTherapieSitzung_scriptid, DateTime.FromBinary((long)dr_import[5]).ToString() });
          }
        }
      }
      mgr.Data.Clear();
      /*
       * Sessions kopieren
       */
      mgr = getSessions();

      ccc = 1;
      import_mgr.fillData("select * from " + TableSessions);
      ccc = 0;

      bool bbb = false;

      update_status = 0;
      // Copies only the sessions that belong to new games or scripts, found by their imported
      // session id in column 2. Column 1 becomes the local client and column 2 the new session id.
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.500f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        foreach (int[] k in id_mapping)
        {
          if ((int)dr_import[2] == k[1])
          {
            //NEUES OBJEKT MIT MAPPING ZU GRUPPE HINZUFÜGEN
            DataRow nrow = mgr.Data.NewRow();
            for (int i = 0; i < nrow.ItemArray.Length; i++)
            {
              nrow[i] = dr_import[i];
            }
            nrow[1] = k[2];
            nrow[2] = k[0];
            if (doSetImportMarker)
            {
              nrow["NOTES"] = nrow["NOTES"] + "/ " + import_db_name;
            }
            mgr.Data.Rows.Add(nrow);
            bbb = true;
          }
        }

        // Also fills the date text of game protocol entries from the session's column 0, for new
        // and existing games alike.
        foreach (Klient kl in Klient.prot)
        {
          foreach (object[] go in kl.games)
          {
            if ((int)go[1] == (int)dr_import[2])
            {
              go[3] = DateTime.FromBinary((long)dr_import[0]).ToString();
              break;
            }
          }
        }
      }
      if (bbb)
      {
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(-1);
        mgr.UpdateDB();
      }
      mgr.Data.Clear();

      /*
       * Games kopieren
       */
      mgr = getGames();

      ccc = 1;
      import_mgr.fillData("select * from " + TableGames);
      ccc = 0;

      bbb = false;

      update_status = 0;
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.625f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        // New game rows take the new game id in column 0, the local client in column 5, and in
        // column 3 the new session id whose row the previous phase wrote.
        foreach (int[] k in idchange_GameSession)
        {
          if ((int)dr_import[0] == k[1])
          {
            //NEUES OBJEKT MIT MAPPING ZU GRUPPE HINZUFÜGEN
            DataRow nrow = mgr.Data.NewRow();
            for (int i = 0; i < nrow.ItemArray.Length; i++)
            {
              nrow[i] = dr_import[i];
            }
            nrow[0] = k[0];
            nrow[5] = k[2];
            nrow[3] = k[3];
            mgr.Data.Rows.Add(nrow);

            bbb = true;
          }
        }
      }
      if (bbb)
      {
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(-1);
        mgr.UpdateDB();
      }

      //CLEAR
      mgr.Data.Clear();

      /*
       * Skripte kopieren 
       * Sessions aus Skript 
       * */
      mgr = getScripts();

      ccc = 1;
      import_mgr.fillData("select * from " + TableScripts);
      ccc = 0;

      bbb = false;

      update_status = 0;
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.750f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));

        foreach (object[] k in idchange_Script)
        {
          if ((int)dr_import[0] == (int)k[1])
          {
            //NEUES OBJEKT MIT MAPPING ZU GRUPPE HINZUFÜGEN
            DataRow nrow = mgr.Data.NewRow();
            for (int i = 0; i < nrow.ItemArray.Length; i++)
            {
              nrow[i] = dr_import[i];
            }
            nrow[0] = k[0];
            nrow[4] = k[2];
            if (doSetImportMarker)
            {
              nrow["NOTES"] = nrow["NOTES"] + "/ " + import_db_name;
            }

            // CONTENT WIRD NEUZUGEWIESEN
            byte[] cts = new byte[(int)sizeof(long) * ((int[])k[3]).Length];

            {
              int cCnt = 0;
              for (int w = 0; w < ((int[])k[3]).Length; w++)
              {
                foreach (byte b in BitConverter.GetBytes((long)((int[])k[3])[w]))
                {
                  cts[cCnt++] = b;
                }
              }
            }
            // Content is rebuilt from the new session ids at eight bytes each, the layout
            // Session_IDs_vonScript reads; for example, two ids give a 16-byte blob.
            nrow[1] = cts;

            mgr.Data.Rows.Add(nrow);

            bbb = true;
          }
        }
      }
      if (bbb)
      {
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(-1);
        mgr.UpdateDB();
      }

      //CLEAR
      mgr.Data.Clear();

      mgr = getSessions();

      ccc = 1;
      import_mgr.fillData("select * from " + TableSessions);
      ccc = 0;

      bbb = false;

      update_status = 0;
      // The final phase copies sessions of known clients that exist neither locally (by column 0)
      // nor through id_mapping, each with a new generator id, and records single sessions in the
      // protocol.
      foreach (DataRow dr_import in import_mgr.Data.Rows)
      {
        update_status++;
        float p = 0.875f + 0.125f * update_status / import_mgr.Data.Rows.Count;
        // p reaches exactly 1 at the last row and is not reported then; 100 follows after the
        // final write.
        if (p != 1)
        {
          Program.MainWnd.backgroundWorkerImportDB.ReportProgress((int)(100 * p));
        }
        int odi = (int)dr_import[1];
        int mdi = 0;
        bool exists = false;
        int newID = -1;

        foreach (int[] a in idchange_co)
        {
          if (a[1] == odi)
          {
            exists = true;
            mdi = a[0];
            break;
          }
        }
        if (exists && (!hs_session_existing.Contains((long)dr_import[0])))
        {
          // A session already copied through id_mapping in the earlier phase is found here and not
          // copied again.
          bool exists2 = false;
          foreach (int[] a in id_mapping)
          {
            if (a[1] == (int)dr_import[2])
            {
              exists2 = true;
              newID = a[0];
              break;
            }
          }

          if (!exists2)
          {
            {
              {
                int newSessionId = (int)mgr.getGeneratorValue("GEN_BB_READING_SESSION_ID");
                if (newSessionId < 0)
                {
                  System.Diagnostics.Trace.WriteLine(string.Format("{0}: Import: sessionId < 0; RETURN", System.DateTime.Now));
                  return;
                }
                System.Diagnostics.Trace.WriteLine(string.Format("{1}: Import: got GeneratorValue {0}", newSessionId, System.DateTime.Now));
                newID = newSessionId;
              }
            }
            DataRow nrow = mgr.Data.NewRow();
            for (int i = 0; i < nrow.ItemArray.Length; i++)
            {
              nrow[i] = dr_import[i];
            }
            nrow[1] = mdi;
            nrow[2] = newID;
            if (doSetImportMarker)
            {
              nrow["NOTES"] = nrow["NOTES"] + "/ " + import_db_name;
            }

            //neue einzeltherapie

            mgr.Data.Rows.Add(nrow);

            bbb = true;
          }
        }

        // Sessions tied to a game or script stay out of the single-session list. A new session is
        // listed with its new id; a local one is listed with the session id of the row in mgr.Data
        // that has the same column 0.
        if (exists && (!tobedeleted_sco.Contains((int)dr_import[2])))
        {
          Klient kl = Klient.getKlientMitID(mdi);

          if (!hs_session_existing.Contains((long)dr_import[0]))
          {
            kl.einzel.Add(new object[] { true, newID, DateTime.FromBinary((long)dr_import[0]).ToString() });
          }
          else
          {

            foreach (DataRow tdr in mgr.Data.Rows)
            {
              if ((long)tdr[0] == (long)dr_import[0])
              {
                kl.einzel.Add(new object[] { false, (int)tdr[2], DateTime.FromBinary((long)dr_import[0]).ToString() });
                break;
              }
            }
          }
        }
      }
      if (bbb)
      {
        Program.MainWnd.backgroundWorkerImportDB.ReportProgress(-1);
        mgr.UpdateDB();
      }

      //CLEAR
      mgr.Data.Clear();
      import_mgr.Data.Clear();
      // Importlog is rebuilt from the protocol of every client touched by this run.
      Importlog = "";
      foreach (Klient k in Klient.prot)
      {
        Importlog += k.toString();
      }
      Program.MainWnd.backgroundWorkerImportDB.ReportProgress(100);
      Console.Beep(1000, 1000);
    }
    #endregion

    /// <summary>
    /// Reads a semicolon-separated export whose first line names the columns and keeps one
    /// calibration per device in SYSTEMCALIBRATION. Only rows whose type column says
    /// "Systemkalibrierung" are used; the date and the ten values are parsed with the German
    /// culture. An unknown device is inserted, a known one is updated only when the file's date is
    /// newer, and a failing line is written to the console and skipped.
    /// </summary>
    internal static void ImportCalibrationData(string fileName)
    {
      System.Diagnostics.Trace.WriteLine(string.Format("{0} ImportCalibrationData 000 : {1}", System.DateTime.Now, fileName));
      using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
      {
        char[] seps = new char[] { ';' };
        string line;

        line = sr.ReadLine();
        string[] headers = line.Split(seps); //Zeilenheader ablegen

        //Indizes werden bestimmt
        int idxDeviceValuesStart = -1;
        int idxCalibrationDateStart = -1;
        int idxTypeStart = -1;
        int[] idxMatrixElements = new int[NbSysCal];
        // The first "Name" column holds the device id, and a later "Name" or a "Skriptname" column
        // is the type column. Centroid pairs 2 to 6 map to MX/MY, LTX/LTY, RBX/RBY, LBX/LBY and
        // RTX/RTY, so pair 4 goes to RB and pair 5 to LB. A centroid header missing from the file
        // leaves its index at 0, the first column.
        for (int i = 0; i < headers.Length; i++)
        {
          if (headers[i] == "Name" && idxDeviceValuesStart == -1)
            idxDeviceValuesStart = i;
          else if (headers[i] == "Startzeit")
            idxCalibrationDateStart = i;
          else if (headers[i] == "Skriptname" || (headers[i] == "Name") && (idxDeviceValuesStart != -1))
            idxTypeStart = i;
          else if (headers[i] == "Schwerpunkt 2 X (mm)")
            idxMatrixElements[MX] = i;
          else if (headers[i] == "Schwerpunkt 2 Y (mm)")
            idxMatrixElements[MY] = i;
          else if (headers[i] == "Schwerpunkt 3 X (mm)")
            idxMatrixElements[LTX] = i;
          else if (headers[i] == "Schwerpunkt 3 Y (mm)")
            idxMatrixElements[LTY] = i;
          else if (headers[i] == "Schwerpunkt 4 X (mm)")
            idxMatrixElements[RBX] = i;
          else if (headers[i] == "Schwerpunkt 4 Y (mm)")
            idxMatrixElements[RBY] = i;
          else if (headers[i] == "Schwerpunkt 5 X (mm)")
            idxMatrixElements[LBX] = i;
          else if (headers[i] == "Schwerpunkt 5 Y (mm)")
            idxMatrixElements[LBY] = i;
          else if (headers[i] == "Schwerpunkt 6 X (mm)")
            idxMatrixElements[RTX] = i;
          else if (headers[i] == "Schwerpunkt 6 Y (mm)")
            idxMatrixElements[RTY] = i;
        }
        // German parsing expects a comma as decimal separator and German date order, so "1,5"
        // reads as 1.5.
        System.Globalization.CultureInfo inputDate_culture = new System.Globalization.CultureInfo("de-DE");
        int offset = 2; //1 Zeilenheader, 1 zwecks verständlichem Index

        DBManager dbInput = new DBManager();
        // Existing device ids and dates are read once before the loop, and rows inserted during
        // this run are not added to this snapshot.
        DBManager dbCheck = getSystemCalibration(new string[] { "deviceid", "calibrationdate" });
        //für alle eingelesenen Zeilen
        while ((line = sr.ReadLine()) != null)
        {
          try
          {
            if (line.Length <= 0) continue;

            // A line with fewer fields than the needed indexes throws, and the outer catch writes
            // the message to the console before moving on.
            string[] values = line.Split(seps);

            //in Zeile Matrix-Werte suchen
            if (values[idxTypeStart] != "Systemkalibrierung")
              continue;

            string deviceID = values[idxDeviceValuesStart];
            string inputDate_str = values[idxCalibrationDateStart];
            System.DateTime inputDate = System.DateTime.Parse(values[idxCalibrationDateStart], inputDate_culture);

            float[] SysCalList = new float[NbSysCal];
            // Values are read at the index stored for each constant, so the array ends up in
            // MX..RBY order whatever the file's column order.
            for (int i = 0; i < NbSysCal; i++)
            {
              SysCalList[i] = float.Parse(values[idxMatrixElements[i]], inputDate_culture);
            }

            //suchen nach identischer Geräte-ID
            int sameIdx = -1;
            // Device ids are compared as text, with case significant.
            for (int i = 0; i < dbCheck.Data.Rows.Count; i++)
            {
              if (dbCheck.Data.Rows[i]["DEVICEID"].ToString() == deviceID)
              {
                sameIdx = i;
                break;
              }
            }

            //existiert noch nicht --> einfügen
            if (sameIdx == -1)
            {
              try
              {
                System.Diagnostics.Trace.Write(
                  string.Format("{0} ImportCalibrationData 200 : insert ID:{1} from {2}...", System.DateTime.Now, deviceID, inputDate));
                FbCommand fc = new FbCommand(
                  "insert into SYSTEMCALIBRATION (DEVICEID, CALIBRATIONDATE, MX, MY, LTX, LTY, LBX, LBY, RTX, RTY, RBX, RBY ) values (@DID, @DATE, @MX, @MY, @LTX, @LTY, @LBX, @LBY, @RTX, @RTY, @RBX, @RBY )",
                  dbInput._fbc);
                fc.Parameters.Add("@DID", FbDbType.Text).Value = deviceID;
                fc.Parameters.Add("@DATE", FbDbType.TimeStamp).Value = inputDate;
                fc.Parameters.Add("@MX", FbDbType.Float).Value = SysCalList[MX];
                fc.Parameters.Add("@MY", FbDbType.Float).Value = SysCalList[MY];
                fc.Parameters.Add("@LTX", FbDbType.Float).Value = SysCalList[LTX];
                fc.Parameters.Add("@LTY", FbDbType.Float).Value = SysCalList[LTY];
                fc.Parameters.Add("@LBX", FbDbType.Float).Value = SysCalList[LBX];
                fc.Parameters.Add("@LBY", FbDbType.Float).Value = SysCalList[LBY];
                fc.Parameters.Add("@RTX", FbDbType.Float).Value = SysCalList[RTX];
                fc.Parameters.Add("@RTY", FbDbType.Float).Value = SysCalList[RTY];
                fc.Parameters.Add("@RBX", FbDbType.Float).Value = SysCalList[RBX];
                fc.Parameters.Add("@RBY", FbDbType.Float).Value = SysCalList[RBY];
                fc.ExecuteNonQuery();
                System.Diagnostics.Trace.WriteLine("success");
              }
              catch (Exception e)
              {
                System.Diagnostics.Trace.WriteLine("error");
                Console.WriteLine(e.Message);
              }
            }
            else //existiert schon --> Prüfen ob Datum jünger oder älter
            {
              // The stored timestamp is turned into text with ToString and read back with
              // DateTime.Parse in the current culture.
              System.DateTime foundPreviousDate = System.DateTime.Parse(dbCheck.Data.Rows[sameIdx]["CALIBRATIONDATE"].ToString());
              System.Diagnostics.Trace.WriteLine(string.Format("{0} ImportCalibrationData 200 : exists already ID:{1} from {2} in db {3}",
                System.DateTime.Now, deviceID, inputDate, foundPreviousDate));
              // Only a strictly newer calibration replaces the stored one; an equal or older date
              // leaves the row unchanged.
              if (foundPreviousDate < inputDate) //Updata auf neuere Kalibrierung
              {
                try
                {
                  System.Diagnostics.Trace.Write(
                    string.Format("{0} ImportCalibrationData 200 : Update ID:{1} from {2}...", System.DateTime.Now, deviceID, inputDate));
                  FbCommand fc = new FbCommand(
                    "update SYSTEMCALIBRATION SET CALIBRATIONDATE = @DATE, MX=@MX, MY=@MY, LTX=@LTX, LTY=@LTY, LBX=@LBX, LBY=@LBY, RTX=@RTX, RTY=@RTY, RBX=@RBX, RBY=@RBY WHERE DEVICEID =@DID",
                    dbInput._fbc);
                  fc.Parameters.Add("@DID", FbDbType.Text).Value = deviceID;
                  fc.Parameters.Add("@DATE", FbDbType.TimeStamp).Value = inputDate;
                  fc.Parameters.Add("@MX", FbDbType.Float).Value = SysCalList[MX];
                  fc.Parameters.Add("@MY", FbDbType.Float).Value = SysCalList[MY];
                  fc.Parameters.Add("@LTX", FbDbType.Float).Value = SysCalList[LTX];
                  fc.Parameters.Add("@LTY", FbDbType.Float).Value = SysCalList[LTY];
                  fc.Parameters.Add("@LBX", FbDbType.Float).Value = SysCalList[LBX];
                  fc.Parameters.Add("@LBY", FbDbType.Float).Value = SysCalList[LBY];
                  fc.Parameters.Add("@RTX", FbDbType.Float).Value = SysCalList[RTX];
                  fc.Parameters.Add("@RTY", FbDbType.Float).Value = SysCalList[RTY];
                  fc.Parameters.Add("@RBX", FbDbType.Float).Value = SysCalList[RBX];
                  fc.Parameters.Add("@RBY", FbDbType.Float).Value = SysCalList[RBY];
                  fc.ExecuteNonQuery();
                  System.Diagnostics.Trace.WriteLine("success");
                }
                catch (Exception e)
                {
                  System.Diagnostics.Trace.WriteLine("error");
                  Console.WriteLine(e.Message);
                }
              }
            }
            offset++;
          }
          catch (Exception e)
          {
            Console.WriteLine(e.Message);
          }
        }//while-looop
      }
      System.Diagnostics.Trace.WriteLine(string.Format("{0} ImportCalibrationData 999 9", System.DateTime.Now));
    }

    /// <summary>
    /// Reads LOGO from the first META row. No row, a null column, or bytes that ImageConverter
    /// cannot turn into an image all give null.
    /// </summary>
    public static Image getLogo()
    {
      DBManager meta = getMeta();
      if (meta.Data.Rows.Count == 0) return null;
      object o = meta.Data.Rows[0]["LOGO"];
      if (o == System.DBNull.Value) return null;
      try
      {
        Image img = (Image)new ImageConverter().ConvertFrom((byte[])o);
        return img;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Saves the image in its own RawFormat into LOGO of the first META row, so a META row must
    /// already exist.
    /// </summary>
    public static void setLogo(Image image)
    {
      DBManager meta = getMeta();
      using (MemoryStream ms = new MemoryStream())
      {
        image.Save(ms, image.RawFormat);
        meta.Data.Rows[0]["LOGO"] = ms.ToArray();
      }
      meta.UpdateDB();
    }

    #region InputDataModuleView-Zeugs
    /// <summary>
    /// Deserializes the preset list from VIEWPROPERTIES_LIST with BinaryFormatter. No row or a null
    /// column gives an empty list, and any deserialization failure also gives an empty list instead
    /// of an exception.
    /// </summary>
    public static List<InputDataModuleView.ViewProperties> getInputDataViewPropertiesPresets()
    {
      DBManager meta = getMeta();
      List<InputDataModuleView.ViewProperties> res = new List<InputDataModuleView.ViewProperties>();
      if (meta.Data.Rows.Count == 0) return res;
      object o = meta.Data.Rows[0]["VIEWPROPERTIES_LIST"];
      if (o == System.DBNull.Value) return res;
      try
      {
        using (MemoryStream ms = new MemoryStream((byte[])o))
        {
          BinaryFormatter bf = new BinaryFormatter();
          res = (List<InputDataModuleView.ViewProperties>)bf.Deserialize(ms);
          return res;
        }
      }
      catch { }
      return res;
    }
    /// <summary>
    /// Overwrites the stored list as a whole in the first META row, which must exist.
    /// </summary>
    public static void setInputDataViewPropertiesPresets(List<InputDataModuleView.ViewProperties> propertyList)
    {
      DBManager meta = getMeta();
      using (MemoryStream ms = new MemoryStream())
      {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(ms, propertyList);
        meta.Data.Rows[0]["VIEWPROPERTIES_LIST"] = ms.ToArray();
      }
      meta.UpdateDB();
    }
    #endregion //InputDataModuleView-Zeugs

    #region for Import
    /// <summary>
    /// When set, Import appends the source folder name to CUSTOMPATIENTID of matched and new
    /// clients and to NOTES of copied sessions and scripts.
    /// </summary>
    public static bool doSetImportMarker = false;

    /// <summary>
    /// Text left by Import: either the version mismatch message or one entry per touched client.
    /// </summary>
    public static String Importlog = "";
    #endregion
  } // DBManager class
} // NormeZo namespace
