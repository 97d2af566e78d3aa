/*
 * Lists BgcFile entries and writes them as a section named by header, with a Files count line and
 * one File line per entry.
 */
using System;
using System.Collections.Generic;

namespace DorleRio
{
    public class BgcFileList : List<BgcFile>
    {
        internal void write(string header, ref List<string> lines)
        {
            lines.Add("");
            lines.Add("[" + header + "];");
            lines.Add(String.Format("Files;{0}", Count));

            foreach (BgcFile file in this)
            {
                file.writeCsv(ref lines);
            }
        }
    }
}
