/*
 * Pairs a file location with the time it was last accessed, and derives a display name and a path
 * from the location. Serialization stores both values, and the nested activator rebuilds the entry
 * from them.
 */
using System;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Documents
{
    /// <summary>
    /// A file opened or saved lately.
    /// </summary>
    public class RecentFile : ISerializable
    {
        public RecentFile(Uri uri, DateTime lastAccess)
        {
            ValidationHelper.ValidateNonNullArgument(uri, nameof(uri));
            Uri = uri;
            LastAccess = lastAccess;
        }

        public Uri Uri { get; }

        public DateTime LastAccess { get; }

        public string Name => System.IO.Path.GetFileNameWithoutExtension(Uri.LocalPath);

        /// <summary>
        /// Gives the local path for file URIs and the full URI text for any other scheme, such as
        /// http.
        /// </summary>
        public string Path => Uri.IsFile ? Uri.LocalPath : Uri.ToString();

        public void Serialize(ISerializationData data)
        {
            data.Add(Uri, nameof(Uri));
            data.AddValueType(LastAccess, nameof(LastAccess));
        }

        public override string ToString()
        {
            return Path;
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // A missing LastAccess falls back to DateTime.MinValue. The Uri passes through the
                // constructor's check, so a null Uri is rejected there.
                return new RecentFile(data.GetPropertyValue<Uri>(nameof(Uri)), data.GetPropertyValue(nameof(LastAccess), DateTime.MinValue));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }
}
