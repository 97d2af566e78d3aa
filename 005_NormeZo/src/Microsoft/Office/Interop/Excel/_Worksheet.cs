/*
 * Declares the worksheet members this program drives through COM: activating, deleting, moving and
 * renaming a sheet, and reaching its shapes, its cells and ranges. Each member is dispatched by ID
 * through the runtime's interop layer. Members that return ranges or shapes hand back typed
 * interfaces rather than late-bound objects, so results chain straight into further calls.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.GuidAttribute("000208D8-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute]
    public interface _Worksheet
    {
        
        /// <summary>
        /// Takes no managed arguments, so the locale identifier the runtime supplies is the only
        /// unmanaged parameter, at index 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(304)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(0)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Activate();
        
        /// <summary>
        /// Sends only the locale identifier. After the call, other references to this sheet should
        /// not be used.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(117)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(0)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Delete();
        
        /// <summary>
        /// Before and After are both optional VARIANTs, and any that are omitted are sent as
        /// missing values. The locale identifier follows them at unmanaged index 2.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(637)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(2)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Move([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Before, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object After);
        
        /// <summary>
        /// Readable and writable. Both directions marshal the text as a BSTR, and the getter and
        /// setter share dispatch ID 110.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(110)]
        string Name {
            [System.Runtime.InteropServices.DispIdAttribute(110)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(110)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Returned as a typed Shapes interface, ready for direct member calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1377)]
        Shapes Shapes {
            [System.Runtime.InteropServices.DispIdAttribute(1377)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Covers the sheet's cells as a Range. Callers commonly index into it to reach single
        /// cells.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(238)]
        Range Cells {
            [System.Runtime.InteropServices.DispIdAttribute(238)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// IndexerName exposes this indexer to COM and other languages as a property called Range,
        /// while C# still uses bracket syntax. Cell1 is required and Cell2 is optional, so sheet[a]
        /// and sheet[a, b] both marshal as VARIANT pairs under dispatch ID 197.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Range")]
        [System.Runtime.InteropServices.DispIdAttribute(197)]
        Range this[[System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Cell1, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Cell2] {
            [System.Runtime.InteropServices.DispIdAttribute(197)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
