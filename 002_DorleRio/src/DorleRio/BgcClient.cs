/*
 * Holds one client's id, names and birthday, together with a BgcDataRow that mirrors the client's
 * raw record and the files and sessions attached to the client. A client can be built from a
 * database row, from a semicolon-separated record, or from separate values, and each path fills
 * both the typed properties and Row. The ID setter keeps Row in step, and the CompareTo methods
 * supply the orderings BgcClientList sorts by. writeCsv turns a client into a Client line, and
 * ParseCsv turns that line back into a client.
 */
using System;
using System.Collections.Generic;

namespace DorleRio
{
    public class BgcClient
    {
        private int _id;

        public BgcFileList FileList { get; private set; } = new BgcFileList();
        public BgcSessionList SessionList { get; private set; } = new BgcSessionList();

        public BgcClient(System.Data.DataRow row)
        {
            Row = new BgcDataRow(row);

            // The ClientID column must hold a boxed int; the cast throws for any other type,
            // including DBNull.
            _id = (int)row["ClientID"];
            FirstName = row["FirstName"].ToString();
            LastName = row["LastName"].ToString();
            // A null BirthDate in the database leaves Birthday at DateTime.MinValue.
            if (row["BirthDate"] != DBNull.Value) Birthday = (DateTime)row["BirthDate"];
        }

        public BgcClient(string rowDataAsString)
        {
            Row = new BgcDataRow(rowDataAsString);

            // first item in row: ClientID
            string[] fields = rowDataAsString.Split(new char[] { ';' });
            // The record needs at least the id, first name and last name. A fourth field is parsed
            // as the birthday with the current culture, which matches what ToShortDateString
            // writes in the same culture.
            _id = int.Parse(fields[0]);
            FirstName = fields[1];
            LastName = fields[2];

            if (fields.Length > 3)
            {
                Birthday = DateTime.Parse(fields[3]);
            }
        }

        public BgcClient(int id, string firstName, string lastName, DateTime? birthday)
        {
            // Row holds the birthday only when one is given.
            if (birthday != null)
            {
                Row = new BgcDataRow(String.Format("{0};{1};{2};{3}", id, firstName, lastName, birthday.Value.ToShortDateString()));
            }
            else
            {
                Row = new BgcDataRow(String.Format("{0};{1};{2}", id, firstName, lastName));
            }

            _id = id;
            FirstName = firstName;
            LastName = lastName;
            if (birthday != null) Birthday = (DateTime)birthday;
        }

        public BgcClient()
        {
        }

        public string FirstName { get; private set; }

        public int ID
        {
            get => _id;

            // Also rewrites the ClientID inside Row, so Row must already be set.
            set
            {
                _id = value;
                Row.setClientID(value);
            }
        }

        public string LastName { get; private set; }

        public DateTime Birthday { get; private set; }

        public BgcDataRow Row { get; private set; }

        /// <summary>
        /// A null other sorts before this client.
        /// </summary>
        public int CompareToByID(BgcClient other)
        {
            if (other == null) return +1;
            return ID.CompareTo(other.ID);
        }

        /// <summary>
        /// Orders by last name, then by first name, using culture-sensitive string comparison.
        /// </summary>
        public int CompareToByName(BgcClient other)
        {
            if (other == null) return +1;
            int tmp = LastName.CompareTo(other.LastName);
            if (tmp == 0) tmp = FirstName.CompareTo(other.FirstName);
            return tmp;
        }

        public int CompareToByNameAndBirthday(BgcClient other)
        {
            if (other == null) return +1;
            int tmp = LastName.CompareTo(other.LastName);
            if (tmp == 0) tmp = FirstName.CompareTo(other.FirstName);
            if (tmp == 0) tmp = Birthday.CompareTo(other.Birthday);
            return tmp;
        }

        public override string ToString()
        {
            return String.Format("{0}-{1},{2},{3}", ID, LastName, FirstName, Birthday.ToShortDateString());
        }

        /// <summary>
        /// Only lines starting with "Client;" yield a client. The record is everything after the
        /// "&lt;#&gt;;" marker except the line's last character, so
        /// "Client;12;Ann;Lee;...;&lt;#&gt;;12;Ann;Lee;" gives "12;Ann;Lee".
        /// </summary>
        internal static BgcClient ParseCsv(string line)
        {
            string[] fields = line.Split(new char[] { ';' });

            if (line.StartsWith("Client;"))
            {
                string dataAsString = BgcDataRow.extractDataFromCsvAsString(line);
                return new BgcClient(dataAsString);
            }
            return null;
        }

        internal void addFile(BgcFile file)
        {
            if (FileList == null) FileList = new BgcFileList();
            FileList.Add(file);
        }

        internal void addSession(BgcSession session)
        {
            if (SessionList == null) SessionList = new BgcSessionList();
            SessionList.Add(session);
        }

        /// <summary>
        /// Writes the id, names, birthday, file count and session count, then the raw record behind
        /// the "&lt;#&gt;;" marker; ParseCsv reads back only that raw record.
        /// </summary>
        internal void writeCsv(ref List<string> lines)
        {
            lines.Add(String.Format("Client;{0};{1};{2};{3};{4};{5};{6}", ID, FirstName, LastName, Birthday.ToShortDateString(),
                FileList != null ? FileList.Count : 0, SessionList != null ? SessionList.Count : 0, BgcDataRow.appendDataAsCsv(Row)));
        }
    }
}
