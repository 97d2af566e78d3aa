/*
 * Represents one recorded measurement session: a series of points kept twice, raw and scaled by
 * NiceFactor for display, plus timing, type, notes, calibration values, client details and
 * optional data from other input devices. A session is built in one of two ways. FromDataRow
 * builds it from a stored database row and also loads the client record and the associated input
 * data channel. For a live recording, fillWithExternalValues copies client and board details,
 * readLineFromScriptFile applies script settings and addValue appends points. Both point lists are
 * replaced together in setvalues under one lock and dropped together by FreeValues, unless
 * IsFreeingOfValuesLocked is set. Once dropped, reading Values or RealValues reloads the points
 * from the session table by ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NormeZo.MbpDevice;
using NormeZo.DeviceInput;
using Helper;

namespace NormeZo
{
    public class ReadingSession:IDisposable
    {
        /// <summary>
        /// Cast syntax for FromDataRow without a DBManager; any exception from the conversion is
        /// passed on unchanged.
        /// </summary>
        public static explicit operator ReadingSession(DataRow row)
        {
            try
            {
                return FromDataRow(row);
            }
            catch(Exception)
            {
                throw;
            }
        }
        public static ReadingSession FromDataRow(DataRow row)
        {
            return FromDataRow(row,null);
        }
        /// <summary>
        /// A null row yields a default session. Otherwise any missing client record ends in an
        /// ArgumentException, while failures in the device data, point blob and flags are absorbed.
        /// The dbc argument, if given, is reused for the client query instead of creating a new
        /// DBManager.
        /// </summary>
        public static ReadingSession FromDataRow(DataRow row,DBManager dbc)
        {
            ReadingSession session = new ReadingSession();
            if (row == null)
                return session;

            session.ClientID = (int)row["CLIENT_ID"];
            session.ID = (int)row["SESSION_ID"];
            // STARTTIME holds the long produced by DateTime.ToBinary, and DURATION below holds raw
            // ticks.
            session.StartTime = DateTime.FromBinary((long)row["STARTTIME"]);
            // The script's type name is used only when the setting is on, the column exists and
            // the value is not DB null; otherwise the numeric SESSIONTYPE code is translated by
            // ReadModule.
            if (NormeZo.Properties.Settings.Default.ShowMeasurementTypeAsDepictedInScript &&
                row.Table.Columns.Contains("SESSIONTYPENAME") &&
                row.IsNull("SESSIONTYPENAME") == false)
            {
                session.Type = (string)row["SESSIONTYPENAME"];
            }
            else
                session.Type = ReadModule.getTypeString((int)row["SESSIONTYPE"]);

            if (row["SESSION_NAME"] != null) session.Name = row["SESSION_NAME"].ToString();

            session.Notes = row["NOTES"].ToString();
            session.Bounds= BlobConverter.byteArrayToRectangle((Byte[])row["BOUNDS"]);
            float sens = 0;
            // A SENSITIVITY value that does not parse as a float, including an empty one, falls
            // back to 24.
            if(!float.TryParse(row["SENSITIVITY"].ToString(),out sens))
                session.Sensitivity = 24;
            else
                session.Sensitivity = sens;
            try
            {
                // Daten der anderen Geräte laden.
                DBManager amplifierdbc = DBManager.getInputDataChannels(null,string.Format("ASSOCIATED_SESSION_ID={0}",session.ID));
                // Only the first matching channel row is used. Any error in the lookup or
                // deserialization is swallowed, leaving InputDataStorage and
                // InputDataViewProperties null.
                if (amplifierdbc.Data.Rows.Count > 0)
                {
                    using (MemoryStream memstr = new MemoryStream((Byte[])amplifierdbc.Data.Rows[0]["CONTENT"]))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        session.InputDataStorage = (InputDataStorage)formatter.Deserialize(memstr);
                        // Loaded device data is marked locked so it is treated as a finished
                        // recording.
                        session.InputDataStorage.IsLocked = true;
                    }
                    // Properies der Darstellung
                    using (MemoryStream memstr = new MemoryStream((Byte[])amplifierdbc.Data.Rows[0]["VIEWPROPERTIES"]))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        session.InputDataViewProperties = (InputDataModuleView.ViewProperties)formatter.Deserialize(memstr);
                    }
                }
            }
            catch { }

            try
            {
                List<PointF> pointList = new List<PointF>();
                pointList.AddRange(BlobConverter.byteArrayToPointFArray((Byte[])row["DATA"]));
                session.RealValues = pointList;
            }
            catch
            {
                // On a bad DATA blob both lists are dropped, so the RealValues getter in the next
                // loop starts GetValuesFromDB and tries to reload by the ID set above.
                session.FreeValues();
            }

            // A (0,0) point after the first is replaced by its predecessor, which may itself have
            // been replaced: [(3,4),(0,0),(0,0)] becomes [(3,4),(3,4),(3,4)], while a leading
            // (0,0) is kept. Writing through RealValues changes only the raw list, not the scaled
            // copy made in setvalues.
            for (int i = 0; session.RealValues != null && i < session.RealValues.Count; i++)
                if (session.RealValues[i].X == 0 && session.RealValues[i].Y == 0 && i > 0)
                    session.RealValues[i] = session.RealValues[i - 1];

            try
            {
                int flags = 0;
                if (row["ADDITIONALFLAGS"] == null || int.TryParse(row["ADDITIONALFLAGS"].ToString(), out flags) == false)
                    session.ClientHoldingOnToSomething = false;
                else
                    session.ClientHoldingOnToSomething = (flags & 1) > 0;
            }
            catch (Exception)
            {
                session.ClientHoldingOnToSomething = false;
            }

            session.Duration = TimeSpan.FromTicks((long)row["DURATION"]);
            // A DB null reads as empty text here and becomes 0, as does a stored 0.
            if (row["ASSOCIATED_SCRIPT_ID"].ToString().Equals(""))
                session.ScriptID = 0;
            else if ((int)row["ASSOCIATED_SCRIPT_ID"] !=0)
                session.ScriptID = (int)row["ASSOCIATED_SCRIPT_ID"];
            else
                session.ScriptID = 0;

            session.DeviceID = row["DEVICEID"].ToString();
            // Device-level calibration comes first. When MX is not null, the ten per-session
            // columns overwrite indices 0 to 9 in the order MX, MY, LTX, LTY, LBX, LBY, RTX, RTY,
            // RBX, RBY, so the returned array needs at least ten entries.
            session.SysCalList = DBManager.getSystemCalibrationValues(session.DeviceID);
            if (!row.IsNull("MX")) {
            session.SysCalList[0] = (float)row["MX"];
            session.SysCalList[1] = (float)row["MY"];
            session.SysCalList[2] = (float)row["LTX"];
            session.SysCalList[3] = (float)row["LTY"];
            session.SysCalList[4] = (float)row["LBX"];
            session.SysCalList[5] = (float)row["LBY"];
            session.SysCalList[6] = (float)row["RTX"];
            session.SysCalList[7] = (float)row["RTY"];
            session.SysCalList[8] = (float)row["RBX"];
            session.SysCalList[9] = (float)row["RBY"];
            }
            session.SysCal = MbpDeviceManager.calcSysCal(session.SysCalList);

            if(dbc == null)
                dbc = new DBManager();
            // The client ID is built into the query text from the row value.
            dbc.fillData("select * from CLIENTS where CLIENTID=" + row["CLIENT_ID"]);
            try
            {
                // A missing row, or WEIGHT or HEIGHT that fails to parse, lands in the catch
                // below. Stored values are divided by ten, so 725 becomes 72.5.
                session.ClientName = dbc.Data.Rows[0]["FIRSTNAME"] + " " + dbc.Data.Rows[0]["LASTNAME"];
                session.ClientWeight = (float.Parse(dbc.Data.Rows[0]["WEIGHT"].ToString()) / 10.0f);
                session.ClientHeight = (float.Parse(dbc.Data.Rows[0]["HEIGHT"].ToString()) / 10.0f);
            }
            catch { throw new ArgumentException("Kein Client mit ID " + row["CLIENT_ID"] + " gefunden!"); }

            return session;
        }
        /// <summary>
        /// Ten calibration values, indexed as filled in FromDataRow.
        /// </summary>
        private float[] _sysCalList = new float[10];
        private float _sysCal = 1.0f;
        public string DeviceID { get; set; }
        public float[] SysCalList { get { return _sysCalList; } set {_sysCalList = value; } }
        public float SysCal { get { return 1.0f; } set { _sysCal = value; } }
        public float Sensitivity { get; set; }
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Scaled points for display; when the scaled list has been dropped, this getter reloads
        /// both lists from the database first, and may still return null if nothing was found.
        /// </summary>
        public List<PointF> Values {
            get
            {
                if (this._editedValues == null)
                    this.GetValuesFromDB();
                return this._editedValues;
            }
        }
        /// <summary>
        /// Raw points, lazily reloaded like Values; the setter rebuilds both lists through
        /// setvalues.
        /// </summary>
        public List<PointF> RealValues
        {
            get {
                if (_values == null)
                    this.GetValuesFromDB();
                return _values; }
            set { setvalues(value); }
        }
        public DateTime StartTime { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public TimeSpan CountDown { get; set; }
        public string Instruktion { get; set; }
        public string Notes { get; set; }
        public bool ClientHoldingOnToSomething { get; set; }

        /// <summary>
        /// Scale from raw board units to panel units: a raw (250, -40) becomes (25, -4), and raw
        /// bounds of width 4000 give 400.
        /// </summary>
        public const float NiceFactor = 0.1f;
        private List<PointF> _values;
        private List<PointF> _editedValues;
        
        public bool PlayBeep { get; set; }

        public long ID { get; set; }
        public long ScriptID { get; set; }

        // Store also these values directly so we dont need to relocate them later
        public int ClientID { get; set; }
        public string ClientName { get; set; }
        public double ClientWeight { get; set; }
        public double ClientHeight { get; set; }

        /// <summary>
        /// With a negative ClientID, as set by fillWithExternalValues when no client is active, the
        /// raw list is checked; otherwise the scaled one. Valid means the list exists and has at
        /// least one point.
        /// </summary>
        public bool IsDataValid
        {
            get
            {
               if (ClientID < 0)
               {
                   return !(_values == null || !(_values.Count > 0));
               }
                else
                {
                    return !(_editedValues == null || !(_editedValues.Count > 0));
                }
            }
        }

        /// <summary>
        /// Guards replacing and freeing of the two point lists so they change together.
        /// </summary>
        private object __locker = new object();
        /// <summary>
        /// Serializes database reloads so concurrent lazy getters do not load twice at once.
        /// </summary>
        private object __getValuesFromDBLock = new object();

        /// <summary>
        /// While true, FreeValues does nothing and reset keeps the current points.
        /// </summary>
        private bool _isFreeingOfValuesLocked = false;
        public bool IsFreeingOfValuesLocked { get { return _isFreeingOfValuesLocked; } set { _isFreeingOfValuesLocked = value; } }

        // Enth채lt die Grenzen dir von der Messung erfasst wurden. x, y = 0, Width/Height ist die Gr첬sse.
        private Rectangle _bounds = new Rectangle();
        // Versionen die auf das Panel angepasst sind.
        public Rectangle Bounds { 
            get { return new Rectangle((int)(_bounds.X * NiceFactor), (int)(_bounds.Y * NiceFactor), 
                                       (int)(_bounds.Width * NiceFactor), (int)(_bounds.Height * NiceFactor)); 
            } 
            set { _bounds = value; }
        }
        public Rectangle RealBounds
        {
            get
            {
                return _bounds;
            }
            set { _bounds = value; }
        }

        public InputDataStorage InputDataStorage { get; set; }
        public InputDataModuleView.ViewProperties InputDataViewProperties { get; set; }
        /// <summary>
        /// Starts with empty point lists, a 15 second duration, a 5 second countdown, the current
        /// time and the localized no-type label.
        /// </summary>
        public ReadingSession()
        {
            Duration = TimeSpan.FromSeconds(15);
            StartTime = DateTime.Now;
            PlayBeep = false;
            _values = new List<PointF>();
            _editedValues = new List<PointF>();
            CountDown = TimeSpan.FromSeconds(5);
            Type = Program.Resource.GetString("S_ReadingSession_NoType",Program.Culture);
            Notes = "";
        }
        /// <summary>
        /// Leaves the point lists null; addValue creates them on the first point, while the lazy
        /// getters would query the database by ID.
        /// </summary>
        public ReadingSession(TimeSpan duration, string type, TimeSpan countDown,string deviceID)
        {
            Duration = duration;
            CountDown = countDown;
            Type = type;
            this.DeviceID = deviceID;
            this.SysCalList = DBManager.getSystemCalibrationValues(DeviceID);
            this.SysCal = MbpDeviceManager.calcSysCal(this.SysCalList);
        }

        /// <summary>
        /// Loads DATA for this ID, replaces (0,0) points after the first with their predecessor as
        /// FromDataRow does, and installs the result through setvalues. If no row is found the
        /// lists stay as they were; on any exception the values are freed, subject to
        /// IsFreeingOfValuesLocked.
        /// </summary>
        public void GetValuesFromDB()
        {
            lock (__getValuesFromDBLock)
            {
                try
                {
                    Auxiliary.WriteLine(1, "ReadingSession.GetValuesFromDB 000");
                    DBManager dbSessions = new DBManager();
                    if (dbSessions == null)
                    {
                        Auxiliary.WriteLine(1, "ReadingSession.GetValuesFromDB 999 1");
                        return;
                    }
                    Auxiliary.WriteLine(1, string.Format("ReadingSession.GetValuesFromDB 001 dbSessions == null ? {0}, ID={1}",dbSessions == null, this.ID));
                    dbSessions.fillData(string.Format("select DATA from {0} where SESSION_ID={1}", "BB_READING_SESSION",this.ID));
                    Auxiliary.WriteLine(1, "ReadingSession.GetValuesFromDB 002");
                    if (dbSessions.Data == null || dbSessions.Data.Rows.Count == 0)
                    {
                        Auxiliary.WriteLine(1, "ReadingSession.GetValuesFromDB 999 1 : no data in db or no rows");
                        return;
                    }

                    List<PointF> pointList = new List<PointF>();
                    pointList.AddRange(BlobConverter.byteArrayToPointFArray((Byte[])dbSessions.Data.Rows[0]["DATA"]));
                    Auxiliary.WriteLine(1, "ReadingSession.GetValuesFromDB 003");
                    for (int i = 0; i < pointList.Count; i++)
                        if (pointList[i].X == 0 && pointList[i].Y == 0 && i > 0)
                        {
                            Trace.WriteLine(String.Format("{0}: Nullpoint in GetValuesFromDB in ReadingSession found", DateTime.Now));
                            pointList[i] = pointList[i - 1];
                        }
                    setvalues(pointList);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(
                        string.Format(
                              "{0}: Error trying to get Session Data\r\n\t{1}\r\n\tSession ID:{2}\r\n\t{3}",
                              DateTime.Now, ex.Message, ID, ex.StackTrace));
                    this.FreeValues();
                }
            }
        }

        public void Dispose()
        {
            FreeValues();
        }

        /// <summary>
        /// Lists are cleared before being dropped, so any caller still holding a list returned by
        /// Values or RealValues sees it empty.
        /// </summary>
        public void FreeValues()
        {
            if (IsFreeingOfValuesLocked)
                return;
            lock (__locker)
            {
                if (this._values != null)
                {
                    _values.Clear();
                    _values = null;
                }
                if (this._editedValues != null)
                {
                    this._editedValues.Clear();
                    _editedValues = null;
                }
            }
        }

        /// <summary>
        /// Raw points are copied into a new list and a scaled copy is built beside it, so later
        /// changes to the caller's list do not reach this session. A null argument frees both
        /// lists; FreeValues locks __locker again on the same thread, which Monitor allows without
        /// blocking.
        /// </summary>
        private void setvalues(List<PointF> points)
        {
            lock (__locker)
            {
                if (points == null)
                {
                    FreeValues();
                    return;
                }
                _values = new List<PointF>(points.Count);
                _values.AddRange(points);
                _editedValues = new List<PointF>(_values.Count);
                foreach (PointF pF in _values)
                {
                    _editedValues.Add(new PointF(pF.X * NiceFactor, pF.Y * NiceFactor));
                }
            }
        }

        /// <summary>
        /// Notes and start time are always reset, even when point freeing is locked.
        /// </summary>
        public void reset()
        {
            if (!_isFreeingOfValuesLocked)
            {
                _values = new List<PointF>();
                _editedValues = new List<PointF>();
            }
            Notes = "";
            updateStartTime();
        }

        /// <summary>
        /// Appends to both lists at once, scaling the display copy, so index i refers to the same
        /// sample in each; missing lists are created first.
        /// </summary>
        public void addValue(PointF val)
        {
            if (_values == null || _editedValues == null)
            {
                _values = new List<PointF>();
                _editedValues = new List<PointF>();
            }
            _values.Add(val);
            _editedValues.Add(new PointF(val.X * NiceFactor, val.Y * NiceFactor));
        }

        public void updateStartTime()
        {
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Each recognized key takes the text after the first '=' in the line. For the duration,
        /// countdown and signal keys, text that does not parse raises an exception to the caller.
        /// </summary>
        public void readLineFromScriptFile(string line)
        {
            if (line.Contains(")messtyp="))
            {
                int a = line.IndexOf('=');
                int result;
                if (int.TryParse(line.Substring(a + 1).Normalize(), out result))
                {
                    // Codes 185 to 188 are mapped onto 0 to 3 before lookup; any other number is
                    // passed to getTypeString unchanged, and non-numeric text is kept as the type
                    // name.
                    if (result == 185)
                        result = 0;
                    else if (result == 186)
                        result = 1;
                    else if (result == 187)
                        result = 2;
                    else if (result == 188)
                        result = 3;
                    Type = ReadModule.getTypeString(result);
                }
                else
                    Type = line.Substring(a + 1).Normalize();
            }
            else if (line.Contains(")messdauer="))
            {
                int a = line.IndexOf('=');
                // Seconds are parsed with the invariant culture, so "12.5" gives 12.5 seconds
                // regardless of system locale.
                Duration = TimeSpan.FromSeconds(double.Parse(line.Substring(a + 1), System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (line.Contains(")selbststart="))
            {
                int a = line.IndexOf('=');
                CountDown = TimeSpan.FromSeconds(double.Parse(line.Substring(a + 1), System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (line.Contains(")signalton="))
            {
                int a = line.IndexOf('=');
                // Any nonzero value turns the signal on.
                PlayBeep = (short.Parse(line.Substring(a + 1)) != 0);
            }
            else if (line.Contains(")instruktion="))
            {
                int a = line.IndexOf('=');
                Instruktion = line.Substring(a + 1).Normalize();
            }
        }

        /// <summary>
        /// With no active client, the ID becomes -1, the name empty and weight and height 0. Board
        /// bounds go through the Bounds setter and are stored unscaled.
        /// </summary>
        internal void fillWithExternalValues()
        {
            ClientID = Program.MainWnd.ActiveClient != null ? Program.MainWnd.ActiveClient.ID : -1;
            ClientName = Program.MainWnd.ActiveClient != null ? Program.MainWnd.ActiveClient.FirstName + " " + Program.MainWnd.ActiveClient.LastName :"";
            ClientWeight = Program.MainWnd.ActiveClient != null ? Program.MainWnd.ActiveClient.Weight : 0;
            ClientHeight = Program.MainWnd.ActiveClient != null ? Program.MainWnd.ActiveClient.Height : 0;
            Bounds = Program.MainWnd.BalanceBoard.HardwareBounds;
            DeviceID = Program.MainWnd.BalanceBoard.DeviceID;
            SysCalList = Program.MainWnd.BalanceBoard.SysCalList;
            SysCal = Program.MainWnd.BalanceBoard.SysCal;
        }
    }
}
