/*
 * Main enables visual styles, runs Initialize, builds the main window and runs its message loop,
 * then saves the settings once the loop ends. Initialize sets up everything the window relies on:
 * the trace log in the common folder, the resource culture, the licence manager and the
 * diagnostic-manager connector. UnitSystem is shared state that decides every unit string and
 * conversion here. The clientsDb_ methods share one ClientsDb instance that clientsDb_Initialize
 * creates. Until that call, they return early, report false or link nothing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using NormeZo.ExternConnectors;
using NormeZo.License;
using NormeZo.Properties;

namespace NormeZo
{
    /// <summary>
    /// Start of the program and the values every module shares: main window, strings, culture,
    /// licence, version, units and the shared client database.
    /// </summary>
    public static class Program
    {
        public enum UnitSystemType { Metric, Anglo }

        public const string Version = "5.0.0";
        public const string ShortVersion = "5.0";
        public const string AppName = "EvdeTia Pro";

        public static MainWindow MainWnd;
        public static ResourceManager Resource = global::NormeZo.Resource.ResourceManager;
        /// <summary>The strings and the reading scripts (data\scripts\en) are English.</summary>
        public static CultureInfo Culture = CultureInfo.GetCultureInfo("en");
        /// <summary>
        /// Assigned in Initialize, so it is null until Initialize has run.
        /// </summary>
        public static LicenseManager License;
        public static ConnectorToDiagnosticManager ConnectorToDiagnosticManager;

        /// <summary>Folder for the trace log and exports; ends with a separator.</summary>
        public static readonly string CommonAppFolderPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Normefen", AppName) + Path.DirectorySeparatorChar;

        public static Font StandardFont = SystemFonts.DefaultFont;
        /// <summary>
        /// Read once from the settings when the class is first used; later changes to the setting
        /// do not update it.
        /// </summary>
        public static bool UseStableSampleRate = Settings.Default.UseStableSampleRate;
        public static bool DoCalcGamePositions = true;
        public static bool makeLogoAvaiable = true;
        public static bool IsNetworkServerInstalled = false;
        public static bool IsNetworkClientInstalled = false;
        public static bool IsNetworkInstalled => IsNetworkServerInstalled || IsNetworkClientInstalled;

        public static UnitSystemType UnitSystem = UnitSystemType.Metric;
        public static bool ShowUnits = true;

        private static bool Anglo => UnitSystem == UnitSystemType.Anglo;
        public static string LengthUnit => Anglo ? "in" : "mm";
        public static string WeightUnit => Anglo ? "lb" : "kg";
        public static string HeightUnit => Anglo ? "in" : "cm";
        public static string AreaUnit => Anglo ? "in²" : "cm²";
        public static string VelocityUnit => Anglo ? "in/s" : "cm/s";

        /// <summary>
        /// Size of an inch in millimetres; the length, height, speed and area conversions all scale
        /// by it.
        /// </summary>
        private const double MillimeterPerInch = 25.4;
        private const double PoundPerKilogramm = 2.20462;

        /// <summary>Millimetres to the display length unit.</summary>
        public static double ConvertMillimeter(double value) => Anglo ? value / MillimeterPerInch : value;

        /// <summary>Kilogramms to the display weight unit, and back.</summary>
        public static double ConvertKilogramm(double value) => Anglo ? value * PoundPerKilogramm : value;
        /// <summary>
        /// Inverse of ConvertKilogramm, so a round trip returns the value up to rounding: 10 kg
        /// gives 22.0462 lb, and 22.0462 lb gives back 10 kg.
        /// </summary>
        public static double ReconvertKilogramm(double value) => Anglo ? value / PoundPerKilogramm : value;

        /// <summary>Centimetres to the display height unit, and back.</summary>
        public static double ConvertHeight(double value) => Anglo ? value * 10 / MillimeterPerInch : value;
        /// <summary>
        /// Inverse of ConvertHeight, from inches back to centimetres: 70 in * 25.4 / 10 = 177.8 cm.
        /// </summary>
        public static double ReconvertHeight(double value) => Anglo ? value * MillimeterPerInch / 10 : value;

        /// <summary>
        /// Centimetres go to millimetres (*10) before dividing by 25.4: 100 cm/s gives 1000 / 25.4
        /// ≈ 39.37 in/s.
        /// </summary>
        public static double ConvertCentimeterPerSec2InchPerSec(double value) => Anglo ? value * 10 / MillimeterPerInch : value;
        /// <summary>
        /// One cm² is 100 mm² and one in² is 25.4² = 645.16 mm², so 1 cm² gives about 0.155 in².
        /// </summary>
        public static double ConvertSquareCentimeter2SquareInch(double value) => Anglo ? value * 100 / (MillimeterPerInch * MillimeterPerInch) : value;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Initialize(args);
            MainWnd = new MainWindow();
            Application.Run(MainWnd);
            // Runs only after Application.Run returns, that is, after the main window has closed.
            Settings.Default.Save();
        }

        /// <summary>
        /// What the main window expects before it is built: trace log, strings, licence and the
        /// diagnostic-manager connector.
        /// </summary>
        public static void Initialize(string[] args)
        {
            // Must come before the listener opens tracelog.txt inside this folder; it does nothing
            // if the folder already exists.
            Directory.CreateDirectory(CommonAppFolderPath);
            Trace.Listeners.Add(new TextWriterTraceListener(CommonAppFolderPath + "tracelog.txt"));
            // Each trace line is written out at once instead of waiting for a flush or close.
            Trace.AutoFlush = true;
            Trace.WriteLine(string.Format("{0}: {1} {2} started", DateTime.Now, AppName, Version));

            // Resource lookups then use the English strings whatever the system's UI culture is.
            global::NormeZo.Resource.Culture = Culture;

            // The key ends with ShortVersion, so each short version reads its own licence values.
            string registryPath = @"SOFTWARE\Normefen\EvdeTia Pro\" + ShortVersion;
            License = new LicenseManager(AppName, ShortVersion, ClientsDb.ProgramId, AppName, Odoo.OdooConnector.SubscriptionType.EvdeTiaPro);
            License.initialize(registryPath, "", "");

            // The diagnostic manager starts the program with its handshake directory.
            ConnectorToDiagnosticManager = new ConnectorToDiagnosticManager();
            // Only the first argument is considered. With no arguments, or when it is not an
            // existing directory, the connector stays unconnected.
            if (args.Length > 0 && Directory.Exists(args[0]))
            {
                ConnectorToDiagnosticManager.HandshakeDirectory = args[0];
                ConnectorToDiagnosticManager.IsConnected = true;
            }
        }

        #region shared client database

        private static ClientsDb _clientsDb;

        /// <summary>
        /// Replaces any earlier instance. The other clientsDb_ methods depend on this call having
        /// been made.
        /// </summary>
        public static void clientsDb_Initialize()
        {
            _clientsDb = new ClientsDb();
            _clientsDb.connectToDatabase();
        }

        /// <summary>Asks once which clients to exchange with the shared client database.</summary>
        public static void clientsDb_FirstContact()
        {
            // The flag is cleared only after the dialog has run, so an unreachable database leaves
            // the question pending for a later start.
            if (!clientsDb_IsExchangePossible() || !Settings.Default.ClientsDb_ShouldContact)
                return;
            using (UserChoiceClientDbWindow window = new UserChoiceClientDbWindow(true))
            {
                window.ShowDialog();
                // Every client is synchronised when the user chose to export old clients, or when
                // automatic import is on; the import itself depends only on that setting.
                if (window.doExportOldClients() || Settings.Default.ClientsDb_AutomaticImport)
                    _clientsDb.synchronizeWithAllClientsDatabase(ClientsDb.SynchronizationMode.UseAllClients, Settings.Default.ClientsDb_AutomaticImport);
            }
            // Saved at once rather than at exit, so the dialog is not shown again.
            Settings.Default.ClientsDb_ShouldContact = false;
            Settings.Default.Save();
        }

        public static void clientsDb_Synchronize(bool doImport)
        {
            if (_clientsDb == null || !(Settings.Default.ClientsDb_AutomaticExport || Settings.Default.ClientsDb_AutomaticImport))
                return;
            // Importing needs both the caller's request and the automatic-import setting;
            // otherwise the import flag is false.
            _clientsDb.synchronizeWithAllClientsDatabase(ClientsDb.SynchronizationMode.UseOnlyUsableAndNewerClients,
                doImport && Settings.Default.ClientsDb_AutomaticImport);
        }

        /// <summary>Writes the client row to the shared database and keeps the id it got there.</summary>
        public static void clientsDb_UpdateDb(ref System.Data.DataRow row)
        {
            if (row == null)
                return;
            // A new row gets -1 (not linked) when it is not exported, as the column's default.
            int id = _clientsDb == null ? -1 : _clientsDb.updateDb(row);
            // An existing link is kept. For example, a row with DBPISID 42 and no database gets id
            // -1 and stays 42, while a new row whose column is DBNull gets -1.
            if (id != -1 || row["DBPISID"] is DBNull)
                row["DBPISID"] = id;
        }

        public static void clientsDb_DeleteClient(int dbPisClientID)
        {
            // -1 marks a client that is not linked, so there is nothing to delete.
            if (dbPisClientID != -1 && _clientsDb != null)
                _clientsDb.deleteClientFromDb(dbPisClientID);
        }

        public static bool clientsDb_IsExchangePossible()
        {
            // The null check comes first, so the connection methods are never called on a missing
            // instance.
            return _clientsDb != null && _clientsDb.isDbConnected() && _clientsDb.isExchangePossible();
        }

        #endregion
    }
}
