using System.Globalization;

namespace LorsaRa.Common.Bugs
{
    /// <summary>
    /// Texts for the values of a report.
    /// </summary>
    public static class Helper
    {
        public static string PlatformString(bool is64Bit)
        {
            return is64Bit ? "64-bit" : "32-bit";
        }

        /// <summary>
        /// Bytes as whole megabytes, e.g. "512 MB".
        /// </summary>
        public static string MegaBytesString(long bytes)
        {
            return (bytes / (1024 * 1024)).ToString(CultureInfo.InvariantCulture) + " MB";
        }
    }
}
