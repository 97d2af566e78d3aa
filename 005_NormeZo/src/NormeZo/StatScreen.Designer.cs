using System.Windows.Forms;
namespace NormeZo
{
    partial class StatScreen
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected ToolTip _statScreensToolTips;
        #region Komponenten-Designer


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._statScreensToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
