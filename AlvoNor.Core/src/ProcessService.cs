/*
 * Starts and stops a helper service executable that sits in a Service folder beside the running
 * assembly. StartProcess first calls StopProcess. StopProcess finds a running service process by
 * name, kills its descendants through WMI queries on the parent process id, and then kills the
 * service itself. Failures are written to the application log rather than thrown.
 */
using LorsaRa.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;

namespace AlvoNor.Core
{
    public class ProcessService : IProcessService
    {
        public void StartProcess()
        {
            // GetEntryAssembly can be null when no managed entry point started the process, so the
            // calling assembly's location is used instead.
            var assemblyPath = Assembly.GetEntryAssembly();

            if(assemblyPath is null)
            {
                assemblyPath = Assembly.GetCallingAssembly();
            }

            // An entry assembly in folder D resolves to D\Service\AlvoNor.Service.exe.
            var serviceLocation = Path.Combine(Path.Combine(Path.GetDirectoryName(assemblyPath.Location), "Service"), "AlvoNor.Service.exe");

            StopProcess();

            // With UseShellExecute false, CreateNoWindow takes effect, so the service starts
            // without a console window.
            var showProcess = false;
            try
            {
                // Declare the new process
                var process =
                new Process
                {
                    StartInfo = new ProcessStartInfo(serviceLocation)
                    {
                        CreateNoWindow = !showProcess,
                        UseShellExecute = false
                    }
                };

                // Start the process
                process.Start();
            }
            catch (Exception ex)
            {
                LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
            }
        }

        public void StopProcess()
        {
            var name = "AlvoNor.Service";

            try
            {
                // Only the first process with this name is stopped; the name omits .exe, as
                // GetProcessesByName expects.
                var service = Process.GetProcessesByName(name).FirstOrDefault();

                if(service is not null)
                {
                    // Descendants are killed before the service itself.
                    KillAllProcessesSpawnedBy((uint)service.Id);
                    service.Kill();
                    service.Dispose();
                    LorsaRa.Common.ApplicationLog.Instance.AddEntry("Killing service process.");
                }
            }
            catch(Exception ex)
            {
                LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
            }
        }

        private static void KillAllProcessesSpawnedBy(uint parentProcessId)
        {
            try
            {
                // NOTE: Process Ids are reused!
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT * " +
                      "FROM Win32_Process " +
                      "WHERE ParentProcessId=" + parentProcessId))
                {
                    var collection = searcher.Get();
                    if (collection.Count > 0)
                    {
                        foreach (var item in collection)
                        {
                            try
                            {
                                // WMI reports ProcessId as a 32-bit unsigned value, hence the
                                // unboxing to uint.
                                var childProcessId = (uint)item["ProcessId"];

                                // The current process is skipped so the walk never kills this
                                // application.
                                if ((int)childProcessId != Process.GetCurrentProcess().Id)
                                {
                                    // Depth first: a child's own children are killed before the
                                    // child.
                                    KillAllProcessesSpawnedBy(childProcessId);

                                    var childProcess = Process.GetProcessById((int)childProcessId);

                                    childProcess?.Kill();
                                }
                            }
                            catch(Exception ex)
                            {
                                // Caught per child so that one failed kill, such as for a process
                                // that has already exited, does not stop the rest.
                                LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
            }
        }
    }
}
