/*
 * Moves one client's personal fields between a document row (a DataRow) and the Firebird CLIENTS
 * table. DbPisConnector builds a fixed list of DbPisConverter entries, one per field, and each
 * entry holds its value as a string. The values are filled either from a document row or from the
 * CLIENTS row with a given id. They are then written to the database by insert or update, or
 * copied back into a document row. A client is identified by matching first name, last name and
 * birthday, and the id found is cached in the connector for later updates.
 */
using System;
using System.Data;
using System.Diagnostics;

using FirebirdSql.Data.FirebirdClient;
using System.Text;


namespace NormeZo
{
    public class DbPisConnector
    {
        /// <summary>
        /// Sentinel returned by every lookup, insert and update path when no CLIENTS row is known
        /// or the client is empty.
        /// </summary>
        public const int DbNoPisClientId = -1;

        /// <summary>
        /// Ordered field list; its order fixes the column order of the generated insert, update and
        /// select statements.
        /// </summary>
        private DbPisConnectionList _dbPisConnectionList;

        /// <summary>
        /// Cached CLIENTS id, set by the constructors, getDbClientId and insertIntoDb, and used as
        /// the key in updateDb.
        /// </summary>
        private int _dbPisClientId = DbPisConnector.DbNoPisClientId;

        /// <summary>
        /// init must run before fillValuesFromPis, because it creates the list that
        /// fillValuesFromPis loops over. The id comes straight from the row's DBPISID column, and
        /// DBNull becomes -1.
        /// </summary>
        public DbPisConnector(DataRow pisDoc) 
        {
            init();

            fillValuesFromPis(pisDoc);

            if (Convert.IsDBNull(pisDoc["DBPISID"]))
            {
                this._dbPisClientId = DbPisConnector.DbNoPisClientId;
            }
            else
            {
                this._dbPisClientId = Convert.ToInt32(pisDoc["DBPISID"]);
            }
        }

        /// <summary>
        /// Loads all fields from the CLIENTS row with this id, which must exist (see
        /// fillValuesFromDb).
        /// </summary>
        public DbPisConnector(FbConnection connection, int clientID)
        {
            init();

            fillValuesFromDb(connection, clientID);
        }

        /// <summary>
        /// Every entry uses the same name for the document tag and the column, so a select result
        /// can be read back with fillFrom(DataRow), which looks columns up by tag.
        /// </summary>
        private void init()
        {
            _dbPisConnectionList = new DbPisConnectionList();

            _dbPisConnectionList.Add(new DbPisConverter("LASTNAME", "LASTNAME", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("FIRSTNAME", "FIRSTNAME", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("BIRTHDAY", "BIRTHDAY", DbPisConverter.Type.DATE));
            _dbPisConnectionList.Add(new DbPisConverter("GENDER", "GENDER", DbPisConverter.Type.INTEGER));
            _dbPisConnectionList.Add(new DbPisConverter("STREET", "STREET", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("HOUSENUMBER", "HOUSENUMBER", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("ZIPCODE", "ZIPCODE", DbPisConverter.Type.INTEGER));
            _dbPisConnectionList.Add(new DbPisConverter("CITY", "CITY", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("TEL", "TEL", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("FAX", "FAX", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("EMAIL", "EMAIL", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("CUSTOMPATIENTID", "CUSTOMPATIENTID", DbPisConverter.Type.STRING));
            _dbPisConnectionList.Add(new DbPisConverter("WEIGHT", "WEIGHT", DbPisConverter.Type.INTEGER));
            _dbPisConnectionList.Add(new DbPisConverter("HEIGHT", "HEIGHT", DbPisConverter.Type.INTEGER));
        }

        /// <summary>
        /// A client counts as empty only when all three identity fields are null or empty; any one
        /// filled value lets inserts, updates and lookups proceed.
        /// </summary>
        private bool isClientEmpty()
        {
            if (string.IsNullOrEmpty(_dbPisConnectionList.getByDbRowName("FIRSTNAME").getValueString()) &&
                string.IsNullOrEmpty(_dbPisConnectionList.getByDbRowName("LASTNAME").getValueString()) &&
                string.IsNullOrEmpty(_dbPisConnectionList.getByDbRowName("BIRTHDAY").getValueString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the id by the three identity fields and caches it as a side effect, so a later
        /// updateDb uses whatever this last found.
        /// </summary>
        public int getDbClientId(FbConnection dbConnection)
        {
            DbPisConverter actConv_FIRSTNAME = _dbPisConnectionList.getByDbRowName("FIRSTNAME");
            DbPisConverter actConv_LASTNAME = _dbPisConnectionList.getByDbRowName("LASTNAME");
            DbPisConverter actConv_BIRTHDAY = _dbPisConnectionList.getByDbRowName("BIRTHDAY");

            if (isClientEmpty())
            {
                return DbPisConnector.DbNoPisClientId;
            }

            // ExecuteScalar returns the first column of the first row, so with duplicate
            // identities the first returned CLIENTID wins; no row gives null.
            FbCommand statement = new FbCommand("select CLIENTID from CLIENTS where FIRSTNAME = @1 and LASTNAME = @2 and BIRTHDAY = @3;", dbConnection);
            statement.CommandType = CommandType.Text;
            actConv_FIRSTNAME.set(statement, "@1");
            actConv_LASTNAME.set(statement, "@2");
            // BIRTHDAY is a DATE entry, so it is bound as its plain string value, not as UTF-8
            // bytes.
            actConv_BIRTHDAY.set(statement, "@3");

            object result = statement.ExecuteScalar();

            if (result != null)
            {
                this._dbPisClientId = Convert.ToInt32(result);
            }
            else
            {
                this._dbPisClientId = DbPisConnector.DbNoPisClientId;
            }
            return this._dbPisClientId;
        }

        public bool isClientExistingInDb(FbConnection dbConnection)
        {
            if (getDbClientId(dbConnection) != DbPisConnector.DbNoPisClientId)
            {
                return true;
            }
            return false;
        }

        public int insertIntoDb(FbConnection dbConnection)
        {
            if (isClientEmpty())
            {
                return DbPisConnector.DbNoPisClientId;
            }

            string query = "insert into CLIENTS (";
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                query += _dbPisConnectionList[i].getDbRowName();
                if (i < _dbPisConnectionList.Count - 1)
                {
                    query += ", ";
                }
                else
                {
                    query += ")";
                }
            }

            query += " values (";
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                query += "@" + _dbPisConnectionList[i].getDbRowName();
                if (i < _dbPisConnectionList.Count - 1)
                {
                    query += ", ";
                }
                else
                {
                    query += ")";
                }
            }
            query += ";";

            FbCommand statement = new FbCommand(query, dbConnection);
            statement.CommandType = CommandType.Text;
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                _dbPisConnectionList[i].set(statement, "@" + _dbPisConnectionList[i].getDbRowName());
            }
            statement.ExecuteNonQuery();

            // The insert returns no id, so the new row's id is read back by the same
            // name-and-birthday lookup.
            this._dbPisClientId = getDbClientId(dbConnection);

            return this._dbPisClientId;
        }

        /// <summary>
        /// Writes every field to the row keyed by the cached id, which comes from DBPISID, a lookup
        /// or an insert; the result is that cached id, not a row count.
        /// </summary>
        public int updateDb(FbConnection dbConnection)
        {
            if (isClientEmpty())
            {
                return DbPisConnector.DbNoPisClientId;
            }

            string query = "update CLIENTS set ";
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                // Produces "LASTNAME= @LASTNAME, FIRSTNAME= @FIRSTNAME, …", with the comma left
                // off after the last entry.
                query += _dbPisConnectionList[i].getDbRowName() + "= @" + _dbPisConnectionList[i].getDbRowName();
                if (i < _dbPisConnectionList.Count - 1)
                {
                    query += ", ";
                }
                else
                {
                    query += "";
                }
            }
            query += " where CLIENTID = @CLIENTID";
            query += ";";

            FbCommand statement = new FbCommand(query, dbConnection);
            statement.CommandType = CommandType.Text;
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                _dbPisConnectionList[i].set(statement, "@" + _dbPisConnectionList[i].getDbRowName());
            }
            //Anbindung an Pis via Datensatz-ID notwendig
            statement.Parameters.Add("@CLIENTID", _dbPisClientId);
            statement.ExecuteNonQuery();

            return this._dbPisClientId;
        }

        private void fillValuesFromPis(DataRow pisDoc)
        {
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                _dbPisConnectionList[i].fillFrom(pisDoc);
            }
        }

        /// <summary>
        /// Stores the id first, because the id parameter below is read from the field.
        /// </summary>
        private void fillValuesFromDb(FbConnection dbConnection, int clientID)
        {
            this._dbPisClientId = clientID;
            string query = "select ";
            int i = 0;
            for (i = 0; i < _dbPisConnectionList.Count; i++)
            {
                query += _dbPisConnectionList[i].getDbRowName();
                if (i < _dbPisConnectionList.Count - 1)
                {
                    query += ", ";
                }
                else
                {
                    query += "";
                }
            }
            query += " from CLIENTS where CLIENTID = @CLIENTID";
            query += ";";

            FbCommand statement = new FbCommand(query, dbConnection);
            statement.CommandType = CommandType.Text;
            statement.Parameters.Add("@CLIENTID", _dbPisClientId);
            DataTable resultSet = new DataTable();
            FbDataAdapter adapter = new FbDataAdapter(statement);
            adapter.Fill(resultSet);

            for (i = 0; i < _dbPisConnectionList.Count; i++)
            {
                // Rows[0] throws when no row has this id, so callers must pass an existing
                // CLIENTID.
                _dbPisConnectionList[i].fillFrom(resultSet.Rows[0]);
            }
        }

        /// <summary>
        /// Empty values are skipped rather than cleared, except that numeric fields get "0" (see
        /// copyTo).
        /// </summary>
        public void copyValuesInto(DataRow pisDoc)
        {
            for (int i = 0; i < _dbPisConnectionList.Count; i++)
            {
                _dbPisConnectionList[i].copyTo(pisDoc);
            }
        }

        public string getLastName()
        {
            return _dbPisConnectionList.getByDbRowName("LASTNAME").getString();
        }

        public string getFirstName()
        {
            return _dbPisConnectionList.getByDbRowName("FIRSTNAME").getString();
        }

        public DateTime getBirthdate()
        {
            // Convert.ToDateTime returns DateTime.MinValue for a null value and throws on an empty
            // or unparsable string.
            return _dbPisConnectionList.getByDbRowName("BIRTHDAY").getDate();
        }

        public int getGender()
        {
            // A null value gives 0, and non-numeric text throws FormatException.
            return _dbPisConnectionList.getByDbRowName("GENDER").getInt();
        }

        public int getDbClientId() { return _dbPisClientId; }

        override public string ToString()
        {
            return getFirstName() + " " + getLastName() + " " + getBirthdate() + " (" + getDbClientId() + ")";
        }
    }

    class DbPisConnectionList : System.Collections.Generic.List<DbPisConverter>
    {
        /// <summary>
        /// Matches case-insensitively and returns the first match, or null. Callers dereference the
        /// result directly, so names must be ones added in init.
        /// </summary>
        public DbPisConverter getByDbRowName(string dbRowName)
        {
            foreach (DbPisConverter conv in this)
            {
                if (conv.getDbRowName().Equals(dbRowName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return conv;
                }
            }
            return null;
        }
    }

    public class DbPisConverter
    {
        /// <summary>
        /// In the code shown, only STRING changes parameter binding, and only INTEGER and DOUBLE
        /// change what copyTo writes for empty values; the other kinds behave like plain text.
        /// </summary>
        public enum Type
        {
            NONE = 0,
            BOOLEAN,
            BYTE,
            INTEGER,
            DOUBLE,
            STRING,
            DATE,
            DATETIME,
            TIME,
            BLOB
        };

        private string _dbRowName;
        private Type _type;
        private string _pisTag;

        /// <summary>
        /// The single holder of the field value in both directions; it stays null until a fill
        /// succeeds.
        /// </summary>
        private string _strValue;
        /// <summary>
        /// Flat pairs of document value and database value: even index is the document side, odd
        /// index the database side. For example, {"m","1","w","2"} maps "m" to "1" on fill and "1"
        /// back to "m" on copy.
        /// </summary>
        private string[] _converter = null;


        /// <summary>
        /// conv may be null, which means the value passes through unchanged.
        /// </summary>
        public DbPisConverter(string pisTag, string dbRowName, Type type, string[] conv)
        {
            this._type = type;
            this._pisTag = pisTag;
            this._dbRowName = dbRowName;
            this._converter = conv;
        }

        public DbPisConverter(string pisTag, string dbRowName, Type type)
        {
            this._type = type;
            this._pisTag = pisTag;
            this._dbRowName = dbRowName;
        }

        public string getDbRowName()
        {
            return _dbRowName;
        }

        /// <summary>
        /// Reads by column position, unlike the other fillFrom overload, which reads by tag; the
        /// conversion table is not applied here.
        /// </summary>
        public void fillFrom(DataRow resultSet, int index)
        {
            _strValue = Convert.ToString(resultSet[index]);
        }

        public bool getBool()
        {
            return Convert.ToBoolean(_strValue);
        }

        public int getInt()
        {
            return Convert.ToInt32(_strValue);
        }

        public Double getDouble()
        {
            return Convert.ToDouble(_strValue);
        }

        public string getString()
        {
            return _strValue;
        }

        public DateTime getDate()
        {
            return Convert.ToDateTime(_strValue);
        }

        /// <summary>
        /// String parameters are bound as UTF-8 byte arrays rather than as .NET strings.
        /// </summary>
        public static byte[] toUtf8(string text)
        {
            return Encoding.UTF8.GetBytes(text); 
        }

        public static string fromUtf8(string text)
        {
            byte[] utf = Encoding.ASCII.GetBytes(text);
            string ascii = Encoding.UTF8.GetString(utf);
            return ascii;
        }

        public void set(FbCommand statement, string id)
        {
            if (_type == Type.STRING)
            {
                // A column the local table lacks (TEL, FAX, EMAIL) left no value: bound as NULL.
                statement.Parameters.Add(id, _strValue == null ? (object)DBNull.Value : toUtf8(_strValue));
            }
            else
            {
                // Non-string kinds bind the raw string, including null, and leave the conversion
                // to the provider.
                statement.Parameters.Add(id, _strValue);
            }
        }

        /// <summary>
        /// Any failure, such as a missing column, is only traced, and the previous value stays in
        /// place.
        /// </summary>
        public void fillFrom(DataRow doc)
        {
            try
            {
                _strValue = doc[_pisTag].ToString();

                if (_converter != null)
                {
                    // The extra i++ makes the loop step by two, so only even (document-side)
                    // entries are compared and replaced by their partner. A match does not stop
                    // the loop.
                    for (int i = 0; i < _converter.Length - 1; i++)
                    {
                        if (_converter[i].Equals(_strValue, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _strValue = _converter[i + 1];
                        }

                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // The client description for the trace comes from ClientsDb.rowToClientString.
                Trace.WriteLine(string.Format("{0}: ERROR : {1} : {2}\n{3}", System.DateTime.Now, ClientsDb.rowToClientString(doc), ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Null values are treated as empty before the reverse mapping is applied.
        /// </summary>
        public void copyTo(DataRow doc)
        {
            try
            {
                string val = _strValue != null ? _strValue : "";

                if (_converter != null)
                {
                    // Starts at 1 and steps by two, comparing only the odd (database-side) entries
                    // and replacing a match with the preceding document value.
                    for (int i = 1; i < _converter.Length; i++)
                    {
                        if (_converter[i].Equals(val, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            val = _converter[i - 1];
                        }

                        i++;
                    }
                }

                // Non-empty values overwrite the tag; empty values leave the existing document
                // value alone unless the field is numeric.
                if (!string.IsNullOrEmpty(val))
                {
                    doc[_pisTag] = val;
                }
                else
                {
                    // No input is not allowed in Pis Database. Overwrite with 0
                    if (_type == Type.INTEGER || _type == Type.DOUBLE)
                    {
                        doc[_pisTag] = "0";
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}: ERROR : {1} : {2}\n{3}", System.DateTime.Now, ClientsDb.rowToClientString(doc), ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Returns the same raw value as getString; isClientEmpty uses it to test for null or
        /// empty.
        /// </summary>
        public string getValueString()
        {
            return _strValue;
        }
    }
}
