// Part of the Candyland stand-in (see Game1.cs): the game's own texts.
using System.Resources;

namespace Candyland
{
    public class ResourceMarshmallow
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Candyland.ResourceMarshmallow", typeof(ResourceMarshmallow).Assembly);
                return _resourceManager;
            }
        }
    }
}
