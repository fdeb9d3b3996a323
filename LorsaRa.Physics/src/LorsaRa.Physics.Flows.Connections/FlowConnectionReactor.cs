#region Using Directives

using LorsaRa.Common.Connections;
using LorsaRa.Math.Connections;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;

#endregion

namespace LorsaRa.Physics.Flows.Connections
{
    /// <summary>
    /// Marks connections that carry a flow, and computes the flows of a network of them: each
    /// connection's processors turn the flow at its input port into the flow at its output port.
    /// </summary>
    public class FlowConnectionReactor : IConnectionReactor
    {
        #region Fields

        private const int MaximalPasses = 8;

        private const double Tolerance = 1e-7;

        [ThreadStatic]
        private static List<IConnection> _solvedConnections;

        #endregion

        #region Constructors

        public FlowConnectionReactor(params IFlowProcessor[] processors)
        {
            Processors = processors?.Where(p => p != null).ToArray() ?? Array.Empty<IFlowProcessor>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The processors of the connection, in processing order.
        /// </summary>
        public IReadOnlyList<IFlowProcessor> Processors { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Computes the flows along the paths in the context. Each path starts with the flow at its
        /// input port; every connection's processors make the flow at its output port from the
        /// flow at its input (a recuperator side that carries no recuperation processor runs the
        /// coupled side's). The values the processors produce for the owners go to
        /// <paramref name="connectionValues"/>. Paths coupled through a processor that reads two
        /// flows (a recuperator) are repeated until the flows settle. Returns false when a
        /// processor fails or a port does not accept its flow (the flow then ends there); paths
        /// with no input flow are skipped.
        /// </summary>
        public static bool Solve(IEnumerable<ConnectionPath> paths, IDictionary<IConnection, PropertyValue[]> connectionValues, string contextId)
        {
            if (paths == null)
            {
                return false;
            }
            List<ConnectionPath> pathList = paths.ToList();
            List<IConnection> previous = _solvedConnections;
            _solvedConnections = pathList.SelectMany(p => p.Connections).ToList();
            try
            {
                return SolvePaths(pathList, connectionValues, contextId);
            }
            finally
            {
                _solvedConnections = previous;
            }
        }

        /// <summary>
        /// Among the connections being solved, the first one linked to <paramref name="connection"/>
        /// (<see cref="Connection.AddDependent"/>) that satisfies <paramref name="predicate"/>, or
        /// null: e.g. the water side of a heater's air side, or the other air side of a recuperator.
        /// </summary>
        internal static IConnection FindCoupledConnection(IConnection connection, Func<IConnection, bool> predicate)
        {
            var linked = (connection as Connection)?.Dependents ?? Enumerable.Empty<object>();
            return _solvedConnections?.FirstOrDefault(c => !ReferenceEquals(c, connection) && linked.Contains(c) && predicate(c));
        }

        private static bool SolvePaths(List<ConnectionPath> pathList, IDictionary<IConnection, PropertyValue[]> connectionValues, string contextId)
        {
            bool result = true;
            for (int pass = 0; pass < MaximalPasses; pass++)
            {
                bool changed = false;
                result = true;
                foreach (ConnectionPath path in pathList)
                {
                    Flow flow = path.Input.GetFlow(contextId);
                    if (flow == null)
                    {
                        continue;
                    }
                    SetArea(flow, path.Input);
                    foreach (IConnection connection in path.Connections)
                    {
                        // A flow its input port does not accept (Helper.GetValidFlow) passes no
                        // further: this connection and the rest of the path have no flow.
                        if (flow == null || connection.Input.GetValidFlow()?.Contains(flow) == false)
                        {
                            changed |= connection.Output.GetFlow(contextId) != null;
                            connection.Output.SetFlow(null, contextId);
                            result = false;
                            flow = null;
                            continue;
                        }
                        Flow output = (Flow)flow.Clone();
                        var values = new List<PropertyValue>();
                        foreach (IFlowProcessor processor in connection.Processors().Concat(Characteristics.Recuperation.Processor.OfCoupledConnection(connection)))
                        {
                            if (!processor.Process(connection, contextId, flow, output, values))
                            {
                                result = false;
                            }
                        }
                        SetArea(output, connection.Output);
                        changed |= !AreEqual(connection.Output.GetFlow(contextId), output);
                        connection.Output.SetFlow(output, contextId);
                        if (connectionValues != null)
                        {
                            connectionValues[connection] = values.ToArray();
                        }
                        flow = output;
                    }
                }
                if (!changed)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The system curve through the operating point (<paramref name="x0"/>, <paramref name="y0"/>)
        /// of a network whose pressure loss grows with the square of the flow: the parabola
        /// y = y0 ((x - x1) / (x0 - x1))², zero at the zero-flow abscissa <paramref name="x1"/>,
        /// given up to twice the operating flow and at least to 1 (the end of a unit axis). It does
        /// not continue left of zero flow (it stays zero there), so it meets a fan curve only at
        /// positive flows. Null when x0 is not beyond x1.
        /// </summary>
        public static QuadraticSplineInterpolation CreateSystemFunction(double x0, double y0, double x1)
        {
            if (!(x0 > x1) || double.IsNaN(y0))
            {
                return null;
            }
            double a = y0 / ((x0 - x1) * (x0 - x1));
            double step = System.Math.Max(2.0 * (x0 - x1), 1.0 - x1) / 8.0;
            var points = new List<Vector2>();
            for (int i = 0; i <= 8; i++)
            {
                double x = x1 + i * step;
                points.Add(new Vector2(x, a * (x - x1) * (x - x1)));
            }
            return new QuadraticSplineInterpolation(points) { AllowExtrapolation = false };
        }

        /// <summary>
        /// Gives the flow the cross-section of the port's region, when the port has one.
        /// </summary>
        private static void SetArea(Flow flow, IConnectionPort port)
        {
            if (port.DP.Contains(RegionConnectionReactor.RegionProperty)
                && port.DP.Value<IRegion>(RegionConnectionReactor.RegionProperty) is IRegion region
                && region.Area > 0.0)
            {
                flow.SetValueFast(Flows.Helper.AreaProperty, region.Area);
            }
        }

        private static bool AreEqual(Flow a, Flow b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }
            return Near(a.Temperature(), b.Temperature())
                   && Near(a.RelativeHumidity(), b.RelativeHumidity())
                   && Near(a.VolumeFlow(), b.VolumeFlow())
                   && Near(a.StaticPressure(), b.StaticPressure());
        }

        private static bool Near(double a, double b)
        {
            return a == b || (double.IsNaN(a) && double.IsNaN(b)) || System.Math.Abs(a - b) <= Tolerance * System.Math.Max(1.0, System.Math.Abs(a));
        }

        #endregion
    }
}
