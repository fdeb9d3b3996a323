using System;
using System.IO;
using System.Reflection;

namespace CoilDesign
{
    class AssemblyLoader
    {
        private static readonly Assembly _parentAssembly;
        #region Constructors
        // Create a static ctor to register the AssemblyResolve event.

        static AssemblyLoader()
        {
        // Both handlers are registered before _parentAssembly is assigned.
        AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(currentDomain_ResourceResolve);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			Assembly currentAssembly = Assembly.GetExecutingAssembly();   
			string resource = GetAssemblyName(currentAssembly);
			// Until this is set, the ResourceResolve handler returns null.
			_parentAssembly = Assembly.Load(resource);
        }

        public AssemblyLoader()
        {
        }

        #endregion

        // Calling this runs the static constructor, which registers the handlers.
        internal static void EnsureLoaded()
        {
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly theAssembly = Assembly.GetExecutingAssembly();
			string resource = GetAssemblyName(theAssembly);
            // Only names beginning with that string are served here. Any other name gets null, so
            // the runtime keeps searching.
            if (args.Name.StartsWith(resource))
            {
                Stream stream = theAssembly.GetManifestResourceStream(resource);
                byte[] buffer = StreamUtilities.ReadStream(97L, stream);

                // Loads an assembly using its byte stream.
                return Assembly.Load(buffer);
            }
            return null;
        }

        private static Assembly currentDomain_ResourceResolve(object sender, ResolveEventArgs args)
        {
            if (_parentAssembly != null)
            {
                foreach (string resource in _parentAssembly.GetManifestResourceNames()) {
                    // Exact, case-sensitive match against the embedded resource names.
                    if (resource == args.Name) {
                        return _parentAssembly;
                    }
                }
                return null;
			}
            return _parentAssembly;
		}

        		private static string GetAssemblyName(Assembly assembly)
		{
			string name = assembly.FullName;
			int index = name.IndexOf(',');
            if (index >= 0)
			{
				name = name.Substring(0, index);
			}
			return name;
		}
	}
}
