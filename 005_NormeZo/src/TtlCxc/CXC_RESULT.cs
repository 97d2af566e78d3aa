/*
 * Interop result codes: zero means pending and negative values mean errors.
 */
namespace TtlCxc
{
    using System.Runtime.InteropServices;
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute("be5c2e3f-145b-4d05-a421-e9e09e07a339", "TtlCxc.CXC_RESULT")]
    public enum CXC_RESULT
    {
        CXC_S_PENDING = 0,
        CXC_E_ERROR = -1,
        CXC_E_NOT_INITIALIZED = -2,
        CXC_E_NOT_CONNECTED = -3,
        CXC_E_SESS_IN_PROGRESS = -4,
        /// <summary>
        /// The values are explicit, so -6 listed before -5 changes nothing.
        /// </summary>
        CXC_E_SESS_PAUSED = -6,
        CXC_E_CONNECTION_LOST = -5,
    }
}
