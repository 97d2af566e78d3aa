/*
 * Interop enum of trendline kinds, embedded by type identifier; each integer crosses to COM
 * unchanged, so editing a value alters what the library receives.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlTrendlineType")]
    public enum XlTrendlineType
    {
        xlExponential = 5,
        xlLinear = -4132,
        xlLogarithmic = -4133,
        xlMovingAvg = 6,
        xlPolynomial = 3,
        xlPower = 4,
    }
}
