/*
 * Captures the machine facts once in the constructor: OS version, UI culture, bitness, processor
 * count and memory. The framework list is stored as the caller gave it.
 */
using System;
using System.Globalization;

namespace LorsaRa.Common.Bugs
{
    /// <summary>
    /// What a report says about the machine, read when the report is made.
    /// </summary>
    public class SystemInfo
    {
        #region Nested

        public class OperatingSystemInfo
        {
            public string Version { get; set; }
            public string Culture { get; set; }
            public bool Is64Bit { get; set; }
        }

        #endregion

        public SystemInfo(string installedFrameworks)
        {
            InstalledFrameworks = installedFrameworks;
            // Values are read once here. Later changes on the machine are not reflected.
            OSInfo = new OperatingSystemInfo
            {
                Version = Environment.OSVersion.VersionString,
                Culture = CultureInfo.InstalledUICulture.Name,
                Is64Bit = Environment.Is64BitOperatingSystem
            };
            ProcessorCount = Environment.ProcessorCount;
            // GC memory info describes the most recent collection.
            GCMemoryInfo memory = GC.GetGCMemoryInfo();
            TotalMemory = memory.TotalAvailableMemoryBytes;
            // Clamped at 0. With 8 GB available and a 9 GB load, the result is 0 rather than
            // negative.
            AvailableMemory = System.Math.Max(0, memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes);
        }

        public OperatingSystemInfo OSInfo { get; }

        public int ProcessorCount { get; }

        /// <summary>
        /// Bytes.
        /// </summary>
        public long AvailableMemory { get; }

        /// <summary>
        /// Bytes.
        /// </summary>
        public long TotalMemory { get; }

        public string InstalledFrameworks { get; }
    }
}
