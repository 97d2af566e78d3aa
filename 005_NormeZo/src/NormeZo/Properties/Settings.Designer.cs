namespace NormeZo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 800, 600")]
        public global::System.Drawing.Rectangle CDBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["CDBounds"]));
            }
            set {
                this["CDBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point CDLocation {
            get {
                return ((global::System.Drawing.Point)(this["CDLocation"]));
            }
            set {
                this["CDLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition CDStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["CDStartPosition"]));
            }
            set {
                this["CDStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClientsDb_AutomaticExport {
            get {
                return ((bool)(this["ClientsDb_AutomaticExport"]));
            }
            set {
                this["ClientsDb_AutomaticExport"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ClientsDb_AutomaticImport {
            get {
                return ((bool)(this["ClientsDb_AutomaticImport"]));
            }
            set {
                this["ClientsDb_AutomaticImport"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ClientsDb_ShouldContact {
            get {
                return ((bool)(this["ClientsDb_ShouldContact"]));
            }
            set {
                this["ClientsDb_ShouldContact"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 450, 500")]
        public global::System.Drawing.Rectangle CM_CPBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["CM_CPBounds"]));
            }
            set {
                this["CM_CPBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point CM_CPLocation {
            get {
                return ((global::System.Drawing.Point)(this["CM_CPLocation"]));
            }
            set {
                this["CM_CPLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition CM_CPStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["CM_CPStartPosition"]));
            }
            set {
                this["CM_CPStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 450, 500")]
        public global::System.Drawing.Rectangle CM_NPBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["CM_NPBounds"]));
            }
            set {
                this["CM_NPBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point CM_NPLocation {
            get {
                return ((global::System.Drawing.Point)(this["CM_NPLocation"]));
            }
            set {
                this["CM_NPLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition CM_NPStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["CM_NPStartPosition"]));
            }
            set {
                this["CM_NPStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 800, 600")]
        public global::System.Drawing.Rectangle CMBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["CMBounds"]));
            }
            set {
                this["CMBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point CMLocation {
            get {
                return ((global::System.Drawing.Point)(this["CMLocation"]));
            }
            set {
                this["CMLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition CMStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["CMStartPosition"]));
            }
            set {
                this["CMStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800, 600")]
        public global::System.Drawing.Size ComparisonPrintPreviewSize {
            get {
                return ((global::System.Drawing.Size)(this["ComparisonPrintPreviewSize"]));
            }
            set {
                this["ComparisonPrintPreviewSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CsvExportDirectory {
            get {
                return ((string)(this["CsvExportDirectory"]));
            }
            set {
                this["CsvExportDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DensityColouringSpeed {
            get {
                return ((int)(this["DensityColouringSpeed"]));
            }
            set {
                this["DensityColouringSpeed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int DFBufferLength {
            get {
                return ((int)(this["DFBufferLength"]));
            }
            set {
                this["DFBufferLength"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DMDeviceID {
            get {
                return ((string)(this["DMDeviceID"]));
            }
            set {
                this["DMDeviceID"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DMMirrorX {
            get {
                return ((bool)(this["DMMirrorX"]));
            }
            set {
                this["DMMirrorX"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DMMirrorY {
            get {
                return ((bool)(this["DMMirrorY"]));
            }
            set {
                this["DMMirrorY"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public float DMOriginX {
            get {
                return ((float)(this["DMOriginX"]));
            }
            set {
                this["DMOriginX"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public float DMOriginY {
            get {
                return ((float)(this["DMOriginY"]));
            }
            set {
                this["DMOriginY"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DoExportNewData {
            get {
                return ((bool)(this["DoExportNewData"]));
            }
            set {
                this["DoExportNewData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExcelExportDirectory {
            get {
                return ((string)(this["ExcelExportDirectory"]));
            }
            set {
                this["ExcelExportDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 1069, 717")]
        public global::System.Drawing.Rectangle IDMV_Bounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["IDMV_Bounds"]));
            }
            set {
                this["IDMV_Bounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IDMV_IsFreeWindow {
            get {
                return ((bool)(this["IDMV_IsFreeWindow"]));
            }
            set {
                this["IDMV_IsFreeWindow"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point IDMV_Location {
            get {
                return ((global::System.Drawing.Point)(this["IDMV_Location"]));
            }
            set {
                this["IDMV_Location"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition IDMV_StartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["IDMV_StartPosition"]));
            }
            set {
                this["IDMV_StartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string InputDataModuleSettings {
            get {
                return ((string)(this["InputDataModuleSettings"]));
            }
            set {
                this["InputDataModuleSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MW_CG_TumbleRisk2012 {
            get {
                return ((bool)(this["MW_CG_TumbleRisk2012"]));
            }
            set {
                this["MW_CG_TumbleRisk2012"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MW_DoAutomaticCalibration {
            get {
                return ((bool)(this["MW_DoAutomaticCalibration"]));
            }
            set {
                this["MW_DoAutomaticCalibration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int MW_gbQuick_Splitter {
            get {
                return ((int)(this["MW_gbQuick_Splitter"]));
            }
            set {
                this["MW_gbQuick_Splitter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int MW_LastSelectedClientIndex {
            get {
                return ((int)(this["MW_LastSelectedClientIndex"]));
            }
            set {
                this["MW_LastSelectedClientIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int MW_LastSelectedClientReadIndex {
            get {
                return ((int)(this["MW_LastSelectedClientReadIndex"]));
            }
            set {
                this["MW_LastSelectedClientReadIndex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MW_ShowDegree {
            get {
                return ((bool)(this["MW_ShowDegree"]));
            }
            set {
                this["MW_ShowDegree"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MW_ShowInputModuleAtStart {
            get {
                return ((bool)(this["MW_ShowInputModuleAtStart"]));
            }
            set {
                this["MW_ShowInputModuleAtStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MW_ShowQuickButtons {
            get {
                return ((bool)(this["MW_ShowQuickButtons"]));
            }
            set {
                this["MW_ShowQuickButtons"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MW_ShowStatisticModuleAtStart {
            get {
                return ((bool)(this["MW_ShowStatisticModuleAtStart"]));
            }
            set {
                this["MW_ShowStatisticModuleAtStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MW_ShowTrainingsModuleAtStart {
            get {
                return ((bool)(this["MW_ShowTrainingsModuleAtStart"]));
            }
            set {
                this["MW_ShowTrainingsModuleAtStart"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PdfExportDirectory {
            get {
                return ((string)(this["PdfExportDirectory"]));
            }
            set {
                this["PdfExportDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PresetExportDirectory {
            get {
                return ((string)(this["PresetExportDirectory"]));
            }
            set {
                this["PresetExportDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800, 600")]
        public global::System.Drawing.Size PrintEnginePreviewSize {
            get {
                return ((global::System.Drawing.Size)(this["PrintEnginePreviewSize"]));
            }
            set {
                this["PrintEnginePreviewSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public decimal ReadModuleSingleMeasurementCountdown {
            get {
                return ((decimal)(this["ReadModuleSingleMeasurementCountdown"]));
            }
            set {
                this["ReadModuleSingleMeasurementCountdown"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public decimal ReadModuleSingleMeasurementDuration {
            get {
                return ((decimal)(this["ReadModuleSingleMeasurementDuration"]));
            }
            set {
                this["ReadModuleSingleMeasurementDuration"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RemainingDays {
            get {
                return ((int)(this["RemainingDays"]));
            }
            set {
                this["RemainingDays"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 900, 600")]
        public global::System.Drawing.Rectangle RMBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["RMBounds"]));
            }
            set {
                this["RMBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RMDisplay {
            get {
                return ((int)(this["RMDisplay"]));
            }
            set {
                this["RMDisplay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point RMLocation {
            get {
                return ((global::System.Drawing.Point)(this["RMLocation"]));
            }
            set {
                this["RMLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition RMStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["RMStartPosition"]));
            }
            set {
                this["RMStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowMeasurementTypeAsDepictedInScript {
            get {
                return ((bool)(this["ShowMeasurementTypeAsDepictedInScript"]));
            }
            set {
                this["ShowMeasurementTypeAsDepictedInScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNoClientWarning {
            get {
                return ((bool)(this["ShowNoClientWarning"]));
            }
            set {
                this["ShowNoClientWarning"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 1000, 700")]
        public global::System.Drawing.Rectangle SM_SD4Bounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["SM_SD4Bounds"]));
            }
            set {
                this["SM_SD4Bounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SM_SD4Location {
            get {
                return ((global::System.Drawing.Point)(this["SM_SD4Location"]));
            }
            set {
                this["SM_SD4Location"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SM_SD4SplitterDistance {
            get {
                return ((int)(this["SM_SD4SplitterDistance"]));
            }
            set {
                this["SM_SD4SplitterDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition SM_SD4StartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["SM_SD4StartPosition"]));
            }
            set {
                this["SM_SD4StartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 1000, 700")]
        public global::System.Drawing.Rectangle SM_SDBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["SM_SDBounds"]));
            }
            set {
                this["SM_SDBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SM_SDLocation {
            get {
                return ((global::System.Drawing.Point)(this["SM_SDLocation"]));
            }
            set {
                this["SM_SDLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("9")]
        public uint SM_SDScreens {
            get {
                return ((uint)(this["SM_SDScreens"]));
            }
            set {
                this["SM_SDScreens"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SM_SDSplitterDistance {
            get {
                return ((int)(this["SM_SDSplitterDistance"]));
            }
            set {
                this["SM_SDSplitterDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition SM_SDStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["SM_SDStartPosition"]));
            }
            set {
                this["SM_SDStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 450, 573")]
        public global::System.Drawing.Rectangle SMBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["SMBounds"]));
            }
            set {
                this["SMBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SMLocation {
            get {
                return ((global::System.Drawing.Point)(this["SMLocation"]));
            }
            set {
                this["SMLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition SMStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["SMStartPosition"]));
            }
            set {
                this["SMStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int TM_PG_LowerTrack {
            get {
                return ((int)(this["TM_PG_LowerTrack"]));
            }
            set {
                this["TM_PG_LowerTrack"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int TM_PG_UpperTrack {
            get {
                return ((int)(this["TM_PG_UpperTrack"]));
            }
            set {
                this["TM_PG_UpperTrack"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int TM_UpdateRate_FPS {
            get {
                return ((int)(this["TM_UpdateRate_FPS"]));
            }
            set {
                this["TM_UpdateRate_FPS"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 900, 600")]
        public global::System.Drawing.Rectangle TMBounds {
            get {
                return ((global::System.Drawing.Rectangle)(this["TMBounds"]));
            }
            set {
                this["TMBounds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point TMLocation {
            get {
                return ((global::System.Drawing.Point)(this["TMLocation"]));
            }
            set {
                this["TMLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int TMSplitterDistance {
            get {
                return ((int)(this["TMSplitterDistance"]));
            }
            set {
                this["TMSplitterDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Manual")]
        public global::System.Windows.Forms.FormStartPosition TMStartPosition {
            get {
                return ((global::System.Windows.Forms.FormStartPosition)(this["TMStartPosition"]));
            }
            set {
                this["TMStartPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TraceLogExportDirectory {
            get {
                return ((string)(this["TraceLogExportDirectory"]));
            }
            set {
                this["TraceLogExportDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool useCustomerData {
            get {
                return ((bool)(this["useCustomerData"]));
            }
            set {
                this["useCustomerData"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool useLogo {
            get {
                return ((bool)(this["useLogo"]));
            }
            set {
                this["useLogo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseStableSampleRate {
            get {
                return ((bool)(this["UseStableSampleRate"]));
            }
            set {
                this["UseStableSampleRate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float VisualizationScaleFactor {
            get {
                return ((float)(this["VisualizationScaleFactor"]));
            }
            set {
                this["VisualizationScaleFactor"] = value;
            }
        }
    }
}
