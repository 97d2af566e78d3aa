// Stand-in for Vestris.ResourceLib's ResourceInfo (the package is not served): reads the resource
// directory of a PE file (exe/dll) and lists one Resource per type, name and language.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Vestris.ResourceLib
{
    public class ResourceInfo : IDisposable, IEnumerable<Resource>
    {
        private readonly List<Resource> _resources = new List<Resource>();

        /// <summary>
        /// The library loads the file through the Windows loader as a data file and keeps each
        /// resource's data in typed objects. This stub reads the PE headers from the file's bytes
        /// itself and keeps only each resource's type name and language.
        /// </summary>
        public void Load(string path)
        {
            _resources.Clear();
            byte[] pe = File.ReadAllBytes(path);
            int peHeader = BitConverter.ToInt32(pe, 0x3C);
            if (BitConverter.ToUInt32(pe, peHeader) != 0x00004550) // "PE\0\0"
                throw new BadImageFormatException("Not a PE file", path);
            int nbSections = BitConverter.ToUInt16(pe, peHeader + 6);
            int optionalHeader = peHeader + 24;
            int optionalHeaderSize = BitConverter.ToUInt16(pe, peHeader + 20);
            // Data directory 2 (resources) follows the 96 (PE32) or 112 (PE32+) fixed bytes.
            int dataDirectories = optionalHeader + (BitConverter.ToUInt16(pe, optionalHeader) == 0x20b ? 112 : 96);
            uint resourceRva = BitConverter.ToUInt32(pe, dataDirectories + 2 * 8);
            if (resourceRva == 0)
                return;
            int sections = optionalHeader + optionalHeaderSize;
            for (int i = 0; i < nbSections; i++)
            {
                int section = sections + i * 40;
                uint virtualAddress = BitConverter.ToUInt32(pe, section + 12);
                uint size = Math.Max(BitConverter.ToUInt32(pe, section + 8), BitConverter.ToUInt32(pe, section + 16));
                if (resourceRva >= virtualAddress && resourceRva < virtualAddress + size)
                {
                    int root = (int)(BitConverter.ToUInt32(pe, section + 20) + resourceRva - virtualAddress);
                    foreach (var type in entries(pe, root, root))
                        foreach (var name in entries(pe, root, root + type.Value))
                            foreach (var language in entries(pe, root, root + name.Value))
                                _resources.Add(new Resource(typeName(type.Key), ushort.Parse(language.Key)));
                    return;
                }
            }
        }

        /// <summary>
        /// The entries of one directory level: name (or id as text) and offset of the next level
        /// from the resource root.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, int>> entries(byte[] pe, int root, int directory)
        {
            int count = BitConverter.ToUInt16(pe, directory + 12) + BitConverter.ToUInt16(pe, directory + 14);
            for (int i = 0; i < count; i++)
            {
                int entry = directory + 16 + i * 8;
                uint name = BitConverter.ToUInt32(pe, entry);
                string key = (name & 0x80000000) == 0 ? name.ToString()
                    : System.Text.Encoding.Unicode.GetString(pe, root + (int)(name & 0x7fffffff) + 2, 2 * BitConverter.ToUInt16(pe, root + (int)(name & 0x7fffffff)));
                yield return new KeyValuePair<string, int>(key, (int)(BitConverter.ToUInt32(pe, entry + 4) & 0x7fffffff));
            }
        }

        private static readonly string[] TypeNames = { null, "RT_CURSOR", "RT_BITMAP", "RT_ICON", "RT_MENU", "RT_DIALOG",
            "RT_STRING", "RT_FONTDIR", "RT_FONT", "RT_ACCELERATOR", "RT_RCDATA", "RT_MESSAGETABLE", "RT_GROUP_CURSOR",
            null, "RT_GROUP_ICON", null, "RT_VERSION", "RT_DLGINCLUDE", null, "RT_PLUGPLAY", "RT_VXD", "RT_ANICURSOR",
            "RT_ANIICON", "RT_HTML", "RT_MANIFEST" };

        private static string typeName(string key)
        {
            int id;
            return int.TryParse(key, out id) && id < TypeNames.Length && TypeNames[id] != null ? TypeNames[id] : key;
        }

        public IEnumerator<Resource> GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            _resources.Clear();
        }
    }
}
