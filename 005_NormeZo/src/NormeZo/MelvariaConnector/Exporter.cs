/*
 * Writes recorded sessions, games and scripts, together with statistics computed from them, to
 * semicolon-separated CSV files and to XML documents that embed JPEG charts as Base64. The game,
 * script and session exports each wait until their statistics object reports IsReady, then resolve
 * an export folder, create a lock file, write their files and delete the lock file again. The
 * comparison exports render one bitmap and write a single XML report under the same lock-file
 * bracket. CSV results are first collected as key/value entries and then turned into
 * column-oriented rows. Each key is looked up in a static channel set that is built on first use
 * and maps every description to a channel ID, unit and input channels. All XML exports share one
 * header writer that reads client details from the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using NormeZo.Analyse;
using NormeZo.Games;
using NormeZo.Properties;

namespace NormeZo.MelvariaConnector
{

	/// <summary>
	/// Provides necessary methods to export different stats to other applications.
	/// </summary>
	class Exporter
	{
		#region ChannelList
		/// <summary>
		/// Plain holder for one channel's metadata, all stored as strings. Any field that a caller
		/// does not supply stays null.
		/// </summary>
		private class ChannelInfo
		{
			public string Description { get; set; }

			public string ID { get; set; }

			public string Input01 { get; set; }

			public string Input02 { get; set; }

			public string Operator { get; set; }

			public string Type { get; set; }

			public string Unit { get; set; }
		}

		/// <summary>
		/// Indexes ChannelInfo entries twice, by description and by ID, so a channel can be found
		/// from either side. Both indexes receive the same instance, so both lookups return the
		/// same object.
		/// </summary>
		private class ChannelList
		{
			/// <summary>
			/// Keyed by the human-readable description that export entries carry as their first
			/// element.
			/// </summary>
			private readonly System.Collections.Generic.Dictionary<string, ChannelInfo> _channelsByDescription //
				 = new System.Collections.Generic.Dictionary<string, ChannelInfo>();
			private readonly System.Collections.Generic.Dictionary<string, ChannelInfo> _channelsByID //
				 = new System.Collections.Generic.Dictionary<string, ChannelInfo>();

			/// <summary>
			/// Reads the array positionally as ID, Unit, Type, Input01, Input02, Operator. Element
			/// 0 is required, and a missing trailing element leaves its field null. For example, {
			/// "30", "kg" } sets only ID and Unit.
			/// </summary>
			internal void Add(string description, string[] contentList)
			{
				var channelInfo = new ChannelInfo();
				channelInfo.Description = description;
				channelInfo.ID = contentList[0];
				// The index is advanced one step after each check, so each position maps to
				// exactly one field, and a short array simply stops filling fields early.
				int i = 1;
				if (contentList.Length > i)
					channelInfo.Unit = contentList[i];
				++i;
				if (contentList.Length > i)
					channelInfo.Type = contentList[i];
				++i;
				if (contentList.Length > i)
					channelInfo.Input01 = contentList[i];
				++i;
				if (contentList.Length > i)
					channelInfo.Input02 = contentList[i];
				++i;
				if (contentList.Length > i)
					channelInfo.Operator = contentList[i];

				// Dictionary.Add throws ArgumentException when a description or an ID is already
				// present, so both must be unique within one list.
				_channelsByDescription.Add(channelInfo.Description, channelInfo);
				_channelsByID.Add(channelInfo.ID, channelInfo);
			}

			/// <summary>
			/// The shorter overloads all forward to the seven-argument version and pass null for
			/// every field they do not take.
			/// </summary>
			internal void Add(string description, string id, string unit, string type)
			{
				Add(description, id, unit, type, null, null, null);
			}

			internal void Add(string description, string id, string unit)
			{ Add(description, id, unit, null, null, null, null); }

			internal void Add(string description, string id)
			{ Add(description, id, null, null, null, null, null); }

			/// <summary>
			/// Stores every field exactly as given, including null or empty values, and registers
			/// the entry under both of its keys.
			/// </summary>
			internal void Add(string description, string id, string unit, string type, string input01, string input02
				, string inputOperator)
			{
				var channelInfo = new ChannelInfo();
				channelInfo.Description = description;
				channelInfo.ID = id;
				channelInfo.Unit = unit;
				channelInfo.Type = type;
				channelInfo.Input01 = input01;
				channelInfo.Input02 = input02;
				channelInfo.Operator = inputOperator;

				_channelsByDescription.Add(channelInfo.Description, channelInfo);
				_channelsByID.Add(channelInfo.ID, channelInfo);
			}

			/// <summary>
			/// Throws a general Exception naming the missing key instead of returning null. Callers
			/// therefore get a failure at the first unknown description.
			/// </summary>
			internal ChannelInfo getChannelInfoByDescription(string channelDescription)
			{
				if (_channelsByDescription.ContainsKey(channelDescription))
					return _channelsByDescription[channelDescription];
				else
					throw new Exception("Key " + channelDescription + " not in ChannelDescriptionList");
			}

			/// <summary>
			/// Same contract as the description lookup, but for the ID index.
			/// </summary>
			internal ChannelInfo getChannelInfoByID(string id)
			{
				if (_channelsByID.ContainsKey(id))
					return _channelsByID[id];
				else
					throw new Exception("Key " + id + " not in ChannelIDList");
			}
		}

		#endregion ChannelList

		/// <summary>
		/// The member name is inserted verbatim into export file names by createFileName and
		/// createFileNamePictures. A GameResult export therefore ends in "_GameResult.csv".
		/// Renaming a member changes the produced file names.
		/// </summary>
		public enum DataType
		{ None, SessionResult, SessionSamples, SessionConfig, SessionPictures, ScriptResult, ScriptSamples, ScriptConfig, ScriptPictures
		, GameResult, GameSamples, GameConfig, GamePictures, GamePositions, Pictures, GameComparison, ScriptComparison }
			;

		/// <summary>
		/// Used both as the channel-set description for the X sample channel and as the key of the
		/// virtual zero-valued entry in config exports.
		/// </summary>
		private const string MbpX = "MBP-X";

		private const string MbpY = "MBP-Y";

		/// <summary>
		/// Seconds per sample. A sample index is multiplied by it to get the time column, so index
		/// 125 gives 1.00000.
		/// </summary>
		private const double TimeDiff = 0.008; // = 1.0 / 125.0

		/// <summary>
		/// Stays null until the first description lookup, which builds it through initChannelList.
		/// After that it is reused for every export in the process.
		/// </summary>
		private static WELDEZO.ChannelSet _channelSet = null;

		/// <summary>
		/// Cloned because CultureInfo.InvariantCulture itself is read-only. Only a writable copy
		/// allows the exports to blank NumberGroupSeparator, which the "N" formats in addSample and
		/// the comparison values depend on.
		/// </summary>
		private static System.Globalization.CultureInfo InvC //
			 = (CultureInfo)CultureInfo.InvariantCulture.Clone();

		/// <summary>
		/// Exports MBP session measurements at once for a complete MBX-game into MBP-Standard CSV format.
		/// This will create whether 2 or 3 files:
		/// - MBP_GAMENAME_YYYY-MM-DD_HH-mm-SS_Results.csv  (containing formatted session statistics, no samples at all)
		/// - MBP_GAMENAME_YYYY-MM-DD_HH-mm-SS_Config.csv   (containing unformatted session statistics, no samples at all)
		/// - MBP_GAMENAME_YYYY-MM-DD_HH-mm-SS_Samples.csv  (optionally containing raw mbp samples of game session measurements with basic descriptors)
		/// </summary>
		/// <param name="session">MBP session measurement.</param>
		/// <param name="game">MBP game measurement.</param>
		/// <param name="doExportWithSamples">True to export full measurement samples, otherwise false.</param>
		/// <param name="isPathChoosingPossible">True to allow manual user-target-path-choosing, otherwise false.</param>
		public static void exportGame(ReadingSession session, NormeZo.Games.GameSession game, bool doExportWithSamples
			, bool isPathChoosingPossible)
		{
			// Sets number separator to "nothing" to avoid wrong calculated numbers
			InvC.NumberFormat.NumberGroupSeparator = "";
			// create statistics instance for the achieved measurement
			var statistics = new SessionStatistics(session);
			// wait for calculation of statistics to come to an end
			while (!statistics.IsReady)
				System.Threading.Thread.Sleep(50);
			// determine and get target export path (either specific or general)
			string path = getExportPath(isPathChoosingPossible);
			// set cursor to waiting mode
			Cursor.Current = Cursors.WaitCursor;
			// create a lock file
			string lockFileName = createLockFile(path, session.StartTime, session.ClientName);
			// create a excel-importable results export file of the performed evdetia session
			exportResultsAsCSV(session, statistics, game, createFileName(path, DataType.GameResult, session.StartTime, session.ClientName));
			// export all important statistics calculated from the session 1:1 into a .csv file
			exportConfigAsCSV(session, statistics, game, createFileName(path, DataType.GameConfig, session.StartTime, session.ClientName));
			// create a balance rest pad export file of the evdetia session
			if (doExportWithSamples)
			{
				// The samples file name is computed once, so both sample writers below produce the
				// same file name.
				string outputPath = createFileName(path, DataType.GameSamples, session.StartTime, session.ClientName);
				// With position calculation on, the actor-aware writer is used. That writer also
				// returns without writing anything unless Program.UseStableSampleRate is set, so
				// in that case no samples file appears.
				if (NormeZo.Program.DoCalcGamePositions)
				{ exportSamplesWithPositionsAsCSV(session, statistics, game, outputPath); }
				else
				{ exportSamplesAsCSV(session, statistics, game, outputPath); }
			}
			// create a export file containing all the stat graphics that were created for stats display of the evdetia game as xml data
			exportPictures(session, statistics, game, createFileNamePictures(path, DataType.GamePictures, session.StartTime
				, session.ClientName, 0, "xml"));

			// delete lock file
			deleteLockFile(lockFileName);
			// set cursor to default mode
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Exports MBP game comparison statistics of the perform to compare measurements into a .xml image export file.
		/// </summary>
		/// <param name="compareDisplay"></param>
		public static void exportGameComparison(GameComparisonDisplay compareDisplay)
		{
			// export screenshot into xml
			Bitmap bmp = compareDisplay.createBitMap(1200, 800);
			// The bitmap is rendered at a fixed 1200x800 before any file work. The shared
			// exportComparison then chooses the folder and file name from the parameter's input
			// type.
			exportComparison(compareDisplay.Parameter, bmp);
		}

		/// <summary>
		/// Exports MBP script measurements at once into MBP-Standard CSV format.
		/// This will create whether 2 or 3 files:
		/// - MBP_SCRIPTNAME_YYYY-MM-DD_HH-mm-SS_Results.csv  (containing formatted session statistics w/o samples)
		/// - MBP_SCRIPTNAME_YYYY-MM-DD_HH-mm-SS_Config.csv   (containing unformatted session statistics w/o samples)
		/// - MBP_SCRIPTNAME_YYYY-MM-DD_HH-mm-SS_Samples.csv  (optionally containing raw mbp samples of session measurements with basic descriptors)
		/// </summary>
		/// <param name="script">MBP script measurement.</param>
		/// <param name="doExportWithSamples">True to export full measurement samples, otherwise false.</param>
		/// <param name="isPathChoosingPossible">True to allow manual user-target-path-choosing, otherwise false.</param>
		public static void exportScript(ReadingScript script, bool doExportWithSamples, bool isPathChoosingPossible)
		{
			// Sets number separator to "nothing" to avoid wrong calculated numbers
			InvC.NumberFormat.NumberGroupSeparator = "";
			// create statistics instance for all measurements 
			var statistics = new ScriptStatistics(script);
			// wait for calculation of statistics to come to an end
			while (!statistics.IsReady)
				System.Threading.Thread.Sleep(50);
			// determine and get target export path (either specific or general)
			string path = getExportPath(isPathChoosingPossible);
			// set cursor to waiting mode
			Cursor.Current = Cursors.WaitCursor;
			// create a lock file
			var lockFileName = createLockFile(path, script.StartTime, script.ClientName);
			// create a excel-importable results export file of the evdetia script session
			exportResultsAsCSV(script, statistics, createFileName(path, DataType.ScriptResult, script.StartTime, script.ClientName));
			// export all important statistics calculated from all script sessions 1:1 into a .csv file
			exportConfigAsCSV(script, statistics, createFileName(path, DataType.ScriptConfig, script.StartTime, script.ClientName));
			// create a raw balance rest pad export file of the evdetia script session
			if (doExportWithSamples)
				exportSamplesAsCSV(script, statistics, createFileName(path, DataType.ScriptSamples, script.StartTime, script.ClientName));
			// create a export file containing all the stat graphics that were created for stats display of the evdetia script as xml data
			exportPictures(script, createFileNamePictures(path, DataType.ScriptPictures, script.StartTime, script.ClientName, 0, "xml"));

			// delete lock file
			deleteLockFile(lockFileName);
			// set cursor to default mode
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Exports MBP script comparison statistics of the 4-step script performed to compare measurements into a .xml image export file.
		/// </summary>
		/// <param name="compareDisplay"></param>
		public static void exportScriptFourStepComparison(ScriptComparisonDisplay compareDisplay)
		{
			// export screenshot into xml
			Bitmap bmp = compareDisplay.createBitMap(1200, 800);
			// The script variant hands over its own comparison-parameter field. File name, header
			// and body are then produced exactly as for game comparisons.
			exportComparison(compareDisplay.m_scriptComparisonParameters, bmp);
		}

		/// <summary>
		/// Exports MBP session measurements into MBP-Standard CSV format.
		/// This will create whether 2 or 3 files:
		/// - MBP_SMP_YYYY-MM-DD_HH-mm-SS_Results.csv  (containing formatted session statistics w/o samples)
		/// - MBP_SMP_YYYY-MM-DD_HH-mm-SS_Config.csv   (containing unformatted session statistics w/o samples)
		/// - MBP_SMP_YYYY-MM-DD_HH-mm-SS_Samples.csv  (optionally containing raw mbp samples of session measurements with basic descriptors)
		/// </summary>
		/// <param name="session">MBP session measurement.</param>
		/// <param name="doExportWithSamples">True to export full measurement samples, otherwise false.</param>
		/// <param name="isPathChoosingPossible">True to allow manual user-target-path-choosing, otherwise false.</param>
		public static void exportSession(ReadingSession session, bool doExportWithSamples, bool isPathChoosingPossible)
		{
			// Sets number separator to "nothing" to avoid wrong calculated numbers
			InvC.NumberFormat.NumberGroupSeparator = "";
			// create statistics instance for the achieved measurement
			var statistics = new SessionStatistics(session);
			// wait for calculation of statistics to come to an end
			while (!statistics.IsReady)
				System.Threading.Thread.Sleep(50);
			// determine and get target export path (either specific or general)
			string path = getExportPath(isPathChoosingPossible);
			// set cursor to waiting mode
			Cursor.Current = Cursors.WaitCursor;
			// create a lock file
			string lockFileName = createLockFile(path, session.StartTime, session.ClientName);
			// create a excel-importable results export file of the evdetia session
			exportResultsAsCSV(session, statistics, null, createFileName(path, DataType.SessionResult, session.StartTime, session.ClientName));
			// export all important statistics calculated from the session 1:1 into a .csv file
			exportConfigAsCSV(session, statistics, null, createFileName(path, DataType.SessionConfig, session.StartTime, session.ClientName));
			// create a raw balance rest pad export file of the evdetia session
			if (doExportWithSamples)
				exportSamplesAsCSV(session, statistics, null, createFileName(path, DataType.SessionSamples, session.StartTime, session.ClientName));
			// create a export file containing all the stat graphics that were created for stats display of the evdetia session as xml data
			exportPictures(session, statistics, null, createFileNamePictures(path, DataType.SessionPictures, session.StartTime
				, session.ClientName, 0, "xml"));

			// delete lock file
			deleteLockFile(lockFileName);
			// set cursor to default mode
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Converts the given sample values to normalized ones with the 
		/// Center point of the bounds as reference.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="statistics"></param>
		/// <param name="bounds"></param>
		/// <param name="tt"></param>
		/// <param name="lines"></param>
		private static void addSample(PointF p, SessionStatistics statistics, Rectangle bounds, int tt, ref List<string> lines)
		{
			// Shifts the origin to the centre of the bounds. PointF is a struct, so only this
			// local copy changes, and session.Values keeps the raw coordinates.
			p.X -= bounds.Width / 2.0f;
			p.Y -= bounds.Height / 2.0f;
			// Y is negated so that points above the centre become positive. With bounds 400x400,
			// point (250,100) and tt=1, the line is "0.00800;50.00000000;100.00000000;". The blank
			// group separator keeps large values free of thousands separators.
			string str = string.Format(InvC, "{0:N5};{1:N8};{2:N8};", tt * TimeDiff, p.X, -p.Y);
			lines.Add(str);
		}

		/// <summary>
		/// Appends entries that have a description but no value. They become columns with an empty
		/// value cell in the generated rows. The descriptions must match channels registered in
		/// initChannelList.
		/// </summary>
		private static void addScriptConstantsAndPicturesToDatalist(ReadingScript script, ref List<string[]> dataList)
		{
			// C01 is registered as a constant, so generateLinesFromDatalist writes its constant
			// value into the unit row.
			dataList.Add(new string[1] { "C01" });
			int i = 0;
			string description = null;
			foreach (var session in script.Sessions)
			{
				// Uses the session-numbered description, which adds one to the index. Index 0
				// therefore refers to channel "... 1", not "... 0".
				description = getDescriptionOf(StatsDisplayMode.LineGraph, i);
				dataList.Add(new string[1] { description });

				description = getDescriptionOf(StatsDisplayMode.FluctuationAnalysis, i);
				dataList.Add(new string[1] { description });

				i++;
			}
			// The four-step picture is listed once per script, after all per-session pictures.
			description = getDescriptionOfFourStepPicture();
			dataList.Add(new string[1] { description });
		}

		/// <summary>
		/// Adds entries only for four-step scripts; any other script contributes nothing here. The
		/// isConfig flag is accepted but does not change the output.
		/// </summary>
		private static void addScriptResultsToDataList(ReadingScript script, ScriptStatistics statistics, bool isConfig, ref List<string[]> dataList)
		{
			// Polls every 50 ms until the statistics are ready. If the caller already waited, the
			// loop returns at once.
			while (!statistics.IsReady)
			{ System.Threading.Thread.Sleep(50); }

			var cultureInfo = CultureInfo.InvariantCulture;

			// The three quotient/risk values use "{0,3:F0}", which rounds to a whole number and
			// pads it to width 3. For example, 7.4 becomes "  7".
			if (script.IsFourStepProtocol)
			{
				dataList.Add(new string[] { Resource.S_StatScreen_RombergQuotient01, string.Format(cultureInfo, "{0,3:F0}", statistics.PRS_RombergQuotient01.Value) });
				dataList.Add(new string[] { Resource.S_StatScreen_RombergQuotient02, string.Format(cultureInfo, "{0,3:F0}", statistics.PRS_RombergQuotient02.Value) });
				dataList.Add(new string[] { Resource.S_StatScreen_TumbleRiscHeader, string.Format(cultureInfo, "{0,3:F0}", statistics.TumbleRisk.Value) });

				// The loop runs for statistics.NbSessions, and each label uses the zero-based
				// index i. These labels must match the 300/310/320 + i channels, which are
				// registered only for i below 8.
				for (int i = 0; i < statistics.NbSessions; i++)
				{
					// Each value is passed through Program.ConvertMillimeter before formatting
					// with two decimals, so the numbers follow the active unit system.
					dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctBoth + " " + i, string.Format(cultureInfo, "{0:F2}", Program.ConvertMillimeter(statistics.PRS_AvgFluctBoth[i].Value)) });
					dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Velocity + " " + i, string.Format(cultureInfo, "{0:F2}", Program.ConvertMillimeter(statistics.PRS_AvgVelocity[i].Value)) });
					dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Area + " " + i, string.Format(cultureInfo, "{0:F2}", Program.ConvertMillimeter(statistics.PRS_DataArea[i].Value)) });
				}
			}
		}

		/// <summary>
		/// Lists the constant C01 and the six picture channels a single session export embeds, in
		/// the same order as writePicturesBody writes the images.
		/// </summary>
		private static void addSessionConstantsAndPicturesToDatalist(ref List<string[]> dataList)
		{
			// The constant is listed first so it occupies the first of these appended columns.
			dataList.Add(new string[1] { "C01" });

			string description = null;
			description = getDescriptionOf(StatsDisplayMode.Area);
			dataList.Add(new string[1] { description });

			description = getDescriptionOf(StatsDisplayMode.DensityGraph);
			dataList.Add(new string[1] { description });

			description = getDescriptionOf(StatsDisplayMode.DistanceOverTime);
			dataList.Add(new string[1] { description });

			description = getDescriptionOf(StatsDisplayMode.FluctuationAnalysis);
			dataList.Add(new string[1] { description });

			description = getDescriptionOf(StatsDisplayMode.LineGraph);
			dataList.Add(new string[1] { description });

			description = getDescriptionOf(StatsDisplayMode.Symmetry);
			dataList.Add(new string[1] { description });
		}

		/// <summary>
		/// Adds a line for the datalist to export, where the first entry is the
		/// key and the second the value.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="game"></param>
		/// <param name="isConfig"></param>
		/// <param name="dataList"></param>
		private static void addSessionResultsToDatalist(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, bool isConfig, ref List<string[]> dataList)
		{
			// The same readiness poll as in the public exports. Statistics that are already ready
			// skip it.
			while (!statistics.IsReady)
			{ System.Threading.Thread.Sleep(50); }

			var cultureInfo = CultureInfo.InvariantCulture;

			// write (virtual) mbp-X and -Y channels into config export
			if (isConfig)
			{
				// Only config exports get these two columns. Their value "0" is a placeholder
				// value for the sample channels that derived channels reference as inputs.
				dataList.Add(new string[] { MbpX, "0" });
				dataList.Add(new string[] { MbpY, "0" });
			}

			// A GamePoints value of -1 or less means there are no game points. In that case only
			// the duration entry is written.
			if (statistics.GamePoints > -1)
			{
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_GamePoints, statistics.GamePoints.ToString(cultureInfo) });
				// Duration is given in whole seconds as Minutes*60 + Seconds. For example, 2
				// minutes 5 seconds gives "125".
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Duration, string.Format(cultureInfo, "{0}", statistics.Data.Duration.Minutes * 60 + statistics.Data.Duration.Seconds) });
				// The ratio is skipped when the duration is exactly zero, so no division by zero
				// reaches the output.
				if (statistics.Data.Duration.TotalSeconds != 0)
					dataList.Add(new string[] { Resource.S_StatsDisplay_Data_PointsTimeRatio, string.Format(cultureInfo, "{0:F2}", statistics.GamePoints / statistics.Data.Duration.TotalSeconds) });

				// These four entries use literal keys, which are registered as channels 120 to
				// 123. They appear only when a game object is passed in.
				if (game != null)
				{
					dataList.Add(new string[] { "GamePlayedMillis", game.PlayedMilliseconds.ToString(cultureInfo) });
					// The time object is reformatted in place before its ToString is used, so the
					// caller's object keeps this format afterwards.
					game.PlayedTime.changeFormat(false, false, true);
					dataList.Add(new string[] { "GamePlayedTime", game.PlayedTime.ToString() });
					dataList.Add(new string[] { "GamePoints", game.Points.ToString(cultureInfo) });
					dataList.Add(new string[] { "GameType", game.Type.ToString(cultureInfo) });
				}
			}
			else
			{
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Duration, string.Format(cultureInfo, "{0}", statistics.Data.Duration.Minutes * 60 + statistics.Data.Duration.Seconds) });
			}

			// Both times must exist and be non-negative, otherwise the whole on/off block is left
			// out. The percentages divide by totalTime.MilliSeconds.
			if (statistics.timeOffField != null
				&& statistics.timeOnField != null
				&& statistics.timeOnField.MilliSeconds > -1
				&& statistics.timeOffField.MilliSeconds > -1)
			{
				statistics.timeOnField.changeFormat(false, false, true);
				dataList.Add(new string[] { Resource.S_GameSessionAddon1_TimeOnField_Text, string.Format(cultureInfo, "{0}", statistics.timeOnField) });
				statistics.timeOffField.changeFormat(false, false, true);
				dataList.Add(new string[] { Resource.S_GameSessionAddon1_TimeOffField_Text, string.Format(cultureInfo, "{0}", statistics.timeOffField) });
				// The value is a percentage between 0 and 100 with one decimal, e.g. 30000 ms of 60000 ms
				// gives 50.0.
				dataList.Add(new string[] { Resource.S_GameSessionAddon1_percentOnField_Text, string.Format(cultureInfo, "{0:0.0}", 100f * (float)statistics.timeOnField.MilliSeconds / (float)statistics.totalTime.MilliSeconds) });
				// Uses the same divisor as the on-field share, so the two percentages add up to
				// 100 when on and off time together equal the total time.
				dataList.Add(new string[] { Resource.S_GameSessionAddon1_percentOffField_Text, string.Format(cultureInfo, "{0:0.0}", 100f * (float)statistics.timeOffField.MilliSeconds / (float)statistics.totalTime.MilliSeconds) });
			}

			// Formatted without an explicit culture. It is a plain count, so it has no decimal
			// separator to vary.
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_NbPoints, statistics.NbPoints.ToString() });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Sensitivity, string.Format(cultureInfo, "{0:0}", session.Sensitivity) });

			// Per-point distances and balance-point coordinates get three decimals under the Anglo
			// unit system and two otherwise. Totals and fluctuations always use two.
			string strFormat = "F2";
			if (NormeZo.Program.UnitSystem == NormeZo.Program.UnitSystemType.Anglo)
				strFormat = "F3";

			// Distances are converted by Program.ConvertMillimeter, so the written numbers match
			// the unit that initChannelList puts in the unit row.
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Distance, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.TotalDistanceBoth)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_DistanceX, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.TotalDistanceX)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_DistanceY, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.TotalDistanceY)) });

			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_DistPerPointBoth, string.Format(cultureInfo, "{0:" + strFormat + "}",Program.ConvertMillimeter(statistics.DistPerPointBoth)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_DistPerPointX, string.Format(cultureInfo, "{0:" + strFormat + "}",Program.ConvertMillimeter(statistics.DistPerPointX)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_DistPerPointY, string.Format(cultureInfo, "{0:" + strFormat + "}",Program.ConvertMillimeter(statistics.DistPerPointY)) });

			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Velocity, string.Format(cultureInfo, "{0:F2}",Program.ConvertCentimeterPerSec2InchPerSec(statistics.AvgVelocity)) });

			dataList.Add(new string[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " X", string.Format(cultureInfo, "{0:" + strFormat + "}",Program.ConvertMillimeter(statistics.BalancePointX)) });
			dataList.Add(new string[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " Y", string.Format(cultureInfo, "{0:" + strFormat + "}",Program.ConvertMillimeter(statistics.BalancePointY)) });

			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctBoth, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.AvgFluctBoth)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctX, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.AvgFluctX)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctY, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.AvgFluctY)) });

			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxBoth, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.MaxFluctBoth)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxX, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.MaxFluctX)) });
			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxY, string.Format(cultureInfo, "{0:F2}",Program.ConvertMillimeter(statistics.MaxFluctY)) });

			// The degree block needs all three conditions: a full license, the MW_ShowDegree
			// setting and units shown. Each key must match the " in °" descriptions registered in
			// initChannelList.
			if (Program.License.IsFullLicense && Settings.Default.MW_ShowDegree && Program.ShowUnits)
			{
				dataList.Add(new string[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " X in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle(statistics.BalancePointX)) });
				dataList.Add(new string[] { Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " Y in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle(statistics.BalancePointY)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctBoth + " in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle( statistics.AvgFluctBoth)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctX + " in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle(statistics.AvgFluctX)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctY + " in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle(statistics.AvgFluctY)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxBoth + " in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle( statistics.MaxFluctBoth)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxX + " in °", string.Format(cultureInfo, "{0:F2}",statistics.calcAngle( statistics.MaxFluctX)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxY + " in °", string.Format(cultureInfo, "{0:F2}",statistics.calcAngle( statistics.MaxFluctY)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxFront + " in °", string.Format(cultureInfo, "{0:F2}", statistics.calcAngle(statistics.MaxFluctFront)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_FluctMaxBack + " in °", string.Format(cultureInfo, "{0:F2}",statistics.calcAngle( statistics.MaxFluctBack)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_NeuroComEquilibrium, string.Format(cultureInfo, "{0:F0}", statistics.NeuroComEquilibrium) });
			}

			dataList.Add(new string[] { Resource.S_StatsDisplay_Data_Area, string.Format(cultureInfo, "{0:F2}",Program.ConvertSquareCentimeter2SquareInch(statistics.DataArea)) });

			// Weight entries appear only with a full license. The " \\%" suffix is a literal
			// backslash followed by a percent sign, and the keys registered in initChannelList use
			// the same text.
			if (Program.License.IsFullLicense)
			{
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightAll, string.Format(cultureInfo, "{0,3:F0}",Program.ConvertKilogramm(session.ClientWeight)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightLeft, string.Format(cultureInfo, "{0,3:F0}",Program.ConvertKilogramm(statistics.WeightMeanLeft)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightLeft + " \\%", string.Format(cultureInfo, "{0,3:F0}", statistics.WeightMeanLeftPercent) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightRight, string.Format(cultureInfo, "{0,3:F0}",Program.ConvertKilogramm(statistics.WeightMeanRight)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightRight + " \\%", string.Format(cultureInfo, "{0,3:F0}", statistics.WeightMeanRightPercent) });
				// Writes 0 when the left mean is strictly heavier and 1 otherwise, so equal
				// weights give 1.
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightDiff + " Seite", string.Format(cultureInfo, "{0}", statistics.WeightMeanLeft > statistics.WeightMeanRight ? 0 : 1) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightDiff + " Gewicht", string.Format(cultureInfo, "{0,3:F0}",Program.ConvertKilogramm(statistics.WeightMeanDiff)) });
				dataList.Add(new string[] { Resource.S_StatsDisplay_Data_WeightDiff + " \\%", string.Format(cultureInfo, "{0,3:F0}", statistics.WeightMeanDiffPercent) });
			}
		}

		/// <summary>
		/// Creates a Bitmap depending on the given mode and the given session.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="mode"></param>
		/// <returns>Bitmap of the given statistics.</returns>
		private static Bitmap createBitmap(ReadingSession session, StatsDisplayMode mode)
		{
			// Builds the chart screen for one mode and renders it. DistanceOverTime and Symmetry
			// render at 800x400, the other handled modes at 400x400. Any other mode returns null
			// without rendering.
			StatScreen ss = null;
			int width = 400;
			int height = 400;
			switch (mode)
			{
				case StatsDisplayMode.DensityGraph:
					ss = new StatScreen_DensityGraph(session);
					height = 400;
					break;
				case StatsDisplayMode.DistanceOverTime:
					ss = new StatScreen_DistanceOverTime(session);
					width = 800;
					height = 400;
					break;
				case StatsDisplayMode.LineGraph:
					ss = new StatScreen_LineGraph(session);
					height = 400;
					break;
				case StatsDisplayMode.Area:
					ss = new StatScreen_Area2(session);
					height = 400;
					break;
				case StatsDisplayMode.FluctuationAnalysis:
					ss = new StatScreen_FluctuationAnalysis(session);
					height = 400;
					break;
				case StatsDisplayMode.Symmetry:
					ss = new StatScreen_Symmetry(session);
					width = 800;
					height = 400;
					break;
				default:
					return null;
			}
			// Rendering happens once per call. Each image in an export therefore creates its own
			// screen instance.
			return ss.createBitMap(width, height);
		}

		/// <summary>
		/// Creates the header lines of the CSV containing the
		/// channel information.
		/// </summary>
		/// <param name="lines"></param>
		private static void createChannelDataHeaderLines(ref List<string> lines)
		{
			// Both lookups go through the lazy channel set, so this call can trigger
			// initChannelList.
			var channelX = getChannelByDescription(MbpX);
			var channelY = getChannelByDescription(MbpY);
			// Produces four rows: a marker row, then descriptions, IDs and units. Time takes the
			// first column, and each row ends with a separator so the columns line up with the
			// sample lines from addSample.
			lines.Add("Channels;");
			lines.Add("Time;" + channelX.Description + ";" + channelY.Description + ";");
			lines.Add(";" + channelX.ID + ";" + channelY.ID + ";");
			lines.Add(";" + channelX.Unit + ";" + channelY.Unit + ";");
		}

		/// <summary>
		/// Returns a file name with path.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="dataType"></param>
		/// <param name="time"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private static string createFileName(string path, DataType dataType, DateTime time, string name)
		{
			// The pattern is "{path}\MBP_{name}_{year}-{MM}-{dd}_{HH}-{mm}-{ss}_{dataType}.csv".
			// Month, day and time parts are zero-padded to two digits, so month 3 becomes "03".
			return string.Format("{8}\\MBP_{6}_{0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}_{7}.csv",
				time.Year, time.Month, time.Day,
				time.Hour, time.Minute, time.Second,
				name, dataType.ToString(), path);
		}

		private static string createFileNamePictures(string path, DataType dataType, DateTime time, string name, int ixNumber, string ext)
		{
			// With ixNumber 0 no index suffix is added. Any other number is appended as two
			// digits, so 3 gives "_03" before the extension. Every call in this file passes 0.
			if (ixNumber == 0)
			{
				return string.Format("{8}\\MBP_{6}_{0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}_{7}.{9}"
					, time.Year, time.Month, time.Day
					, time.Hour, time.Minute, time.Second
					, name, dataType.ToString(), path, ext);
			}
			else
			{
				return string.Format("{8}\\MBP_{6}_{0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}_{7}_{10:00}.{9}"
					, time.Year, time.Month, time.Day
					, time.Hour, time.Minute, time.Second
					, name, dataType.ToString(), path, ext, ixNumber);
			}
		}

		/// <summary>
		/// Creates an xmlwriter to write.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>Instance of an XmlWriter.</returns>
		private static XmlWriter createXmlWriter(string fileName)
		{
			// The XML is tab-indented UTF-8.
			var writeSettings = new XmlWriterSettings();
			writeSettings.Indent = true;
			writeSettings.IndentChars = "\t";
			// Passing false to UTF8Encoding leaves out the byte order mark at the start of the
			// file.
			writeSettings.Encoding = new UTF8Encoding(false);

			return XmlWriter.Create(fileName, writeSettings);
		}

		/// <summary>
		/// Creates a lock file and returns its file name with path.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="time"></param>
		/// <param name="clientName"></param>
		/// <returns></returns>
		private static string createLockFile(string path, DateTime time, string clientName)
		{
			// Shares the timestamp and client name with the export files but has no data type part
			// and uses the ".lock" extension. All files of one export are therefore grouped under
			// one lock name.
			var out_lockFileName = string.Format("{7}\\MBP_{6}_{0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}.lock"
				, time.Year, time.Month, time.Day
				, time.Hour, time.Minute, time.Second
				, clientName, path);
			// File.Create makes an empty file, truncating any existing one. Disposing the stream
			// at once releases the handle, so deleteLockFile can later remove the file.
			File.Create(out_lockFileName).Dispose();
			return out_lockFileName;
		}

		private static void deleteLockFile(string lockFileName)
		{
			// The existence check makes deletion a no-op when the file is already gone.
			if (File.Exists(lockFileName))
				File.Delete(lockFileName);
		}

		private static void exportComparison(ScriptFourStepComparisonDisplay.ComparisonParameters parameter, Bitmap bmp)
		{
			// Comparison exports always offer the folder dialog.
			string out_path = getExportPath(true);
			// Comparisons have no single recording time, so the current time names both the lock
			// file and the report file.
			var time = DateTime.Now;
			string clientName;
			var dataType = new DataType();
			string fileNameEnding;
			switch (parameter.m_inputType)
			{
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts:
					// An empty or null list throws before the lock file is created, so no lock
					// file is left behind. Only the first entry supplies the client name.
					if (parameter.m_scripts == null || parameter.m_scripts.Length == 0) throw new Exception();
					clientName = parameter.m_scripts[0].ClientName;
					dataType = DataType.ScriptComparison;
					fileNameEnding = "MbpComparisonReport";
					break;
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Games:
					if (parameter.m_games == null || parameter.m_games.Length == 0) throw new Exception();
					clientName = parameter.m_games[0].ClientName;
					dataType = DataType.GameComparison;
					fileNameEnding = "MbpComparisonReport";
					break;
				default:
					throw new NotSupportedException();
			}
			// From here on, the lock file exists until the end of this method.
			string lockFileName = createLockFile(out_path, time, clientName);
			// output-section
			var xmlWriter = createXmlWriter(createFileNamePictures(out_path, dataType, time, clientName, 0, "xml"));
			xmlWriter.WriteStartDocument(); // Starts new Document

			// Root-Element
			xmlWriter.WriteStartElement(fileNameEnding);

			// The header overload for comparison parameters adds mimetype, metaid and documenttype
			// attributes that the picture exports leave out.
			writeHeader(parameter, ref xmlWriter);

			writeBodyComparison(parameter, bmp, ref xmlWriter);

			xmlWriter.WriteEndElement(); // Schließe Root

			xmlWriter.WriteEndDocument(); // Schließe Document
			// Flush pushes the buffered XML into the file before the lock file is removed.
			xmlWriter.Flush();

			deleteLockFile(lockFileName);
		}

		/// <summary>
		/// Creates a list of strings with header information about the session.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="game"></param>
		/// <param name="fileName"></param>
		private static void exportConfigAsCSV(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string fileName)
		{
			// The file is built in memory: header rows first, then the channel rows, and finally a
			// single write.
			var dataLines = new List<string>();
			writeSessionHeaderCSV(session, statistics, game, "Config", ref dataLines);

			var dataList = new List<string[]>();
			// Passing true adds the MBP-X/MBP-Y placeholder entries and makes the generated rows
			// carry type and input/operator rows instead of values.
			addSessionResultsToDatalist(session, statistics, game, true, ref dataList);
			// The constant and picture columns follow the result columns, so they appear at the
			// right-hand end of the same rows.
			addSessionConstantsAndPicturesToDatalist(ref dataList);
			generateLinesFromDatalist(dataList, true, ref dataLines);

			// File.WriteAllLines creates the file or overwrites an existing one of the same name.
			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		private static void exportConfigAsCSV(ReadingScript script, ScriptStatistics statistics, string fileName)
		{
			var dataLines = new List<string>();
			writeScriptHeader(script, "Config", ref dataLines);

			var dataList = new List<string[]>();
			// Each session gets its own block: a Session row, followed by that session's channel
			// rows built from statistics.getSession(i). The list is cleared first so that no
			// entries carry over from the previous session.
			for (int i = 0; i < script.Sessions.Count; i++)
			{
				dataList.Clear();
				addSessionResultsToDatalist(script.Sessions[i], statistics.getSession(i), null, true, ref dataList);
				// The block marker row holds the index, name and type of the session.
				dataLines.Add("Session" + ";" + i + ";" + script.Sessions[i].Name + ";" + script.Sessions[i].Type + ";");
				generateLinesFromDatalist(dataList, true, ref dataLines);
			}
			dataList.Clear();
			// The script-wide entries and the pictures form one last block after all session
			// blocks.
			addScriptResultsToDataList(script, statistics, true, ref dataList);
			addScriptConstantsAndPicturesToDatalist(script, ref dataList);
			generateLinesFromDatalist(dataList, true, ref dataLines);

			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		/// <summary>
		/// Exports pictures of a evdetia session
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="game"></param>
		/// <param name="fileName"></param>
		private static void exportPictures(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string fileName)
		{
			// The root element is MbpImageExport, with a Header child followed by a Body child
			// holding one Image per chart.
			var writer = createXmlWriter(fileName);
			writer.WriteStartDocument();
			writer.WriteStartElement("MbpImageExport");
			// No mime type, meta ID or document type is passed, so those header attributes are
			// omitted. The creation date is the session start time.
			writeHeader(session.ClientID, null, null, null, session.StartTime, ref writer);
			writePicturesBody(session, game, ref writer);
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}

		/// <summary>
		/// Exports pictures of a evdetia script
		/// </summary>
		/// <param name="script"></param>
		/// <param name="fileName"></param>
		private static void exportPictures(ReadingScript script, string fileName)
		{
			// Same document shape as the session picture export. The body lists the script's
			// sessions and their charts.
			var writer = createXmlWriter(fileName);
			writer.WriteStartDocument();
			writer.WriteStartElement("MbpImageExport");
			writeHeader(script, ref writer);
			writeBodyPictures(script, ref writer);
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}

		/// <summary>
		/// Exports CSV file of script session.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="game"></param>
		/// <param name="fileName"></param>
		private static void exportResultsAsCSV(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string fileName)
		{
			// The trace line records the target file name before anything is written.
			Trace.WriteLine("ReadingSession.exportResultsAsCSV 000 : " + fileName);
			var dataLines = new List<string>();
			writeSessionHeaderCSV(session, statistics, game, "Results", ref dataLines);

			var dataList = new List<string[]>();
			// Passing false leaves out the placeholder channels and makes the final row carry the
			// values.
			addSessionResultsToDatalist(session, statistics, game, false, ref dataList);
			generateLinesFromDatalist(dataList, false, ref dataLines);

			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		private static void exportResultsAsCSV(ReadingScript script, ScriptStatistics statistics, string fileName)
		{
			var dataLines = new List<string>();
			writeScriptHeader(script, "Results", ref dataLines);

			var dataList = new List<string[]>();
			// Mirrors the script config export, but without the constants and picture columns.
			for (int i = 0; i < script.Sessions.Count; i++)
			{
				dataList.Clear();
				addSessionResultsToDatalist(script.Sessions[i], statistics.getSession(i), null, false, ref dataList);
				dataLines.Add("Session" + ";" + i + ";" + script.Sessions[i].Name + ";" + script.Sessions[i].Type + ";");
				generateLinesFromDatalist(dataList, false, ref dataLines);
			}
			dataList.Clear();
			addScriptResultsToDataList(script, statistics, false, ref dataList);
			generateLinesFromDatalist(dataList, false, ref dataLines);

			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		/// <summary>
		/// Creates a list of strings containing all the samples of the
		/// script sessions.
		/// </summary>
		/// <param name="script"></param>
		/// <param name="statistics"></param>
		/// <param name="fileName"></param>
		private static void exportSamplesAsCSV(ReadingScript script, ScriptStatistics statistics, string fileName)
		{
			// Each session's samples get their own channel header rows and a time index restarting
			// at 1.
			var dataLines = new List<string>();
			writeScriptHeader(script, "Samples", ref dataLines);

			for (int i = 0; i < script.Sessions.Count; i++)
			{
				var session = script.Sessions[i];
				dataLines.Add("Session" + ";" + i + ";" + script.Sessions[i].Name + ";" + script.Sessions[i].Type + ";");
				// Uses the per-session statistics for each block.
				writeSessionSamples(session, statistics.getSession(i), ref dataLines);
			}

			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		/// <summary>
		/// Exports the CSV file of a evdetia session.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		private static void exportSamplesAsCSV(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string fileName)
		{
			// Session-only sample export: the header rows are followed by the channel header rows
			// and one line per sample.
			Trace.WriteLine("ReadingSession.exportResultsAsCSV 000 : " + fileName);
			var dataLines = new List<string>();
			// "Samples" goes into the header's first row as the export type, and the game decides
			// between Game and Session.
			writeSessionHeaderCSV(session, statistics, game, "Samples", ref dataLines);
			writeSessionSamples(session, statistics, ref dataLines);
			File.WriteAllLines(fileName, dataLines.ToArray<string>());
		}

		/// <summary>
		/// Exports the CSV file of a evdetia session in exact the same format of the free measure game,
		/// with positions field-calculation
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		private static void exportSamplesWithPositionsAsCSV(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string fileName)
		{
			// if we can't reproduce the sample rate exactly - we can't export this file
			if (!Program.UseStableSampleRate) return;
			// if we don't calculate positions - we can't export this file
			if (!Program.DoCalcGamePositions) return;

			try
			{
				// Any exception inside this block, for example from a null game, is caught below,
				// so no file is written and the user sees a message box.
				var dataLines = new List<string>();
				writeSessionHeaderCSV(session, statistics, game, "Samples", ref dataLines);


				dataLines.Add("Channels;");
				string actorNames;

				actorNames = "";
				// Builds the actor part of the column header. Each actor starts with an empty
				// cell, followed by one cell per property key. These positions must match the
				// per-sample cells built below.
				foreach (SingleActor actor in game.AllActors._actorList)
				{
					actorNames += ";";
					foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> prop in actor._properties)
					{
						actorNames += prop.Key + ";";
					}
				}
				// The column names MBP-X and MBP-Y are written literally here, while the two rows
				// after it come from the channel set.
				dataLines.Add("Time;MBP-X;MBP-Y;" + actorNames);

				// These two rows hold description and ID only. Unlike
				// createChannelDataHeaderLines, no unit row is added.
				var channelX = getChannelByDescription(MbpX);
				var channelY = getChannelByDescription(MbpY);
				dataLines.Add(";" + channelX.Description + ";" + channelY.Description + ";");
				dataLines.Add(";" + channelX.ID + ";" + channelY.ID + ";");

				// The time column is a 1-based sample counter. It advances for every sample,
				// including skipped ones, so it keeps the sample's position.
				int time = 1;
				for (int i = 0; i < session.Values.Count; i++)
				{
					// PointF is a struct, so this copy is changed without affecting
					// session.Values.
					PointF p = session.Values[i];
					p.X = p.X - session.Bounds.Width / 2.0f;
					p.Y = p.Y - session.Bounds.Height / 2.0f;
					// Y is negated so that up is positive.
					p.Y *= -1.0f;
					// Both axes are scaled by 0.1. With bounds width 200, a raw X of 150 becomes
					// 50 and then 5.0.
					p.X *= 0.1f;
					p.Y *= 0.1f;
					actorNames = "";
					// An actor that has not started yet gets empty cells for all its properties,
					// and an actor whose property list is exhausted gets an empty cell. The column
					// count is therefore the same on every row.
					foreach (SingleActor actor in game.AllActors._actorList)
					{
						actorNames += ";";
						// actor has not been visible yet, skip it!
						if (actor._startTimeStep > i)
						{
							// One empty cell is added per property, so a hidden actor still fills
							// as many columns as its header.
							foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> prop in actor._properties)
							{
								actorNames += ";";
							}
							continue;
						}
						foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> prop in actor._properties)
						{
							// A property list is indexed by the steps since the actor's start. At
							// sample i=12 with a start step of 10, element 2 is read.
							if (i - actor._startTimeStep < prop.Value.Count)
							{
								var temp = prop.Value[i - actor._startTimeStep];
								// Decimal commas inside stored values are turned into points,
								// which keeps the semicolon columns numeric in the invariant
								// style.
								actorNames += temp.Replace(',', '.') + ";";
							}
							else
							{
								// actor has been cleared yet
								actorNames += ";";
							}
						}
					}

					// The line is formatted with the current culture, then every comma is replaced
					// by a point, so a value written as "5,0" comes out as "5.0".
					var strLine = string.Format("{0};{1};{2};", time, p.X, p.Y).Replace(',', '.') + actorNames;
					// Splitting "1;5;-3;;v1;" gives field 4 = "v1", the first property of the
					// first actor. A row is written only when that cell is non-empty.
					var splitted = strLine.Split(';');
					// only write lines containing actor data
					if ((splitted.Length > 4) && (splitted[4] != ""))
					{
						dataLines.Add(strLine);
					}
					// Incremented outside the filter, so skipped rows leave gaps in the time
					// column.
					time++;
				}
				// The file is written only after every sample has been processed, so a failure
				// leaves no partial file.
				File.WriteAllLines(fileName, dataLines.ToArray<string>());
			}
			catch (Exception ex)
			{
				// The exception is traced with a timestamp, then shown to the user. The method
				// returns normally, so the calling export goes on with its remaining files.
				Trace.WriteLine(DateTime.Now.ToString() + ": Problem while creating CSV: " + ex.ToString());
				MessageBox.Show("Problem while creating CSV: " + ex.ToString());
			}
		}

		/// <summary>
		/// Checks the input data and sorts it into the associated
		/// channel and set the appropriate unit.
		/// </summary>
		/// <param name="dataList"></param>
		/// <param name="isConfig"></param>
		/// <param name="lines"></param>
		private static void generateLinesFromDatalist(List<string[]> dataList, bool isConfig, ref List<string> lines)
		{
			// Builds one growing string per output row. Each entry of dataList becomes one column,
			// so the i-th cell of every row belongs to the same entry. The doShowInternalFormulas
			// flag only switches the trace table on.
			bool doShowInternalFormulas = false;
			string descriptions = "";
			string ids = "";
			string values = "";
			string units = "";
			string types = "";
			string input01 = "";
			string input02 = "";
			string inputOperator = "";
			int lineCounter = 0;
			foreach (var entry in dataList)
			{
				lineCounter++;
				// Every entry's first element must be a description registered in the channel set.
				// The second lookup fetches the configured channel by partition and ID for the
				// input and operator rows.
				var channelInfo = getChannelByDescription(entry[0]);
				var channelInfo2 = _channelSet.getConfiguration().getChannelById(channelInfo.IxPartition, channelInfo.ID);
				// value has not been submitted
				string str;
				// A one-element entry, such as a constant or a picture, still needs a value cell.
				// Without the lone separator, every later value would shift one column to the
				// left.
				if (entry.Length == 1)
				{
					Trace.WriteIf(doShowInternalFormulas && isConfig, string.Format("l={0,3} ||| {1,30} |  {2,20} | {3,10} | ", entry.Length, entry[0], "", channelInfo.ID));
					// for some reason it needs this. Otherwise it shifts the rows 
					str = ";";
					values += str;
				}
				else
				{
					Trace.WriteIf(doShowInternalFormulas && isConfig, string.Format("l={0,3} ||| {1,30} |  {2,20} | {3,10} | ", entry.Length, entry[0], entry[1], channelInfo.ID));
					values = values + entry[1] + ";";
				}
				// Descriptions and IDs always get a cell, so they are never out of step with the
				// value row.
				descriptions = descriptions + entry[0] + ";";
				ids = ids + channelInfo.ID + ";";
				// constants write their value into the unit row
				if (!string.IsNullOrEmpty(channelInfo.Unit))
				{
					// The unit takes priority. A constant without a unit writes its constant value
					// here, and any other channel leaves the cell empty.
					str = units + channelInfo.Unit + ";";
					units = str;
					Trace.WriteIf(doShowInternalFormulas && isConfig, string.Format("{0,10} | ", channelInfo.Unit));
				}
				else if (channelInfo.isConstant())
				{
					// For constants such as C01, the unit row holds the constant's value.
					str = units + channelInfo.getConstantValue() + ";";
					units = str;
					Trace.WriteIf(doShowInternalFormulas && isConfig, string.Format("{0,10} | ", channelInfo.getConstantValue() ));
				}
				else
				{
					str = units + ";";
					units = str;
					Trace.WriteIf(doShowInternalFormulas && isConfig, string.Format("{0,10} | ", " "));
				}
				// Only config exports get the four extra rows. Results exports get the value row
				// instead.
				if (isConfig)
				{
					// The condition checks the channel's data type text, but the cell written is
					// channelInfo.Type.
					if (!string.IsNullOrEmpty(channelInfo.getDataType().ToString()))
					{
						str = types + channelInfo.Type + ";";
						types = str;
						Trace.WriteIf(doShowInternalFormulas , string.Format("{0,10} | ", channelInfo.Type));
					}
					else
					{
						str = types + ";";
						types = str;
						Trace.WriteIf(doShowInternalFormulas , string.Format("{0,10} | ", " "));
					}
					// Input and operator cells come from the configured channel (channelInfo2),
					// not from the description lookup.
					if (!string.IsNullOrEmpty(channelInfo2.Input01))
					{
						str = input01 + channelInfo2.Input01 + ";";
						input01 = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", channelInfo2.Input01));
					}
					else
					{
						str = input01 + ";";
						input01 = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", " "));
					}
					if (!string.IsNullOrEmpty(channelInfo2.Input02))
					{
						str = input02 + channelInfo2.Input02 + ";";
						input02 = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", channelInfo2.Input02));
					}
					else
					{
						str = input02 + ";";
						input02 = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", " "));
					}
					if (!string.IsNullOrEmpty(channelInfo2.Operator))
					{
						str = inputOperator + channelInfo2.Operator + ";";
						inputOperator = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", channelInfo2.Operator));
					}
					else
					{
						str = inputOperator + ";";
						inputOperator = str;
						Trace.WriteIf(doShowInternalFormulas, string.Format("{0,10} | ", " "));
					}
					Trace.WriteLineIf(doShowInternalFormulas, "");
				}
			}
			// Row order is fixed: marker, descriptions, IDs, units, then either type, input01,
			// input02 and operator rows or one value row.
			lines.Add("Channels;");
			lines.Add(descriptions);
			lines.Add(ids);
			lines.Add(units);
			// The config flag decides whether the value row is written at all. A config file
			// therefore carries channel definitions but no result values.
			if (isConfig)
			{
				lines.Add(types);
				lines.Add(input01);
				lines.Add(input02);
				lines.Add(inputOperator);
			}
			else
			{
				lines.Add(values);
			}
		}

		/// <summary>
		/// Retrieves a fitting channel identified by its description.
		/// </summary>
		/// <param name="channelDescription"></param>
		/// <returns>Channel instance of the appropriate channel.</returns>
		private static WELDEZO.Channel getChannelByDescription(string channelDescription)
		{
			// Lazy initialisation: the set is built on first use with the resource texts, culture
			// and unit settings of that moment, and the same instance serves every later lookup in
			// the process.
			if (_channelSet == null)
				initChannelList();
			// The result is used without a null check, so callers depend on the description having
			// been registered.
			var channelToReturn = _channelSet.getChannelByDescription(channelDescription);
			return channelToReturn;
		}

		/// <summary>
		/// Returns a client associated with the given ID.
		/// </summary>
		/// <param name="clientID"></param>
		/// <returns></returns>
		private static Client getClientByID(int clientID)
		{
			// Queries four columns with a CLIENTID filter and reads only row 0. At least one
			// matching row is needed, or indexing Rows[0] throws.
			DBManager clientDB = DBManager.getClients(new string[] { "LASTNAME", "FIRSTNAME", "BIRTHDAY", "GENDER" }, string.Format("CLIENTID='{0}'", clientID));

			// DBNull fields turn into empty strings through ToString. The birthday is parsed with
			// the current culture, and a text that does not parse throws FormatException. The
			// gender column is cast from short straight into the Genders enum.
			return new Client(clientID)
			{
				LastName = clientDB.Data.Rows[0]["LASTNAME"].ToString(),
				FirstName = clientDB.Data.Rows[0]["FIRSTNAME"].ToString(),
				BirthDay = DateTime.Parse(clientDB.Data.Rows[0]["BIRTHDAY"].ToString()),
				Gender = (Client.Genders)short.Parse(clientDB.Data.Rows[0]["GENDER"].ToString()),
			};
		}

		/// <summary>
		/// Adds " " plus the index plus one. Index 0 gives "... 1", which matches the 500-series +
		/// i + 1 picture IDs.
		/// </summary>
		private static string getDescriptionOf(StatsDisplayMode mode, int ixSession)
		{ return getDescriptionOf(mode) + " " + (ixSession + 1); }

		private static string getDescriptionOf(StatsDisplayMode mode)
		{
			// The text is "Bild: " followed by the localized resource for "S_StatisticsModule_cb"
			// + mode + "_Text". LineGraph, for example, reads key
			// "S_StatisticsModule_cbLineGraph_Text".
			return "Bild: " + Program.Resource.GetString("S_StatisticsModule_cb" + mode.ToString() + "_Text", Program.Culture);
		}

		/// <summary>
		/// A fixed text, independent of culture, registered as channel 600.
		/// </summary>
		private static string getDescriptionOfFourStepPicture()
		{ return "Bild: " + "Auswertung 4-Stufenskript"; }

		/// <summary>
		/// Retrieves either an individual user-chosen or the default NormeZo export-path.
		/// </summary>
		/// <param name="isPathChoosingPossible">True to allow manual user-target-path-choosing, otherwise false.</param>
		/// <returns>Target export path.</returns>
		private static string getExportPath(bool isPathChoosingPossible)
		{
			// The default folder is CommonAppFolderPath with "Export" appended directly, with no
			// separator added.
			string path = Program.CommonAppFolderPath + "Export";
			if (isPathChoosingPossible)
			{
				// The dialog opens at the folder chosen last time. Cancelling keeps the default
				// path, and the choice is not saved.
				var lastAlternativePath = new FolderBrowserDialog()
				{
					ShowNewFolderButton = true,
					RootFolder = System.Environment.SpecialFolder.Desktop, // MyComputer is unknown in some cultures, 
																		   // which cause a runtime error with MBP-X
					SelectedPath = Settings.Default.CsvExportDirectory,
				};
				if (lastAlternativePath.ShowDialog() == DialogResult.OK)
				{
					path = lastAlternativePath.SelectedPath;
					// An accepted folder is saved to settings at once, so the next dialog starts
					// there.
					Settings.Default.CsvExportDirectory = path;
					Settings.Default.Save();
				}
			}
			// CreateDirectory does nothing when the folder already exists, so both branches return
			// an existing path.
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Initializes the complete ChannelList with every channel used
		/// in the export.
		/// </summary>
		private static void initChannelList()
		{
			// Builds every channel the exports look up. The descriptions here must exactly match
			// the keys produced by the datalist builders and picture writers, resource texts and
			// suffixes included.
			_channelSet = new WELDEZO.ChannelSet();
			// BasicChannels have unit and id(s) but are not secondaries, e.g. MBP-X and MBP-Y.
			_channelSet.Add(MbpX, "1001", Program.ShowUnits ? Program.LengthUnit : "", "SMP");
			_channelSet.Add(MbpY, "1002", Program.ShowUnits ? Program.LengthUnit : "", "SMP");

			// description,
			// id,
			// unit,
			// type,
			// input01,
			// input02,
			// inputOperator
			_channelSet.Add(Resource.S_StatsDisplay_Data_NbPoints, "1");
			// The short overloads set description, ID and unit positionally. Duration's unit is
			// seconds, matching the whole-second values written for it.
			_channelSet.Add(Resource.S_StatsDisplay_Data_Duration, "2", "s");

			// From here on the string arrays follow the field order in the comment above, after
			// the description. Distance lists the two sample channels 1001 and 1002 as inputs with
			// operator DiffSum.
			_channelSet.Add(Resource.S_StatsDisplay_Data_Distance, "3", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "1002", "DiffSum");
			// The X and Y distance variants each keep one sample input. The unused input is null.
			_channelSet.Add(Resource.S_StatsDisplay_Data_DistanceX, new string[] { "4", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", null, "DiffSum" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_DistanceY, new string[] { "5", Program.ShowUnits ? Program.LengthUnit : "", null, null, "1002", "DiffSum" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_DistPerPointBoth, new string[] { "6", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "1002", "DiffMean" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_DistPerPointX, new string[] { "7", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "", "DiffMean" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_DistPerPointY, new string[] { "8", Program.ShowUnits ? Program.LengthUnit : "", null, "1002", "", "DiffMean" });
			// Velocity names other channels as inputs: distance "3" divided by duration "2".
			_channelSet.Add(Resource.S_StatsDisplay_Data_Velocity, new string[] { "9", Program.VelocityUnit, null, "3", "2", "Div" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_Center + " X", new string[] { "10", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "", "Center" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_Center + " Y", new string[] { "11", Program.ShowUnits ? Program.LengthUnit : "", null, "1002", "", "Center" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctBoth, new string[] { "12", Program.ShowUnits ? Program.LengthUnit : "", null });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctX, new string[] { "13", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "10", "DiffMean" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctY, new string[] { "14", Program.ShowUnits ? Program.LengthUnit : "", null, "1002", "11", "DiffMean" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxBoth, new string[] { "15", Program.ShowUnits ? Program.LengthUnit : "", null });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxX, new string[] { "16", Program.ShowUnits ? Program.LengthUnit : "", null, "1001", "10", "DiffMax" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxY, new string[] { "17", Program.ShowUnits ? Program.LengthUnit : "", null, "1002", "11", "DiffMax" });
			// Degree descriptions are built from the culture-specific resource text and must match
			// those in addSessionResultsToDatalist.
			_channelSet.Add(Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " X in °", new string[] { "18", "°" });
			_channelSet.Add(Program.Resource.GetString("S_StatsDisplay_Data_Center", Program.Culture) + " Y in °", new string[] { "19", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctBoth + " in °", new string[] { "20", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctX + " in °", new string[] { "21", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctY + " in °", new string[] { "22", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxBoth + " in °", new string[] { "23", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxX + " in °", new string[] { "24", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxY + " in °", new string[] { "25", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxFront + " in °", new string[] { "26", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_FluctMaxBack + " in °", new string[] { "27", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_NeuroComEquilibrium, new string[] { "28", "°" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_Area, new string[] { "29", Program.AreaUnit, null, "1001", "1002", "Area" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightAll, new string[] { "30", Program.WeightUnit });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightLeft, new string[] { "31", Program.WeightUnit });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightLeft + " \\%", new string[] { "32", "%" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightRight, new string[] { "33", Program.WeightUnit });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightRight + " \\%", new string[] { "34", "%" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_WeightDiff + " Seite", new string[] { "35" });
			_channelSet.Add(Program.Resource.GetString("S_StatsDisplay_Data_WeightDiff", Program.Culture) + " Gewicht", new string[] { "36", Program.WeightUnit });
			_channelSet.Add(Program.Resource.GetString("S_StatsDisplay_Data_WeightDiff", Program.Culture) + " \\%", new string[] { "37", "%" });
			// A fixed German description with a millimetre unit. It is registered here for lookup,
			// though none of the datalist builders here produce this key.
			_channelSet.Add("Maximalabstand zwischen 2 Punkten:", new string[] { "38", "mm", null, "1001", "1002", "DiffMax" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_Sensitivity, new string[] { "39" });

			// Game-related channels use IDs from 101 upward. The "STR" type marks text-valued
			// columns.
			_channelSet.Add(Resource.S_StatsDisplay_Data_GameType, new string[] { "101", null, "STR" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_GamePoints, new string[] { "102" });
			_channelSet.Add(Resource.S_StatsDisplay_Data_PointsTimeRatio, new string[] { "104", null, null, "102", "2", "Div" });
			_channelSet.Add(Resource.S_GameSessionAddon1_TimeOnField_Text, new string[] { "106", "s" });
			_channelSet.Add(Resource.S_GameSessionAddon1_TimeOffField_Text, new string[] { "107", "s" });
			_channelSet.Add(Resource.S_GameSessionAddon1_percentOnField_Text, new string[] { "108", "%" });
			_channelSet.Add(Resource.S_GameSessionAddon1_percentOffField_Text, new string[] { "109", "%" });
			// GamePlayedMillis lists constant C01 and channel 121 as inputs with operator Mul.
			_channelSet.Add("GamePlayedMillis", new string[] { "120", "ms", null, "C01", "121", "Mul" });
			_channelSet.Add("GamePlayedTime", new string[] { "121", "s" });
			_channelSet.Add("GamePoints", new string[] { "122" });
			_channelSet.Add("GameType", new string[] { "123", null, "STR" });

			// Script-wide four-step results, registered under IDs 201, 203 and 205.
			_channelSet.Add(Resource.S_StatScreen_RombergQuotient01, new string[] { "201" });
			_channelSet.Add(Resource.S_StatScreen_RombergQuotient02, new string[] { "203" });
			_channelSet.Add(Resource.S_StatScreen_TumbleRiscHeader, new string[] { "205" });

			// #### GRAPHICS
			// maximum 8 Sessions
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.Area), new string[] { Convert.ToString(500), null, "IMG" });
			// The unnumbered picture channels use the round IDs 500 to 570, which the
			// single-session picture export looks up.
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.Data), new string[] { Convert.ToString(510), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.DensityGraph), new string[] { Convert.ToString(520), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.DistanceOverTime), new string[] { Convert.ToString(530), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.FluctuationAnalysis), new string[] { Convert.ToString(540), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.LineGraph), new string[] { Convert.ToString(550), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.Notes), new string[] { Convert.ToString(560), null, "IMG" });
			_channelSet.Add(getDescriptionOf(StatsDisplayMode.Symmetry), new string[] { Convert.ToString(570), null, "IMG" });
			_channelSet.Add(getDescriptionOfFourStepPicture(), new string[] { Convert.ToString(600), null, "IMG" });

			// Eight iterations register channels for session indexes 0 to 7. A script with more
			// sessions produces descriptions for which no channel is registered.
			for (int i = 0; i < 8; ++i)
			{
				// Result channels use the zero-based index in the description and in the ID: index
				// 2 gives "... 2" with ID 302.
				_channelSet.Add(Resource.S_StatsDisplay_Data_FluctBoth + " " + i, new string[] { Convert.ToString(300 + i), Program.ShowUnits ? Program.LengthUnit : "" });
				_channelSet.Add(Resource.S_StatsDisplay_Data_Velocity + " " + i, new string[] { Convert.ToString(310 + i), Program.ShowUnits ? Program.VelocityUnit : "" });
				_channelSet.Add(Resource.S_StatsDisplay_Data_Area + " " + i, new string[] { Convert.ToString(320 + i), Program.ShowUnits ? Program.AreaUnit : "" });
				// Picture channels add one to both the description number and the ID: index 2
				// gives "... 3" with ID 503.
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.Area, i), new string[] { Convert.ToString(500 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.Data, i), new string[] { Convert.ToString(510 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.DensityGraph, i), new string[] { Convert.ToString(520 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.DistanceOverTime, i), new string[] { Convert.ToString(530 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.FluctuationAnalysis, i), new string[] { Convert.ToString(540 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.LineGraph, i), new string[] { Convert.ToString(550 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.Notes, i), new string[] { Convert.ToString(560 + i + 1), null, "IMG" });
				_channelSet.Add(getDescriptionOf(StatsDisplayMode.Symmetry, i), new string[] { Convert.ToString(570 + i + 1), null, "IMG" });
			}

			// #### CONSTANTS
			_channelSet.Add("C01", new string[] { "C01", "1000", "CNST" });
			// Each constant row puts its value in the unit position, with type CNST, so
			// generateLinesFromDatalist writes that value into the unit row.
			_channelSet.Add("C02", new string[] { "C02", "0.0", "CNST" });
			_channelSet.Add("C03", new string[] { "C03", "0", "CNST" });
			_channelSet.Add("C04", new string[] { "C04", "0", "CNST" });
			_channelSet.Add("C05", new string[] { "C05", "0", "CNST"  });
			_channelSet.Add("C06", new string[] { "C06", "0" , "CNST" });
		}

		/// <summary>
		/// Writes the export of a comparion game/script.
		/// </summary>
		/// <param name="parameter"></param>
		/// <param name="bmp"></param>
		/// <param name="writer"></param>
		private static void writeBodyComparison(ScriptFourStepComparisonDisplay.ComparisonParameters parameter, Bitmap bmp, ref XmlWriter writer)
		{
			// Writes MaxDate, MinDate, Type and an item list with one Item per compared script or
			// game, then the history image.
			writer.WriteStartElement("Body");
			int nbSessions = 0;
			DateTime time1;
			DateTime time2;
			DateTime[] times;
			string type;
			string[] sessionTypes = null;
			string[] chartParameters = null;
			string nameListRoot = null;
			string itemListRoot = null;
			// Script input takes its session count and session types from the first script and has
			// three chart parameters. Game input uses a single session and one parameter.
			switch (parameter.m_inputType)
			{
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts:
					// Every script is assumed to have at least as many sessions as the first one,
					// since the chart matrix is indexed by this count.
					nbSessions = parameter.m_scripts[0].Sessions.Count;
					type = parameter.m_scripts[0].Name;
					time1 = parameter.m_scripts[0].StartTime;
					// MaxDate is taken from the last entry and MinDate from the first, in the
					// order the list is given.
					time2 = parameter.m_scripts[parameter.m_scripts.Length - 1].StartTime;
					times = new DateTime[parameter.m_scripts.Length];
					chartParameters = new string[] { "Fluctuation", "Velocity", "Area" };
					for (int i = 0; i < parameter.m_scripts.Length; ++i)
						times[i] = parameter.m_scripts[i].StartTime;
					sessionTypes = new string[nbSessions];
					for (int i = 0; i < nbSessions; ++i)
						sessionTypes[i] = parameter.m_scripts[0].Sessions[i].Type;

					nameListRoot = "ItemList";
					itemListRoot = "Item";
					break;
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Games:
					// A game comparison has exactly one Session per Item, named after the
					// comparison's session type.
					nbSessions = 1;
					type = parameter.m_sessionType;
					sessionTypes = new string[] { type };
					time1 = parameter.m_games[0].StartTime;
					time2 = parameter.m_games[parameter.m_games.Length - 1].StartTime;
					times = new DateTime[parameter.m_games.Length];
					chartParameters = new string[] { "GameSuccess" };
					for (int i = 0; i < parameter.m_games.Length; ++i)
						times[i] = parameter.m_games[i].StartTime;
					nameListRoot = "ItemList";
					itemListRoot = "Item";
					break;
				default:
					throw new NotSupportedException();
			}
			// Dates are written with a fixed day.month.year hour:minute pattern, not in the
			// culture's default format.
			string dateFormat = "dd.MM.yyyy HH:mm";

			writer.WriteStartElement("MaxDate");
			writer.WriteAttributeString("date", time2.ToString(dateFormat));
			writer.WriteEndElement();

			writer.WriteStartElement("MinDate");
			writer.WriteAttributeString("date", time1.ToString(dateFormat));
			writer.WriteEndElement();

			writer.WriteStartElement("Type");
			writer.WriteAttributeString("name", type);
			writer.WriteAttributeString("input", parameter.m_inputType.ToString());
			writer.WriteAttributeString("comparison", parameter.m_comparisonType.ToString());
			writer.WriteEndElement();

			// The nb attribute holds the number of Item elements that follow.
			writer.WriteStartElement(nameListRoot);
			writer.WriteAttributeString("nb", times.Length.ToString());

			for (int i = 0; i < times.Length; ++i)
			{
				writer.WriteStartElement(itemListRoot);
				writer.WriteAttributeString("ix", i.ToString());
				writer.WriteAttributeString("date", times[i].ToString(dateFormat));
				writer.WriteAttributeString("nb", nbSessions.ToString());
				// The order of nested elements here is Item, then Session, then one element per
				// chart parameter, each with value, colour and unit.
				for (int s = 0; s < nbSessions; ++s)
				{
					writer.WriteStartElement("Session");
					writer.WriteAttributeString("ix", s.ToString());
					writer.WriteAttributeString("name", sessionTypes[s]);

					for (int p = 0; p < chartParameters.Length; ++p)
					{
						writer.WriteStartElement(chartParameters[p]);
						// The value comes from m_chartParameter[p, s], index i, and is written
						// with the invariant clone, so the decimal point is always ".".
						writer.WriteAttributeString("value", parameter.m_chartParameter[p, s].m_resultList[i].ToString(InvC));
						var color = parameter.m_chartParameter[p, s].m_colorList[i];
						// The colour is written as "R,G,B" decimal components, for example
						// "255,0,0".
						writer.WriteAttributeString("color", color.R + "," + color.G + "," + color.B);
						writer.WriteAttributeString("unit", parameter.m_chartParameter[p, s].m_unit);
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			// The comparison bitmap is written as a single image with ImageID "History" and no
			// channel ID.
			writeJpg(bmp, "History", ref writer);

			writer.WriteEndElement();
		}

		private static void writeBodyPictures(ReadingScript script, ref XmlWriter writer)
		{
			// The body first lists the sessions, then an ImageList with two charts per session and
			// one four-step chart.
			writer.WriteStartElement("Body");
			writer.WriteAttributeString("Type", "Script");
			writer.WriteAttributeString("ID", string.Format("{0}", script.ID));
			writer.WriteAttributeString("Name", script.Name);
			writer.WriteAttributeString("StartTime", script.StartTime.ToString("yyyyMMdd HHmmss"));
			writer.WriteAttributeString("RealName", script.RealName);
			int i = 0;
			writer.WriteStartElement("SessionList");
			writer.WriteAttributeString("nb", string.Format("{0}", script.Sessions.Count));
			// Each Session element carries its zero-based index as Partition and its type as Name.
			for (i = 0; i < script.Sessions.Count; ++i)
			{
				var session = script.Sessions[i];
				writer.WriteStartElement("Session");
				writer.WriteAttributeString("Partition", string.Format("{0}", i));
				writer.WriteAttributeString("Name", session.Type ?? "");
				writer.WriteAttributeString("StartTime", session.StartTime.ToString("yyyyMMdd HHmmss") ?? "");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("ImageList");
			// Every script image is written with Partition 4.
			int ixPartition = 4;
			i = 0;
			string tagSuffix = null;
			foreach (var session in script.Sessions)
			{
				var mode = StatsDisplayMode.LineGraph;
				tagSuffix = mode.ToString() + "_" + i.ToString();
				// The tag suffix, such as "LineGraph_0", becomes the ImageID. The zero-based index
				// i makes writeStatsDisplay use the numbered description, which is "... 1" for i =
				// 0.
				writeStatsDisplay(session, tagSuffix, mode, i, ixPartition, ref writer);

				mode = StatsDisplayMode.FluctuationAnalysis;
				tagSuffix = mode.ToString() + "_" + i.ToString();
				writeStatsDisplay(session, tagSuffix, mode, i, ixPartition, ref writer);
				i++;
			}

			// Renders the four-step chart for the whole script at 400x600.
			var fourStat = new StatScreen_FourStepAnalysis(script);
			var description = getDescriptionOfFourStepPicture();
			// The channel ID is parsed from the registered ID string, which gives 600 for the
			// four-step picture.
			int id = int.Parse(getChannelByDescription(description).ID);
			writeJpg(fourStat.createBitMap(400, 600), "FourStep", ixPartition, id, description, ref writer);

			writer.WriteEndElement(); // ImageList
			writer.WriteEndElement(); // Body
		}

		private static void writeHeader(NormeZo.Analyse.ScriptFourStepComparisonDisplay.ComparisonParameters comparisonParam, ref XmlWriter writer)
		{
			// The input type picks the client (from the first script or game), the mime type, the
			// meta ID and the document type. Any other input type throws.
			int clientID = 0;
			string mimeType = null;
			string metaID = null;
			string documentType;
			switch (comparisonParam.m_inputType)
			{
				// The default label comes first but only runs when no case matches. Because it
				// throws, documentType is assigned on every path that reaches the call below.
				default:
					throw new NotSupportedException();
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Scripts:
					clientID = comparisonParam.m_scripts[0].ClientID;
					mimeType = "text/xml/mbpCmpS_1.0";
					metaID = "MBPCmpScript";
					documentType = "MBP-Skriptverlauf";
					break;
				case ScriptFourStepComparisonDisplay.ComparisonParameters.InputType.Games:
					clientID = comparisonParam.m_games[0].ClientID;
					mimeType = "text/xml/mbpCmpG_1.0";
					metaID = "MBPCmpGame";
					documentType = "MBP-Übungsverlauf";
					break;
			}
			// Comparison headers use the current time as creation date.
			writeHeader(clientID, mimeType, metaID, documentType, DateTime.Now, ref writer);
		}

		private static void writeHeader(ReadingScript script, ref XmlWriter writer)
		{
			// The script's start time becomes the creation date, and the optional attributes stay
			// omitted.
			writeHeader(script.ClientID, null, null, null, script.StartTime, ref writer);
		}

		/// <summary>
		/// Writes the xml header containing document and client information.
		/// </summary>
		/// <param name="clientID"></param>
		/// <param name="mimeType"></param>
		/// <param name="metaID"></param>
		/// <param name="documenttype"></param>
		/// <param name="creationTime"></param>
		/// <param name="writer"></param>
		private static void writeHeader(int clientID, string mimeType, string metaID, string documenttype, DateTime creationTime, ref XmlWriter writer)
		{
			// The locale is the two-letter language code of the resource culture. It appears in
			// authorid and in its own attribute.
			var locale = Resource.Culture.TwoLetterISOLanguageName;
			writer.WriteStartElement("Header");
			writer.WriteAttributeString("creationdate", creationTime.ToString("dd.MM.yyyy H:mm:ss"));
			// authorid combines application name, version and locale, for example "App 1.2 (de)".
			writer.WriteAttributeString("authorid", Program.AppName + " " + Program.Version + " (" + locale + ")");
			// The three optional attributes are written only when non-null. Picture exports pass
			// null, so their headers lack them.
			if (metaID != null) writer.WriteAttributeString("metaid", metaID);
			if (mimeType != null) writer.WriteAttributeString("mimetype", mimeType);
			if (documenttype != null) writer.WriteAttributeString("documenttype", documenttype);
			writer.WriteAttributeString("comment", "created by " + Program.AppName + " " + Program.Version);
			writer.WriteAttributeString("version", "");
			writer.WriteAttributeString("locale", locale);

			// This opens a database query for every header written.
			Client client = getClientByID(clientID);
			// An empty name is written as an empty attribute, so the surname and christianname
			// attributes are always present.
			if (client.LastName.Length == 0)
				writer.WriteAttributeString("surname", "");
			else
				writer.WriteAttributeString("surname", client.LastName);
			if (client.FirstName.Length == 0)
				writer.WriteAttributeString("christianname", "");
			else
				writer.WriteAttributeString("christianname", client.FirstName);

			writer.WriteAttributeString("birthdate", client.BirthDay.ToString("dd.MM.yyyy"));
			// Only the three known genders write a sex attribute. Any other value omits it.
			if (client.Gender == Client.Genders.Male)
				writer.WriteAttributeString("sex", "male");
			else if (client.Gender == Client.Genders.Female)
				writer.WriteAttributeString("sex", "female");
			else if (client.Gender == Client.Genders.Diverse)
				writer.WriteAttributeString("sex", "diverse");

			writer.WriteAttributeString("documentid", "1234567890123");
			writer.WriteEndElement();
		}

		private static void writeJpg(Bitmap bmp, string imageID, ref XmlWriter writer)
		{ writeJpg(bmp, imageID, -1, -1, null, ref writer); }

		private static void writeJpg(Bitmap bmp, string imageID, int ixPartition, int id, string name, ref XmlWriter writer)
		{
			// A negative partition is clamped to 0. With the overload below that passes -1,
			// Partition is therefore still written, as "0".
			if (ixPartition < 0)
				ixPartition = 0;
			var imageExt = "";
			// The element name comes out as "Image", because the extension variable stays empty.
			string tag = "Image" + imageExt;
			writer.WriteStartElement(tag);
			if (imageID != null && imageID.Length > 0)
			{ writer.WriteAttributeString("ImageID", imageID.ToString()); }

			// Because of the clamp above, this check always passes, so the Partition attribute is
			// always written.
			if (ixPartition != -1)
				writer.WriteAttributeString("Partition", ixPartition.ToString());
			// ID -1 omits the ChannelID attribute. The history image in comparison reports uses
			// this.
			if (id != -1)
				writer.WriteAttributeString("ChannelID", id.ToString());
			if (name != null && name.Length > 0)
				writer.WriteAttributeString("Name", name);

			writer.WriteAttributeString("Type", "jpg");
			// The bitmap is encoded as JPEG into memory and written as Base64 text content of the
			// element. The using block disposes the stream after writing.
			using (var msMemoryData = new MemoryStream())
			{
				// Convert image to memory stream
				bmp.Save(msMemoryData, ImageFormat.Jpeg);

				// Convert memory stream to base64 string
				var strBase64String = Convert.ToBase64String(msMemoryData.ToArray());

				// Write base64 string into the xml
				writer.WriteString(strBase64String);
			}
			writer.WriteEndElement();
		}

		private static void writePicturesBody(ReadingSession session, NormeZo.Games.GameSession game, ref XmlWriter writer)
		{
			// A game export is identified by its game ID and type. A plain session uses its script
			// ID and its name, falling back to its type when the name is empty.
			writer.WriteStartElement("Body");
			string name = null;
			string id;
			string type = null;
			// Attribute Type is "Game" or "Session" depending on whether a game was passed.
			if (game != null)
			{
				id = game.ID.ToString();
				name = game.Type;
				type = "Game";
			}
			else
			{
				id = session.ScriptID.ToString();
				// When the name is null or empty, the session type is used instead.
				name = string.IsNullOrEmpty(session.Name) ? session.Type : session.Name;
				type = "Session";
			}
			writer.WriteAttributeString("Type", type);
			writer.WriteAttributeString("ID", id);
			writer.WriteAttributeString("Name", name);
			writer.WriteAttributeString("StartTime", session.StartTime.ToString("yyyyMMdd HHmmss"));

			// Six charts are written in this order, and each uses its unnumbered picture channel
			// (500, 520, 530, 540, 550, 570).
			foreach (StatsDisplayMode mode in new StatsDisplayMode[] {
			StatsDisplayMode.Area,
			StatsDisplayMode.DensityGraph,
			StatsDisplayMode.DistanceOverTime,
			StatsDisplayMode.FluctuationAnalysis,
			StatsDisplayMode.LineGraph,
			StatsDisplayMode.Symmetry, })
			{
				// ixSession -1 selects the unnumbered description, and partition 0 is used for all
				// session images.
				writeStatsDisplay(session, mode.ToString(), mode, -1, 0, ref writer);
			}

			writer.WriteEndElement();
		}

		private static void writeScriptHeader(ReadingScript script, string type, ref List<string> lines)
		{
			// The first row names the format, version and export type. The following rows
			// alternate label rows with value rows, each starting with an empty cell.
			lines.Add("MBP Script Export;CSV;1.0;" + type + ";");
			lines.Add("Header;ID;Name;StartTime;RealName;");
			// The start time is written as "yyyyMMdd HHmmss" and the client birthday as
			// "yyyyMMdd".
			lines.Add(string.Format(";{0};{1};{2};{3};", script.ID, script.Name, script.StartTime.ToString("yyyyMMdd HHmmss"),
				script.RealName));
			// The client is read from the database for every script header.
			var client = getClientByID(script.ClientID);
			lines.Add("Client;Firstname;Lastname;Birthday;Gender;");
			lines.Add(string.Format(";{0};{1};{2};{3};", client.FirstName, client.LastName, client.BirthDay.ToString("yyyyMMdd"), client.GenderAsNumber));
			// This row has no trailing separator, unlike the Session rows that follow it.
			lines.Add("NbSessions" + ";" + script.Sessions.Count);
			for (int i = 0; i < script.Sessions.Count; i++)
			{
				var session = script.Sessions[i];
				// One row is written per session, listing its index, name, type and start time.
				lines.Add(string.Format(InvC, "Session;{0};{1};{2};{3};",
					i, script.Sessions[i].Name, script.Sessions[i].Type, script.Sessions[i].StartTime.ToString("yyyyMMdd HHmmss")));
			}
		}

		/// <summary>
		/// Writes the session header of the CSV file.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="game"></param>
		/// <param name="type"></param>
		/// <param name="lines"></param>
		private static void writeSessionHeaderCSV(ReadingSession session, SessionStatistics statistics, NormeZo.Games.GameSession game, string type, ref List<string> lines)
		{
			// A game object switches the header from "Session" to "Game" and takes the ID and name
			// from the game.
			var isMedigym = game != null;
			var measureType = isMedigym ? "Game" : "Session";

			lines.Add("MBP " + measureType + " Export;CSV;1.0;" + type + ";");
			lines.Add("Header;ID;Name;StartTime;Type;");
			string id, name = null;
			if (isMedigym)
			{
				id = game.ID.ToString();
				name = game.Type;
			}
			else
			{
				id = session.ScriptID.ToString();
				// A session without a name falls back to the localized single-measurement text in
				// the header. The Session row below still uses the raw name.
				name = string.IsNullOrEmpty(session.Name) ? Resource.S_ExcelExport_SingleMeasurement : session.Name;
			}
			// This value row has no trailing separator.
			lines.Add(";" + id + ";" + name + ";" + session.StartTime.ToString("yyyyMMdd HHmmss")
				+ ";" + session.Type);
			var client = getClientByID(session.ClientID);
			lines.Add("Client;Firstname;Lastname;Birthday;Gender;");
			lines.Add(string.Format(";{0};{1};{2};{3};"
				, client.FirstName, client.LastName
				, client.BirthDay.ToString("yyyyMMdd"), client.GenderAsNumber));
			// A single session export always declares one session, with index 0.
			lines.Add("NbSessions" + ";" + "1");
			lines.Add(string.Format(InvC, "Session;{0};{1};{2};{3};",
				0, session.Name, session.Type, session.StartTime.ToString("yyyyMMdd HHmmss")));
		}

		/// <summary>
		/// Writes the samples to the CSV.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="statistics"></param>
		/// <param name="lines"></param>
		/// <returns></returns>
		private static List<string> writeSessionSamples(ReadingSession session, SessionStatistics statistics, ref List<string> lines)
		{
			// The channel header rows come first, followed by one line per sample.
			createChannelDataHeaderLines(ref lines);
			int timeIndex = 1;
			for (int i = 0; i < session.Values.Count; i++)
			{
				// The time index starts at 1, so the first sample is written at 0.00800 s.
				addSample(session.Values[i], statistics, session.Bounds, timeIndex, ref lines);
				timeIndex++;
			}

			return lines;
		}

		private static void writeStatsDisplay(ReadingSession session, string tagSuffix, StatsDisplayMode mode, int ixSession, int ixPartition, ref XmlWriter writer)
		{
			// A non-negative ixSession selects the numbered description, whose number is the index
			// plus one. Otherwise the plain description is used.
			var description = ixSession >= 0 ? getDescriptionOf(mode, ixSession) : getDescriptionOf(mode);
			// Throws FormatException if the registered ID is not numeric.
			int id = int.Parse(getChannelByDescription(description).ID);
			// The chart is rendered freshly for each image, using the mode-specific size from
			// createBitmap.
			writeJpg(createBitmap(session, mode), tagSuffix, ixPartition, id, description, ref writer);
		}
	}
}
