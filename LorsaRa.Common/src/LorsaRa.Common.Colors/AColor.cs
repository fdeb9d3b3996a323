namespace LorsaRa.Common.Colors
{
    /// <summary>
    /// A colour with an opacity (alpha), e.g. a half transparent line.
    /// </summary>
    public class AColor : IColor
    {
        #region Construction

        /// <param name="a">Opacity, 0 (transparent) .. 1 (opaque).</param>
        public AColor(double a, IColor color)
        {
            ValidationHelper.ValidateNonNullArgument(color, nameof(color));
            ValidationHelper.ValidateArgument(a >= 0.0 && a <= 1.0, nameof(a), "The opacity must lie in 0..1.");

            A = a;
            Color = color;
        }

        #endregion

        #region Properties

        public static readonly IColorComponent AComponent = new ColorComponentDescription("A", "Opacity", 0.0, 1.0, 3);

        /// <summary>Opacity, 0 (transparent) .. 1 (opaque).</summary>
        public double A { get; }

        /// <summary>The colour without opacity.</summary>
        public IColor Color { get; }

        #endregion

        #region Methods

        /// <summary>The colour without its opacity.</summary>
        public ColorScRGB ToScRGB() => Color.ToScRGB();

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###} {1}", A, Color);

        #endregion
    }
}
