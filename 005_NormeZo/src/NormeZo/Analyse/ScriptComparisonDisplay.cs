/*
 * Contract for a comparison display window that renders a bitmap of a requested size, holds the
 * comparison parameters, can be attached to an MDI parent form and reports whether it has finished
 * loading.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.ServiceModel;
using System.Windows.Forms;

namespace NormeZo.Analyse
{
    public interface ScriptComparisonDisplay
    {
        Bitmap createBitMap(int width, int height);
        ScriptFourStepComparisonDisplay.ComparisonParameters m_scriptComparisonParameters { get; set; }

        Form MdiParent { set; }
        bool isCompletelyLoaded { get; set; }
        void Show();
        void Close();
    }
}
