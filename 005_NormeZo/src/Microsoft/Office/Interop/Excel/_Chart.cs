/*
 * Declares the slice of a chart's COM dispatch interface that this program uses: axes, series and
 * full series lookups. Each call goes through the runtime's COM interop and returns a late-bound
 * dispatch object that the caller must cast or use dynamically.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.GuidAttribute("000208D6-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface _Chart
    {
        /// <summary>
        /// DispId 23 routes the call by dispatch ID. Type is optional and marshals as a VARIANT, so
        /// omitting it sends a missing value. AxisGroup defaults to xlPrimary. The runtime appends
        /// a locale identifier as unmanaged parameter index 2, after both managed arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        object Axes([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Type, [System.Runtime.InteropServices.InAttribute()] XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary);
        
        /// <summary>
        /// With Index omitted, a missing VARIANT is sent. The locale identifier goes in at
        /// unmanaged index 1, right after Index. The IDispatch result needs a cast before use.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(68)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        object SeriesCollection([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Index);
        
        /// <summary>
        /// Has the same shape as SeriesCollection but a distinct dispatch ID, 3047, so the two
        /// calls reach different members on the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3047)]
        [System.Runtime.InteropServices.LCIDConversionAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        object FullSeriesCollection([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] object Index);
    }
}
