// Stand-in for WMI (System.Management) on Linux: reads this machine's devices from /sys.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    /// <summary>
    /// The machine's devices as the Linux kernel lists them under /sys.
    /// </summary>
    internal static class SysDevices
    {
        private const string TtyClass = "/sys/class/tty";
        private const string UsbDevices = "/sys/bus/usb/devices";

        /// <summary>
        /// Win32_SerialPort: every tty bound to a device (a UART that is really there, or a USB
        /// serial interface). DeviceID is the port name Mono's SerialPort uses, /dev/NAME;
        /// PNPDeviceID is USB\VID_xxxx&amp;PID_xxxx\instance for USB ports, else BUS\device.
        /// </summary>
        internal static List<ManagementBaseObject> SerialPorts()
        {
            var ports = new List<ManagementBaseObject>();
            if (!Directory.Exists(TtyClass))
                return ports;
            foreach (string ttyLink in Directory.GetFileSystemEntries(TtyClass))
            {
                string name = Path.GetFileName(ttyLink);
                string tty = resolve(ttyLink);
                if (tty == null || !Directory.Exists(Path.Combine(tty, "device")))
                    continue;
                // A legacy UART slot without a chip reports port type 0 (unknown).
                if (readLine(Path.Combine(tty, "type")) == "0")
                    continue;

                var port = new ManagementBaseObject();
                port["DeviceID"] = "/dev/" + name;
                port["PNPDeviceID"] = pnpDeviceId(resolve(Path.Combine(tty, "device")));
                ports.Add(port);
            }
            return ports;
        }

        /// <summary>
        /// Names of the devices present now (USB devices and ttys); a change of this set is a
        /// Win32_DeviceChangeEvent.
        /// </summary>
        internal static HashSet<string> Present()
        {
            var set = new HashSet<string>();
            foreach (string dir in new[] { UsbDevices, TtyClass })
                if (Directory.Exists(dir))
                    foreach (string entry in Directory.GetFileSystemEntries(dir))
                        set.Add(entry);
            return set;
        }

        private static string pnpDeviceId(string device)
        {
            // The USB device is the first parent that carries the kernel's vendor and product ids.
            for (string dir = device; dir != null && dir.Length > "/sys".Length; dir = Path.GetDirectoryName(dir))
            {
                string vid = readLine(Path.Combine(dir, "idVendor"));
                string pid = readLine(Path.Combine(dir, "idProduct"));
                if (vid != null && pid != null)
                {
                    string instance = readLine(Path.Combine(dir, "serial")) ?? Path.GetFileName(dir);
                    return string.Format(@"USB\VID_{0}&PID_{1}\{2}", vid.ToUpperInvariant(), pid.ToUpperInvariant(), instance);
                }
            }
            string subsystem = resolve(Path.Combine(device, "subsystem"));
            return string.Format(@"{0}\{1}", Path.GetFileName(subsystem ?? "").ToUpperInvariant(), Path.GetFileName(device));
        }

        private static string readLine(string file)
        {
            try
            {
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);

        /// <summary>
        /// The physical /sys path a link points to (sysfs links are relative), or the path itself
        /// when it is no link; null when it cannot be read.
        /// </summary>
        private static string resolve(string path)
        {
            var buffer = new byte[4096];
            long n = (long)readlink(path, buffer, (IntPtr)buffer.Length);
            if (n < 0)
                return Directory.Exists(path) ? path : null;
            string target = Encoding.UTF8.GetString(buffer, 0, (int)n);
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), target));
        }
    }
}
