/*
 * Runs a role check against a local role server that refuses everything, and expects exactly one
 * NotLicenced result. The server address is a static setting, so the test saves it and restores it
 * in finally.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LorsaRa.Common.ServerTools;
using RoleServer;
using RoleHelper = LorsaRa.Common.ServerTools.Helper;

namespace LorsaRa.Common.Tests
{
    public class AppRoleCheckTests
    {
        /// <summary>
        /// Port 0 makes the operating system pick an unused loopback port. The listener is closed
        /// again before returning, so the role server can bind the port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task CheckUserRole_AtTheRoleServerOfTheSetting_IsRefused()
        {
            string prefix = $"http://localhost:{FreePort()}/roles/";
            using (new RefusingRoleServer(prefix))
            {
                Uri previous = RoleHelper.RoleServerUri;
                // CheckUserRole takes its server from this static setting, so pointing it at the
                // local prefix sends the request there.
                RoleHelper.RoleServerUri = new Uri(prefix);
                try
                {
                    var results = await RoleHelper.CheckUserRole(new UserRoleData("user", new[] { "VentiCAD" }, new[] { "serial" }, "VentiCAD", "en"), null);

                    var result = Assert.Single(results);
                    Assert.Equal(RoleVerificationResult.NotLicenced, result.Result);
                }
                finally
                {
                    RoleHelper.RoleServerUri = previous;
                }
            }
        }
    }
}
