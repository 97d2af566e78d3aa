/*
 * Exposes a native security library through P/Invoke with stdcall and ANSI strings. The managed
 * wrappers turn the native string pointer into a string and the integer result into a bool; the
 * data and end-date decoders and Init are called directly.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace NormeZo.License
{
    public class Security
    {
        #region consts

        private const string DllFileName = "MBPSecurity12.dll";

        #endregion // consts


        #region externs

        [DllImport(DllFileName, EntryPoint = "Security_CreateBaseString", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr createBaseString(int data);

        [DllImport(DllFileName, EntryPoint = "Security_IsEqualBase", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int isEqualBase(string input);

        [DllImport(DllFileName, EntryPoint = "Security_GetDataFromCode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int GetDataFromCode(string codeString);

        [DllImport(DllFileName, EntryPoint = "Security_GetSubscriptionEndDateDataFromCode", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int GetSubscriptionEndDateDataFromCode(string codeString);

        [DllImport(DllFileName, EntryPoint = "Security_Init", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void Init();

        #endregion // externs


        #region methods

        public static string CreateBaseString(int data)
        {
            // Copies the native ANSI string into a managed string. A null pointer yields an empty
            // string, because PtrToStringAnsi returns null and StringBuilder treats null as empty.
            StringBuilder sb = new StringBuilder(Marshal.PtrToStringAnsi(createBaseString(data)));
            return sb.ToString();
        }

        public static bool IsEqualBase(string input)
        {
            // Any nonzero native result counts as a match.
            return isEqualBase(input) != 0;
        }

        #endregion // methods
    }
}
