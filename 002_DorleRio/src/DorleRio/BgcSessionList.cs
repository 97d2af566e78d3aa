/*
 * A list of sessions that can sort itself by client and session ID and can write or read its CSV
 * section.
 */
using System;
using System.Collections.Generic;

namespace DorleRio
{
	public class BgcSessionList : List<BgcSession>
	{
		enum SortMode { None, ClientID, SessionID };
		
		DateTime _time = DateTime.Now;
		SortMode _sortMode = SortMode.None;
		
		static int compareByClientIDAndSessionID(BgcSession a, BgcSession b)
		{
			return a.CompareToByClientIDAndSessionID(b);
		}
		
		/// <summary>
		/// The sort mode is remembered, so a repeated call returns without sorting again.
		/// </summary>
		public void sortByClientIDAndSessionID()
		{
			if (_sortMode == SortMode.ClientID)
			{
				return;
			}
			this.Sort(compareByClientIDAndSessionID);
			_sortMode = SortMode.ClientID;
		}

		
		/// <summary>
		/// Writes a blank line, the [Sessions]; header, a count line and then one line per session.
		/// </summary>
		internal void write(ref List<String> lines)
		{
			lines.Add("");
			lines.Add("[Sessions];");
			lines.Add(String.Format("Sessions;{0}", this.Count));
			foreach(BgcSession sessionItem in this)
			{
				sessionItem.writeCsv(ref lines);
			}
		}

		/// <summary>
		/// Reads only the given line and returns its index unchanged; a line that is not a session
		/// line is ignored.
		/// </summary>
		internal int read(string[] lines, int ixLine)
		{
			BgcSession session = BgcSession.ParseCsv(lines[ixLine]);
			if (session != null)
			{ 
				this.Add(session);
			}
			return ixLine;
		}

	}
}
