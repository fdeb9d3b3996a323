using System;
using System.Linq;
using System.Reflection;

namespace LorsaRa.Common
{
    /// <summary>
    /// Who and where the running program is: its name, its folder, the path of its executable and
    /// the command line it was started with. <see cref="Init"/> runs first thing in Main.
    /// </summary>
    public class ApplicationInfo
    {
        #region Fields

        private static ApplicationInfo _instance;
        private static bool? _isUnitTest;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the name from the entry assembly, and the folder and path from the running process.
        /// </summary>
        public ApplicationInfo(string[] arguments)
        {
            Arguments = arguments ?? new string[0];
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            Name = entryAssembly?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
            Folder = AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            Path = Environment.ProcessPath ?? entryAssembly?.Location;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The instance made by <see cref="Init"/>; before that, one made from no arguments.
        /// </summary>
        public static ApplicationInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApplicationInfo(null);
                }
                return _instance;
            }
        }

        /// <summary>
        /// True when the code runs inside a test host rather than in the program.
        /// </summary>
        public static bool IsUnitTest
        {
            get
            {
                if (_isUnitTest == null)
                {
                    _isUnitTest = AppDomain.CurrentDomain.GetAssemblies().Any(a =>
                    {
                        string name = a.GetName().Name;
                        return name.StartsWith("xunit", StringComparison.OrdinalIgnoreCase)
                            || name.StartsWith("testhost", StringComparison.OrdinalIgnoreCase)
                            || name.StartsWith("Microsoft.VisualStudio.TestPlatform", StringComparison.OrdinalIgnoreCase);
                    });
                }
                return _isUnitTest.Value;
            }
            set => _isUnitTest = value;
        }

        /// <summary>
        /// The program's name, shown in captions and used for its data folders.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The folder of the program's files (Data, Service, Report ...).
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// The path of the executable, used to start the program again.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The command line arguments given to <see cref="Init"/>.
        /// </summary>
        public string[] Arguments { get; }

        #endregion

        #region Methods

        public static void Init(string[] args)
        {
            _instance = new ApplicationInfo(args);
        }

        #endregion
    }
}
