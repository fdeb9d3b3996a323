/*
 * Represents one published program version with its date and localised change notes; Serialize
 * writes it, and the nested Activator rebuilds it entirely through the constructor.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// A published version of the program, as the update server lists it: the number, the date of
    /// publication and what changed.
    /// </summary>
    public class ApplicationVersion : ISerializable
    {
        public ApplicationVersion(Version version, DateTime dateOfPublication, IMultiCulture<string>[] changes)
        {
            ValidationHelper.ValidateNonNullArgument(version, nameof(version));
            Version = version;
            DateOfPublication = dateOfPublication;
            // A null list becomes an empty one, so Changes is never null.
            Changes = changes ?? new IMultiCulture<string>[0];
        }

        public Version Version { get; }

        public DateTime DateOfPublication { get; }

        public IMultiCulture<string>[] Changes { get; }

        public void Serialize(ISerializationData data)
        {
            data.Add(Version.ToString(), nameof(Version));
            data.AddValueType(DateOfPublication, nameof(DateOfPublication));
            data.AddArray(Changes, nameof(Changes));
        }

        public override string ToString()
        {
            return Version.ToString();
        }

        public class Activator : IObjectActivator
        {
            /// <summary>
            /// This is false because CreateObject already passes every stored value to the
            /// constructor, leaving FillProperties nothing to do.
            /// </summary>
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // Version has no default: with the reader's DeserializationData, a missing value
                // throws KeyNotFoundException, and malformed text makes Version.Parse throw. A
                // missing date becomes DateTime.MinValue.
                return new ApplicationVersion(
                    System.Version.Parse(data.GetPropertyValue<string>(nameof(Version))),
                    data.GetPropertyValue(nameof(DateOfPublication), DateTime.MinValue),
                    data.GetPropertyValue<IMultiCulture<string>[]>(nameof(Changes), null));
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }
}
