/*
 * Sequential layout with Pack=4 keeps the declared field order for native interop.
 */
namespace TtlCxc
{
    using System.Runtime.InteropServices;
    
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("be5c2e3f-145b-4d05-a421-e9e09e07a339", "TtlCxc.CXC_ACTION_STATE")]
    public struct CXC_ACTION_STATE
    {
        /// <summary>
        /// The three floats and the int each take four bytes, so the struct is 16 bytes with no
        /// padding.
        /// </summary>
        public float nLast;
        public float nMin;
        public float nMax;
        public int cSpan;
    }
}
