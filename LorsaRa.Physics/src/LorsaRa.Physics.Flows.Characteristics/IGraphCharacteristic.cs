#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Qualities;
using LorsaRa.Math;
using LorsaRa.Math.Functions.Interpolations;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics
{
    /// <summary>
    /// A characteristic given as curves on a graph: one spline per state, drawn in the unit
    /// square, and two axes that map the physical values (in the axis qualities) onto it.
    /// </summary>
    public interface IGraphCharacteristic : IName
    {
        SplineSetsWithAxesPage Page { get; }

        Axis XAxis { get; }

        Axis YAxis { get; }

        IQuality<double> XAxisQuality { get; }

        IQuality<double> YAxisQuality { get; }

        string XAxisName { get; }

        string YAxisName { get; }

        /// <summary>
        /// The curves, one per state.
        /// </summary>
        SplineSetInterpolation SplineSetInterpolation { get; }
    }
}
