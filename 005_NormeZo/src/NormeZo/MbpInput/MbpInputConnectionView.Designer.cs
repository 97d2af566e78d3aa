namespace NormeZo.MbpInput {
    partial class MbpInputConnectionView {
        private System.ComponentModel.IContainer components;

        void InitializeComponent() {
            this.SuspendLayout();

            // 
            // MbpInputConnection
            // 

            this.Name = "MbpInputConnection";

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
