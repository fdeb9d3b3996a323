/*
 * Drives DeploymentManager and FileProvider against a local UpdateServer stub. Start points the
 * static update address at the stub and builds a manager, which gets a FileProvider only when a
 * local directory is given. It publishes the manager as DeploymentManager.Instance, resolves the
 * proxy and waits until ServerDataState has changed twice. Each test then reads the state, the
 * versions, the release notes or a download's outcome off that manager. WaitFor polls a condition
 * every 50 ms for up to 300 rounds (about 15 seconds) and fails the test if the condition still
 * doesn't hold.
 */
using System.Net;
using System.Net.Sockets;
using RoleServer;
using RoleHelper = LorsaRa.Common.ServerTools.Helper;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// Update check, release notes, data-file sync and the role check of DeploymentManager and
    /// FileProvider against stubs/UpdateServer and stubs/RoleServer. One class, so the tests that
    /// set DeploymentManager.Instance run one after another.
    /// </summary>
    public class DeploymentTests
    {
        /// <summary>
        /// Relative path with forward slashes, used as the key into the server's index and joined
        /// both to the local directory and to the stub's VentiCAD folder.
        /// </summary>
        private const string DataFile = "Data/DataSheets/Example.txt";

        /// <summary>
        /// With localDirectory null the manager gets no FileProvider, so tests that sync files must
        /// pass a folder.
        /// </summary>
        private static async Task<DeploymentManager> Start(UpdateServer server, string localDirectory = null, string userName = null)
        {
            // A static, so it is set before the manager is built and is overwritten by every test
            // that calls Start.
            DeploymentManager.UpdateServerAddress = server.Address;
            // The provider's base address is the stub's VentiCAD folder, where the stub keeps
            // Versions.db and the data files.
            var fileProvider = localDirectory == null ? null : new FileProvider(localDirectory, server.Address + "VentiCAD/");
            var manager = new DeploymentManager("VentiCAD", fileProvider) { UserName = userName };
            DeploymentManager.Instance = manager;
            var states = new List<ServerDataState>();
            // Subscribed before ResolveProxy, so the first state change is not missed and the
            // count in WaitFor starts from zero.
            manager.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(DeploymentManager.ServerDataState)) states.Add(manager.ServerDataState); };
            await manager.ResolveProxy();
            // Updating, then the state read from Versions.db.
            await WaitFor(() => states.Count >= 2);
            return manager;
        }

        /// <summary>
        /// The final assert evaluates the condition once more, so a condition that becomes true
        /// during the last delay still passes.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public async Task NewerVersionOnTheServer_IsOfferedWithItsReleaseNotes()
        {
            using var server = new UpdateServer("2.4.6.0");
            var manager = await Start(server);

            Assert.Equal(ServerDataState.UpdateAvailable, manager.ServerDataState);
            Assert.Equal(new Version(2, 4, 6, 0), manager.AvailableVentiCADVersion);
            // Asking for the changes from the installed to the available version yields exactly
            // one note, the one for 2.4.6.0.
            Assert.Equal(new[] { "Changes in version 2.4.6.0" }, manager.GetChanges(manager.VentiCADVersion, manager.AvailableVentiCADVersion).Select(c => c.Current));
            Assert.Equal(new Uri(server.Address + "VentiCAD/Setup.exe"), manager.GetVentiCADUpdateFileUri());
        }

        [Fact]
        public async Task InstalledVersionOnTheServer_IsUpToDate()
        {
            using var server = new UpdateServer("2.4.5.0");
            var manager = await Start(server);

            Assert.Equal(ServerDataState.UpToDate, manager.ServerDataState);
        }

        [Fact]
        public async Task ServerWithoutVersions_LeavesTheDataInvalid()
        {
            using var server = new UpdateServer("2.4.5.0");
            // Versions.db is removed before Start, so the manager's read after Updating finds no
            // version list.
            File.Delete(Path.Combine(server.Root, "VentiCAD", "Versions.db"));
            var manager = await Start(server);

            Assert.Equal(ServerDataState.InvalidData, manager.ServerDataState);
        }

        [Fact]
        public async Task ChangedDataFile_IsDownloadedWhenItsChecksumDiffers()
        {
            using var server = new UpdateServer("2.4.5.0");
            string local = Path.Combine(server.Root, "local");
            Directory.CreateDirectory(Path.Combine(local, "Data", "DataSheets"));
            // The local copy's text differs from the server's file, so its checksum cannot match
            // the index entry.
            File.WriteAllText(Path.Combine(local, DataFile), "an older data sheet");
            var provider = (await Start(server, local)).FileProvider;
            // The checksum comes from the server's index entry, not from the local file.
            byte[] checkSum = provider.GetPathWithCheckSum(DataFile).CheckSum;
            Assert.True(provider.NeedsToDownloadFile(DataFile, checkSum));

            bool? downloaded = null;
            provider.DownloadFileAsync(DataFile, (path, success) => downloaded = success);
            // The callback sets downloaded; waiting until no download is running makes sure it has
            // run.
            await WaitFor(() => !provider.IsDownloadingFiles());

            Assert.True(downloaded);
            // The same server checksum now matches the freshly written local file.
            Assert.False(provider.NeedsToDownloadFile(DataFile, checkSum));
            Assert.Equal(File.ReadAllText(Path.Combine(server.Root, "VentiCAD", DataFile)), File.ReadAllText(Path.Combine(local, DataFile)));
        }

        [Fact]
        public async Task PathOutsideTheDataFolders_IsRefused()
        {
            using var server = new UpdateServer("2.4.5.0");
            string local = Path.Combine(server.Root, "local");
            var provider = (await Start(server, local)).FileProvider;

            bool called = false;
            // local is Root/local, so "../outside.txt" would resolve to Root/outside.txt; the test
            // expects the path to be refused before any download starts or the callback runs.
            provider.DownloadFileAsync("../outside.txt", (path, success) => called = true);

            Assert.False(provider.IsDownloadingFiles());
            Assert.False(called);
            Assert.False(File.Exists(Path.Combine(server.Root, "outside.txt")));
        }

        [Fact]
        public async Task RoleCheck_IsRefused()
        {
            // Binding to port 0 yields a free loopback port; the listener is stopped so that the
            // role server can take the port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string prefix = $"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/roles/";
            listener.Stop();
            // RoleServerUri is static, so it is saved here and restored in finally to keep other
            // tests unaffected.
            Uri previous = RoleHelper.RoleServerUri;
            RoleHelper.RoleServerUri = new Uri(prefix);
            try
            {
                using var roleServer = new RefusingRoleServer(prefix);
                using var server = new UpdateServer("2.4.5.0");
                // A user name is given so that the manager asks the role server.
                var manager = await Start(server, userName: "user");
                // UserHasAlvonorRole stays null until the check has an answer; the refusing server
                // must turn it into false.
                await WaitFor(() => manager.UserHasAlvonorRole.HasValue);

                Assert.False(manager.UserHasAlvonorRole);
            }
            finally
            {
                RoleHelper.RoleServerUri = previous;
            }
        }
    }
}
