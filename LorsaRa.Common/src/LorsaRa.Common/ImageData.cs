using LorsaRa.Common.XML;

namespace LorsaRa.Common
{
    /// <summary>
    /// A PNG image kept as its bytes with its size in pixels (e.g. a company logo in the settings).
    /// </summary>
    public class ImageData : ISerializable
    {
        public ImageData(int decodePixelWidth, int decodePixelHeight, byte[] pngBytes)
        {
            ValidationHelper.ValidateNonNullArgument(pngBytes, nameof(pngBytes));
            DecodePixelWidth = decodePixelWidth;
            DecodePixelHeight = decodePixelHeight;
            PngBytes = pngBytes;
        }

        /// <summary>Width in pixels.</summary>
        public int DecodePixelWidth { get; }

        /// <summary>Height in pixels.</summary>
        public int DecodePixelHeight { get; }

        /// <summary>The PNG file content.</summary>
        public byte[] PngBytes { get; }

        public override bool Equals(object obj)
        {
            return obj is ImageData other && other.DecodePixelWidth == DecodePixelWidth && other.DecodePixelHeight == DecodePixelHeight
                && other.PngBytes.AsSpan().SequenceEqual(PngBytes);
        }

        public override int GetHashCode() => HashCode.Combine(DecodePixelWidth, DecodePixelHeight, PngBytes.Length);

        public void Serialize(ISerializationData data)
        {
            data.AddBinary(PngBytes, nameof(PngBytes));
            data.AddValueType(DecodePixelWidth, nameof(DecodePixelWidth));
            data.AddValueType(DecodePixelHeight, nameof(DecodePixelHeight));
        }
    }

    /// <summary>
    /// Which dimensions of a window are kept when it is sized or centred.
    /// </summary>
    [Flags]
    public enum SizeModes
    {
        None = 0,
        Width = 1,
        Height = 2,
        Both = Width | Height,
    }

    /// <summary>
    /// How a view is zoomed to a box: to its height, to all its extents, to the extent that
    /// needs the most room at the view's aspect ratio (combined), or keeping the proportions
    /// of both the box and the view (preserve both).
    /// </summary>
    public enum SizeModes3D
    {
        Height,
        All,
        Combined,
        PreserveBoth,
    }
}
