/*
 * Describes one file or directory entry by its name, last modification time and category, and
 * writes or reads it as a semicolon-separated File line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DorleRio
{
    public class BgcFile
    {
        public enum FileType
        {
            None,
            ClientDB,
            SessionData,
            Other
        }

        public string FileName { get; private set; }
        public DateTime LastModificationTime { get; private set; }
        public bool IsDirectory { get; private set; }
        public bool IsFile => !IsDirectory;
        public FileType Type { get; set; }

        public BgcFile(string fileName, DateTime modificationTime, bool isDirectory)
        {
            FileName = fileName;
            LastModificationTime = modificationTime;
            IsDirectory = isDirectory;
        }

        /// <summary>
        /// Writes "File;name;time;Type;" with the time in invariant culture, so it parses back the
        /// same on any machine; the directory flag is not written.
        /// </summary>
        internal void writeCsv(ref List<string> lines)
        {
            lines.Add(String.Format("File;{0};{1};{2};", FileName, LastModificationTime.ToString(CultureInfo.InvariantCulture), Type));
        }

        internal static BgcFile readCsv(string line)
        {
            return ParseCsv(line);
        }

        /// <summary>
        /// Returns null unless the first field is File. The entry is always created as a file. Type
        /// is matched by name ignoring case, so an unknown name throws.
        /// </summary>
        internal static BgcFile ParseCsv(string line)
        {
            string[] fields = line.Split(new char[] { ';' });

            if (fields[0].Equals("File"))
            {
                return new BgcFile(fields[1], DateTime.Parse(fields[2], CultureInfo.InvariantCulture), false)
                {
                    Type = (FileType)Enum.Parse(typeof(FileType), fields[3], true)
                };
            }
            return null;
        }
    }
}
