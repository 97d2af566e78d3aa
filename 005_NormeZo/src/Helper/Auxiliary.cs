/*
 * Collects static helpers used across the program: rounding a value up to a power-of-ten step, raw
 * UTF-16 byte conversion, a screen scaling factor, running an external process and capturing its
 * output, a level-filtered timestamped trace log, random numbers from a cryptographic generator,
 * and registry access under HKEY_LOCAL_MACHINE. The log is shared static state: logPrintInit sets
 * the level and whether lines are buffered, logprint and its WriteLine wrappers add lines, and
 * logPrintExit writes the buffer out. The registry readers and SetRegistryValue retry a path
 * containing SOFTWARE\ with Wow6432Node\ inserted after it, and GetRegistryValue traces each step
 * at level 11.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Helper
{
	public static class Auxiliary
	{
		/// <summary>
		/// GetDeviceCaps reads raw metrics from the desktop device context; getScalingFactor uses
		/// it to compare the physical and logical screen heights.
		/// </summary>
		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)] // needed to neutralize resolution scaling
		static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		/// <summary>
		/// Index constants passed as nIndex to GetDeviceCaps; only VERTRES and DESKTOPVERTRES feed
		/// into the returned factor.
		/// </summary>
		enum DeviceCap
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117,
			LOGPIXELSX = 88,
			LOGPIXELSY = 90
		}

		/// <summary>
		/// Rounds a positive value up to 0.25, 0.5 or 1 times a power of ten. Example: 320 gives
		/// log 3 and mantissa 0.32, which falls in the 0.5 band, so 500; 200 gives mantissa 0.2, so
		/// 250.
		/// </summary>
		public static double CalcAxisMax(double input)
		{
			double log = Math.Ceiling(Math.Log10(input));
			double mantisse = input / Math.Pow(10, log);
			double output = 0;
			if (mantisse <= 0.25)
				output = 0.25;
			else if (mantisse <= 0.5)
				output = 0.5;
			else
				output = 1;
			output *= Math.Pow(10, log);

			return output;
		}

		/// <summary>
		/// Copies the string's UTF-16 code units byte for byte, two bytes per char, with no
		/// encoding step; GetString reverses the copy.
		/// </summary>
		public static byte[] GetBytes(string str)
		{
			var bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		public static string GetString(byte[] bytes)
		{
			var chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}

		/// <summary>
		/// Multiplies the ratio of physical to logical screen height by 100/dpiX and by 0.96.
		/// Example: with equal heights at 96 dpi the result is 1 × (100/96) × 0.96 = 1.0, and at
		/// 144 dpi it is about 0.67.
		/// </summary>
		public static float getScalingFactor()
		{
			Graphics g = Graphics.FromHwnd(IntPtr.Zero);
			float dpiX = g.DpiX;
			float dpiY = g.DpiY;
			IntPtr desktop = g.GetHdc();
			int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
			int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);
			int LogicalPixelsX = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSX);
			int LogicalPixelsY = GetDeviceCaps(desktop, (int)DeviceCap.LOGPIXELSY);

			return (float)PhysicalScreenHeight / (float)LogicalScreenHeight *
					(1 / (dpiX / 100)) * 0.96f;
		}

		/// <summary>
		/// Runs an executable without the shell and returns its standard output in result, echoing
		/// it to the console. Standard error is not redirected and the exit code is not checked, so
		/// true only means the process started and was read. On an exception, result is empty,
		/// errorMessage holds the stack trace and false is returned.
		/// </summary>
		public static bool execAndProcessOutput(string cmdExePath, string cmdOption, string workingDir, out string result, out string errorMessage)
		{
			try
			{
				result = "";
				errorMessage = "";

				var processStartInfo = new ProcessStartInfo
				{
					FileName = cmdExePath,
					Arguments = cmdOption,
					WorkingDirectory = workingDir,
					UseShellExecute = false,
					RedirectStandardOutput = true
				};
				var process = new Process { StartInfo = processStartInfo };

				process.Start();
				// Output is read to the end before WaitForExit, so a child that fills the pipe
				// buffer is not left blocked waiting for a reader.
				result = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Console.WriteLine(result);

				return true;
			}
			catch (Exception exchp)
			{
				result = "";
				errorMessage = exchp.StackTrace;
				return false;
			}
		}

		/// <summary>
		/// _logLevel is the highest level still written and defaults to 10, so the level-11
		/// registry traces stay silent until logPrintInit raises it; _logList buffers formatted
		/// lines while _logDoPrintAtEnd is set, guarded by _logLock.
		/// </summary>
		private static Boolean _isLogInit = false;
		private static int _logLevel = 10;
		private static List<string> _logList = new List<string>();
		private static Boolean _logDoPrintAtEnd = false;
		private static object _logLock = new object();

		/// <summary>
		/// Must run before logging to change the defaults; replacing the list discards any lines
		/// buffered so far.
		/// </summary>
		public static void logPrintInit(int level, Boolean doPrintAtEnd)
		{
			_isLogInit = true;
			_logLevel = level;
			_logDoPrintAtEnd = doPrintAtEnd;

			_logList = new List<string>();
		}

		/// <summary>
		/// Writes every buffered line to Trace in order; the list is not cleared, so a second call
		/// writes the same lines again.
		/// </summary>
		public static void logPrintExit()
		{
			lock (_logLock)
			{
				foreach (string message in _logList)
				{
					Trace.WriteLine(message);
				}
			}
		}

		/// <summary>
		/// Logs at level 0, which passes the filter whenever the configured level is zero or more.
		/// </summary>
		public static void WriteLineIf(Boolean doPrint, string message)
		{
			if (doPrint)
			{
				logprint(0, message);
			}
		}
		public static void WriteLine(int level, string message)
		{
			Auxiliary.logprint(level, message);
		}
		public static void WriteLine(string message)
		{
			Auxiliary.logprint(0, message);
		}
		/// <summary>
		/// Drops messages whose level exceeds _logLevel, prefixes the rest with a day.month.year
		/// hour:minute:second,millisecond stamp, then either buffers them for logPrintExit or
		/// writes them to Trace at once. Example: level 11 against the default level 10 is dropped.
		/// </summary>
		public static void logprint(int level, string message)
		{
			if (level <= _logLevel)
			{
				string outtext = string.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00},{6:000} - {7}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond, message);

				if (_logDoPrintAtEnd)
				{
					lock (_logLock)
					{
						_logList.Add(outtext);
					}
				}
				else
				{
					Trace.WriteLine(outtext);
				}
			}
		}

		/// <summary>
		/// The single-argument form logs at level 1.
		/// </summary>
		public static void logprint(string message)
		{
			Auxiliary.logprint(1, message);
		}

		/// <summary>
		/// Returns a value from min to max − 1: four random bytes become an Int32, its absolute
		/// value is taken modulo the range width, and min is added. max must be greater than min,
		/// since equal bounds make the width zero. Example: min 5 and max 8 give width 3, so 5, 6
		/// or 7.
		/// </summary>
		public static Int32 GenerateRandomNumber(Int32 min, Int32 max)
		{
			var rng = new RNGCryptoServiceProvider();
			var data = new byte[4];
			rng.GetBytes(data);
			// See how to convert this to a number within a range: http://stackoverflow.com/questions/3365337/getting-a-random-number-in-a-range-using-rngcryptoserviceprovider
			// the modulo fulfills our request but the distribution is not perfectly equal any more
			return (Math.Abs(BitConverter.ToInt32(data, 0)) % (max - min)) + min;
		}
		public static Int32 GenerateRandomNumber(Int32 max)
		{
			return GenerateRandomNumber(0, max);
		}

		// Testen, ob der Registry-Key exisitiert
		public static bool IsRegistryKeyExisting(RegistryKey hkKey, string regPath)
		{
			// Tries the path under hkKey first; if it does not open and contains SOFTWARE\ in any
			// case, Wow6432Node\ is inserted after the first occurrence and the retry looks under
			// HKEY_LOCAL_MACHINE. Example: SOFTWARE\Vendor\App becomes
			// SOFTWARE\Wow6432Node\Vendor\App.
			RegistryKey test = hkKey.OpenSubKey(regPath);
			if (test == null)
			{
				string software = "SOFTWARE\\";
				int posSoft = regPath.ToUpper().IndexOf(software);
				if (posSoft > -1)
				{
					regPath = regPath.Insert(posSoft + software.Length, "Wow6432Node\\"); // 32-Bit Notation under 64-Bit environment
					test = Registry.LocalMachine.OpenSubKey(regPath);
				}
			}

			if (test != null)
			{
				test.Close();
				return true;
			}
			else
			{
				return false;
			}
		}

		public static bool IsRegistryKeyExisting(string regPath)
		{
			return IsRegistryKeyExisting(Registry.LocalMachine, regPath);
		}

		// Testen, ob der Registry-Key gesetzt ist
		public static bool IsRegistryValueExisting(string regPath, string registryEntry)
		{
			RegistryKey test = Registry.LocalMachine.OpenSubKey(regPath);
			if (test == null)
			{
				string software = "SOFTWARE\\";
				int posSoft = regPath.ToUpper().IndexOf(software);
				if (posSoft > -1)
				{
					regPath = regPath.Insert(posSoft + software.Length, "Wow6432Node\\"); // 32-Bit Notation under 64-Bit environment
					test = Registry.LocalMachine.OpenSubKey(regPath);
				}
			}

			if (test != null)
			{
				// Value names are compared exactly and case-sensitively; an existing key with no
				// matching name gives false.
				foreach (string valueName in test.GetValueNames())
				{
					if (registryEntry == valueName)
					{
						test.Close();
						return true;
					}
				}
			}
			return false;
		}

		// Get the value of regKey from the registry
		public static string GetRegistryValue(string regPath, string regKey)
		{
			// Tries the path as given, then its Wow6432Node form, and returns the first non-null
			// value converted with ToString, or null when neither key holds it.
			Auxiliary.logprint(11, "GetRegistryValue 000 : " + regPath + "/" + regKey);
			string value = null;

			Auxiliary.logprint(11, "GetRegistryValue 010 : " + regPath + "/" + regKey);
			RegistryKey registry = Registry.LocalMachine.OpenSubKey(regPath, false);
			// A key that opens but lacks the value counts as a miss and falls through to the
			// Wow6432Node retry.
			if (registry != null && registry.GetValue(regKey) != null)
			{
				Auxiliary.logprint(11, "GetRegistryValue 020 : success");
				value = registry.GetValue(regKey).ToString();
			}
			else
			{
				Auxiliary.logprint(11, "GetRegistryValue 030 : failure");
				string software = "SOFTWARE\\";
				int posSoft = regPath.ToUpper().IndexOf(software);
				if (posSoft > -1)
				{
					regPath = regPath.Insert(posSoft + software.Length, "Wow6432Node\\"); // 32-Bit Notation under 64-Bit environment
					Auxiliary.logprint(11, "GetRegistryValue 100 : " + regPath + "/" + regKey);
					registry = Registry.LocalMachine.OpenSubKey(regPath, false);
					if (registry != null && registry.GetValue(regKey) != null)
					{
						Auxiliary.logprint(11, "GetRegistryValue 120 : success");
						value = registry.GetValue(regKey).ToString();
					}
					else
					{
						Auxiliary.logprint(11, "GetRegistryValue 130 : failure");
					}
				}
			}
			if (registry != null)
			{
				registry.Close();
			}

			Auxiliary.logprint(11, "GetRegistryValue 999 : return \"" + value + "\"");
			return value;
		}

		// Create a reg key under HKEY_LOCAL_MACHINE
		internal static void CreateRegistryKey(string regPath)
		{
			// CreateSubKey opens the key if it already exists and otherwise creates the missing
			// parts of the path; there is no Wow6432Node retry here.
			Registry.LocalMachine.CreateSubKey(regPath);
		}

		// Set registry key value
		internal static void SetRegistryValue(string regPath, string regKey, string value)
		{
			// Null is written as an empty string instead of being passed to SetValue.
			if (value == null)
			{
				value = "";
			}

			// Only overwrites a value that already exists, first at the given path and then at its
			// Wow6432Node form; if neither key holds regKey, nothing is written and no error is
			// raised.
			RegistryKey registry = Registry.LocalMachine.OpenSubKey(regPath, true);
			if (registry != null && registry.GetValue(regKey) != null)
			{
				registry.SetValue(regKey, value);
			}
			else
			{
				string software = "SOFTWARE\\";
				int posSoft = regPath.ToUpper().IndexOf(software);
				if (posSoft > -1)
				{
					regPath = regPath.Insert(posSoft + software.Length, "Wow6432Node\\"); // 32-Bit Notation under 64-Bit environment
					registry = Registry.LocalMachine.OpenSubKey(regPath, true);
					if (registry != null && registry.GetValue(regKey) != null)
					{
						registry.SetValue(regKey, value);
					}
				}
			}
			if (registry != null)
			{
				registry.Close();
			}
		}
	}
}
