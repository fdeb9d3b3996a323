using System;
using System.Configuration;

namespace LorsaRa.UI.WPF.Properties
{
    /// <summary>
    /// Keeps application settings: their user values are saved when the program ends.
    /// </summary>
    internal static class Helper
    {
        /// <summary>Saves <paramref name="settings"/> when the process exits.</summary>
        public static void RegisterPersistence(ApplicationSettingsBase settings)
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try
                {
                    settings.Save();
                }
                catch (ConfigurationException ex)
                {
                    LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
                }
            };
        }
    }
}
