// Stand-in for the outside SVG library SharpVectors (SharpVectors.Converters.SvgViewbox): a
// viewbox that keeps the SVG source it is given and renders no drawing from it.
using System;
using System.Windows.Controls;

namespace SharpVectors.Converters
{
    /// <summary>A viewbox showing an SVG drawing; the stand-in keeps the source and draws nothing.</summary>
    public class SvgViewbox : Viewbox
    {
        /// <summary>The SVG file shown.</summary>
        public Uri Source { get; set; }
    }
}
