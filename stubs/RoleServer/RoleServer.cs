// Stand-in for the licence and role server that LorsaRa.Common.ServerTools.Helper.CheckUserRole
// asks (Univent's beta login, the Alvonor role of DeploymentManager). Not the real server: it
// listens on this machine only and refuses every role it is asked for (NotLicenced), so no
// licence or role check can pass through it.
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LorsaRa.Common.ServerTools;

namespace RoleServer
{
    /// <summary>
    /// Answers each POSTed <see cref="UserRoleData"/> with one refusing <see cref="UserRoleResult"/>
    /// per requested role.
    /// </summary>
    public sealed class RefusingRoleServer : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Starts listening on <paramref name="prefix"/>, e.g. "http://localhost:8765/roles/".
        /// </summary>
        public RefusingRoleServer(string prefix)
        {
            Prefix = prefix;
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public string Prefix { get; }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                try
                {
                    var request = await JsonSerializer.DeserializeAsync<UserRoleData>(context.Request.InputStream, JsonOptions);
                    var roles = request?.Roles ?? new string[0];
                    var results = roles.Select(role => new UserRoleResult { Role = role, Result = RoleVerificationResult.NotLicenced }).ToArray();
                    context.Response.ContentType = "application/json";
                    await JsonSerializer.SerializeAsync(context.Response.OutputStream, results, JsonOptions);
                }
                catch (JsonException)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }
    }
}
