/*
 * Holds the name, formatted dimensions and weight of a transport module for reporting. The static
 * Properties array exposes these three members as property definitions with resource names, with
 * weight tagged as kilogram.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Math.LinearAlgebra;
using AlvoNor.Core.Properties;

namespace AlvoNor.Core.Report;

public class TransportModule
{
    /// <summary>
    /// Filled once by the static constructor in the order name, dimensions, weight.
    /// </summary>
    public static IProperty[] Properties;

    static TransportModule()
    {
        var p1 = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<TransportModule>(nameof(Name), true, true, new ResourceValue<string>("TransportModuleName"));
        var p2 = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<TransportModule>(nameof(Dimensions), true, true, new ResourceValue<string>("TransportModuleDimensions"));
        var w = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<TransportModule>(nameof(Weight), true, true, new ResourceValue<string>("Weight"));
        LorsaRa.Common.Metadata.Quality[w.Metadata] = LorsaRa.Common.Qualities.SI.Base.Kilogram;
        Properties = [p1, p2, w];
    }

    public TransportModule(string name, Size3 size, double weight)
    {
        Name = name;
        // Each side is multiplied by 1000 and printed with no decimals; for example, width 1.2,
        // height 0.8 and depth 2.5 give "1200x800x2500".
        Dimensions = string.Format("{0:F0}x{1:F0}x{2:F0}", size.Width * 1000, size.Height * 1000, size.Depth * 1000);
        Weight = weight;
    }

    public string Name { get; set; }
    
    public string Dimensions { get; set; }
    
    public double Weight { get; set; }
}
