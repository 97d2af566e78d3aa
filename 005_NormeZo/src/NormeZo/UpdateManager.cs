/*
 * Coordinates program updates with an external update client through a shared version.ini file in
 * the folder given to initialize. initialize loads and rewrites that file and clears leftover
 * extract and download files when no newer version is recorded. It then starts the client and arms
 * a one-second timer. On each tick, run rereads the file and moves _state from 1 (waiting for the
 * client's downloading answer) to 2 (waiting for a newer CurrentVersion) or back to 0. When a
 * newer version appears, ask_install offers to close the program and start the patch; finish
 * records that the program no longer runs. All state is static and shared between the caller's
 * thread and the timer's thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace NormeZo {
    public static class UpdateManager {
        /// <summary>
        /// Ticks every 1000 ms once started; its handler run is attached only during the first
        /// completed initialize.
        /// </summary>
        static System.Timers.Timer _timer = new System.Timers.Timer ( 1000 );

        /// <summary>
        /// loadIni replaces this table whole and saveIni writes it back.
        /// </summary>
        static Dictionary<string, string> _ini;       // das gesamte version.ini im arbeitsspeicher
        static string _installedVersion = Program.Version; // Versionsnummer der dll

        /// <summary>
        /// finish uses this to tell whether initialize ever got past loading the file.
        /// </summary>
        static bool _doItOnce = true; // nach erstem initialize() false
        /// <summary>
        /// 0 = idle, 1 = client started and waiting for its downloading answer, 2 = download
        /// running.
        /// </summary>
        static int _state = 0;
        static string _path = "";
        static string _programID = "";      // für TrueUpdate

        public static void initialize ( string trueUpdatePath, string programID ) {
            // ein eventueller debug-Zusatz wird aus der Versionsnummer entfernt
            var tmp = _installedVersion.Split ( '.' );
            // Needs at least three dot-separated parts: "1.2.3 debug" has "3 debug" as its third
            // part and becomes "1.2.3".
            if (tmp[2].Contains("debug")) {
                var tmp2 = tmp[2].Split (' ');
                tmp[2] = tmp2[0];
            }
            _installedVersion = tmp[0]+"."+tmp[1]+"."+tmp[2];
            _path = trueUpdatePath;
            _programID = programID;
            Trace.WriteLine ( string.Format ( "{0}: TrueUpdate: Pfad {1}", DateTime.Now, _path ) );
            if ( _doItOnce ) {
                try {
                    // A missing folder ends this call early and leaves _doItOnce true, so a later
                    // initialize tries again. A missing file just starts from an empty table.
                    loadIni ();
                } catch (DirectoryNotFoundException) {
                    Trace.WriteLine ( string.Format ( "{0}: TrueUpdate: Pfad nicht gefunden. Beende TrueUpdate", DateTime.Now, _path ) );
                    _state = 0;
                    _timer.Stop ();          // Wenn es nicht gefunden wird, sollen wir auch keinen Versuch mehr unternehmen

                    return;
                } catch (FileNotFoundException) {
                    _ini = new Dictionary<string, string> ();
                }

                // && binds tighter than ||, so the stored version is replaced by the installed one
                // when the table is empty, or when the stored one is neither equal to nor newer
                // than the installed one. With 1.2.3 installed, a stored 1.2.0 becomes 1.2.3,
                // while a stored 1.3.0 is kept as a pending update.
                if ( _ini.Count == 0 || !_installedVersion.Equals ( _ini["CurrentVersion"] ) && !compareVersion ( _installedVersion, _ini["CurrentVersion"] ) ) {
                    _ini["CurrentVersion"] = _installedVersion;
                    _ini["Lang"] = Resource.Culture.TwoLetterISOLanguageName;
                }

                // Lang always ends up as Program.Culture's two-letter code.
                _ini["Lang"] = Program.Culture.TwoLetterISOLanguageName;


                saveIni (); // save



                // Leftover extract and download files are deleted only when no newer version is
                // recorded; a pending update keeps them.
                if ( _installedVersion.Equals ( _ini["CurrentVersion"] ) ) {
                    // falls previous update nur download gezogen hat, aber nicht ausgeführt wurde, sollen die extracted und downloaded files gelöscht werden
                    System.IO.DirectoryInfo dirInfo = new DirectoryInfo ( _path + "\\extract" );
                    // Files are deleted one by one, and any error, such as a missing folder, ends
                    // that folder's cleanup silently.
                    try {
                        foreach ( System.IO.FileInfo fi in dirInfo.GetFiles() ) {
                            fi.Delete ();
                        }
                    } catch {
                    }
                    dirInfo = new DirectoryInfo ( _path + "\\download" );
                    try {
                        foreach ( System.IO.FileInfo fi in dirInfo.GetFiles() ) {
                            fi.Delete ();
                        }
                    } catch {
                    }
                }

                // Attached only inside the _doItOnce block, so repeated initialize calls don't
                // stack handlers.
                _timer.Elapsed += new System.Timers.ElapsedEventHandler ( run );
                _doItOnce = false;
            }


            if ( _state == 0 ) {

                // A newer CurrentVersion already in the file means an earlier download finished,
                // so install is offered without starting the client again.
                if ( compareVersion ( _installedVersion, _ini["CurrentVersion"] ) ) {
                    Trace.WriteLine ( string.Format ( "{0}: TrueUpdate: ein neuer Download war schon fertig.", DateTime.Now ) );
                    _timer.Stop ();
                    ask_install ();
                    return;
                }

                _ini["ProgramRuns"] = "true";
                // Set to "unknown" so run can tell when the file later holds yes, no or
                // impossible.
                _ini["downloading"] = "unknown";
                saveIni ();


                // starte TrueUpdateClient.exe
                try {
                    // Either the starter service launches the client or it is started directly;
                    // _path must end with a directory separator for this path to form. A failed
                    // start is only traced: _state still becomes 1 and the timer polls anyway.
                    if ( Helper.NormefenStarterServiceCommunicator.DoStartWithNormefenStarterService ) {
                        Helper.NormefenStarterServiceCommunicator.send ( _path + "TrueUpdateClient.exe", "", "" );
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate-Startbefehl wurde an StarterService übergeben.", DateTime.Now ) );
                    } else {
                        Process.Start ( _path + "TrueUpdateClient.exe" );
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate.exe erfolgreich gestartet.", DateTime.Now ) );
                    }
                } catch ( Exception ex ) {
                    Trace.WriteLine ( string.Format ( "{0}: TrueUpdate.exe konnte nicht gestartet werden: " + ex.ToString (), DateTime.Now ) );
                }

                _state = 1;
                _timer.Start ();
            }
        }



        private static void run ( object source, System.Timers.ElapsedEventArgs e ) {
            // Rereads the whole file on each tick, so values written between ticks are picked up.
            loadIni ();
            switch ( _state ) {
                case 1:
                    // State 1: "yes" moves on to waiting for the download; "no" and "impossible"
                    // stop polling; any other value, such as the initial "unknown", keeps polling.
                    if ( _ini["downloading"].Equals ( "yes" ) ) {
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate hat download gestartet!", DateTime.Now ) );
                        _state = 2;
                        return;
                    } else if ( _ini["downloading"].Equals ( "no" ) ) {
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate sagt: Die Software ist auf dem neuesten Stand.", DateTime.Now ) );
                        _state = 0;
                        _timer.Stop ();
                        return;

                    } else if ( _ini["downloading"].Equals ( "impossible" ) ) {
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate sagt: Keine Internetverbindung!", DateTime.Now ) );
                        _state = 0;
                        _timer.Stop ();
                        return;

                    }
                    break;
                case 2:
                    // State 2 ends once the file records a CurrentVersion newer than the installed
                    // one; install is then offered from this timer thread.
                    if ( compareVersion ( _installedVersion, _ini["CurrentVersion"] ) ) {
                        Trace.WriteLine ( string.Format ( "{0}: TrueUpdate sagt: Download fertig!", DateTime.Now ) );
                        _state = 0;
                        _timer.Stop ();
                        ask_install ();
                    }
                    break;
                default:

                    break;
            }
        }


        public static void finish () {
            // Skipped when initialize never finished its first setup, since the table and handler
            // would not be in place.
            if ( !_doItOnce ) {
                // rufe es nur auf, wenn man auch initialisiert wurde
                _ini["ProgramRuns"] = "false";
                saveIni ();
                _timer.Close();        // stoppt timer, if not null
            }
        }




        public static void ask_install () {
            // On Yes the main window is closed first, with errors ignored, and only then is the
            // patch started; a failed start shows the install error text.
            if ( MessageBox.Show ( Resource.S_Update_InstallQuestion, Resource.S_UpdateCaption, MessageBoxButtons.YesNo ) == DialogResult.Yes ) {
                try {
                    Program.MainWnd.MyClose ( "UpdateManager", new FormClosedEventArgs ( CloseReason.UserClosing ) );
                } catch ( Exception ) {
                }

                try {
                    Process.Start ( getUpdateExecutableFileName () );
                } catch ( Exception ) {
                    MessageBox.Show ( Resource.S_Update_InstallError, Resource.S_UpdateCaption, MessageBoxButtons.YesNo );
                }
            }
        }

        public static void saveIni () {
            // überschreibe original und speichere alles in ordner
            using ( StreamWriter sw = new StreamWriter ( _path + "version.ini", false ) ) {
                sw.WriteLine ( "[VersionInfo]" );
                foreach ( var e in _ini ) {
                    sw.WriteLine ( e.Key + "=" + e.Value );
                }
                sw.WriteLine ( "[VersionInfo]" );
            }
        }

        public static void loadIni () {
            // The table is replaced before opening the file, so a missing file leaves it empty and
            // the exception goes to the caller.
            _ini = new Dictionary<string, string> ();

            // überliest die erste Zeile
            using ( var sr = new StreamReader ( _path + "version.ini" ) ) {
                string line = "";
                while ( line != null ) {
                    line = sr.ReadLine ();
                    if ( line != null && line.Contains ( "=" ) ) {
                        try {
                            // Only the first two '='-separated pieces are used, so a value
                            // containing '=' is cut short. A repeated key makes Add throw; the
                            // line is traced and the first value kept.
                            string[] tmp = line.Split ( '=' );
                            _ini.Add ( tmp[0], tmp[1] );
                        } catch (Exception e) {
                            Trace.WriteLine ( string.Format ( "{0}: UpdateManager.loadIni: line={1}", DateTime.Now, line ) );
                            Trace.WriteLine ( e.Message );
                            Trace.WriteLine ( "---" );
                            Trace.WriteLine ( e.StackTrace );
                            Trace.WriteLine ( "---" );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vergleicht zwei Versionsnummern
        /// </summary>
        /// <param name="alt">alte versionsnummer</param>
        /// <param name="neu">neue versionsnummer</param>
        /// <returns>true falls neue größer als alt</returns>
        public static bool compareVersion ( string alt, string neu ) {
            // Returns true only if neu is strictly newer. Both strings are split at "." and
            // "debug" and compared numerically up to the shorter length. "1.0.0" vs "1.3.5" is
            // decided at the second part, 3 > 0, giving true; "1.2" vs "1.2.1" matches on both
            // compared parts, giving false. Any non-numeric part also gives false.
            if ( alt.Equals ( neu ) ) {
                return false;
            } else {
                string[] delimiter = { ".", "debug" };
                var anumbers = alt.Split ( delimiter, StringSplitOptions.None );
                var nnumbers = neu.Split ( delimiter, StringSplitOptions.None );
                int cnt = Math.Min ( anumbers.Length, nnumbers.Length );
                try {
                    // für Vergleich von Versionsnummern ala 1.0.0 und 1.3.5
                    for ( int i = 0; i < cnt; ++i ) {
                        if ( Convert.ToInt32 ( nnumbers[i] ) < Convert.ToInt32 ( anumbers[i] ) ) {
                            return false;
                        } else if ( Convert.ToInt32 ( nnumbers[i] ) > Convert.ToInt32 ( anumbers[i] ) ) {
                            return true;
                        }
                    }
                } catch (Exception) {
                    return false;
                }
            }
            return false;
        }

        public static string getUpdateExecutableFileName () {
            // Uses the ExtractFolder entry when set; otherwise the patch is looked for in a setup
            // folder for _programID under the common application data path.
            if ( !string.IsNullOrEmpty ( _ini["ExtractFolder"] ) ) {
                return _ini["ExtractFolder"] + "\\" + _ini["PatchName"];

            } else {

                string commonAppData = Application.CommonAppDataPath;
                return commonAppData + @"\NormeFen\Setups\" + _programID + @"\" + _ini["PatchName"];
            }

        }

    }

}
