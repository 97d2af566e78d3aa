/*
 * Hands process-start requests to an external starter service through files. init reads from the
 * registry whether the service is enabled and where its exchange directory is, and send then
 * writes one UTF-8 text file per request into that directory. init must run before send, because
 * send relies on exchange_dir and _fileID.
 */
using System;
using System.IO;
using System.Text;

namespace Helper
{
	public class NormefenStarterServiceCommunicator
	{
		public static bool DoStartWithNormefenStarterService { set; get; }

		private static string exchange_dir;
		private static long last_ms;
		private static int count;
		private static string _fileID;

		public static void init(string applicationRegistryKey, string fileID)
		{
			_fileID = fileID;
			try
			{
				// A missing or non-numeric registry value makes Parse throw and leaves the flag
				// false; any non-zero number enables it.
				DoStartWithNormefenStarterService = (0 != int.Parse(Auxiliary.GetRegistryValue(applicationRegistryKey, "DoStartWithNormefenStarterService")));
			}
			catch
			{
				DoStartWithNormefenStarterService = false;
			}
			Auxiliary.logprint(1, "DoStartWithNormefenStarterService = " + DoStartWithNormefenStarterService.ToString());

			if (DoStartWithNormefenStarterService)
			{
				exchange_dir = Auxiliary.GetRegistryValue(@"Software\Normefen\NormeFen-Starter-Service\CurrentVersion", "ExchangeDirectorySingular");
				if ((null == exchange_dir) ||
					(!Directory.Exists(exchange_dir)))
				{
					// When the service is enabled, a missing exchange directory is fatal and
					// propagates to the caller.
					throw new Exception("NormeFen-Starter-Service: Exchange-Directory not found");
				}
			}
		}

		public static void send(string exe, string param, string workdir)
		{
			// Files are named from the milliseconds since 1970, the file ID and a counter; count
			// tells apart sends within the same millisecond, so two such sends write ..._0.txt and
			// then ..._1.txt.
			long ms = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
			if (ms == last_ms)
			{
				count++;
			}
			else
			{
				count = 0;
				last_ms = ms;
			}
			File.WriteAllLines(exchange_dir + "/" + last_ms + "_" + _fileID + "_" + count + ".txt", new string[] {
				 "exe="+exe,
				 "param="+param,
				 "workdir="+workdir
			}, System.Text.Encoding.UTF8);
		}
	}

}
