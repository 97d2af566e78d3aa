namespace NormeZo
{
    partial class StatsModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel _contextPanel;

        private DBTreeView _dbTreeViewData;
        private System.Windows.Forms.GroupBox _gbSearch;
        private System.Windows.Forms.Label _labelSearchName;
        private System.Windows.Forms.TextBox _tbSearchName;
        private System.Windows.Forms.Button _buttonActualize;
        private System.Windows.Forms.Button _buttonExcelExport;
        
        private System.Windows.Forms.Button _contextButton1;
        private System.Windows.Forms.Button _contextButton2;
        private System.Windows.Forms.Button _contextButton3;
        private System.Windows.Forms.Button _contextButton4;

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
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._contextPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._contextButton1 = new System.Windows.Forms.Button();
            this._contextButton2 = new System.Windows.Forms.Button();
            this._contextButton3 = new System.Windows.Forms.Button();
            this._contextButton4 = new System.Windows.Forms.Button();
            this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._gbSearch = new System.Windows.Forms.GroupBox();
            this._buttonExcelExport = new System.Windows.Forms.Button();
            this._buttonActualize = new System.Windows.Forms.Button();
            this._labelSearchName = new System.Windows.Forms.Label();
            this._tbSearchName = new System.Windows.Forms.TextBox();
            this._dbTreeViewData = new NormeZo.DBTreeView();
            this._tableLayoutPanel1.SuspendLayout();
            this._gbSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this._tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._tableLayoutPanel1.ColumnCount = 1;
            this._tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel1.Name = "tableLayoutPanel1";
            this._tableLayoutPanel1.RowCount = 3;
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            _tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize, 100F));
            this._tableLayoutPanel1.Size = new System.Drawing.Size(450, 573);
            this._tableLayoutPanel1.TabIndex = 1;

            this._tableLayoutPanel1.Controls.Add(this._contextPanel, 0, 0);
            this._tableLayoutPanel1.Controls.Add(this._dbTreeViewData, 0, 1);
            this._tableLayoutPanel1.Controls.Add(this._gbSearch, 0, 2);

            // 
            // _contextPanel
            // 
            this._contextPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));

            this._contextPanel.Location = new System.Drawing.Point(3, 3);
            this._contextPanel.Name = "flowLayoutPanel1";
            this._contextPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            
            _contextPanel.Controls.Add(this._contextButton1);
            _contextPanel.Controls.Add(this._contextButton2);
            _contextPanel.Controls.Add(this._contextButton3);
            _contextPanel.Controls.Add(this._contextButton4);



            // 
            // gbSearch
            // 
            this._gbSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right));
            this._gbSearch.AutoSize = true;
            this._gbSearch.Controls.Add(this._buttonExcelExport);
            this._gbSearch.Controls.Add(this._buttonActualize);
            this._gbSearch.Controls.Add(this._labelSearchName);
            this._gbSearch.Controls.Add(this._tbSearchName);
            this._gbSearch.Location = new System.Drawing.Point(0, 5);
            this._gbSearch.Margin = new System.Windows.Forms.Padding(5);
            this._gbSearch.MinimumSize = new System.Drawing.Size(0, 100);
            this._gbSearch.Name = "_gbSearch";
            this._gbSearch.Padding = new System.Windows.Forms.Padding(0);
            
            this._gbSearch.Size = new System.Drawing.Size(450, 127);
            this._gbSearch.TabIndex = 0;
            this._gbSearch.TabStop = false;
            this._gbSearch.Text = "SUCHE";

            this._contextButton1.Visible = false;
            this._contextButton1.AutoSize = true;

            this._contextButton2.Visible = false;
            this._contextButton2.AutoSize = true;

            this._contextButton3.Visible = false;
            this._contextButton3.AutoSize = true;

            this._contextButton4.Visible = false;
            this._contextButton4.AutoSize = true;

            // 
            // _buttonExcelExport
            // 
            this._buttonExcelExport.Location = new System.Drawing.Point(32, 70);
            this._buttonExcelExport.Margin = new System.Windows.Forms.Padding(10);
            this._buttonExcelExport.Name = "_buttonExcelExport";
            this._buttonExcelExport.Size = new System.Drawing.Size(160, 28);
            this._buttonExcelExport.TabIndex = 3;
            this._buttonExcelExport.Text = "Excel-Export";
            this._buttonExcelExport.UseVisualStyleBackColor = true;
            this._buttonExcelExport.Click += new System.EventHandler(this._buttonExcelExport_Click);
            // 
            // _buttonActualize
            // 
            this._buttonActualize.Location = new System.Drawing.Point(237, 70);
            this._buttonActualize.Margin = new System.Windows.Forms.Padding(4);
            this._buttonActualize.Name = "_buttonActualize";
            this._buttonActualize.Size = new System.Drawing.Size(183, 28);
            this._buttonActualize.TabIndex = 2;
            this._buttonActualize.Text = "Ansicht aktualisieren";
            this._buttonActualize.UseVisualStyleBackColor = true;
            this._buttonActualize.Click += new System.EventHandler(this._buttonActualize_Click);
            // 
            // _labelSearchName
            // 
            this._labelSearchName.AutoSize = true;
            this._labelSearchName.Location = new System.Drawing.Point(9, 25);
            this._labelSearchName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelSearchName.Name = "_labelSearchName";
            this._labelSearchName.Size = new System.Drawing.Size(85, 16);
            this._labelSearchName.TabIndex = 1;
            this._labelSearchName.Text = "SearchLabel";
            // 
            // _tbSearchName
            // 
            this._tbSearchName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this._tbSearchName.Location = new System.Drawing.Point(89, 21);
            this._tbSearchName.Margin = new System.Windows.Forms.Padding(4);
            this._tbSearchName.Name = "_tbSearchName";
            this._tbSearchName.Size = new System.Drawing.Size(328, 22);
            this._tbSearchName.TabIndex = 0;
            this._tbSearchName.TextChanged += new System.EventHandler(this._tbSearchName_TextChanged);
            // 
            // _dbTreeViewData
            // 
            this._dbTreeViewData.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dbTreeViewData.HideSelection = false;
            this._dbTreeViewData.Location = new System.Drawing.Point(0, 0);
            this._dbTreeViewData.Margin = new System.Windows.Forms.Padding(4);
            this._dbTreeViewData.Name = "_dbTreeViewData";
            this._dbTreeViewData.Size = new System.Drawing.Size(450, 430);
            this._dbTreeViewData.TabIndex = 0;
            this._dbTreeViewData.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._dbTreeViewData_NodeMouseClick);
            this._dbTreeViewData.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._dbTreeViewData_NodeMouseDoubleClick);
            // 
            // StatsModule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 573);
            this.Controls.Add(this._tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "StatsModule";
            this.ShowIcon = false;
            this.Text = "StatsModule";
            this.Deactivate += new System.EventHandler(this.StatsModule_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StatsModule_FormClosing);
            this.ResizeBegin += new System.EventHandler(this.StatsModule_ResizeBegin);
            this.Resize += new System.EventHandler(this.StatsModule_Resize);
            this._tableLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel1.PerformLayout();
            this._gbSearch.ResumeLayout(false);
            this._gbSearch.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
