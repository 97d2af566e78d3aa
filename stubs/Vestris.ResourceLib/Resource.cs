// Stand-in for Vestris.ResourceLib's Resource: one entry of a PE file's resource directory.
namespace Vestris.ResourceLib
{
    public class Resource
    {
        internal Resource(string typeName, ushort language)
        {
            TypeName = typeName;
            Language = language;
        }

        /// <summary>
        /// RT_STRING, RT_VERSION, ... for the standard type ids, else the id or the type's name.
        /// </summary>
        public string TypeName { get; private set; }

        /// <summary>
        /// Windows language id, e.g. 0x0409 for English (US).
        /// </summary>
        public ushort Language { get; private set; }
    }
}
