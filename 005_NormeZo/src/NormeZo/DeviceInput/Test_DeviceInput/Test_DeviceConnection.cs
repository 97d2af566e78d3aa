/*
 * Provides a minimal concrete InputDataConnectionView: a tab named "test" that shows a single
 * "testGUI" label. Closing the connection and initialising from the manager do nothing, and
 * building the used channel list from the GUI always returns a new empty list.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace NormeZo.DeviceInput.Test_DeviceInput
{
    public class Test_DeviceConnection : InputDataConnectionView
    {
        private IContainer components;
        private Label label1;

        public override string getTabName()
        {
            return "test";
        }

        public override void closeConnection()
        {}

        public override void initializeGuiControlsFromManager()
        {
        }

        internal override InputDataStorageChannelList createUsedChannelListFromGUI()
        {
            return new InputDataStorageChannelList();
        }
        public Test_DeviceConnection()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "testGUI";
            // Test_DeviceConnection
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "Test_DeviceConnection";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
