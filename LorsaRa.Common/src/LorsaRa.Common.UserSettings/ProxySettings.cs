using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.UserSettings
{
    /// <summary>
    /// How the program reaches the internet: directly, through the system's proxy, or through a
    /// proxy the user names. <see cref="ResolveProxyAsync"/> makes <see cref="Proxy"/> from it.
    /// </summary>
    public class ProxySettings : ISerializable
    {
        #region Nested

        public enum ProxyMode
        {
            System,
            None,
            Manual
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                return new ProxySettings
                {
                    Mode = data.GetPropertyValue(nameof(Mode), ProxyMode.System),
                    Address = data.GetPropertyValue<string>(nameof(Address), null),
                    UseDefaultCredentials = data.GetPropertyValue(nameof(UseDefaultCredentials), true)
                };
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        #endregion

        #region Properties

        public ProxyMode Mode { get; set; } = ProxyMode.System;

        /// <summary>
        /// The proxy's address in <see cref="ProxyMode.Manual"/>, e.g. "http://proxy:8080".
        /// </summary>
        public string Address { get; set; }

        public bool UseDefaultCredentials { get; set; } = true;

        /// <summary>
        /// The proxy found by <see cref="ResolveProxyAsync"/>; null means a direct connection.
        /// </summary>
        public IWebProxy Proxy { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets <see cref="Proxy"/> to the proxy that requests to <paramref name="destination"/>
        /// go through: none when the system proxy bypasses it.
        /// </summary>
        public Task ResolveProxyAsync(Uri destination)
        {
            ValidationHelper.ValidateNonNullArgument(destination, nameof(destination));
            switch (Mode)
            {
                case ProxyMode.None:
                    Proxy = null;
                    break;
                case ProxyMode.Manual:
                    Proxy = string.IsNullOrEmpty(Address) ? null : new WebProxy(Address) { UseDefaultCredentials = UseDefaultCredentials };
                    break;
                default:
                    IWebProxy systemProxy = HttpClient.DefaultProxy;
                    if (systemProxy == null || systemProxy.IsBypassed(destination))
                    {
                        Proxy = null;
                    }
                    else
                    {
                        if (UseDefaultCredentials)
                        {
                            systemProxy.Credentials = CredentialCache.DefaultCredentials;
                        }
                        Proxy = systemProxy;
                    }
                    break;
            }
            return Task.CompletedTask;
        }

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(Mode, nameof(Mode));
            data.Add(Address, nameof(Address));
            data.AddValueType(UseDefaultCredentials, nameof(UseDefaultCredentials));
        }

        #endregion
    }
}
