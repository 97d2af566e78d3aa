using System;
using System.Windows.Forms;
using System.Drawing;

namespace NormeZo.DeviceInput
{
    public partial class InputDataConnectionView : UserControl
    {
        #region method section

        private void InitializeComponent()
        {
            this._controlConnectionIsUsed = new System.Windows.Forms.CheckBox();
            this._ctrlStatusMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _controlConnectionIsUsed
            // 
            this._controlConnectionIsUsed.AutoSize = true;
            this._controlConnectionIsUsed.Location = new System.Drawing.Point(15, 20);
            this._controlConnectionIsUsed.Name = "_controlConnectionIsUsed";
            this._controlConnectionIsUsed.Size = new System.Drawing.Size(79, 17);
            this._controlConnectionIsUsed.TabIndex = 0;
            this._controlConnectionIsUsed.Text = Resource.S_controlConnectionIsUsed;
            this._controlConnectionIsUsed.UseVisualStyleBackColor = true;
            this._controlConnectionIsUsed.CheckedChanged += new System.EventHandler(this.controlConnectionIsUsed_CheckedChanged);
            // 
            // _ctrlStatusMessage
            // 
            this._ctrlStatusMessage.BackColor = System.Drawing.SystemColors.Control;
            this._ctrlStatusMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._ctrlStatusMessage.Location = new System.Drawing.Point(15, 44);
            this._ctrlStatusMessage.Multiline = true;
            this._ctrlStatusMessage.Name = "_ctrlStatusMessage";
            this._ctrlStatusMessage.Size = new System.Drawing.Size(255, 58);
            this._ctrlStatusMessage.TabIndex = 1;
            this._ctrlStatusMessage.Text = "Status message...";
            // 
            // InputDataConnectionView
            // 
            this.AutoScroll = true;
            this.Controls.Add(this._ctrlStatusMessage);
            this.Controls.Add(this._controlConnectionIsUsed);
            this.Name = "InputDataConnectionView";
            this.Size = new System.Drawing.Size(329, 857);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
