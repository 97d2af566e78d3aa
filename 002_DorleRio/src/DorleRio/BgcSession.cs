/*
 * Holds one session's client ID, session ID and start time alongside a BgcDataRow, built either
 * from a database row or from a semicolon-separated text line. It writes itself back out as a
 * Session CSV line, and files are attached one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace DorleRio
{
	public class BgcSession
	{
		int _sessionId = -1;

		public int SessionID
		{
			get { return _sessionId; }
			// Setting either ID also writes it into Row, so the field and the row stay in step.
			set { _sessionId = value; Row.setSessionID(value); }
		}

		int _clientId = -1;

		public int ClientID
		{
			get { return _clientId; }
			set { _clientId = value; Row.setClientID(value); }
		}



		public BgcDataRow Row { get; private set; } = null;

		public BgcFileList FileList { get; private set; } = null;
		public DateTime StartTime { get; private set; }

		/// <summary>
		/// The columns must hold boxed int and DateTime values; the direct casts throw otherwise.
		/// </summary>
		public BgcSession(DataRow row)
		{
			Row = new BgcDataRow(row);
			_clientId = (int)row["ClientID"];
			_sessionId = (int)row["SessionID"];

			StartTime = (DateTime)row["DateTime"];
		}

		/// <summary>
		/// Expects client ID, session ID and start time as the first three fields, with the time in
		/// invariant culture; e.g. "3;17;..." gives ClientID 3 and SessionID 17.
		/// </summary>
		public BgcSession(string rowDataAsString)
		{
			Row = new BgcDataRow(rowDataAsString);
			string[] tokens = rowDataAsString.Split(new char[] { ';' });
			_clientId = int.Parse(tokens[0]);
			_sessionId = int.Parse(tokens[1]);
			StartTime = DateTime.Parse(tokens[2], CultureInfo.InvariantCulture);
		}

		internal void addFile(BgcFile file)
		{
			// The list is created on the first added file, so FileList stays null for a session
			// without files.
			if (FileList == null)
			{
				FileList = new BgcFileList();
			}
			FileList.Add(file);
		}

		/// <summary>
		/// Orders by ClientID, then by SessionID; a null other sorts before this one.
		/// </summary>
		public int CompareToByClientIDAndSessionID(BgcSession other)
		{
			if (other == null)
			{
				return 1;
			}
			// If other is not a valid object reference, this instance is greater.
			int result = ClientID.CompareTo(other.ClientID);
			if (result == 0)
			{
				result = SessionID.CompareTo(other.SessionID);
			}
			return result;
		}
		
		public override string ToString()
		{
			// SessionID comes first here, the reverse of the CSV field order.
			return string.Format("{0}-{1},{2}", SessionID, ClientID, StartTime);
		}
		
		internal void writeCsv(ref List<String> lines)
		{
			// The line reads Session;client;session;time;file count;row data; and the count is 0
			// when no file was added.
			lines.Add(
				string.Format("Session;{0};{1};{2};{3};{4};",
				ClientID,
				SessionID,
				StartTime.ToString(CultureInfo.InvariantCulture),
				FileList != null ? FileList.Count : 0, BgcDataRow.appendDataAsCsv(Row)
				)
			);
		}
		/// <summary>
		/// Returns null for any line whose first field is not "Session".
		/// </summary>
		internal static BgcSession ParseCsv(string line)
		{
			string[] tokens = line.Split(new char[] { ';' });
			if (tokens[0].Equals("Session") == true)
			{
				return new BgcSession(BgcDataRow.extractDataFromCsvAsString(line));
			}
			return null;
		}
	}
}
