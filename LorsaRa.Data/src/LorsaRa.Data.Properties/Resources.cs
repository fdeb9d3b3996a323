using System.Globalization;
using System.Resources;

namespace LorsaRa.Data.Properties
{
    /// <summary>
    /// The texts of LorsaRa.Data, kept in Resources.resx beside this file; the items name their
    /// properties by these keys through ResourceValue.
    /// </summary>
    public static class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("LorsaRa.Data.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }
    }
}
