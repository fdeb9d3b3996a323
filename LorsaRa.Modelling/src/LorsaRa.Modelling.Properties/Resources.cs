using System.Globalization;
using System.Resources;

namespace LorsaRa.Modelling.Properties
{
    /// <summary>
    /// The texts of LorsaRa.Modelling, kept in Resources.resx beside this file; the program adds them to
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
                    _resourceManager = new ResourceManager("LorsaRa.Modelling.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string CameraView_Front => ResourceManager.GetString("CameraView_Front", Culture);

        public static string CameraView_Top => ResourceManager.GetString("CameraView_Top", Culture);
    }
}
