using LorsaRa.Common;
using LorsaRa.Common.Colors;

namespace LorsaRa.Modelling.Materials
{
    /// <summary>
    /// What a surface, curve or point is filled with.
    /// </summary>
    public interface IBrush
    {
        /// <summary>Opacity from 0 (invisible) to 1 (opaque).</summary>
        double Opacity { get; }

        /// <summary>When false, the brush is drawn over everything regardless of depth.</summary>
        bool EnableDepthTest { get; }
    }

    /// <summary>
    /// A brush of one colour.
    /// </summary>
    public class ColorBrush : IBrush
    {
        /// <summary>
        /// Creates a brush of <paramref name="color"/>.
        /// </summary>
        public ColorBrush(IColor color, double opacity = 1.0, bool enableDepthTest = true)
        {
            Color = color;
            Opacity = opacity;
            EnableDepthTest = enableDepthTest;
        }

        /// <summary>The colour.</summary>
        public IColor Color { get; }

        /// <inheritdoc/>
        public double Opacity { get; }

        /// <inheritdoc/>
        public bool EnableDepthTest { get; }

        /// <summary>A brush like this one with another colour.</summary>
        public ColorBrush CloneWithChange(IColor color)
        {
            return new ColorBrush(color, Opacity, EnableDepthTest);
        }
    }

    /// <summary>
    /// A brush that paints an image.
    /// </summary>
    public class ImageSourceBrush : IBrush
    {
        /// <summary>
        /// Creates a brush painting <paramref name="imageSource"/>.
        /// </summary>
        public ImageSourceBrush(ImageData imageSource, double opacity = 1.0, bool enableDepthTest = true)
        {
            ImageSource = imageSource;
            Opacity = opacity;
            EnableDepthTest = enableDepthTest;
        }

        /// <summary>The image.</summary>
        public ImageData ImageSource { get; }

        /// <inheritdoc/>
        public double Opacity { get; }

        /// <inheritdoc/>
        public bool EnableDepthTest { get; }
    }

    /// <summary>
    /// A brush looked up by key in the viewer's resources; its opacity is not known here.
    /// </summary>
    public class ResourceBrush : IBrush
    {
        /// <summary>
        /// Creates a brush for the resource <paramref name="key"/>.
        /// </summary>
        public ResourceBrush(object key, bool enableDepthTest = true)
        {
            Key = key;
            EnableDepthTest = enableDepthTest;
        }

        /// <summary>The resource key.</summary>
        public object Key { get; }

        /// <summary>Always 1, the resource decides.</summary>
        public double Opacity => 1.0;

        /// <inheritdoc/>
        public bool EnableDepthTest { get; }
    }
}
