using System.IO;

namespace CoilDesign
{
    internal partial class ParameterCache
    {
        /// <summary>
        /// Folder of the temporary config and data files (see TempFilePath), where
        /// StartCalculation keeps its lock file and clears stale files.
        /// </summary>
        internal string WorkFolder
        {
            get { return Path.GetTempPath(); }
        }

        /// <summary>
        /// Path of the optional settings file read by StartCalculation; empty means none.
        /// </summary>
        internal string SettingsFile
        {
            get { return settingsFile; }
            set { settingsFile = value; }
        }string settingsFile = "";

        /// <summary>
        /// First line of the settings file, as StartCalculation rewrote it.
        /// </summary>
        internal string SettingsValue
        {
            get { return settingsValue; }
            set { settingsValue = value; }
        }string settingsValue = "";

        /// <summary>
        /// Reads a numeric key of the configuration file.
        /// </summary>
        internal double GetConfig(string key)
        {
            return ValidationHelper.ParseDecimal(ValidationHelper.ReadConfigValue(ConfigFilePath, key));
        }
    }
}
