/*
 * Opens a Jet OLE DB connection to a database file and loads whole tables or query results into
 * in-memory DataTables. Each table is returned together with the adapter that filled it. The
 * connection opens in the constructor and stays open until Close, so any number of tables can be
 * loaded in between.
 */
using System.Data;
using System.Data.OleDb;

namespace DorleRio
{
    public class WeldezoDbTable
    {
        public string TableName { get; private set; }
        public OleDbDataAdapter Adapter { get; private set; }
        public DataTable Table { get; private set; }

        public WeldezoDbTable(string tableName, OleDbDataAdapter adapter, DataTable table)
        {
            this.TableName = tableName;
            this.Adapter = adapter;
            this.Table = table;
        }
    }
    public class WeldezoDbConnection
    {
        private string _fileName;

        public WeldezoDbConnection(string dbFileName)
        {
            _fileName = dbFileName;

            // The file path goes into the connection string as given.
            var connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + _fileName;
            this.Connection = new OleDbConnection(connectionString);
            Connection.Open();
        }

        public OleDbConnection Connection { get; private set; }

        /// <summary>
        /// Selects every column and row of the named table. The name is placed in the SQL
        /// unchanged, so a quoted name such as `Numeric` keeps its quotes.
        /// </summary>
        public WeldezoDbTable connectWithTable(string tableName)
        {
            OleDbDataAdapter da = new OleDbDataAdapter();
            da.SelectCommand = new OleDbCommand("select * from " + tableName, this.Connection);
            // The command builder registers with the adapter, so Adapter.Update can generate
            // insert, update and delete commands from the select.
            OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
            DataSet ds = new DataSet();
            da.Fill(ds, tableName);

            // Fill put a single table into the new DataSet, so index 0 is that table.
            DataTable dt = ds.Tables[0];


            return new WeldezoDbTable(tableName, da, dt);
        }
        /// <summary>
        /// Works like the overload above but runs the caller's select; tableName only names the
        /// resulting DataTable.
        /// </summary>
        public WeldezoDbTable connectWithTable(string tableName, string selectCommand)
        {
            OleDbDataAdapter da = new OleDbDataAdapter();
            da.SelectCommand = new OleDbCommand(selectCommand, this.Connection);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
            DataSet ds = new DataSet();
            da.Fill(ds, tableName);

            DataTable dt = ds.Tables[0];


            return new WeldezoDbTable(tableName, da, dt);
        }

        internal void Close()
        {
            Connection.Close();
        }
    }
}
