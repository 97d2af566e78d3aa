/*
 * Reads a script database. Each Components row whose FileName ends in ".scr" is kept as a screen
 * file name, and the channel set, description and export file name come from the first Protocol
 * row, which must exist.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DorleRio
{
	public class BgcScript
	{
		private readonly string _fileName;

		public List<string> ScreenFileNameList { get; } = new List<string>();
		public string ChannelSetFileName { get; }
		public string Description { get; }
		public string ExportFileName { get; }

		public BgcScript(string scriptFileWithPath)
		{
			_fileName = scriptFileWithPath;
			WeldezoDbConnection dbc = new WeldezoDbConnection(_fileName);
			
			WeldezoDbTable componentUsed = dbc.connectWithTable("Components");
			WeldezoDbTable protocol =      dbc.connectWithTable("Protocol");
			
			foreach(DataRow r in componentUsed.Table.Rows)
			{
				// EndsWith here is case-sensitive, so a name ending in ".SCR" is skipped.
				if ( r["FileName"] != null && r["FileName"].ToString().EndsWith(".scr") )
				{
					ScreenFileNameList.Add(r["FileName"].ToString());
				}
			}
			
			ChannelSetFileName = protocol.Table.Rows[0]["ChannelSet"].ToString();
			Description = protocol.Table.Rows[0]["Description"].ToString();
			ExportFileName = protocol.Table.Rows[0]["ExportFileName"].ToString();
			
		}
	}
}
