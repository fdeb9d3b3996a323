using System.Reflection;

namespace LorsaRa.Common.Bugs
{
    /// <summary>
    /// What a report says about the program: its name and version.
    /// </summary>
    public class AppInfo
    {
        public AppInfo()
        {
            AssemblyName name = Assembly.GetEntryAssembly()?.GetName();
            Name = ApplicationInfo.Instance.Name;
            Version = name?.Version?.ToString();
        }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
