/*
 * Holds one database record as a semicolon-separated string and, when built from a DataRow, the
 * row itself; it moves that data between text and DataTable rows. fillInto converts each field to
 * its column's type, and addTo and updateFirstSelectedRow use it to create or overwrite rows.
 * setClientID and setSessionID edit the first and second field in both forms. appendDataAsCsv and
 * extractDataFromCsvAsString wrap the text behind a "<#>;" marker for BgcClient's CSV lines, and
 * the Truncate extension drops the sub-second part of parsed times.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Data;

// extension: https://stackoverflow.com/questions/1004698/how-to-truncate-milliseconds-off-of-a-net-datetime
namespace DorleRio
{
    public static class BgcDataRowHelper
    {
        /// <summary>
        /// Rounds down to a multiple of timeSpan, so 10:15:07.750 truncated to one second gives
        /// 10:15:07.
        /// </summary>
        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero) return dateTime; // Or could throw an ArgumentException
            if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue) return dateTime; // do not modify "guard" values
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }
    }

    public class BgcDataRow
    {
        /// <summary>
        /// Each item is written followed by ';', so a row holding 12, Ann and Lee gives
        /// "12;Ann;Lee;", and DBNull items become empty fields. A null row leaves Row null and the
        /// text empty.
        /// </summary>
        public BgcDataRow(DataRow row)
        {
            Row = row;
            DataAsString = "";
            if (row != null)
            {
                foreach (object item in Row.ItemArray)
                {
                    DataAsString += item.ToString() + ";";
                }
            }
        }
        public BgcDataRow(string rowDataAsString)
        {
            DataAsString = rowDataAsString;
        }

        public string DataAsString { get; private set; }
        public DataRow Row { get; private set; }

        /// <summary>
        /// Field i goes to column i, so the text needs at least as many fields as the table has
        /// columns. The checks match substrings of the lowercased type name, so Int32, Int64 and
        /// Int16 are tested before the broader "int". Values are parsed with the current culture.
        /// An empty datetime field, or a column of any unlisted type, leaves that cell as it is.
        /// </summary>
        public void fillInto(ref DataRow row, DataTable table)
        {
            string[] fields = DataAsString.Split(new char[] { ';' });
            Trace.WriteLineIf(false, String.Format("fillInto 010 : NbItems {0} <-> NbColumns {1}", fields.Length, table.Columns.Count));

            for (int i = 0; i < table.Columns.Count; ++i)
            {
                Trace.WriteLineIf(false, String.Format("fillInto 020 : [{0}] : ", i) + table.Columns[i].ColumnName + " " + table.Columns[i].DataType.Name);

                Type colType = table.Columns[i].DataType;
                if (colType.Name.ToLower().Contains("int32"))
                {
                    row[i] = int.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("int64"))
                {
                    row[i] = long.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("int16"))
                {
                    row[i] = short.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("int"))
                {
                    row[i] = int.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("double"))
                {
                    row[i] = double.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("float"))
                {
                    row[i] = float.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("single"))
                {
                    row[i] = float.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("boolean"))
                {
                    row[i] = bool.Parse(fields[i]);
                }
                else if (colType.Name.ToLower().Contains("string"))
                {
                    row[i] = fields[i];
                }
                else if (colType.Name.ToLower().Contains("datetime") && fields[i].Length > 0)
                {
                    row[i] = DateTime.Parse(fields[i]).Truncate(TimeSpan.FromSeconds(1));
                }
            }
        }

        /// <summary>
        /// Returns "&lt;#&gt;;" followed by the record text.
        /// </summary>
        internal static string appendDataAsCsv(BgcDataRow row)
        {
            return "<#>;" + row.DataAsString;
        }

        /// <summary>
        /// Returns the text after the first "&lt;#&gt;;" without the line's final character, which
        /// strips the ';' that ends a record built from a DataRow.
        /// </summary>
        internal static string extractDataFromCsvAsString(string line)
        {
            int ix = line.IndexOf("<#>;") + 4;
            string subLine = line.Substring(ix, line.Length - ix - 1);

            return subLine;
        }

        internal void addTo(ref DataTable table)
        {
            DataRow row = table.NewRow();
            fillInto(ref row, table);
            table.Rows.Add(row);
        }

        /// <summary>
        /// Replaces the text before the first ';', so "12;Ann;Lee" with 40 becomes "40;Ann;Lee".
        /// </summary>
        internal void setClientID(int value)
        {
            if (Row != null)
                Row["ClientID"] = value;
            if (DataAsString != null)
            {
                // first item in row: ClientID
                int ixFirstItem = DataAsString.IndexOf(';');
                DataAsString = value.ToString() + DataAsString.Substring(ixFirstItem);
            }
        }

        /// <summary>
        /// For "7;3;x" and 9, the part before the second field is "7;" and the part after it is
        /// ";x", which gives "7;9;x".
        /// </summary>
        internal void setSessionID(int value)
        {
            if (Row != null)
                Row["SessionID"] = value;
            if (DataAsString != null)
            {
                // second item in row: SessionID
                int ixFirstItem = DataAsString.IndexOf(';');
                int ixSecondItem = DataAsString.Substring(ixFirstItem + 1).IndexOf(';');
                string atBeginning = DataAsString.Substring(0, ixFirstItem + 1); // item1 + ';'
                string mySessionId = value.ToString();
                string atEnd = DataAsString.Substring(ixFirstItem + ixSecondItem + 1);
                DataAsString = atBeginning + mySessionId + atEnd;
            }
        }

        /// <summary>
        /// Overwrites the first row that matches the filter; at least one row must match.
        /// </summary>
        internal void updateFirstSelectedRow(string selectString, ref DataTable table)
        {
            DataRow[] foundRows = table.Select(selectString);
            fillInto(ref foundRows[0], table);
        }
    }
}
