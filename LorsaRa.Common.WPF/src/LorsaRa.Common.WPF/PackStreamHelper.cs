using System;
using System.IO;
using System.Net.Http;
using System.Windows;

namespace LorsaRa.Common.WPF
{
    /// <summary>
    /// Pack URIs of the application's resources and files, and streams of any URI.
    /// </summary>
    public static class PackStreamHelper
    {
        private const string SiteOfOrigin = "pack://siteoforigin:,,,/";

        /// <summary>
        /// The pack URI of <paramref name="path"/> among the resources of
        /// <paramref name="assemblyName"/> (of the entry assembly when null), or beside the program
        /// for <paramref name="siteOfOrigin"/>; a relative URI when <paramref name="relative"/>.
        /// </summary>
        public static Uri CreateApplicationUri(string path, string assemblyName, bool siteOfOrigin, bool relative)
        {
            ValidationHelper.ValidateNonNullArgument(path, nameof(path));
            path = path.Replace('\\', '/').TrimStart('/');
            if (siteOfOrigin)
            {
                return new Uri(SiteOfOrigin + path, UriKind.Absolute);
            }
            string component = string.IsNullOrEmpty(assemblyName) ? path : $"/{assemblyName};component/{path}";
            return relative
                ? new Uri(component, UriKind.Relative)
                : new Uri("pack://application:,,," + (component.StartsWith("/") ? component : "/" + component), UriKind.Absolute);
        }

        /// <summary>The pack URI of <paramref name="path"/> among the resources of the assembly <paramref name="assemblyName"/>.</summary>
        public static Uri CreateApplicationUri(string path, System.Reflection.AssemblyName assemblyName, bool siteOfOrigin, bool relative)
        {
            return CreateApplicationUri(path, assemblyName?.Name, siteOfOrigin, relative);
        }

        /// <summary>The pack URI of <paramref name="path"/> among the resources of the assembly of <paramref name="type"/>.</summary>
        public static Uri CreateApplicationUri(string path, Type type)
        {
            ValidationHelper.ValidateNonNullArgument(type, nameof(type));
            return CreateApplicationUri(path, type.Assembly.GetName().Name, false, false);
        }

        /// <summary>True for a pack URI of a file beside the program.</summary>
        public static bool IsSiteOfOriginUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri && uri.AbsoluteUri.StartsWith(SiteOfOrigin, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The file path of a site-of-origin or file URI.</summary>
        public static string GetPath(Uri uri)
        {
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            if (IsSiteOfOriginUri(uri))
            {
                string relative = Uri.UnescapeDataString(uri.AbsoluteUri.Substring(SiteOfOrigin.Length));
                return Path.Combine(AppContext.BaseDirectory, relative.Replace('/', Path.DirectorySeparatorChar));
            }
            return uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString;
        }

        /// <summary>
        /// A stream of the content of <paramref name="uri"/>: a file (also beside the program), an
        /// application resource or a web address.
        /// </summary>
        public static Stream GetWebStream(Uri uri, FileAccess access)
        {
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            if (IsSiteOfOriginUri(uri) || !uri.IsAbsoluteUri || uri.IsFile)
            {
                return new FileStream(GetPath(uri), FileMode.Open, access, FileShare.Read);
            }
            if (uri.Scheme == "pack")
            {
                return Application.GetResourceStream(uri)?.Stream
                    ?? throw new FileNotFoundException(uri.ToString());
            }
            using var client = new HttpClient();
            return new MemoryStream(client.GetByteArrayAsync(uri).GetAwaiter().GetResult());
        }
    }
}
