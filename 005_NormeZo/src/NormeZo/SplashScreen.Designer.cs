namespace NormeZo
{
    partial class SplashScreen
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._labelNormefen = new System.Windows.Forms.Label();
            this._labelVersion = new System.Windows.Forms.Label();
            this._labelProgramName = new System.Windows.Forms.Label();
            this._labelAddons = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _labelNormefen
            // 
            this._labelNormefen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._labelNormefen.AutoSize = true;
            this._labelNormefen.BackColor = System.Drawing.Color.Transparent;
            this._labelNormefen.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.875F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._labelNormefen.Location = new System.Drawing.Point(569, 491);
            this._labelNormefen.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelNormefen.Name = "_labelNormefen";
            this._labelNormefen.Size = new System.Drawing.Size(199, 17);
            this._labelNormefen.TabIndex = 0;
            this._labelNormefen.Text = "© NormeFen Electronic GmbH";
            this._labelNormefen.UseWaitCursor = true;
            this._labelNormefen.Click += new System.EventHandler(this._labelNormefen_Click);
            // 
            // _labelVersion
            // 
            this._labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._labelVersion.AutoSize = true;
            this._labelVersion.BackColor = System.Drawing.Color.Transparent;
            this._labelVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._labelVersion.Location = new System.Drawing.Point(450, 151);
            this._labelVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelVersion.Name = "_labelVersion";
            this._labelVersion.Size = new System.Drawing.Size(181, 29);
            this._labelVersion.TabIndex = 2;
            this._labelVersion.Text = "Version X.Y.Z";
            this._labelVersion.UseWaitCursor = true;
            this._labelVersion.Click += new System.EventHandler(this._labelVersion_Click);
            // 
            // _labelProgramName
            // 
            this._labelProgramName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._labelProgramName.AutoSize = true;
            this._labelProgramName.BackColor = System.Drawing.Color.Transparent;
            this._labelProgramName.Font = new System.Drawing.Font("Microsoft Sans Serif", 22F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._labelProgramName.Location = new System.Drawing.Point(447, 89);
            this._labelProgramName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelProgramName.Name = "_labelProgramName";
            this._labelProgramName.Size = new System.Drawing.Size(340, 46);
            this._labelProgramName.TabIndex = 3;
            this._labelProgramName.Text = "EvdeTia Pro";
            this._labelProgramName.UseWaitCursor = true;
            // 
            // _labelAddons
            // 
            this._labelAddons.AutoSize = true;
            this._labelAddons.BackColor = System.Drawing.Color.Transparent;
            this._labelAddons.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this._labelAddons.Location = new System.Drawing.Point(497, 245);
            this._labelAddons.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this._labelAddons.Name = "_labelAddons";
            this._labelAddons.Size = new System.Drawing.Size(109, 22);
            this._labelAddons.TabIndex = 4;
            this._labelAddons.Text = "labelAddons";
            this._labelAddons.UseWaitCursor = true;
            this._labelAddons.Visible = false;
            // 
            // SplashScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::NormeZo.Properties.Resources.splash_evdetia_1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(800, 533);
            this.ControlBox = false;
            this.Controls.Add(this._labelAddons);
            this.Controls.Add(this._labelProgramName);
            this.Controls.Add(this._labelVersion);
            this.Controls.Add(this._labelNormefen);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashScreen";
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SplashScreen_FormClosing);
            this.Shown += new System.EventHandler(this.SplashScreen_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _labelNormefen;
        private System.Windows.Forms.Label _labelVersion;
        private System.Windows.Forms.Label _labelProgramName;
        private System.Windows.Forms.Label _labelAddons;
    }
}
