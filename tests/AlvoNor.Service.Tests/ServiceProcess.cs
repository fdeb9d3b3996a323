using System.Diagnostics;
using AlvoNor.Core;
using AlvoNor.Core.WPF;

namespace AlvoNor.Service.Tests
{
    /// <summary>
    /// Starts the built service (AlvoNor.Service.dll, copied beside the tests) as its own process,
    /// as ProcessService does with Service/AlvoNor.Service.exe in the program, and stops the one it
    /// started.
    /// </summary>
    public sealed class ServiceProcess : IProcessService, IDisposable
    {
        private Process _process;
        private readonly FileStream _pipesLock;

        public ServiceConnector Connector { get; }

        public ServiceProcess()
        {
            // The pipe names are fixed: test assemblies that start the service one beside the
            // other take turns, each holding this lock while its service runs.
            while (_pipesLock == null)
            {
                try { _pipesLock = new FileStream(Path.Combine(Path.GetTempPath(), "AlvoNor.Service.Tests.pipes.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) { Thread.Sleep(200); }
            }
            Connector = new ServiceConnector(this);
            StartProcess();
        }

        public void StartProcess()
        {
            StopProcess();
            var host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
            var service = Path.Combine(AppContext.BaseDirectory, "AlvoNor.Service.dll");
            _process = Process.Start(new ProcessStartInfo(host) { ArgumentList = { service }, UseShellExecute = false, CreateNoWindow = true });
        }

        public void StopProcess()
        {
            if (_process == null)
                return;
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
            _process.Dispose();
            _process = null;
        }

        public void Dispose()
        {
            // a later test's unit asking the stopped service would wait for it and start it again
            if (AlvoNor.Service.Common.Helper.Connector == Connector)
                AlvoNor.Service.Common.Helper.Connector = null;
            StopProcess();
            _pipesLock.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class ServiceCollection : ICollectionFixture<ServiceProcess>
    {
        public const string Name = "AlvoNor.Service process";
    }
}
