/*
 * Looks up a string value under the local machine registry hive. It tries the given path first. If
 * that fails, it tries the same path with Wow6432Node placed after the SOFTWARE segment. It
 * returns null when neither lookup finds the value.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NormeZo.ExternConnectors
{
    internal class Auxiliary
    {
        public static string GetRegistryValue(string regPath, string regKey)
        {
            string resultString = null;

            // try 64 bit OS, 64 bit application
            RegistryKey key = Registry.LocalMachine.OpenSubKey(regPath);
            if (key != null && key.GetValue(regKey) != null)
            {
                resultString = key.GetValue(regKey).ToString();
            }
            else
            {   // Try 64 bit OS, 32 bit application
                string softwarePath = @"SOFTWARE\";
                int ix = regPath.ToUpper().IndexOf(softwarePath);
                if (ix > -1)
                {
                    // The search runs on an upper-cased copy, so "Software\A" matches too, and the
                    // segment is inserted into the original right after it, giving
                    // "Software\Wow6432Node\A".
                    regPath = regPath.Insert(ix + softwarePath.Length, "Wow6432Node\\");
                    key = Registry.LocalMachine.OpenSubKey(regPath);
                    if (key != null && key.GetValue(regKey) != null)
                    {
                        resultString = key.GetValue(regKey).ToString();
                    }
                }
            }

            if (key != null)
                key.Close();
            return resultString;
        }
        
    }
}
