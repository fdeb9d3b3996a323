using System.Globalization;
using System.Resources;

namespace LorsaRa.Math.Properties
{
    /// <summary>
    /// The texts of LorsaRa.Math, kept in Resources.resx beside this file; the program adds them to
    /// ResourceValue's resource sets.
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
                    _resourceManager = new ResourceManager("LorsaRa.Math.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }
    }
}
