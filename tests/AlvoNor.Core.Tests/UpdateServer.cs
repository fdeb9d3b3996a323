/*
 * Starts the update server script with python3 on a fresh temporary root and reads the address it
 * prints. Dispose kills the process and deletes the root.
 */
using System.Diagnostics;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// Runs stubs/UpdateServer (Python's http.server on 127.0.0.1) over a folder of its own for one
    /// test and stops it afterwards.
    /// </summary>
    internal sealed class UpdateServer : IDisposable
    {
        private readonly Process _process;

        public UpdateServer(string version)
        {
            // A Guid in the N format gives each instance its own folder, so tests do not share
            // served files.
            Root = Path.Combine(Path.GetTempPath(), "AlvoNorUpdateServer-" + Guid.NewGuid().ToString("N"));
            string script = Path.Combine(FindRepositoryRoot(), "stubs", "UpdateServer", "update_server.py");
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, UseShellExecute = false };
            // Port 0 lets the script pick the port, and ArgumentList passes each value as one
            // argument without manual quoting.
            foreach (string argument in new[] { script, "--root", Root, "--app", "VentiCAD", "--version", version, "--port", "0" })
            {
                start.ArgumentList.Add(argument);
            }
            _process = Process.Start(start);
            // The first output line must carry the address. A null line (output closed) throws
            // here, and a line without "http" makes IndexOf return −1, so Substring throws.
            string line = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("stubs/UpdateServer did not start.");
            Address = line.Substring(line.IndexOf("http", StringComparison.Ordinal));
        }

        /// <summary>The base address, e.g. http://127.0.0.1:40000/.</summary>
        public string Address { get; }

        /// <summary>The folder served; the application's files are in Root/VentiCAD.</summary>
        public string Root { get; }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
            Directory.Delete(Root, true);
        }

        private static string FindRepositoryRoot()
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries until it finds a folder containing
            // stubs/UpdateServer; going past the file system root throws.
            while (directory != null && !Directory.Exists(Path.Combine(directory.FullName, "stubs", "UpdateServer")))
            {
                directory = directory.Parent;
            }
            return directory?.FullName ?? throw new DirectoryNotFoundException("stubs/UpdateServer");
        }
    }
}
