namespace NormeZo
{
    partial class ReadModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            this.Hide();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadModule));
            System.Windows.Forms.Label _labelCountDown;
            System.Windows.Forms.Label _labelTimeBeforeStartUnit;
            System.Windows.Forms.Label _labelReadingDurationUnit;
            System.Windows.Forms.Label _labelDuration;
            System.Windows.Forms.Label _labelReadingType;
            System.Windows.Forms.Label _labelGraphMode;
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._panelDraw = new System.Windows.Forms.Panel();
            this._gbSensitivity = new System.Windows.Forms.GroupBox();
            this._labelSensitivity = new System.Windows.Forms.Label();
            this._tbSensitivity = new System.Windows.Forms.TrackBar();
            this._tabControlBasic = new System.Windows.Forms.TabControl();
            this._tpScript = new System.Windows.Forms.TabPage();
            this._cbScripts = new System.Windows.Forms.ComboBox();
            this._rtbScript = new System.Windows.Forms.RichTextBox();
            this._tpSingle = new System.Windows.Forms.TabPage();
            this._clbType = new System.Windows.Forms.CheckedListBox();
            this._numericUpDownDuration = new System.Windows.Forms.NumericUpDown();
            this._numericUpDownCountDown = new System.Windows.Forms.NumericUpDown();
            this._tpViewOptions = new System.Windows.Forms.TabPage();
            this._comboBoxGraphMode = new System.Windows.Forms.ComboBox();
            this._gbOptionsBackGround = new System.Windows.Forms.GroupBox();
            this._rbOptBGCrossHair = new System.Windows.Forms.RadioButton();
            this._rbOptBGCross = new System.Windows.Forms.RadioButton();
            this._rbOptBGNone = new System.Windows.Forms.RadioButton();
            this._labelClient = new System.Windows.Forms.Label();
            this._btnStart = new System.Windows.Forms.Button();
            this._cbClients = new System.Windows.Forms.ComboBox();
            this._pbTimeLeft = new System.Windows.Forms.ProgressBar();
            this._labelTimeLeft = new System.Windows.Forms.Label();
            this._timerCountDown = new System.Windows.Forms.Timer(this.components);
            this._timeChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            _labelCountDown = new System.Windows.Forms.Label();
            _labelTimeBeforeStartUnit = new System.Windows.Forms.Label();
            _labelReadingDurationUnit = new System.Windows.Forms.Label();
            _labelDuration = new System.Windows.Forms.Label();
            _labelReadingType = new System.Windows.Forms.Label();
            _labelGraphMode = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this._gbSensitivity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).BeginInit();
            this._tabControlBasic.SuspendLayout();
            this._tpScript.SuspendLayout();
            this._tpSingle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountDown)).BeginInit();
            this._tpViewOptions.SuspendLayout();
            this._gbOptionsBackGround.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._timeChart)).BeginInit();
            this.SuspendLayout();
            // 
            // _labelDuration
            // 
            resources.ApplyResources(_labelDuration, "_labelDuration");
            _labelDuration.Name = "_labelDuration";
            // 
            // _labelReadingDurationUnit
            // 
            resources.ApplyResources(_labelReadingDurationUnit, "_labelReadingDurationUnit");
            _labelReadingDurationUnit.Name = "_labelReadingDurationUnit";
            // 
            // _labelTimeBeforeStartUnit
            // 
            resources.ApplyResources(_labelTimeBeforeStartUnit, "_labelTimeBeforeStartUnit");
            _labelTimeBeforeStartUnit.Name = "_labelTimeBeforeStartUnit";
            // 
            // _labelCountDown
            // 
            resources.ApplyResources(_labelCountDown, "_labelCountDown");
            _labelCountDown.Name = "_labelCountDown";
            // 
            // _labelReadingType
            // 
            resources.ApplyResources(_labelReadingType, "_labelReadingType");
            _labelReadingType.Name = "_labelReadingType";
            // 
            // _labelGraphMode
            // 
            resources.ApplyResources(_labelGraphMode, "_labelGraphMode");
            _labelGraphMode.Name = "_labelGraphMode";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._timeChart);
            this.splitContainer1.Panel1.Controls.Add(this._panelDraw);
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this._gbSensitivity);
            this.splitContainer1.Panel2.Controls.Add(this._tabControlBasic);
            this.splitContainer1.Panel2.Controls.Add(this._labelClient);
            this.splitContainer1.Panel2.Controls.Add(this._btnStart);
            this.splitContainer1.Panel2.Controls.Add(this._cbClients);
            this.splitContainer1.Panel2.Controls.Add(this._pbTimeLeft);
            this.splitContainer1.Panel2.Controls.Add(this._labelTimeLeft);
            this.splitContainer1.TabStop = false;
            // 
            // _panelDraw
            // 
            this._panelDraw.BackColor = System.Drawing.Color.White;
            this._panelDraw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this._panelDraw, "_panelDraw");
            this._panelDraw.Name = "_panelDraw";
            this._panelDraw.Paint += new System.Windows.Forms.PaintEventHandler(this._panelDraw_Paint);
            // 
            // _gbSensitivity
            // 
            resources.ApplyResources(this._gbSensitivity, "_gbSensitivity");
            this._gbSensitivity.Controls.Add(this._labelSensitivity);
            this._gbSensitivity.Controls.Add(this._tbSensitivity);
            this._gbSensitivity.Name = "_gbSensitivity";
            this._gbSensitivity.TabStop = false;
            // 
            // _labelSensitivity
            // 
            resources.ApplyResources(this._labelSensitivity, "_labelSensitivity");
            this._labelSensitivity.Name = "_labelSensitivity";
            // 
            // _tbSensitivity
            // 
            resources.ApplyResources(this._tbSensitivity, "_tbSensitivity");
            this._tbSensitivity.BackColor = System.Drawing.SystemColors.Control;
            this._tbSensitivity.Name = "_tbSensitivity";
            this._tbSensitivity.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // _tabControlBasic
            // 
            resources.ApplyResources(this._tabControlBasic, "_tabControlBasic");
            this._tabControlBasic.Controls.Add(this._tpScript);
            this._tabControlBasic.Controls.Add(this._tpSingle);
            this._tabControlBasic.Controls.Add(this._tpViewOptions);
            this._tabControlBasic.HotTrack = true;
            this._tabControlBasic.Name = "_tabControlBasic";
            this._tabControlBasic.SelectedIndex = 0;
            this._tabControlBasic.Selected += new System.Windows.Forms.TabControlEventHandler(this._tabControlBasic_Selected);
            // 
            // _tpScript
            // 
            this._tpScript.Controls.Add(this._cbScripts);
            this._tpScript.Controls.Add(this._rtbScript);
            resources.ApplyResources(this._tpScript, "_tpScript");
            this._tpScript.Name = "_tpScript";
            this._tpScript.UseVisualStyleBackColor = true;
            // 
            // _cbScripts
            // 
            resources.ApplyResources(this._cbScripts, "_cbScripts");
            this._cbScripts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbScripts.FormattingEnabled = true;
            this._cbScripts.Name = "_cbScripts";
            // 
            // _rtbScript
            // 
            resources.ApplyResources(this._rtbScript, "_rtbScript");
            this._rtbScript.Name = "_rtbScript";
            this._rtbScript.ReadOnly = true;
            // 
            // _tpSingle
            // 
            this._tpSingle.Controls.Add(this._clbType);
            this._tpSingle.Controls.Add(_labelCountDown);
            this._tpSingle.Controls.Add(this._numericUpDownDuration);
            this._tpSingle.Controls.Add(_labelTimeBeforeStartUnit);
            this._tpSingle.Controls.Add(this._numericUpDownCountDown);
            this._tpSingle.Controls.Add(_labelReadingDurationUnit);
            this._tpSingle.Controls.Add(_labelDuration);
            this._tpSingle.Controls.Add(_labelReadingType);
            resources.ApplyResources(this._tpSingle, "_tpSingle");
            this._tpSingle.Name = "_tpSingle";
            this._tpSingle.UseVisualStyleBackColor = true;
            // 
            // _clbType
            // 
            resources.ApplyResources(this._clbType, "_clbType");
            this._clbType.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._clbType.CheckOnClick = true;
            this._clbType.FormattingEnabled = true;
            this._clbType.Name = "_clbType";
            this._clbType.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._clbType_ItemCheck);
            this._clbType.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._clbType_Format);
            // 
            // _numericUpDownDuration
            // 
            resources.ApplyResources(this._numericUpDownDuration, "_numericUpDownDuration");
            this._numericUpDownDuration.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._numericUpDownDuration.Maximum = new decimal(new int[] {
            900,
            0,
            0,
            0});
            this._numericUpDownDuration.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._numericUpDownDuration.Name = "_numericUpDownDuration";
            this._numericUpDownDuration.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // _numericUpDownCountDown
            // 
            resources.ApplyResources(this._numericUpDownCountDown, "_numericUpDownCountDown");
            this._numericUpDownCountDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._numericUpDownCountDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._numericUpDownCountDown.Name = "_numericUpDownCountDown";
            this._numericUpDownCountDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // _tpViewOptions
            // 
            this._tpViewOptions.Controls.Add(this._comboBoxGraphMode);
            this._tpViewOptions.Controls.Add(_labelGraphMode);
            this._tpViewOptions.Controls.Add(this._gbOptionsBackGround);
            resources.ApplyResources(this._tpViewOptions, "_tpViewOptions");
            this._tpViewOptions.Name = "_tpViewOptions";
            this._tpViewOptions.UseVisualStyleBackColor = true;
            // 
            // _comboBoxGraphMode
            // 
            resources.ApplyResources(this._comboBoxGraphMode, "_comboBoxGraphMode");
            this._comboBoxGraphMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxGraphMode.FormattingEnabled = true;
            this._comboBoxGraphMode.Items.AddRange(new object[] {
            resources.GetString("_comboBoxGraphMode.Items"),
            resources.GetString("_comboBoxGraphMode.Items1")});
            this._comboBoxGraphMode.Name = "_comboBoxGraphMode";
            this._comboBoxGraphMode.SelectedIndexChanged += new System.EventHandler(this._comboBoxGraphMode_SelectedIndexChanged);
            // 
            // _gbOptionsBackGround
            // 
            resources.ApplyResources(this._gbOptionsBackGround, "_gbOptionsBackGround");
            this._gbOptionsBackGround.Controls.Add(this._rbOptBGCrossHair);
            this._gbOptionsBackGround.Controls.Add(this._rbOptBGCross);
            this._gbOptionsBackGround.Controls.Add(this._rbOptBGNone);
            this._gbOptionsBackGround.Name = "_gbOptionsBackGround";
            this._gbOptionsBackGround.TabStop = false;
            // 
            // _rbOptBGCrossHair
            // 
            resources.ApplyResources(this._rbOptBGCrossHair, "_rbOptBGCrossHair");
            this._rbOptBGCrossHair.Name = "_rbOptBGCrossHair";
            this._rbOptBGCrossHair.TabStop = true;
            this._rbOptBGCrossHair.UseVisualStyleBackColor = true;
            this._rbOptBGCrossHair.CheckedChanged += new System.EventHandler(this._rbOptBG_CheckedChanged);
            // 
            // _rbOptBGCross
            // 
            resources.ApplyResources(this._rbOptBGCross, "_rbOptBGCross");
            this._rbOptBGCross.Name = "_rbOptBGCross";
            this._rbOptBGCross.TabStop = true;
            this._rbOptBGCross.UseVisualStyleBackColor = true;
            this._rbOptBGCross.CheckedChanged += new System.EventHandler(this._rbOptBG_CheckedChanged);
            // 
            // _rbOptBGNone
            // 
            resources.ApplyResources(this._rbOptBGNone, "_rbOptBGNone");
            this._rbOptBGNone.Name = "_rbOptBGNone";
            this._rbOptBGNone.TabStop = true;
            this._rbOptBGNone.UseVisualStyleBackColor = true;
            this._rbOptBGNone.CheckedChanged += new System.EventHandler(this._rbOptBG_CheckedChanged);
            // 
            // _labelClient
            // 
            resources.ApplyResources(this._labelClient, "_labelClient");
            this._labelClient.Name = "_labelClient";
            // 
            // _btnStart
            // 
            resources.ApplyResources(this._btnStart, "_btnStart");
            this._btnStart.Name = "_btnStart";
            this._btnStart.UseVisualStyleBackColor = true;
            this._btnStart.Click += new System.EventHandler(this._btnStart_Click);
            // 
            // _cbClients
            // 
            resources.ApplyResources(this._cbClients, "_cbClients");
            this._cbClients.FormattingEnabled = true;
            this._cbClients.Name = "_cbClients";
            // 
            // _pbTimeLeft
            // 
            resources.ApplyResources(this._pbTimeLeft, "_pbTimeLeft");
            this._pbTimeLeft.Maximum = 1000;
            this._pbTimeLeft.Name = "_pbTimeLeft";
            // 
            // _labelTimeLeft
            // 
            this._labelTimeLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this._labelTimeLeft, "_labelTimeLeft");
            this._labelTimeLeft.Name = "_labelTimeLeft";
            // 
            // _timerCountDown
            // 
            this._timerCountDown.Tick += new System.EventHandler(this._timerCountDown_Tick);
            // 
            // _timeChart
            // 
            resources.ApplyResources(this._timeChart, "_chartTime");
            chartArea1.BackImageWrapMode = System.Windows.Forms.DataVisualization.Charting.ChartImageWrapMode.Scaled;
            chartArea1.Name = "ChartArea1";
            this._timeChart.ChartAreas.Add(chartArea1);
            this._timeChart.Name = "_chartTime";
            series1.ChartArea = "ChartArea1";
            series1.Name = "Series1";
            this._timeChart.Series.Add(series1);
            // 
            // ReadModule
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ReadModule";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReadModule_FormClosing);
            this.Load += new System.EventHandler(this.ReadModule_Load);
            this.ResizeBegin += new System.EventHandler(this.ReadModule_ResizeBegin);
            this.Resize += new System.EventHandler(this.ReadModule_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this._gbSensitivity.ResumeLayout(false);
            this._gbSensitivity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tbSensitivity)).EndInit();
            this._tabControlBasic.ResumeLayout(false);
            this._tpScript.ResumeLayout(false);
            this._tpSingle.ResumeLayout(false);
            this._tpSingle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCountDown)).EndInit();
            this._tpViewOptions.ResumeLayout(false);
            this._tpViewOptions.PerformLayout();
            this._gbOptionsBackGround.ResumeLayout(false);
            this._gbOptionsBackGround.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._timeChart)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code

        private System.Windows.Forms.Timer _timerCountDown;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel _panelDraw;
        private System.Windows.Forms.TabControl _tabControlBasic;
        private System.Windows.Forms.TabPage _tpScript;
        private System.Windows.Forms.ComboBox _cbScripts;
        private System.Windows.Forms.RichTextBox _rtbScript;
        private System.Windows.Forms.Label _labelClient;
        private System.Windows.Forms.ComboBox _cbClients;
        private System.Windows.Forms.Label _labelTimeLeft;
        private System.Windows.Forms.ProgressBar _pbTimeLeft;
        private System.Windows.Forms.Button _btnStart;
        private System.Windows.Forms.TabPage _tpSingle;
        private System.Windows.Forms.CheckedListBox _clbType;
        protected System.Windows.Forms.NumericUpDown _numericUpDownDuration;
        protected System.Windows.Forms.NumericUpDown _numericUpDownCountDown;
        private System.Windows.Forms.TabPage _tpViewOptions;
        private System.Windows.Forms.TrackBar _tbSensitivity;
        private System.Windows.Forms.ComboBox _comboBoxGraphMode;
        private System.Windows.Forms.GroupBox _gbOptionsBackGround;
        private System.Windows.Forms.RadioButton _rbOptBGCrossHair;
        private System.Windows.Forms.RadioButton _rbOptBGCross;
        private System.Windows.Forms.RadioButton _rbOptBGNone;
        private System.Windows.Forms.Label _labelSensitivity;
        private System.Windows.Forms.GroupBox _gbSensitivity;
        private System.Windows.Forms.DataVisualization.Charting.Chart _timeChart;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
