using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// The client of the licence and role server.
    /// </summary>
    public static class Helper
    {
        #region Fields

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        #endregion

        #region Properties

        /// <summary>
        /// The address the role requests are posted to. It is a setting: the environment variable
        /// LORSARA_ROLE_SERVER overrides the default, which is this machine.
        /// </summary>
        public static Uri RoleServerUri { get; set; } = new Uri(Environment.GetEnvironmentVariable("LORSARA_ROLE_SERVER") ?? "http://localhost:8765/roles/");

        /// <summary>
        /// How long a request may take.
        /// </summary>
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

        #endregion

        #region Methods

        /// <summary>
        /// Posts the request to <see cref="RoleServerUri"/> and returns the server's answer, one
        /// item per role. When the server cannot be reached or answers with an error the failure is
        /// logged and the result is null.
        /// </summary>
        public static async Task<UserRoleResult[]> CheckUserRole(UserRoleData request, IWebProxy proxy)
        {
            ValidationHelper.ValidateNonNullArgument(request, nameof(request));
            try
            {
                var handler = new HttpClientHandler();
                if (proxy != null)
                {
                    handler.Proxy = proxy;
                    handler.UseProxy = true;
                }
                using (var client = new HttpClient(handler) { Timeout = Timeout })
                {
                    using (var response = await client.PostAsJsonAsync(RoleServerUri, request, JsonOptions).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        return await response.Content.ReadFromJsonAsync<UserRoleResult[]>(JsonOptions).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException || ex is NotSupportedException)
            {
                ApplicationLog.Instance.AddException(ex);
                return null;
            }
        }

        #endregion
    }
}
