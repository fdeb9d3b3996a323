using System;
using System.IO;

namespace CoilDesign
{
    /// <summary>
    /// Reader of the packed assemblies that AssemblyLoader looks for. The packing belongs to the
    /// shipped build and is not part of the sources, so nothing is unpacked.
    /// </summary>
    internal static class StreamUtilities
    {
        internal static byte[] ReadStream(long key, Stream stream)
        {
            throw new NotSupportedException("Packed assemblies are not part of the sources.");
        }
    }
}
