using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors
{
    /// <summary>
    /// Pairs a RAL code with its colour; a default instance has a null Code.
    /// </summary>
    public struct RALColor
    {
        #region Constructors

        public RALColor(string code, Color color)
        {
            Color = color;
            Code = code;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the code of the <see cref="RALColor"/>.
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Gets the color of the <see cref="RALColor"/>.
        /// </summary>
        public Color Color { get; }

        #endregion
    }
}
