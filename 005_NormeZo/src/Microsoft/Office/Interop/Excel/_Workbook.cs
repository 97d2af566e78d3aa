/*
 * Declares the workbook members this program reaches through COM: closing, the active sheet and
 * the sheet collection. Every member is bound by dispatch ID, and calls are handled by the
 * runtime's interop layer rather than by managed code.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.GuidAttribute("000208DA-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface _Workbook
    {
        /// <summary>
        /// All three arguments are optional VARIANTs, and any that are omitted go as missing. The
        /// runtime inserts the locale identifier at unmanaged index 3, after them. Members reached
        /// through this workbook should not be used after the call returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(277)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(3)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Close([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object SaveChanges, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Filename, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);
        
        /// <summary>
        /// Read-only and returned as IDispatch, so the caller gets a plain object and must cast it
        /// to the expected sheet interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(307)]
        object ActiveSheet {
            [System.Runtime.InteropServices.DispIdAttribute(307)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// Unlike ActiveSheet, this is marshaled as a typed interface, so callers get a Sheets
        /// reference directly without casting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(494)]
        Sheets Worksheets {
            [System.Runtime.InteropServices.DispIdAttribute(494)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
