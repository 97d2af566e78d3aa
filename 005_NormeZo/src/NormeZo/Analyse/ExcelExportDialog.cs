/*
 * Exports the data of the clients checked in a tree view into a new Excel workbook through COM
 * interop, with the work done on a BackgroundWorker thread. The Start button runs the worker,
 * whose DoWork calls collectDataAndExport. That method counts rows per client, starts a hidden
 * Excel and, for each sheet, fills a DataMatrix through a header builder and a per-client row
 * builder; exportSheet then trims the matrix and exportToExcel writes it in one range assignment,
 * adding charts next to weight-calibration blocks. Progress reaches the UI through the shared
 * fields _progressPercentage and _progressReportMessage, which the ProgressChanged handler reads.
 * When the worker ends, the Completed handler on the UI thread offers a save dialog, saves or
 * leaves the workbook, and quits Excel; the excelApp and workbook fields carry the COM objects
 * from the worker thread to that handler.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Excel.Application;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;

namespace NormeZo.Analyse
{
    public partial class ExcelExportDialog : Form
    {
        private Button _buttonStart;
        /// <summary>
        /// Status text for the progress label. The worker thread assigns it before each
        /// ReportProgress call, and the ProgressChanged handler copies it on the UI thread; the
        /// Completed handler overwrites it with the final message. The handler reads the field when
        /// it runs, so it can show a text that is newer than the call that raised the event.
        /// </summary>
        private string _progressReportMessage = "";
        /// <summary>
        /// Tree whose checked client nodes decide what is exported; it is read in
        /// collectDataAndExport, which runs on the worker thread.
        /// </summary>
        private DBTreeView _treeView;
        private IContainer components;
        /// <summary>
        /// Runs collectDataAndExport off the UI thread; its three events are attached in the
        /// constructor, not in InitializeComponent.
        /// </summary>
        private BackgroundWorker _backgroundWorker1;
        private ProgressBar _progressBar1;
        private Label _msgText;
        private Button _buttonClose;
        /// <summary>
        /// Slots 1 to 22 are filled in the constructor, while slot 0 and slots 23 to 29 stay 0.0.
        /// The arrays in the lookup table of createExcelWeightCalibrationRows are lists of slot
        /// numbers into this array, ranging from 1 to 22, so every lookup hits a filled slot.
        /// </summary>
        private double[] _weightTable = new double[30];
        /// <summary>
        /// Percentage sent to the progress bar. collectDataAndExport resets it to 0 at the start
        /// and sets it to 100 at the end, forEachClient sets it to clientIndex * 100 / clientCount
        /// before each client, and the Completed handler puts the final value into its message.
        /// </summary>
        private int _progressPercentage;
        /// <summary>
        /// Number of checked client nodes and the index of the client being written; forEachClient
        /// drives _ixClient, and the row builders show _ixClient + 1 of _nbClients in their
        /// progress text.
        /// </summary>
        private int _nbClients;
        private int _ixClient;
        /// <summary>
        /// Excel workbook and application, created on the worker thread in collectDataAndExport and
        /// finished on the UI thread in backgroundWorker1_Completed, which saves the workbook and
        /// clears excelApp after quitting.
        /// </summary>
        private Workbook workbook;
        private Application excelApp;

        /// <summary>
        /// Builds the controls, fills the weight slots, replaces the designer texts with resource
        /// strings and attaches the worker events. The tree reference is only stored here; nothing
        /// is read from it until an export starts.
        /// </summary>
        public ExcelExportDialog(DBTreeView treeView)
        {
            InitializeComponent();
            // Slot numbers match the numbers listed in the lookup arrays, so a 13 in such an array
            // adds slot 13, which is 5135.0.
            _weightTable[1] = 2655.0;
            _weightTable[2] = 2650.0;
            _weightTable[3] = 2650.0;
            _weightTable[4] = 2650.0;
            _weightTable[5] = 2655.0;
            _weightTable[6] = 2660.0;
            _weightTable[7] = 2660.0;
            _weightTable[8] = 2660.0;
            _weightTable[9] = 2660.0;
            _weightTable[10] = 2660.0;
            _weightTable[11] = 2660.0;
            _weightTable[12] = 2660.0;
            _weightTable[13] = 5135.0;
            _weightTable[14] = 5125.0;
            _weightTable[15] = 10335.0;
            _weightTable[16] = 10385.0;
            _weightTable[17] = 10390.0;
            _weightTable[18] = 10415.0;
            _weightTable[19] = 10455.0;
            _weightTable[20] = 10500.0;
            _weightTable[21] = 10500.0;
            _weightTable[22] = 10500.0;
            // These resource texts replace the literal texts set in InitializeComponent, which
            // runs first.
            _buttonClose.Text = Resource.S_ExcelExport_Close;
            _buttonStart.Text = Resource.S_ExcelExport_Start;
            _msgText.Text = Resource.S_ExcelExport_NotStarted;
            _msgText.Width = Width - 20;
            Text = Resource.S_ExcelExport_Header;
            // The handlers are attached once per dialog instance; attaching them a second time
            // would run each export twice per start.
            _backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            _backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
            _backgroundWorker1.RunWorkerCompleted += backgroundWorker1_Completed;
            // Kept for collectDataAndExport, which walks its Nodes collection from the worker
            // thread.
            _treeView = treeView;
        }

        /// <summary>
        /// Starts one export run. The IsBusy check ignores clicks while a run is in progress, and
        /// Close stays disabled until backgroundWorker1_Completed enables it again.
        /// </summary>
        private void _startButton_Click(object sender, EventArgs e)
        {
            if (_backgroundWorker1.IsBusy) return;
            _buttonClose.Enabled = false;
            // Must be set before RunWorkerAsync, because BackgroundWorker.ReportProgress throws
            // InvalidOperationException when WorkerReportsProgress is false, and the row builders
            // call it for each client, session and script.
            _backgroundWorker1.WorkerReportsProgress = true;
            // Raises DoWork on a thread-pool thread and returns at once, so the dialog keeps
            // handling messages while the export runs.
            _backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Worker-thread entry point with a fixed choice of sheets: client master data, single
        /// sessions, both script sheets and weight calibrations. An exception thrown anywhere below
        /// is caught by the BackgroundWorker and arrives in backgroundWorker1_Completed as e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            var saveScripts = true;
            var saveSessions = true;
            var saveClients = true;
            var glueTogether = false;
            // Selects the script column layout. A value of 1 groups the columns by metric, with
            // one column per session (all durations, then all point counts, and so on). A value of
            // 2 places all metrics of session 1 first, then those of session 2.
            var loopType = 1;
            // The fifth argument, true, is saveWeightCalibration.
            collectDataAndExport(saveScripts, saveSessions, saveClients, glueTogether, true, loopType);
        }

        private void backgroundWorker1_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs on the UI thread after DoWork ends, also after an exception in DoWork. The
            // worker's error is shown and the workbook is then not offered for saving.
            _progressReportMessage = string.Format(Resource.S_ExcelExport_MsgCompleted, _progressPercentage);
            // e.Error is set when DoWork threw, and its message replaces the completion text; that
            // text is built from the percentage the worker last set, which is 100 after a full
            // run.
            _msgText.Text = e.Error != null ? e.Error.Message : _progressReportMessage;
            // excelApp is still null when no client node was checked or when the worker failed
            // before starting Excel; in that case there is no workbook to save and no Excel
            // instance to quit.
            if (excelApp == null) return;

            try
            {
                DateTime current = System.DateTime.Now;
                // Convert excel version-number to file-extension
                string[] version = excelApp.Version.Split('.');
                // Excel reports its version as text such as "16.0". The part before the first dot
                // is parsed with the en-US culture, so "16" gives 16 and the "xlsx" extension,
                // while "11.0" gives 11 and "xls".
                String ext = (Convert.ToInt32(version[0], CultureInfo.GetCultureInfo("en-US")) >= 12 ? @"xlsx" : @"xls");
                // Default file name: a fixed prefix, the current year, then month, day, hour,
                // minute and second, each padded to two digits by {n:00}, followed by the
                // extension chosen above. Dashes separate the date parts and an underscore
                // separates date from time.
                String fileName = string.Format(@"EvdeTia Pro Export-{0}-{1:00}-{2:00}_{3:00}-{4:00}-{5:00}.{6}",
                    current.Year, current.Month, current.Day,
                    current.Hour, current.Minute, current.Second,
                    ext);

                // The last export folder is kept in the application settings; when that setting is
                // null or empty, the desktop is suggested instead.
                string initialDir = null;
                if (Properties.Settings.Default.ExcelExportDirectory != null && Properties.Settings.Default.ExcelExportDirectory.Length > 0)
                    initialDir = Properties.Settings.Default.ExcelExportDirectory;
                else
                    initialDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // OverwritePrompt is false, so this dialog asks no question when an existing file
                // is chosen. CheckFileExists is false so a new name is accepted, while
                // CheckPathExists requires the folder to exist. RestoreDirectory puts the
                // process's current directory back after the dialog closes.
                SaveFileDialog sfd = new SaveFileDialog
                {
                    RestoreDirectory = true,
                    AddExtension = true,
                    AutoUpgradeEnabled = true,
                    CheckFileExists = false,
                    CheckPathExists = true,
                    OverwritePrompt = false,
                    InitialDirectory = initialDir,
                    FileName = fileName,
                };
                // The dialog is offered only after a run without error. If the run failed or the
                // user cancels, the workbook is not saved, and Excel is still quit in the finally
                // block.
                if (e.Error == null && sfd.ShowDialog() == DialogResult.OK)
                {
                    // SaveChanges set to true with a file name saves the workbook under the chosen
                    // path and closes it in one call.
                    workbook.Close(true, sfd.FileName, Type.Missing);
                    // Stores the chosen folder so the next export suggests it; Save writes the
                    // settings to the user's settings store.
                    Properties.Settings.Default.ExcelExportDirectory = Path.GetDirectoryName(sfd.FileName);
                    Properties.Settings.Default.Save();
                    // Cleared because the workbook has been closed; the field no longer refers to
                    // a usable object.
                    workbook = null;
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the save are shown to the user; the finally block
                // still quits Excel afterwards.
                NotifyForm.Show(ex.Message);
            }
            finally
            {
                // Runs after a save, a cancel or an error. Errors while quitting are written to
                // the trace output instead of being shown, and excelApp is cleared in both
                // branches, so no later code reaches the old instance.
                if (excelApp != null)
                    try
                    {
                        excelApp.Application.Quit();
                        excelApp.Quit();
                        excelApp = null;
                    }
                    catch (Exception ex)
                    {
                        excelApp = null;
                        Trace.WriteLine(string.Format("{0}: ExcelExportDialog.backgroundWorker1_Completed 900 : Exception:\n{1}\n{2}", System.DateTime.Now, ex.Message, ex.StackTrace));
                    }
            }
            // Re-enables the Close button that _startButton_Click disabled.
            _buttonClose.Enabled = true;
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call; the bar takes the percentage carried
        /// by the event, and the label shows whatever text the worker stored last.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value must lie between Minimum and Maximum, which default to 0 and 100;
            // the values forEachClient produces stay between 0 and 99.
            _progressBar1.Value = e.ProgressPercentage;
            _msgText.Text = _progressReportMessage;
        }

        /// <summary>
        /// Stand-alone check of the interop path. It opens a visible Excel, writes a 2000 by 40
        /// block of labelled strings in one range assignment and saves the workbook to a fixed
        /// path. Errors are shown through NotifyForm, and Excel is quit in the finally block
        /// whether or not the save worked.
        /// </summary>
        public static void excelTest()
        {
            Application excelApp = null;
            try
            {
                // The Excel application of the interop stand-in.
                Type officeType = typeof(Application);
                excelApp = (Application)Activator.CreateInstance(officeType);
                // Visible and with screen updating on, unlike the hidden instance that the export
                // creates.
                excelApp.Visible = true;
                excelApp.ScreenUpdating = true;
                int n = excelApp.Workbooks.Count;

                // Workbooks.Add with Type.Missing creates a workbook from Excel's default
                // template; its active sheet receives the block.
                Workbook workbook = excelApp.Workbooks.Add(System.Type.Missing);
                // Cell [row, col] gets "X" + (col + 1) + "/Y" + (row + 1), so [0, 0] holds "X1/Y1"
                // and [1999, 39] holds "X40/Y2000".
                string[,] matrix = new string[2000, 40];
                for (int col = 0; col < 40; col++) // Columns
                    for (int row = 0; row < 2000; row++) // Rows
                        matrix[row, col] = "X" + (col + 1) + "/Y" + (row + 1);

                Microsoft.Office.Interop.Excel.Worksheet sheet = workbook.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
                Microsoft.Office.Interop.Excel.Range topLeft = sheet.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
                Microsoft.Office.Interop.Excel.Range bottomRight = sheet.Cells[2000, 40] as Microsoft.Office.Interop.Excel.Range;
                // Assigning a two-dimensional array to Range.Value writes the whole block in one
                // COM call. The range A1:AN2000 has exactly the array's 2000 rows and 40 columns.
                sheet.Range[topLeft, bottomRight].Value = matrix;

                workbook.Close(true, @"C:\exceltest.xlsx", Type.Missing);
            }
            catch (Exception ex)
            {
                NotifyForm.Show(ex.Message);
            }
            finally
            {
                // Quit runs even after an error, so the Excel instance opened above is asked to
                // close in every case.
                if (excelApp != null)
                    excelApp.Quit();
            }
        }

        /// <summary>
        /// Writes one DataMatrix as a new sheet. For blocks marked by
        /// createExcelWeightCalibrationRows, it also adds two scatter charts and a fitted formula
        /// next to each block. Matrix row i becomes sheet row i + 1 and matrix column c becomes
        /// sheet column c + 1, because Excel cells are 1-based. The chart code works through the
        /// active selection, so the order Select, AddChart2, ActiveChart must be kept.
        /// </summary>
        private void exportToExcel(ref Application excelApp, ref Workbook workbook, string sheetName, DataMatrix matrix)
        {
            // Worksheets.Add with no position inserts the sheet before the active sheet and makes
            // it active. That is why ActiveSheet on the next line is the new sheet, and why the
            // sheets end up in the reverse of the order in which collectDataAndExport exports
            // them.
            excelApp.Worksheets.Add(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            Worksheet sheet = workbook.ActiveSheet as Worksheet;
            // Excel rejects sheet names longer than 31 characters, names with characters such as :
            // / ? * [ ] and names already used in the workbook; the resulting exception ends the
            // worker and reaches the Completed handler as e.Error.
            sheet.Name = sheetName;

            // Only sets the text; it appears with the next ReportProgress call, because this
            // method does not report progress itself.
            _progressReportMessage = string.Format(@"{0}% erledigt. Nachbearbeitung von Sheet {1}.", _progressPercentage, sheetName);
            Range topLeft = sheet.Cells[1, 1] as Range;
            // Cells[NbRows, NbColumns] is the bottom-right corner; for a matrix of 13 rows and 36
            // columns that is AJ13.
            Range bottomRight = sheet.Cells[matrix.NbRows, matrix.NbColumns] as Range;
            Range xlRange = sheet.Range[topLeft, bottomRight];
            // One assignment writes the whole matrix, and the range spans exactly NbRows by
            // NbColumns cells to match the array. exportSheet has already replaced nulls and zero
            // values with empty strings.
            xlRange.Value = matrix._matrix;

            topLeft = sheet.Cells[1, 1] as Range;
            bottomRight = sheet.Cells[1, matrix.NbColumns] as Range;
            // Row 1 is the single header row (NbHeaderRows is 1); it is made bold and centred
            // across all used columns.
            Range headerRange = sheet.Range[topLeft, bottomRight];
            headerRange.Font.Bold = true;
            headerRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;

            // Column widths are fitted to the written data before any chart is laid over the
            // sheet.
            xlRange.Columns.AutoFit();
            const int sessionRange = 11; // needed for StepChart
            Shape shape;
            // Scans the matrix rows for the "Picture01" marker in column 8; only rows whose text
            // there contains it get charts.
            for (int i = 0; i < matrix.NbRows; i++)
            {
                // After deleteZeros in exportSheet no cell is null, so ToString cannot meet a null
                // here.
                if (matrix._matrix[i, 8].ToString().Contains("Picture01"))
                {
                    // Number of sessions.
                    // If there is prepared data in matrix use it (number of sessions per record!)
                    int nbRows = sessionRange;
                    // Column 9 of a marker row holds the session count as a boxed int, written by
                    // createExcelWeightCalibrationRows, and the cast needs exactly that type.
                    if ((int)matrix._matrix[i, 9] != 0) // != no tag value
                    {
                        nbRows = (int)matrix._matrix[i, 9];
                    }
                    // The marker cell is selected before the chart is added. AddChart2 receives no
                    // position arguments, and the chart is moved afterwards with IncrementLeft and
                    // IncrementTop.
                    Range nextCell = sheet.Cells[i + 1, 1] as Range;
                    nextCell.Select();
                    // Style 240 with the XY scatter-with-lines type; Select makes the new chart
                    // the application's ActiveChart, which the next line reads.
                    sheet.Shapes.AddChart2(240, XlChartType.xlXYScatterLines, Type.Missing, Type.Missing,
                                             Type.Missing, Type.Missing, Type.Missing).Select(Type.Missing);
                    // ActiveChart is the chart selected just above; without that Select it would
                    // refer to a different chart or to none.
                    Chart chart = excelApp.ActiveChart as Chart;

                    // Fixed axis limits for the first chart: x from -25 to 25, y from 0 to 80000.
                    chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).MinimumScale = -25;
                    chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).MaximumScale = 25;
                    chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary).MinimumScale = 0;
                    chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary).MaximumScale = 80000;

                    // Shapes.Item is 1-based, so Item(Count) is the shape just added; it is
                    // shifted 260 points left and 80 points up from where Excel placed it.
                    shape = sheet.Shapes.Item(sheet.Shapes.Count) as Shape;
                    shape.IncrementLeft(-260f);
                    shape.IncrementTop(-80f);

                    Series series0;
                    // NewSeries adds an empty series; its name and its x and y ranges are set from
                    // the block below.
                    series0 = chart.SeriesCollection(Type.Missing).NewSeries();
                    Range celln;
                    // Row arithmetic for a block that starts at matrix row R with n sessions: its
                    // marker is matrix row i = R + 12. So i + 1 - sessionRange - 1 = R + 1 is the
                    // sheet row of the block's first session, and i + 1 - sessionRange + n - 2 = R
                    // + n is the sheet row of its last. With R = 1 and n = 3, i is 13 and the
                    // ranges run from sheet row 2 to 4. Column 10 (J) holds the name written into
                    // matrix column 9.
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 10] as Range;
                    series0.Name = celln.Value2;
                    // X values come from column 28 (AB, matrix column 27, the BalancePointX
                    // values). The Y values below come from column 25 (Y, matrix column 24, the
                    // right-side sums) of the same rows.
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 28] as Range;
                    Range cello = sheet.Cells[i + 1 - sessionRange + nbRows - 2, 28] as Range;
                    Range celle = sheet.Range[celln, cello];
                    series0.XValues = celle;
                    // Address with the default absolute flags gives text such as "$AB$2:$AB$4",
                    // which is used later in the LINEST formula.
                    string caption0 = celle.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 25] as Range;
                    cello = sheet.Cells[i + 1 - sessionRange + nbRows - 2, 25] as Range;
                    Range celld = sheet.Range[celln, cello];
                    // XValues and Values cover the same sheet rows, so point k pairs the k-th x
                    // cell with the k-th y cell.
                    series0.Values = celld;
                    string caption1 = celld.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    // A linear trendline on the series; its intercept is then fixed to half of
                    // column 26 (Z, matrix column 25, the L+R sum) in the block's first row.
                    Trendline trend = series0.Trendlines(Type.Missing).Add(XlTrendlineType.xlLinear,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 26] as Range;
                    // Value2 of a numeric cell arrives as a double; the cell holds the L+R sum
                    // written by createExcelWeightCalibrationRows.
                    double intercept = celln.Value2;
                    // Worked example for a 3-session script with the "40-" prefix. The first block
                    // row holds session 1, whose L sum is 34365 and R sum is 7775, so Z holds
                    // 42140 and the intercept becomes 21070.
                    trend.Intercept = intercept / 2.0;

                    trend.DisplayEquation = true;
                    // Excel cannot display the R-value correctly
                    // It says "Formula to Difficult. Permissable resolution exceeded. Value is set to 1."
                    trend.DisplayRSquared = true;

                    // Column 11 (K, matrix column 10) is left empty by the calibration row builder
                    // on every block row; the first block row receives the formula here.
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 11] as Range;
                    // LINEST with FALSE as third argument fits a line through the origin, and
                    // INDEX(...,1) takes its slope. Subtracting the intercept from the Y range
                    // first therefore gives the slope of a line with that fixed intercept. The
                    // en-US culture keeps a dot in the number, giving for example
                    // =INDEX(LINEST($Y$2:$Y$4-21070,$AB$2:$AB$4,FALSE),1).
                    string formula = string.Format(new CultureInfo("en-US"),
                        @"=INDEX(LINEST({1}-{2},{0},FALSE),1)", caption0, caption1, trend.Intercept);
                    // Range.Formula takes English formula syntax with comma separators, whatever
                    // the Excel locale is.
                    celln.Formula = formula;

                    celln = sheet.Cells[i + 1 - sessionRange, 11] as Range;
                    // The intercept value itself goes into column K of the second block row, below
                    // the formula.
                    celln.Value2 = trend.Intercept;

                    // Second chart, built the same way but with x limits of -2 to 2 and later
                    // shifted 230 points right and 60 points up.
                    sheet.Shapes.AddChart2(240, XlChartType.xlXYScatterLines, Type.Missing, Type.Missing,
                                             Type.Missing, Type.Missing, Type.Missing).Select(Type.Missing);
                    chart = excelApp.ActiveChart as Chart;
                    chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).MinimumScale = -2;
                    chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary).MaximumScale = 2;
                    chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary).MinimumScale = 0;
                    chart.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary).MaximumScale = 80000;


                    shape = sheet.Shapes.Item(sheet.Shapes.Count) as Shape;
                    shape.IncrementLeft(230);
                    shape.IncrementTop(-60f);

                    // The second chart's series is named from column J of the block's first row,
                    // like the first series.
                    Series series1 = chart.SeriesCollection(Type.Missing).NewSeries();

                    celln = sheet.Cells[i + 1 - sessionRange - 1, 10] as Range;
                    series1.Name = celln.Value2;
                    // X values come from column 29 (AC, matrix column 28, BalancePointY) and Y
                    // values from column 25. Both ranges run from sheet row i + 1 - sessionRange -
                    // 1 to i - 1, which is 11 rows (R + 1 to R + 11) whatever the session count.
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 29] as Range;
                    cello = sheet.Cells[i + 1 - 2, 29] as Range;
                    var cella = sheet.Range[celln, cello];
                    series1.XValues = cella;
                    string caption2 = cella.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    celln = sheet.Cells[i + 1 - sessionRange - 1, 25] as Range;
                    cello = sheet.Cells[i + 1 - 2, 25] as Range;
                    var cellb = sheet.Range[celln, cello];
                    series1.Values = cellb;
                    chart.FullSeriesCollection(1);
                }
            }
        }

        /// <summary>
        /// Writes seven client labels into the current row, the same first seven that
        /// createExcelClientsHeader writes, and moves the cursor one row down.
        /// </summary>
        private static void createExcelGamesHeader(ref DataMatrix matrix)
        {
            matrix._matrix[matrix.IxRow, 0] = Resource.S_ExcelHeader_CustomID;
            matrix._matrix[matrix.IxRow, 1] = Resource.S_ExcelHeader_FirstName;
            matrix._matrix[matrix.IxRow, 2] = Resource.S_ExcelHeader_LastName;
            matrix._matrix[matrix.IxRow, 3] = Resource.S_ExcelHeader_Birthday;
            matrix._matrix[matrix.IxRow, 4] = Resource.S_ExcelHeader_Gender;
            matrix._matrix[matrix.IxRow, 5] = Resource.S_ExcelHeader_Height + " (" + Program.HeightUnit + ")";
            matrix._matrix[matrix.IxRow, 6] = Resource.S_ExcelHeader_Weight + " (" + Program.WeightUnit + ")";
            matrix.IxRow++;
        }

        /// <summary>
        /// Header for the single-session sheet. Its columns and both conditions must stay in step
        /// with createExcelSessionRows, which writes its values with the same running ixColumn; a
        /// label added here without a matching value there shifts every later column. At most 47
        /// columns are written: 28 unconditionally, 11 with the degree condition, 1 for the area
        /// and 7 with a full license, within the 60 the matrix is given.
        /// </summary>
        private static void createExcelSessionsHeader(ref DataMatrix matrix)
        {
            int ixColumn = 0;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_FirstName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_LastName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Birthday;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Gender;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Height + " (" + Program.HeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Weight + " (" + Program.WeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_ScriptName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Notes;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Starttime;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Duration;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NbPoints;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ReadModule_ClientHoldingOnToSomething;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Sensitivity;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Distance + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Velocity + " (" + Program.VelocityUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X" + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y" + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " (" + Program.LengthUnit + ")";
            // The degree columns need all three at once: a full license, the MW_ShowDegree setting
            // and Program.ShowUnits.
            if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
            {
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X" + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y" + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxFront + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBack + " (°)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NeuroComEquilibrium;
            }
            // The area column is written under every license.
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Area + " (" + Program.AreaUnit + ")";
            // The weight columns depend on the license alone.
            if (Program.License.IsFullLicense)
            {
                // Seven weight columns: total, left, right and difference in the weight unit, then
                // left, right and difference in percent.
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightAll + " (" + Program.WeightUnit + ")";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " (" + Program.WeightUnit + ")";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " (" + Program.WeightUnit + ")";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " (" + Program.WeightUnit + ")";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " (%)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " (%)";
                matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " (%)";
            }
            matrix.IxRow++;
        }

        /// <summary>
        /// Writes one row per stand-alone session of a client. Sessions come in SESSIONTYPE
        /// descending order, then by start time; sessions bound to a script and those with type bit
        /// 8 set are left out. For each kept session the statistics are computed and written in the
        /// column order of createExcelSessionsHeader.
        /// </summary>
        private void createExcelSessionRows(Client client, ref DBManager dbi, ref DBManager dbci, ref DataMatrix matrix)
        {
            // process all rows, i.e. sessions
            DBManager dbManagerSession = null;
            // A DBManager passed in is reused, and this query replaces its Data;
            // collectDataAndExport passes its own dbi here after its counting loop has finished
            // with it.
            if (dbi == null) dbManagerSession = new DBManager();
            else dbManagerSession = dbi;

            dbManagerSession.fillData("select * from BB_READING_SESSION where CLIENT_ID=" + client.ID.ToString() +
                " order by SESSIONTYPE DESC, STARTTIME");

            // Counts every row of the query, including the ones skipped below, so the "x of n" in
            // the progress text runs over all sessions of the client.
            int sumRows = dbManagerSession.Data.Rows.Count;

            int ixSingleSession = 0;
            // The progress message is set before any filter, so every row of the query is
            // reported.
            foreach (DataRow dataRow in dbManagerSession.Data.Rows)
            {
                // The percentage stays at the client-level value from forEachClient, while the
                // message names the session being read.
                _progressReportMessage = string.Format(Resource.S_ExcelExport_MsgClientSub, _progressPercentage,
                    _ixClient + 1, _nbClients, Resource.S_ExcelExport_SingleMeasurement, ixSingleSession + 1, sumRows);
                // ReportProgress posts to the UI thread and returns; the handler reads
                // _progressReportMessage when it runs.
                _backgroundWorker1.ReportProgress(_progressPercentage);
                ixSingleSession++;
                if ((int)dataRow["CLIENT_ID"] != (int)client.ID) continue;

                bool isScriptSession;
                // A NULL column reads as DBNull, whose ToString is the empty string, so it counts
                // as no script, as does the id 0. Any other id marks a script session, which is
                // left out here.
                if (dataRow["ASSOCIATED_SCRIPT_ID"].ToString().Equals(""))
                    isScriptSession = false;
                else
                {
                    if ((int)dataRow["ASSOCIATED_SCRIPT_ID"] == 0)
                        isScriptSession = false;
                    else
                        isScriptSession = true;
                }
                if (isScriptSession) continue;

                // skip weight calibration sessions
                if (((int)dataRow["SESSIONTYPE"] & 8) >= 1)
                {
                    // Bit value 8 of SESSIONTYPE decides this: type 9 gives 9 & 8 = 8 and is
                    // skipped, while type 5 gives 5 & 8 = 0 and is written.
                    continue;
                }

                // Column cursor for this row; values are written left to right in header order.
                int ixColumn = 0;
                // Columns 0 to 5 repeat the client's data on every session row.
                matrix._matrix[matrix.IxRow, ixColumn++] = client.FirstName;
                matrix._matrix[matrix.IxRow, ixColumn++] = client.LastName;
                matrix._matrix[matrix.IxRow, ixColumn++] = client.BirthDayAsString;
                matrix._matrix[matrix.IxRow, ixColumn++] = client.GenderAsString;
                // Height and weight pass through the Program conversions, matching the units named
                // in the header labels.
                matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertHeight(client.Height);
                matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(client.Weight);
                // The session and its statistics are disposed at the end of the using blocks,
                // after their values have been copied into the matrix.
                using (ReadingSession session = ReadingSession.FromDataRow(dataRow, null))
                {
                    using (SessionStatistics sessionStats = new SessionStatistics(session))
                    {
                        // Blocks this worker thread, polling every 50 ms until IsReady is true; no
                        // statistic is read before that.
                        while (!sessionStats.IsReady)
                        {
                            Thread.Sleep(50);
                        }
                        matrix._matrix[matrix.IxRow, ixColumn++] = session.Type;
                        matrix._matrix[matrix.IxRow, ixColumn++] = session.Notes;
                        matrix._matrix[matrix.IxRow, ixColumn++] = session.StartTime;
                        // Only the Minutes and Seconds components of the TimeSpan are used, so 75
                        // seconds gives "01:15" and 1 h 2 min 3 s gives "02:03".
                        matrix._matrix[matrix.IxRow, ixColumn++] =
                            string.Format("{0:D2}:{1:D2}", sessionStats.Data.Duration.Minutes, sessionStats.Data.Duration.Seconds);
                        matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.NbPoints;
                        matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.ClientHoldingOn;
                        matrix._matrix[matrix.IxRow, ixColumn++] = session.Sensitivity;
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.TotalDistanceBoth);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.TotalDistanceX);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.TotalDistanceY);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.DistPerPointBoth);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.DistPerPointX);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.DistPerPointY);
                        // Velocity uses its own conversion, which matches the header's
                        // VelocityUnit label.
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertCentimeterPerSec2InchPerSec(sessionStats.AvgVelocity);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.BalancePointX);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.BalancePointY);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.AvgFluctBoth);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.AvgFluctX);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.AvgFluctY);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.MaxFluctBoth);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.MaxFluctX);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(sessionStats.MaxFluctY);
                        // Same three-part condition as in the header; the eleven degree values
                        // follow in header order.
                        if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
                        {
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.BalancePointX);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.BalancePointY);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.AvgFluctBoth);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.AvgFluctX);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.AvgFluctY);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.MaxFluctBoth);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.MaxFluctX);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.MaxFluctY);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.MaxFluctFront);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.calcAngle(sessionStats.MaxFluctBack);
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.NeuroComEquilibrium;
                        }
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertSquareCentimeter2SquareInch(sessionStats.DataArea);
                        if (Program.License.IsFullLicense)
                        {
                            // The client weight stored with the session, not the client's current
                            // weight from column 5.
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(session.ClientWeight);
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(sessionStats.WeightMeanLeft);
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(sessionStats.WeightMeanRight);
                            // The difference gets the sign +1 when the left mean is greater and -1
                            // otherwise, including when both means are equal; the percentage
                            // difference below uses the same factor.
                            double factor = sessionStats.WeightMeanLeft > sessionStats.WeightMeanRight ? 1 : -1;
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(sessionStats.WeightMeanDiff) * factor;
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.WeightMeanLeftPercent;
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.WeightMeanRightPercent;
                            matrix._matrix[matrix.IxRow, ixColumn++] = sessionStats.WeightMeanDiffPercent * factor;
                        }
                    }
                }
                // The cursor moves only for sessions that were written, so skipped sessions leave
                // no empty rows.
                matrix.IxRow++;
            }
        }

        /// <summary>
        /// Header for the script sheets, with twelve fixed columns first. Loop type 1 then writes
        /// one group per metric with nbSessions columns each; loop type 2 writes the metrics of
        /// session 1, then those of session 2, and so on. With all options on there are 38 metric
        /// columns per session, within the 50 per session that collectDataAndExport allocates. Any
        /// other loopType leaves only the fixed columns.
        /// </summary>
        private static void createExcelScriptHeader(int loopType, int nbSessions, ref DataMatrix matrix)
        {
            // Stored before any label is written; createExcelScriptRows reads it later to compute
            // the padding for shorter scripts.
            matrix.NbMaxSessions = nbSessions;
            int ixColumn = 0;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_FirstName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_LastName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Birthday;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Gender;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Height + " (" + Program.HeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Weight + " (" + Program.WeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_ScriptName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Notes;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Starttime;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Romberg01;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Romberg02;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_TumbleRisk;
            switch (loopType)
            {
                case 1: // LoopBy.Method
                    // Loop type 1 example with nbSessions 4: durations 1 to 4 take columns 12 to
                    // 15 (0-based), point counts 1 to 4 take columns 16 to 19, and so on.
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Duration + " " + i.ToString();
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NbPoints + " " + i.ToString();
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ReadModule_ClientHoldingOnToSomething + " " + i.ToString();
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Sensitivity + " " + i.ToString();
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Distance + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Velocity + " " + i.ToString() + " (" + Program.VelocityUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                    // Degree groups appear only with a full license, MW_ShowDegree and ShowUnits;
                    // the row builder uses the same test, so the groups line up.
                    if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
                    {
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxFront + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBack + " " + i.ToString() + " (°)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NeuroComEquilibrium + " " + i.ToString();
                    }
                    for (int i = 1; i <= nbSessions; i++)
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Area + " " + i.ToString() + " (" + Program.AreaUnit + ")";
                    if (Program.License.IsFullLicense)
                    {
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightAll + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " " + i.ToString() + " (%)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " " + i.ToString() + " (%)";
                        for (int i = 1; i <= nbSessions; i++)
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " " + i.ToString() + " (%)";
                    }
                    break;
                case 2: // Loop-By.Data
                    // Loop type 2 keeps the metrics of one session together, so with all options
                    // on session 1 starts at column 12 and session 2 at column 50 (12 + 38).
                    for (int i = 1; i <= nbSessions; i++)
                    {
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Duration + " " + i.ToString();
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NbPoints + " " + i.ToString();
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ReadModule_ClientHoldingOnToSomething + " " + i.ToString();
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Sensitivity + " " + i.ToString();
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Distance + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Velocity + " " + i.ToString() + " (" + Program.VelocityUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " " + i.ToString() + " (" + Program.LengthUnit + ")";
                        // Same three-part condition for each session, so every session run has the
                        // same width.
                        if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
                        {
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxFront + " " + i.ToString() + " (°)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBack + " " + i.ToString() + " (°)";
                            // This label carries no session number, unlike the other labels in the
                            // run.
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NeuroComEquilibrium;
                        }
                        matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Area + " " + i.ToString() + " (" + Program.AreaUnit + ")";
                        if (Program.License.IsFullLicense)
                        {
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightAll + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " " + i.ToString() + " (" + Program.WeightUnit + ")";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightLeft + " " + i.ToString() + " (%)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightRight + " " + i.ToString() + " (%)";
                            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_WeightDiff + " " + i.ToString() + " (%)";
                        }
                    }
                    break;
            }
            matrix.IxRow++;
        }

        /// <summary>
        /// Header for the weight-calibration sheet. The row builder writes one value per session
        /// down the rows instead of across, so each metric has a single column here. Columns 9 and
        /// 10 are left without a label, and the labels resume at column 11.
        /// </summary>
        private void createExcelWeightCalibrationHeader(ref DataMatrix matrix)
        {
            // Set to 11, the largest session count in the calibration builder's order table.
            matrix.NbMaxSessions = 11;
            int ixColumn = 0;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_FirstName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_LastName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Birthday;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Gender;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Height + " (" + Program.HeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Weight + " (" + Program.WeightUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_ScriptName;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Notes;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Starttime;
            ixColumn++; // Sample-Date
            ixColumn++; // Sample Duration
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Duration;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ExcelHeader_Starttime;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_NbPoints;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_ReadModule_ClientHoldingOnToSomething;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Sensitivity;
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Distance + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistanceY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_DistPerPointY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Velocity + " (" + Program.VelocityUnit + ")";
            // Fixed labels for the four sums the row builder writes into columns 23 to 26: the
            // left sum, the right sum, their total, and right minus left.
            matrix._matrix[matrix.IxRow, ixColumn++] = "Belastung L";
            matrix._matrix[matrix.IxRow, ixColumn++] = "Belastung R";
            matrix._matrix[matrix.IxRow, ixColumn++] = "Belastung L+R";
            matrix._matrix[matrix.IxRow, ixColumn++] = "Differenz R-L";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " X " + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Center + " Y " + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctY + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxBoth + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxX + " (" + Program.LengthUnit + ")";
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_FluctMaxY + " (" + Program.LengthUnit + ")";

            // The area label ends the header at column 35, the same column where the row builder
            // writes the area values.
            matrix._matrix[matrix.IxRow, ixColumn++] = Resource.S_StatsDisplay_Data_Area + " (" + Program.AreaUnit + ")";
            matrix.IxRow++;
        }

        /// <summary>
        /// Writes one row per script of the client that matches stepType: four-step protocols for
        /// Step4, all others for StepOther. Scripts are read in NAME descending order, then by
        /// SCRIPT_ID. Once the statistics are ready, twelve fixed columns are written, followed by
        /// the session metrics in the loopType layout that createExcelScriptHeader used.
        /// </summary>
        private void createExcelScriptRows(Client client, int loopType, StepType stepType, ref DBManager dbi, ref DataMatrix matrix)
        {
            DBManager dbScript = null;
            // A DBManager passed in is reused, and the script query replaces its Data.
            if (dbi == null) dbScript = new DBManager();
            else dbScript = dbi;
            dbScript.fillData("select * from BB_READING_SCRIPT where CLIENT_ID=" + client.ID.ToString() +
                " order by NAME DESC, SCRIPT_ID");

            int ixRow = 0;
            // sumRows includes scripts that are filtered out below, as in the session builder.
            int sumRows = dbScript.Data.Rows.Count;
            foreach (DataRow dataRow in dbScript.Data.Rows)
            {
                // The progress text shows ixRow + 1 of sumRows, where ixRow counts only written
                // scripts.
                _progressReportMessage = string.Format(Resource.S_ExcelExport_MsgClientSub, _progressPercentage,
                    _ixClient + 1, _nbClients, Resource.S_ExcelExport_Script, ixRow + 1, sumRows);
                _backgroundWorker1.ReportProgress(_progressPercentage);
                using (ReadingScript script = ReadingScript.FromDataRow(dataRow, dbScript))
                {

                    // A stepType of WeightCalibration matches neither test, so no rows are written
                    // for it.
                    if ((stepType == StepType.Step4 && script.IsFourStepProtocol) || (stepType == StepType.StepOther && !script.IsFourStepProtocol))
                    {
                        // Statistics for the matching script; the loop below polls IsReady every
                        // 50 ms before any value is read.
                        using (ScriptStatistics scriptStats = new ScriptStatistics(script))
                        {
                            while (!scriptStats.IsReady)
                            {
                                Thread.Sleep(50);
                            }

                            // ixRow only feeds the progress text; the matrix's own cursor is
                            // matrix.IxRow.
                            ixRow++;
                            int ixColumn = 0;
                            // Twelve fixed columns: client data, script name, notes, start time
                            // and three script-level values.
                            matrix._matrix[matrix.IxRow, ixColumn++] = client.FirstName;
                            matrix._matrix[matrix.IxRow, ixColumn++] = client.LastName;
                            matrix._matrix[matrix.IxRow, ixColumn++] = client.BirthDayAsString;
                            matrix._matrix[matrix.IxRow, ixColumn++] = client.GenderAsString;
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertHeight(client.Height);
                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(client.Weight);
                            matrix._matrix[matrix.IxRow, ixColumn++] = script.Name;
                            matrix._matrix[matrix.IxRow, ixColumn++] = script.Notes;
                            matrix._matrix[matrix.IxRow, ixColumn++] = script.StartTime;
                            // Script-level values read through Value, under the two Romberg labels
                            // and the TumbleRisk label of the header.
                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.PRS_RombergQuotient01.Value;
                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.PRS_RombergQuotient02.Value;
                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.TumbleRisk.Value;
                            // Padding per metric group in loop type 1. With NbMaxSessions 4 from
                            // the header and a 3-session script, offset is 1: durations fill
                            // columns 12 to 14, column 15 stays empty, and point counts start at
                            // 16, under their header labels.
                            int nbSessions = scriptStats.NbSessions;
                            int offset = matrix.NbMaxSessions - nbSessions;
                            // loopType selects the layout the header used; for any other value
                            // only the twelve fixed columns are written.
                            switch (loopType)
                            {
                                case 1: // LoopBy.Method
                                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: StatsModule.createExcelClient4StepScriptRows 100", System.DateTime.Now));

                                    // The loop index i goes to getSession and to script.Sessions
                                    // alike, so the sessions appear in the script's own order.
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] =
                                            string.Format("{0:D2}:{1:D2}",
                                                                scriptStats.getSession(i).Data.Duration.Minutes,
                                                                scriptStats.getSession(i).Data.Duration.Seconds);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).NbPoints;
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).ClientHoldingOn;
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        // Sensitivity and, further down, client weight come from
                                        // script.Sessions[i]; the statistics come from
                                        // getSession(i).
                                        matrix._matrix[matrix.IxRow, ixColumn++] = script.Sessions[i].Sensitivity;
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceBoth);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceX);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceY);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointBoth);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointX);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointY);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertCentimeterPerSec2InchPerSec(scriptStats.getSession(i).AvgVelocity);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).BalancePointX);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).BalancePointY);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctBoth);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctX);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctY);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctBoth);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctX);
                                    }
                                    ixColumn += offset;
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctY);
                                    }
                                    ixColumn += offset;
                                    // Degree groups under the same condition as the header, each
                                    // followed by the same offset.
                                    if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
                                    {
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).BalancePointX);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).BalancePointY);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctBoth);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctX);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctY);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctBoth);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctX);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctY);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctFront);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctBack);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).NeuroComEquilibrium;
                                        }
                                        ixColumn += offset;
                                    }
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertSquareCentimeter2SquareInch(scriptStats.getSession(i).DataArea);
                                    }
                                    ixColumn += offset;
                                    if (Program.License.IsFullLicense)
                                    {
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(script.Sessions[i].ClientWeight);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanLeft);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanRight);
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            // Sign as in createExcelSessionRows: +1 when the left
                                            // mean is greater, otherwise -1.
                                            double factor = scriptStats.getSession(i).WeightMeanLeft > scriptStats.getSession(i).WeightMeanRight ? 1 : -1;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanDiff) * factor;
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanLeftPercent;
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanRightPercent;
                                        }
                                        ixColumn += offset;
                                        for (int i = 0; i < nbSessions; i++)
                                        {
                                            double factor = scriptStats.getSession(i).WeightMeanLeft > scriptStats.getSession(i).WeightMeanRight ? 1 : -1;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanDiffPercent * factor;
                                        }
                                    }
                                    break;
                                // Loop type 2 needs no offset: session i starts at the same column
                                // as its header run, and a shorter script simply leaves the
                                // trailing runs empty.
                                case 2: // Loop-By.Data
                                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: StatsModule.createExcelClient4StepScriptRows 200", System.DateTime.Now));
                                    for (int i = 0; i < nbSessions; i++)
                                    {
                                        matrix._matrix[matrix.IxRow, ixColumn++] =
                                            string.Format("{0:D2}:{1:D2}",
                                                                scriptStats.getSession(i).Data.Duration.Minutes,
                                                                scriptStats.getSession(i).Data.Duration.Seconds);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).NbPoints;
                                        matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).ClientHoldingOn;
                                        matrix._matrix[matrix.IxRow, ixColumn++] = script.Sessions[i].Sensitivity;
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceBoth);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceX);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).TotalDistanceY);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointBoth);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointX);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).DistPerPointY);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertCentimeterPerSec2InchPerSec(scriptStats.getSession(i).AvgVelocity);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).BalancePointX);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).BalancePointY);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctBoth);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctX);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).AvgFluctY);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctBoth);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctX);
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertMillimeter(scriptStats.getSession(i).MaxFluctY);
                                        if (Program.License.IsFullLicense && Properties.Settings.Default.MW_ShowDegree && Program.ShowUnits)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).BalancePointX);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).BalancePointY);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctBoth);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctX);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).AvgFluctY);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctBoth);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctX);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctY);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctFront);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).calcAngle(scriptStats.getSession(i).MaxFluctBack);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).NeuroComEquilibrium;
                                        }
                                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertSquareCentimeter2SquareInch(scriptStats.getSession(i).DataArea);
                                        if (Program.License.IsFullLicense)
                                        {
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(script.Sessions[i].ClientWeight);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanLeft);
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanRight);
                                            double factor = scriptStats.getSession(i).WeightMeanLeft > scriptStats.getSession(i).WeightMeanRight ? 1 : -1;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(scriptStats.getSession(i).WeightMeanDiff) * factor;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanLeftPercent;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanRightPercent;
                                            matrix._matrix[matrix.IxRow, ixColumn++] = scriptStats.getSession(i).WeightMeanDiffPercent * factor;
                                        }
                                    }
                                    break;
                            }
                            scriptStats.Dispose();
                            // One matrix row per written script.
                            matrix.IxRow++;
                        }
                    }
                    script.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes a 16-row block for each weight-calibration script of the client. A script
        /// qualifies when its name contains "Gewichts-Messung", its name yields a weight prefix,
        /// and both tables below support its session count. Session values run down the block's
        /// rows in the order given by scriptOrder, the computed weight sums fill four columns, and
        /// a marker row lets exportToExcel add charts for the block.
        /// </summary>
        private void createExcelWeightCalibrationRows(Client client, TreeNode clientNode, ref DBManager dbi, ref DataMatrix matrix)
        {
            // Maps a session count to the session shown in each block row: row i shows session
            // order[i]. For 5 sessions the rows show sessions 3, 1, 0, 2, 4, so session 0 lands in
            // the middle row. Each array is a permutation of 0 to n - 1.
            var scriptOrder = new Dictionary<int, int[]>
            {
                { 3, new int[] { 1, 0, 2 } },
                { 5, new int[] { 3, 1, 0, 2, 4 } },
                { 11, new int[] { 9, 7, 5, 3, 1, 0, 2, 4, 6, 8, 10 } }
            };
            // Lists of _weightTable slot numbers to add up for one side of one session. Prefixes
            // 40, 60, 80, 100 and 120 have keys for 3 and 11 sessions, and 120 alone has keys for
            // 5. Where a prefix has the L-0 key for a count, it also has L and R keys for every
            // session index of that count. Example: "60-R-1-3" is {2, 14, 16}, which gives 2650 +
            // 5125 + 10385 = 18160.
            var lookup = new Dictionary<string, int[]>
            {
                { "40-L-0-3", new int[] { 11, 9, 7, 5, 3, 1, 13        } },
                { "40-R-0-3", new int[] { 12, 10, 8, 6, 4, 2, 14       } },
                { "40-L-1-3", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13 } },
                { "40-R-1-3", new int[] { 2, 14 } },
                { "40-L-2-3", new int[] { 1, 13 } },
                { "40-R-2-3", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14 } },
                { "40-L-0-11", new int[] { 11, 9, 7, 5, 3, 1, 13        } },
                { "40-R-0-11", new int[] { 12, 10, 8, 6, 4, 2, 14       } },
                { "40-L-1-11", new int[] { 12, 11, 9, 7, 5, 3, 1, 13    } },
                { "40-R-1-11", new int[] { 10, 8, 6, 4, 2, 14           } },
                { "40-L-2-11", new int[] { 9, 7, 5, 3, 1, 13            } },
                { "40-R-2-11", new int[] { 11, 12, 10, 8, 6, 4, 2, 14   } },
                { "40-L-3-11", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13} },
                { "40-R-3-11", new int[] { 8, 6, 4, 2, 14               } },
                { "40-L-4-11", new int[] { 7, 5, 3, 1, 13               } },
                { "40-R-4-11", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14} },
                { "40-L-5-11", new int[] { 8, 10, 12, 11, 9, 7, 5, 3, 1, 13 } },
                { "40-R-5-11", new int[] { 6, 4, 2, 14 } },
                { "40-L-6-11", new int[] { 5, 3, 1, 13 } },
                { "40-R-6-11", new int[] { 7, 9, 11, 12, 10, 8, 6, 4, 2, 14 } },
                { "40-L-7-11", new int[] { 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13 } },
                { "40-R-7-11", new int[] { 4, 2, 14 } },
                { "40-L-8-11", new int[] { 3, 1, 13 } },
                { "40-R-8-11", new int[] { 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14 } },
                { "40-L-9-11", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13 } },
                { "40-R-9-11", new int[] { 2, 14 } },
                { "40-L-10-11", new int[] { 1, 13 } },
                { "40-R-10-11", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14 } },
                { "60-L-0-3", new int[] { 11, 9, 7, 5, 3, 1, 13, 15   } },
                { "60-R-0-3", new int[] { 12, 10, 8, 6, 4, 2, 14, 16  } },
                { "60-L-1-3", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-1-3", new int[] { 2, 14, 16 } },
                { "60-L-2-3", new int[] { 1, 13, 15 } },
                { "60-R-2-3", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 16 } },
                { "60-L-0-11", new int[] { 11, 9, 7, 5, 3, 1, 13, 15     } },
                { "60-R-0-11", new int[] { 12, 10, 8, 6, 4, 2, 14, 16    } },
                { "60-L-1-11", new int[] { 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-1-11", new int[] { 10, 8, 6, 4, 2, 14, 16        } },
                { "60-L-2-11", new int[] { 9, 7, 5, 3, 1, 13, 15         } },
                { "60-R-2-11", new int[] { 11, 12, 10, 8, 6, 4, 2, 14, 16} },
                { "60-L-3-11", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-3-11", new int[] { 8, 6, 4, 2, 14, 16            } },
                { "60-L-4-11", new int[] { 7, 5, 3, 1, 13, 15            } },
                { "60-R-4-11", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14, 16 } },
                { "60-L-5-11", new int[] { 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-5-11", new int[] { 6, 4, 2, 14, 16 } },
                { "60-L-6-11", new int[] { 5, 3, 1, 13, 15 } },
                { "60-R-6-11", new int[] { 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 16 } },
                { "60-L-7-11", new int[] { 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-7-11", new int[] { 4, 2, 14, 16 } },
                { "60-L-8-11", new int[] { 3, 1, 13, 15 } },
                { "60-R-8-11", new int[] { 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 16 } },
                { "60-L-9-11", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 15 } },
                { "60-R-9-11", new int[] { 2, 14, 16 } },
                { "60-L-10-11", new int[] { 1, 13, 15 } },
                { "60-R-10-11", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 16 } },
                { "80-L-0-3", new int[] { 11, 9, 7, 5, 3, 1, 13, 17, 15      } },
                { "80-R-0-3", new int[] { 12, 10, 8, 6, 4, 2, 14, 18, 16     } },
                { "80-L-1-3", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-1-3", new int[] { 2, 14, 18, 16 } },
                { "80-L-2-3", new int[] { 1, 13, 17, 15 } },
                { "80-R-2-3", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 18, 16 } },
                { "80-L-0-11", new int[] { 11, 9, 7, 5, 3, 1, 13, 17, 15     } },
                { "80-R-0-11", new int[] { 12, 10, 8, 6, 4, 2, 14, 18, 16    } },
                { "80-L-1-11", new int[] { 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-1-11", new int[] { 10, 8, 6, 4, 2, 14, 18, 16        } },
                { "80-L-2-11", new int[] { 9, 7, 5, 3, 1, 13, 17, 15         } },
                { "80-R-2-11", new int[] { 11, 12, 10, 8, 6, 4, 2, 14, 18, 16} },
                { "80-L-3-11", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-3-11", new int[] { 8, 6, 4, 2, 14, 18, 16} },
                { "80-L-4-11", new int[] { 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-4-11", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14, 18, 16 } },
                { "80-L-5-11", new int[] { 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-5-11", new int[] { 6, 4, 2, 14, 18, 16 } },
                { "80-L-6-11", new int[] { 5, 3, 1, 13, 17, 15 } },
                { "80-R-6-11", new int[] { 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 18, 16 } },
                { "80-L-7-11", new int[] { 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-7-11", new int[] { 4, 2, 14, 18, 16 } },
                { "80-L-8-11", new int[] { 3, 1, 13, 17, 15 } },
                { "80-R-8-11", new int[] { 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 18, 16 } },
                { "80-L-9-11", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 15 } },
                { "80-R-9-11", new int[] { 2, 14, 18, 16 } },
                { "80-L-10-11", new int[] { 1, 13, 17, 15 } },
                { "80-R-10-11", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 18, 16 } },
                { "100-L-0-3", new int[] { 11, 9, 7, 5, 3, 1, 13, 17, 19, 15    } },
                { "100-R-0-3", new int[] { 12, 10, 8, 6, 4, 2, 14, 20, 18, 16   } },
                { "100-L-1-3", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-1-3", new int[] { 2, 14, 20, 18, 16               } },
                { "100-L-2-3", new int[] { 1, 13, 17, 19, 15               } },
                { "100-R-2-3", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16 } },
                { "100-L-0-11", new int[] { 11, 9, 7, 5, 3, 1, 13, 17, 19, 15    } },
                { "100-R-0-11", new int[] { 12, 10, 8, 6, 4, 2, 14, 20, 18, 16   } },
                { "100-L-1-11", new int[] { 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-1-11", new int[] { 10, 8, 6, 4, 2, 14, 20, 18, 16       } },
                { "100-L-2-11", new int[] { 9, 7, 5, 3, 1, 13, 17, 19, 15        } },
                { "100-R-2-11", new int[] { 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16} },
                { "100-L-3-11", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-3-11", new int[] { 8, 6, 4, 2, 14, 20, 18, 16           } },
                { "100-L-4-11", new int[] { 7, 5, 3, 1, 13, 17, 19, 15           } },
                { "100-R-4-11", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16} },
                { "100-L-5-11", new int[] { 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-5-11", new int[] { 6, 4, 2, 14, 20, 18, 16 } },
                { "100-L-6-11", new int[] { 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-6-11", new int[] { 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16 } },
                { "100-L-7-11", new int[] { 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-7-11", new int[] { 4, 2, 14, 20, 18, 16 } },
                { "100-L-8-11", new int[] { 3, 1, 13, 17, 19, 15 } },
                { "100-R-8-11", new int[] { 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16 } },
                { "100-L-9-11", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 17, 19, 15 } },
                { "100-R-9-11", new int[] { 2, 14, 20, 18, 16 } },
                { "100-L-10-11", new int[] { 1, 13, 17, 19, 15 } },
                { "100-R-10-11", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 20, 18, 16 } },
                { "120-L-0-3", new int[] { 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15         } },
                { "120-R-0-3", new int[] { 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16        } },
                { "120-L-1-3", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-1-3", new int[] { 2, 14, 22, 20, 18, 16                    } },
                { "120-L-2-3", new int[] { 1, 13, 21, 17, 19, 15                    } },
                { "120-R-2-3", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-0-5", new int[] { 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15         } },
                { "120-R-0-5", new int[] { 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16        } },
                { "120-L-1-5", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-1-5", new int[] { 8, 6, 4, 2, 14, 22, 20, 18, 16                } },
                { "120-L-2-5", new int[] { 7, 5, 3, 1, 13, 21, 17, 19, 15                } },
                { "120-R-2-5", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-3-5", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-3-5", new int[] { 2, 14, 22, 20, 18, 16                    } },
                { "120-L-4-5", new int[] { 1, 13, 21, 17, 19, 15 } },
                { "120-R-4-5", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-0-11", new int[] { 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-0-11", new int[] { 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-1-11", new int[] { 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-1-11", new int[] { 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-2-11", new int[] { 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-2-11", new int[] { 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-3-11", new int[] { 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-3-11", new int[] { 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-4-11", new int[] { 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-4-11", new int[] { 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-5-11", new int[] { 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-5-11", new int[] { 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-6-11", new int[] { 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-6-11", new int[] { 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-7-11", new int[] { 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-7-11", new int[] { 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-8-11", new int[] { 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-8-11", new int[] { 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } },
                { "120-L-9-11", new int[] { 4, 6, 8, 10, 12, 11, 9, 7, 5, 3, 1, 13, 21, 17, 19, 15 } },
                { "120-R-9-11", new int[] { 2, 14, 22, 20, 18, 16 } },
                { "120-L-10-11", new int[] { 1, 13, 21, 17, 19, 15 } },
                { "120-R-10-11", new int[] { 3, 5, 7, 9, 11, 12, 10, 8, 6, 4, 2, 14, 22, 20, 18, 16 } }
            };
            // A DBManager passed in is reused; its Data becomes the client's script list.
            DBManager dbScript = null;
            if (dbi == null) dbScript = new DBManager();
            else dbScript = dbi;
            // Same query as in createExcelScriptRows; the two kinds of sheet read the same scripts
            // and keep different ones.
            dbScript.fillData("select * from BB_READING_SCRIPT where CLIENT_ID=" + client.ID + " order by NAME DESC, SCRIPT_ID");

            int ixRow = 0;
            // sumRows counts every script of the client, including those that are not calibration
            // scripts.
            int sumRows = dbScript.Data.Rows.Count;
            foreach (DataRow dataRow in dbScript.Data.Rows)
            {
                _progressReportMessage = string.Format(Resource.S_ExcelExport_MsgClientSub, _progressPercentage,
            _ixClient + 1, _nbClients, Resource.S_ExcelExport_Script, ixRow + 1, sumRows);
                _backgroundWorker1.ReportProgress(_progressPercentage);
                using (ReadingScript script = ReadingScript.FromDataRow(dataRow, dbScript))
                {
                    // Leaving with continue still disposes the script through the using block.
                    if (!script.Name.Contains("Gewichts-Messung")) continue; // Skip all other scripts
                    // The prefix comes from the script name. The checks run from 120kg down to
                    // 40kg and a later match overwrites an earlier one, so a name containing both
                    // "120kg" and "40kg" gets "40-". A name with none of them keeps "", and the
                    // guard below then skips the script.
                    string weightFactorStr = "";
                    if (script.Name.Contains("120kg")) weightFactorStr = "120-";
                    if (script.Name.Contains("100kg")) weightFactorStr = "100-";
                    if (script.Name.Contains("80kg")) weightFactorStr = "80-";
                    if (script.Name.Contains("60kg")) weightFactorStr = "60-";
                    if (script.Name.Contains("40kg")) weightFactorStr = "40-";
                    // Only session counts and weights that both tables know can be written.
                    if (!scriptOrder.ContainsKey(script.Sessions.Count) || !lookup.ContainsKey(weightFactorStr + "L-0-" + script.Sessions.Count)) continue;
                    // Statistics for the script; the loop below waits for IsReady, as the other
                    // builders do.
                    using (ScriptStatistics scriptStats = new ScriptStatistics(script))
                    {
                        while (!scriptStats.IsReady)
                        {
                            Thread.Sleep(50);
                        }

                        ixRow++;
                        int ixColumn = 0;
                        // Client and script details go into the block's first row only; the
                        // session rows below it leave these columns empty.
                        matrix._matrix[matrix.IxRow, ixColumn++] = client.FirstName;
                        matrix._matrix[matrix.IxRow, ixColumn++] = client.LastName;
                        matrix._matrix[matrix.IxRow, ixColumn++] = client.BirthDayAsString;
                        matrix._matrix[matrix.IxRow, ixColumn++] = client.GenderAsString;
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertHeight(client.Height);
                        matrix._matrix[matrix.IxRow, ixColumn++] = Program.ConvertKilogramm(client.Weight);
                        matrix._matrix[matrix.IxRow, ixColumn++] = script.Name;
                        matrix._matrix[matrix.IxRow, ixColumn++] = script.Notes;
                        matrix._matrix[matrix.IxRow, ixColumn++] = script.StartTime;

                        // Column 9 of the first row holds the last name and the script name;
                        // exportToExcel uses this cell as the name of both chart series.
                        matrix._matrix[matrix.IxRow, ixColumn++] = client.LastName + " " + script.Name;
                        ixColumn++;// Sample-Date
                        int nbSessions = scriptStats.NbSessions;
                        // Each metric takes one column, and the values of one script run downward,
                        // one row per session.
                        int sampleRange = 1;
                        // Only 3, 5 and 11 sessions have an order; other counts were skipped above.
                        int[] thisScriptOrder = scriptOrder[nbSessions];
                        for (int i = 0; i < nbSessions; i++)
                        {
                            // Row i of the block shows session j; for 3 sessions, rows 0, 1 and 2
                            // show sessions 1, 0 and 2.
                            int j = thisScriptOrder[i];
                            // Start time as hh:mm:ss from the Hour, Minute and Second components,
                            // each padded to two digits, for example "09:05:07".
                            matrix._matrix[matrix.IxRow + i, ixColumn] =
                                string.Format("{0:D2}:{1:D2}:{2:D2}",
                                        scriptStats.getSession(j).Data.StartTime.Hour,
                                        scriptStats.getSession(j).Data.StartTime.Minute,
                                        scriptStats.getSession(j).Data.StartTime.Second);
                        }
                        ixColumn += sampleRange;// Sample Duration

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            // Duration as mm:ss from the Minutes and Seconds components; the hours
                            // of the TimeSpan are not shown.
                            matrix._matrix[matrix.IxRow + i, ixColumn] =
                                string.Format("{0:D2}:{1:D2}",
                                                scriptStats.getSession(j).Data.Duration.Minutes,
                                                scriptStats.getSession(j).Data.Duration.Seconds);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = scriptStats.getSession(j).NbPoints;
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = scriptStats.getSession(j).ClientHoldingOn;
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            // Sensitivity comes from the session object, not from the statistics;
                            // the same index j is used for script.Sessions as for getSession.
                            matrix._matrix[matrix.IxRow + i, ixColumn] = script.Sessions[j].Sensitivity;
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).TotalDistanceBoth);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).TotalDistanceX);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).TotalDistanceY);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).DistPerPointBoth);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).DistPerPointX);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).DistPerPointY);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertCentimeterPerSec2InchPerSec(scriptStats.getSession(j).AvgVelocity);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            // Sums for session j: the L key and the R key each select slot numbers
                            // whose _weightTable values are added. Worked example for "40-" with 3
                            // sessions, row 0 (j = 1): "40-L-1-3" sums twelve slots to 34365 and
                            // "40-R-1-3" sums slots 2 and 14 to 7775. The four columns therefore
                            // get 34365, 7775, 42140 and -26590.
                            double weight = 0.0;
                            // The key is the weight prefix, the side, the session index j and the
                            // session count, for example "60-L-2-11". Scripts whose keys the table
                            // lacks were skipped above.
                            int[] thisWeightCalInfo = lookup[weightFactorStr + "L-" + j.ToString() + "-" + nbSessions.ToString()];
                            // Adds the table value of every listed slot; a key lists between 2 and
                            // 16 slots.
                            for (int k = 0; k < thisWeightCalInfo.Length; k++)
                            {
                                weight += _weightTable[thisWeightCalInfo[k]];
                            }
                            // These sums are raw table values; unlike the other weights in this
                            // file, they do not pass through ConvertKilogramm.
                            matrix._matrix[matrix.IxRow + i, ixColumn] = weight;
                            double weightRight = 0.0;
                            // Same sum for the right side, using the R key.
                            thisWeightCalInfo = lookup[weightFactorStr + "R-" + j.ToString() + "-" + nbSessions.ToString()];
                            for (int k = 0; k < thisWeightCalInfo.Length; k++)
                            {
                                weightRight += _weightTable[thisWeightCalInfo[k]];
                            }
                            matrix._matrix[matrix.IxRow + i, ixColumn + 1] = weightRight;
                            // The total and right minus left go into the next two columns.
                            matrix._matrix[matrix.IxRow + i, ixColumn + 2] = weightRight + weight;
                            matrix._matrix[matrix.IxRow + i, ixColumn + 3] = weightRight - weight;
                        }
                        // The four sum columns were written at fixed offsets, so the cursor skips
                        // all four at once.
                        ixColumn += 4 * sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            // Column 27 holds BalancePointX, the x data of the first chart in
                            // exportToExcel; column 28 (BalancePointY) feeds the second chart.
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).BalancePointX);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).BalancePointY);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).AvgFluctBoth);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).AvgFluctX);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).AvgFluctY);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).MaxFluctBoth);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).MaxFluctX);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertMillimeter(scriptStats.getSession(j).MaxFluctY);
                        }
                        ixColumn += sampleRange;

                        for (int i = 0; i < nbSessions; i++)
                        {
                            int j = thisScriptOrder[i];
                            matrix._matrix[matrix.IxRow + i, ixColumn] = Program.ConvertSquareCentimeter2SquareInch(scriptStats.getSession(j).DataArea);
                        }
                        ixColumn += sampleRange;

                        // Weight-Calibration
                        matrix._matrix[matrix.IxRow + 12, 8] = "Picture01";
                        // The "Picture01" text set just above in column 8 and the session count
                        // stored here, both in block row 12, are what exportToExcel looks for.
                        // Block rows 0 to 10 hold at most 11 sessions, so row 12 never overlaps
                        // them.
                        matrix._matrix[matrix.IxRow + 12, 9] = nbSessions;

                        scriptStats.Dispose();
                        // Each script takes a fixed 16-row block whatever its session count;
                        // collectDataAndExport gives this sheet nbScriptRows * 16 rows, which is
                        // enough for one block per script.
                        matrix.IxRow += 16;
                    }
                    script.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. Creates the workbook and fills one sheet per kind of data
        /// for the clients checked in the tree: master data, single sessions, four-step scripts,
        /// other scripts and weight calibrations. Each sheet is collected in a DataMatrix first
        /// and written in one piece by exportToExcel. glueTogether is not used: every kind gets
        /// its own sheet.
        /// </summary>
        private void collectDataAndExport(bool saveScripts, bool saveSessions, bool saveClients, bool glueTogether, bool saveWeightCalibration, int loopType)
        {
            // Collects the checked client nodes in tree order; that order becomes the row order on
            // every sheet.
            var clientNodes = new List<TreeNode>();
            collectCheckedClientNodes(_treeView.Nodes, clientNodes);
            _nbClients = clientNodes.Count;
            _progressPercentage = 0;
            // With no client checked the method returns before Excel is started, and the Completed
            // handler then finds excelApp null.
            if (_nbClients == 0) return;

            // Counts the rows each sheet can need and the most sessions of a script.
            int nbSessionRows = 0, nbScriptRows = 0, nbMaxOtherSessions = 1;
            // One DBManager serves the counting queries and is then passed to the row builders,
            // which replace its Data with their own queries.
            DBManager dbi = new DBManager();
            foreach (TreeNode clientNode in clientNodes)
            {
                // collectCheckedClientNodes keeps only nodes whose Tag is a DataRow, so this cast
                // holds; CLIENTID is read from that row.
                int clientID = (int)((DataRow)clientNode.Tag)["CLIENTID"];
                // Parameterised count of the client's sessions; Convert.ToInt32 accepts whichever
                // integer type the provider returns.
                dbi.fillData("select count(*) from BB_READING_SESSION where CLIENT_ID=@0", clientID);
                // The total over all clients sizes the session sheet; sessions skipped later only
                // leave spare rows.
                nbSessionRows += Convert.ToInt32(dbi.Data.Rows[0][0]);
                dbi.fillData("select NAME, SESSION_IDS from BB_READING_SCRIPT where CLIENT_ID=@0", clientID);
                foreach (DataRow row in dbi.Data.Rows)
                {
                    nbScriptRows++;
                    // SESSION_IDS is a blob of ids, and the length of the converted array is the
                    // script's session count.
                    int nbSessions = BlobConverter.byteArrayToLongArray((byte[])row["SESSION_IDS"]).Length;
                    // Scripts whose names start with "#MTS#" and that have exactly 4 sessions are
                    // not counted into nbMaxOtherSessions, which sizes the other-scripts sheet;
                    // the four-step sheet has a fixed width for 4 sessions. Example: scripts with
                    // 3 and 5 sessions plus a "#MTS#" script with 4 give 5; with no scripts the
                    // value stays 1.
                    if (!(row["NAME"].ToString().StartsWith("#MTS#") && nbSessions == 4))
                        nbMaxOtherSessions = Math.Max(nbMaxOtherSessions, nbSessions);
                }
            }

            // Starts Excel through COM on this worker thread, hidden and without screen updates
            // while the sheets are filled.
            excelApp = new Application();
            excelApp.Visible = false;
            excelApp.ScreenUpdating = false;
            // Workbooks.Add with Type.Missing uses Excel's default template.
            workbook = excelApp.Workbooks.Add(Type.Missing);
            // A new workbook comes with one empty sheet; it goes once the data sheets are there.
            Worksheet defaultSheet = workbook.ActiveSheet as Worksheet;
            // Counts exported sheets. Excel does not let a workbook lose its last sheet, so the
            // default sheet is deleted below only after at least one data sheet exists.
            int nbSheets = 0;

            if (saveClients)
            {
                // Client sheet: one row per checked client plus the header, and twelve columns
                // matching createExcelClientsHeader.
                DataMatrix matrix = new DataMatrix(_nbClients, 12);
                createExcelClientsHeader(ref matrix);
                // The lambda captures the local matrix, so the builders write into the same object
                // that exportSheet receives next.
                forEachClient(clientNodes, (client, clientNode) => createExcelClientRow(client, (DataRow)clientNode.Tag, ref matrix));
                exportSheet(Resource.S_StatsModule_Client, matrix, ref nbSheets);
            }
            if (saveSessions)
            {
                DataMatrix matrix = new DataMatrix(nbSessionRows, 60);
                createExcelSessionsHeader(ref matrix);
                // dbci starts as null and is passed on, while dbi is shared with the other sheets.
                forEachClient(clientNodes, (client, clientNode) => { DBManager dbci = null; createExcelSessionRows(client, ref dbi, ref dbci, ref matrix); });
                exportSheet(Resource.S_ExcelExport_SingleMeasurement, matrix, ref nbSheets);
            }
            if (saveScripts)
            {
                // Four-step sheet: twelve fixed columns plus 50 per session for 4 sessions. It
                // gets as many rows as there are scripts in total, since it takes only a subset of
                // them.
                DataMatrix matrix = new DataMatrix(nbScriptRows, 12 + 4 * 50);
                // The 4 passed here becomes NbMaxSessions, the width to which
                // createExcelScriptRows pads shorter scripts.
                createExcelScriptHeader(loopType, 4, ref matrix);
                forEachClient(clientNodes, (client, clientNode) => createExcelScriptRows(client, loopType, StepType.Step4, ref dbi, ref matrix));
                // Named with the resource text plus " 4", so the name differs from that of the
                // other-scripts sheet below.
                exportSheet(Resource.S_ExcelExport_Script + " 4", matrix, ref nbSheets);

                // Other-scripts sheet, whose width comes from the largest session count found
                // while counting.
                matrix = new DataMatrix(nbScriptRows, 12 + nbMaxOtherSessions * 50);
                createExcelScriptHeader(loopType, nbMaxOtherSessions, ref matrix);
                forEachClient(clientNodes, (client, clientNode) => createExcelScriptRows(client, loopType, StepType.StepOther, ref dbi, ref matrix));
                exportSheet(Resource.S_ExcelExport_Script, matrix, ref nbSheets);
            }
            if (saveWeightCalibration)
            {
                // 16 rows per script for the calibration blocks and 40 columns, of which the row
                // builder writes 36 (0 to 35).
                DataMatrix matrix = new DataMatrix(nbScriptRows * 16, 40);
                createExcelWeightCalibrationHeader(ref matrix);
                forEachClient(clientNodes, (client, clientNode) => createExcelWeightCalibrationRows(client, clientNode, ref dbi, ref matrix));
                // Only written when a calibration script was found.
                if (matrix.IxRow > matrix.NbHeaderRows)
                    exportSheet("Gewichts-Messung", matrix, ref nbSheets);
            }
            // Deletes the default sheet once a data sheet exists.
            if (nbSheets > 0 && defaultSheet != null)
                defaultSheet.Delete();
            // Read by the Completed handler for its message; no ReportProgress follows, so the bar
            // keeps the value from the last client.
            _progressPercentage = 100;
        }

        /// <summary>
        /// Depth-first search. A node whose name starts with "##CLIENT##" is added when it is
        /// checked and carries a DataRow, and its children are not searched; other nodes are
        /// searched recursively. A client node that is unchecked or has no DataRow tag is passed
        /// over together with its subtree.
        /// </summary>
        private static void collectCheckedClientNodes(TreeNodeCollection nodes, List<TreeNode> clientNodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Name.StartsWith("##CLIENT##") && node.Checked && node.Tag is DataRow)
                    clientNodes.Add(node);
                else if (!node.Name.StartsWith("##CLIENT##"))
                    collectCheckedClientNodes(node.Nodes, clientNodes);
            }
        }

        /// <summary>
        /// Calls write for each client, keeping _ixClient and the progress percentage current.
        /// </summary>
        private void forEachClient(List<TreeNode> clientNodes, Action<Client, TreeNode> write)
        {
            // _ixClient is itself the loop variable, so the row builders called through write see
            // the current index in their progress text.
            for (_ixClient = 0; _ixClient < clientNodes.Count; _ixClient++)
            {
                // Integer percentage set before the client is written: with 3 clients it is 0, 33
                // and 66, so it stays below 100 during the loop.
                _progressPercentage = _ixClient * 100 / clientNodes.Count;
                // A new Client is built from the node's DataRow tag for each call.
                write(new Client((DataRow)clientNodes[_ixClient].Tag), clientNodes[_ixClient]);
            }
        }

        /// <summary>
        /// Cuts the matrix to the rows and columns written, blanks empty cells and writes it as a
        /// sheet.
        /// </summary>
        private void exportSheet(string sheetName, DataMatrix matrix, ref int nbSheets)
        {
            int nbColumns = 10; // exportToExcel reads columns 8 and 9 of every row
            // Scans every cell for the rightmost non-empty column; in the calibration sheet, data
            // up to matrix column 35 gives 36 columns.
            for (int ixColumn = 0; ixColumn < matrix.NbColumns; ixColumn++)
                for (int ixRow = 0; ixRow < matrix.NbRows; ixRow++)
                    if (matrix._matrix[ixRow, ixColumn] != null && matrix._matrix[ixRow, ixColumn].ToString() != "")
                        nbColumns = Math.Max(nbColumns, ixColumn + 1);
            // Rows written so far, at least the header row and at most the matrix capacity.
            // Example: a session matrix built for 20 rows, of which 12 were written, has IxRow 13
            // and is cut to 13 rows.
            int nbRows = Math.Min(matrix.NbRows, Math.Max(matrix.IxRow, matrix.NbHeaderRows));
            // The constructor adds NbHeaderRows, so passing nbRows - 1 gives exactly nbRows rows,
            // 13 in the example.
            var trimmed = new DataMatrix(nbRows - matrix.NbHeaderRows, nbColumns);
            for (int ixRow = 0; ixRow < nbRows; ixRow++)
                for (int ixColumn = 0; ixColumn < nbColumns; ixColumn++)
                    trimmed._matrix[ixRow, ixColumn] = matrix._matrix[ixRow, ixColumn];
            // Turns nulls and any value whose text is "0" into "". A measured 0 or 0.0 therefore
            // shows as an empty cell, and no cell is null when exportToExcel calls ToString on
            // column 8.
            trimmed.deleteZeros();
            // The fields are passed by ref, but exportToExcel does not reassign them.
            exportToExcel(ref excelApp, ref workbook, sheetName, trimmed);
            nbSheets++;
        }

        /// <summary>
        /// Twelve client labels, in the column order used by createExcelClientRow.
        /// </summary>
        private static void createExcelClientsHeader(ref DataMatrix matrix)
        {
            matrix._matrix[matrix.IxRow, 0] = Resource.S_ExcelHeader_CustomID;
            matrix._matrix[matrix.IxRow, 1] = Resource.S_ExcelHeader_FirstName;
            matrix._matrix[matrix.IxRow, 2] = Resource.S_ExcelHeader_LastName;
            matrix._matrix[matrix.IxRow, 3] = Resource.S_ExcelHeader_Birthday;
            matrix._matrix[matrix.IxRow, 4] = Resource.S_ExcelHeader_Gender;
            matrix._matrix[matrix.IxRow, 5] = Resource.S_ExcelHeader_Height + " (" + Program.HeightUnit + ")";
            matrix._matrix[matrix.IxRow, 6] = Resource.S_ExcelHeader_Weight + " (" + Program.WeightUnit + ")";
            matrix._matrix[matrix.IxRow, 7] = Resource.S_ExcelHeader_Sensitivity;
            matrix._matrix[matrix.IxRow, 8] = Resource.S_ExcelHeader_Street;
            matrix._matrix[matrix.IxRow, 9] = Resource.S_ExcelHeader_Housenumber;
            matrix._matrix[matrix.IxRow, 10] = Resource.S_ExcelHeader_Zipcode;
            matrix._matrix[matrix.IxRow, 11] = Resource.S_ExcelHeader_City;
            matrix.IxRow++;
        }

        /// <summary>
        /// One client row. Address fields come straight from the node's DataRow, and a DBNull
        /// column becomes "" through ToString.
        /// </summary>
        private void createExcelClientRow(Client client, DataRow dataRow, ref DataMatrix matrix)
        {
            // The percentage here is the one forEachClient set for this client.
            _progressReportMessage = string.Format(Resource.S_ExcelExport_MsgClient, _progressPercentage,
                _ixClient + 1, _nbClients);
            _backgroundWorker1.ReportProgress(_progressPercentage);
            matrix._matrix[matrix.IxRow, 0] = dataRow["CUSTOMPATIENTID"].ToString();
            matrix._matrix[matrix.IxRow, 1] = client.FirstName;
            matrix._matrix[matrix.IxRow, 2] = client.LastName;
            matrix._matrix[matrix.IxRow, 3] = client.BirthDayAsString;
            matrix._matrix[matrix.IxRow, 4] = client.GenderAsString;
            matrix._matrix[matrix.IxRow, 5] = Program.ConvertHeight(client.Height);
            matrix._matrix[matrix.IxRow, 6] = Program.ConvertKilogramm(client.Weight);
            matrix._matrix[matrix.IxRow, 7] = client.Sensitivity;
            matrix._matrix[matrix.IxRow, 8] = dataRow["STREET"].ToString();
            matrix._matrix[matrix.IxRow, 9] = dataRow["HOUSENUMBER"].ToString();
            matrix._matrix[matrix.IxRow, 10] = dataRow["ZIPCODE"].ToString();
            matrix._matrix[matrix.IxRow, 11] = dataRow["CITY"].ToString();
            matrix.IxRow++;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // The button is disabled while an export runs, from the Start click until the
            // Completed handler.
            Close();
        }

        /// <summary>
        /// Disposes the designer components; the Excel objects are handled in
        /// backgroundWorker1_Completed, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The button click handlers are attached here and the worker events in
        /// the constructor, which also replaces the literal texts below with resource strings.
        /// </summary>
        private void InitializeComponent()
        {
            this._buttonStart = new System.Windows.Forms.Button();
            this._progressBar1 = new System.Windows.Forms.ProgressBar();
            this._backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this._msgText = new System.Windows.Forms.Label();
            this._buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this._buttonStart.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this._buttonStart.Location = new System.Drawing.Point(171, 84);
            this._buttonStart.Name = "_buttonStart";
            this._buttonStart.Size = new System.Drawing.Size(135, 23);
            this._buttonStart.TabIndex = 0;
            this._buttonStart.Text = "Starte Export";
            this._buttonStart.UseVisualStyleBackColor = true;
            this._buttonStart.Click += new System.EventHandler(this._startButton_Click);
            this._progressBar1.Location = new System.Drawing.Point(12, 44);
            this._progressBar1.Name = "_progressBar1";
            this._progressBar1.Size = new System.Drawing.Size(443, 23);
            this._progressBar1.TabIndex = 1;
            this._msgText.AutoSize = true;
            this._msgText.Location = new System.Drawing.Point(14, 16);
            this._msgText.Name = "_msgText";
            this._msgText.Size = new System.Drawing.Size(72, 15);
            this._msgText.TabIndex = 2;
            this._msgText.Text = "ExcelExport";
            this._buttonClose.Location = new System.Drawing.Point(171, 126);
            this._buttonClose.Name = "_buttonClose";
            this._buttonClose.Size = new System.Drawing.Size(135, 23);
            this._buttonClose.TabIndex = 3;
            this._buttonClose.Text = "Beenden";
            this._buttonClose.UseVisualStyleBackColor = true;
            this._buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 173);
            this.Controls.Add(_buttonClose);
            this.Controls.Add(_msgText);
            this.Controls.Add(_progressBar1);
            this.Controls.Add(_buttonStart);
            this.Name = "ExcelExportDialog";
            this.Text = "ExcelExport-Dialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Selects which scripts createExcelScriptRows writes; WeightCalibration matches neither of
        /// its tests.
        /// </summary>
        private enum StepType
        {
            Step4,
            StepOther,
            WeightCalibration
        }
        /// <summary>
        /// Fixed-size grid of cell values with a row cursor. Builders write at row IxRow and
        /// advance it, and the first row is reserved for the header. Writing past NbRows or
        /// NbColumns throws IndexOutOfRangeException, so the sizes come from the counts made in
        /// collectDataAndExport.
        /// </summary>
        private class DataMatrix
        {
            /// <summary>
            /// Session count the script header was built for; createExcelScriptRows pads shorter
            /// scripts up to it.
            /// </summary>
            public int NbMaxSessions;
            /// <summary>
            /// Values handed to Excel in one range assignment; boxed numbers and strings can be
            /// mixed.
            /// </summary>
            public object[,] _matrix;
            /// <summary>
            /// One header row, which the constructor adds to the requested row count.
            /// </summary>
            public int NbHeaderRows = 1;
            public int NbColumns;
            public int NbRows;
            /// <summary>
            /// Next row to write; it is 1 once the header has been written.
            /// </summary>
            public int IxRow;
            public int IxColumn;
            /// <summary>
            /// nbRows counts data rows only, so new DataMatrix(5, 12) holds 6 rows of 12 columns,
            /// all null at first.
            /// </summary>
            public DataMatrix(int nbRows, int nbColumns)
            {
                NbColumns = nbColumns;
                NbRows = nbRows + NbHeaderRows;
                _matrix = new object[NbRows, NbColumns];
                IxRow = 0;
                IxColumn = 0;
            }
            /// <summary>
            /// Blanks nulls and values whose ToString is "0"; values such as 0.5 or the string "00"
            /// stay.
            /// </summary>
            public void deleteZeros()
            {
                for (int ixColumn = 0; ixColumn < NbColumns; ixColumn++)
                {
                    for (int ixRow = 0; ixRow < NbRows; ixRow++)
                    {
                        if (_matrix[ixRow, ixColumn] == null || _matrix[ixRow, ixColumn].ToString() == "0")
                            _matrix[ixRow, ixColumn] = "";
                    }
                }
            }
        }
    }
}
