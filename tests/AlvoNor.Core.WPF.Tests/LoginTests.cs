/*
 * Runs the login, registration and password-reset dialogs against a local role server that refuses
 * them, or against nothing at all. Run points the shared static RoleServerUri at a fresh local
 * prefix, optionally starts the server there, and executes one command. It returns the dialog's
 * error, the value passed to NavigateBackRequested, and whether UserLoginProccessed fired. The
 * finally block disposes the server and restores the previous URI even when the command throws.
 */
using System.Net;
using System.Net.Sockets;
using AlvoNor.Core.WPF;
using LorsaRa.Common;
using LorsaRa.Common.Events;
using RoleServer;
using RoleHelper = LorsaRa.Common.ServerTools.Helper;

namespace AlvoNor.Core.WPF.Tests
{
    /// <summary>
    /// Login, registration and password reset ask the role server; only a Valid answer signs in.
    /// </summary>
    public class LoginTests
    {
        private static string FreePrefix()
        {
            // Binding to port 0 lets the system choose a free port; the listener is stopped at
            // once so that the server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var prefix = $"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/roles/";
            listener.Stop();
            return prefix;
        }

        /// <summary>Runs the command of a dialog; the error it shows and whether it closed and signed in.</summary>
        private static async Task<(string Error, bool? Closed, bool SignedIn)> Run(UserRequestViewModel dialog, string command, bool serverRuns)
        {
            CultureSelector.Initialize();
            var prefix = FreePrefix();
            var previous = RoleHelper.RoleServerUri;
            RoleHelper.RoleServerUri = new Uri(prefix);
            // Without a server nothing listens on the prefix, which is what the no-answer test
            // needs.
            var server = serverRuns ? new RefusingRoleServer(prefix) : null;
            try
            {
                bool? closed = null;
                bool signedIn = false;
                dialog.NavigateBackRequested += (s, e) => closed = e.Value;
                if (dialog is UserLoginViewModel login)
                {
                    // Only the login dialog raises the sign-in event, so signedIn stays false for
                    // the other dialogs.
                    login.UserLoginProccessed += (s, e) => signedIn = true;
                }
                await dialog.ExecuteCommandTask(command);
                return (dialog.Error, closed, signedIn);
            }
            finally
            {
                server?.Dispose();
                RoleHelper.RoleServerUri = previous;
            }
        }

        [Fact]
        public async Task Login_IsRefusedByTheRoleServer()
        {
            var result = await Run(new UserLoginViewModel(true) { UserName = "user@example.com" }, "Login", serverRuns: true);

            Assert.Equal("NotLicenced", result.Error);
            // A null Closed means the dialog raised no NavigateBackRequested and stays open.
            Assert.Null(result.Closed);
            Assert.False(result.SignedIn);
        }

        [Fact]
        public async Task Login_WithoutServer_ShowsNoAnswer()
        {
            var result = await Run(new UserLoginViewModel(true) { UserName = "user@example.com" }, "Login", serverRuns: false);

            Assert.Equal("The role server gave no answer.", result.Error);
            Assert.False(result.SignedIn);
        }

        [Fact]
        public async Task RegistrationAndPasswordReset_AreRefused()
        {
            var registration = await Run(new UserRegistrationViewModel { UserName = "new@example.com" }, "Register", serverRuns: true);
            var reset = await Run(new UserPasswordResetViewModel { UserName = "user@example.com" }, "Reset", serverRuns: true);

            Assert.Equal("NotLicenced", registration.Error);
            Assert.Null(registration.Closed);
            Assert.Equal("NotLicenced", reset.Error);
            Assert.Null(reset.Closed);
        }

        [Fact]
        public void Login_NeedsAUserName()
        {
            var login = new UserLoginViewModel(false);

            // Created with false and no user name, the dialog makes both Login and Register
            // unavailable.
            Assert.False(login.CanExecuteCommand("Login"));
            Assert.False(login.CanExecuteCommand("Register"));
        }
    }
}
