/*
 * Pairs a file path with checksum bytes and writes both to XML, with a nested Activator that
 * rebuilds the pair from the stored values.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using System.Diagnostics;

namespace AlvoNor.Core
{
    [DebuggerDisplay("{Path}")]
    public class PathWithCheckSum : LorsaRa.Common.XML.ISerializable
    {
        public PathWithCheckSum(string path, byte[] checksum)
        {
            Path = path;
            CheckSum = checksum;
        }

        public string Path { get; }
        public byte[] CheckSum { get; }

        public static bool CheckSumsAreEqual(byte[] first, byte[] second)
        {
            // Compares the two arrays byte by byte through the library helper.
            return LorsaRa.Common.Collections.Helper.AreEqual<byte>(first, second, (a, b) => a == b, true);
        }

        public void Serialize(ISerializationData data)
        {
            // The element names come from nameof, the same keys Activator reads, so renaming a
            // property changes both sides together.
            data.Add(Path, nameof(Path), LorsaRa.Common.XML.SerializationType.Element);
            data.AddBinary(CheckSum, nameof(CheckSum));
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // Builds the whole object in one step from the stored Path and CheckSum, using
                // null for either value that is missing.
                return new PathWithCheckSum(
                    data.GetPropertyValue<string>(nameof(PathWithCheckSum.Path), null),
                    data.GetPropertyValue<byte[]>(nameof(PathWithCheckSum.CheckSum), null));
            }
            public void FillProperties(IDeserializationData data, object item)
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
