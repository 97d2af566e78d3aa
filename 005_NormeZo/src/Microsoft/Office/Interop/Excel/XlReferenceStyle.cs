/*
 * Interop enum of cell reference styles; the type identifier lets it stand in for the library's
 * own type.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlReferenceStyle")]
    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150,
    }
}
