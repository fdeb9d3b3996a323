#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows.Intervals;

#endregion

namespace LorsaRa.Physics.Flows.Connections
{
    /// <summary>
    /// The flow members of connection ports and connections: the flow at a port per context, the
    /// valid flows of a port, the flow tag of a connection and the processors it carries.
    /// </summary>
    public static class Helper
    {
        #region Properties

        /// <summary>
        /// The <see cref="Flow"/> at a port; contextual (see <see cref="DynamicProperty.ForContext"/>).
        /// </summary>
        public static readonly DynamicProperty FlowProperty = DynamicProperty.Register<Flow>("Flow", null);

        /// <summary>
        /// The <see cref="IFlowInterval"/> of the flows a port accepts.
        /// </summary>
        public static readonly DynamicProperty ValidFlowProperty = DynamicProperty.Register<IFlowInterval>("ValidFlow", null);

        /// <summary>
        /// The flow-condition tag of a connection (e.g. <see cref="Flows.Helper.AirInletFlowConditionTag"/>).
        /// </summary>
        public static readonly DynamicProperty FlowConnectionTagProperty = DynamicProperty.Register<string>("FlowConnectionTag", null);

        #endregion

        #region Methods - Ports

        /// <summary>
        /// A copy of the flow, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public static Flow CloneOrDefault(this Flow flow, Flow defaultValue = null)
        {
            return flow == null ? defaultValue : (Flow)flow.Clone();
        }

        /// <summary>
        /// The flow at the port in the context, or null.
        /// </summary>
        public static Flow GetFlow(this IConnectionPort port, string context)
        {
            return port?.DP.Value<Flow>(FlowProperty.ForContext(context));
        }

        /// <summary>
        /// Sets the flow at the port in the context.
        /// </summary>
        public static void SetFlow(this IConnectionPort port, Flow flow, string context)
        {
            port.DP.SetValue(FlowProperty.ForContext(context), flow);
        }

        /// <summary>
        /// The flows the port accepts, or null.
        /// </summary>
        public static IFlowInterval GetValidFlow(this IConnectionPort port)
        {
            return port?.DP.Value<IFlowInterval>(ValidFlowProperty);
        }

        /// <summary>
        /// Sets the flows the port accepts.
        /// </summary>
        public static void SetValidFlow(this IConnectionPort port, IFlowInterval validFlow)
        {
            port.DP.SetValue(ValidFlowProperty, validFlow);
        }

        public static double GetTemperature(this IConnectionPort port, string context)
        {
            Flow flow = port.GetFlow(context);
            return flow == null ? double.NaN : flow.Temperature();
        }

        public static double GetRelativeHumidity(this IConnectionPort port, string context)
        {
            Flow flow = port.GetFlow(context);
            return flow == null ? double.NaN : flow.RelativeHumidity();
        }

        public static double GetVolumeFlow(this IConnectionPort port, string context)
        {
            Flow flow = port.GetFlow(context);
            return flow == null ? double.NaN : flow.VolumeFlow();
        }

        public static double GetStaticPressure(this IConnectionPort port, string context)
        {
            Flow flow = port.GetFlow(context);
            return flow == null ? double.NaN : flow.StaticPressure();
        }

        /// <summary>
        /// The flow tag of the port: that of its first connection that has one.
        /// </summary>
        public static string FlowConnectionTag(this IConnectionPort port)
        {
            return port?.Connections?.FirstFlowConnectionTag();
        }

        public static bool IsAirFlowPort(this IConnectionPort port)
        {
            return port.IsAirInletFlowPort() || port.IsAirOutletFlowPort();
        }

        public static bool IsAirInletFlowPort(this IConnectionPort port)
        {
            return port.FlowConnectionTag() == Flows.Helper.AirInletFlowConditionTag;
        }

        public static bool IsAirOutletFlowPort(this IConnectionPort port)
        {
            return port.FlowConnectionTag() == Flows.Helper.AirOutletFlowConditionTag;
        }

        public static bool IsWaterFlowPort(this IConnectionPort port)
        {
            return port.FlowConnectionTag() == Flows.Helper.WaterFlowConditionTag;
        }

        public static bool IsWaterCoolingFlowPort(this IConnectionPort port)
        {
            return port.FlowConnectionTag() == Flows.Helper.WaterCoolingFlowConditionTag;
        }

        public static bool IsDirectEvaporationFlowPort(this IConnectionPort port)
        {
            return port.FlowConnectionTag() == Flows.Helper.DirectEvaporationConditionTag;
        }

        #endregion

        #region Methods - Connections

        public static string FlowConnectionTag(this IConnection connection)
        {
            return connection?.DP.Value<string>(FlowConnectionTagProperty);
        }

        /// <summary>
        /// Sets the flow tag without change notification.
        /// </summary>
        public static void SetFlowConnectionTagFast(this IConnection connection, string flowConnectionTag)
        {
            connection.DP.SetValueFast(FlowConnectionTagProperty, flowConnectionTag);
        }

        /// <summary>
        /// The first flow tag among the connections, or null.
        /// </summary>
        public static string FirstFlowConnectionTag(this IEnumerable<IConnection> connections)
        {
            return connections?.Select(c => c.FlowConnectionTag()).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// The first path whose connections carry the flow tag, or null.
        /// </summary>
        public static ConnectionPath FindAlongFlowTag(this IEnumerable<ConnectionPath> paths, string flowConnectionTag)
        {
            return paths?.FirstOrDefault(p => p.Connections.FirstFlowConnectionTag() == flowConnectionTag);
        }

        /// <summary>
        /// The processors of the connection's <see cref="FlowConnectionReactor"/>s, in processing
        /// order; never null.
        /// </summary>
        public static IEnumerable<IFlowProcessor> Processors(this IConnection connection)
        {
            return connection?.Reactors == null
                ? Enumerable.Empty<IFlowProcessor>()
                : FlowReactors(connection.Reactors).SelectMany(r => r.Processors);
        }

        private static IEnumerable<FlowConnectionReactor> FlowReactors(IEnumerable<IConnectionReactor> reactors)
        {
            foreach (IConnectionReactor reactor in reactors)
            {
                if (reactor is FlowConnectionReactor flowReactor)
                {
                    yield return flowReactor;
                }
                else if (reactor is ConnectionReactorGroup group)
                {
                    foreach (FlowConnectionReactor inner in FlowReactors(group.Reactors))
                    {
                        yield return inner;
                    }
                }
            }
        }

        public static IEnumerable<T> Processors<T>(this IConnection connection)
        {
            return connection.Processors().OfType<T>();
        }

        public static T Processor<T>(this IConnection connection)
        {
            return connection.Processors<T>().FirstOrDefault();
        }

        /// <summary>
        /// The first characteristic of type <typeparamref name="T"/> among the characteristics of
        /// the connection's processors, or null.
        /// </summary>
        public static T GetCharacteristic<T>(this IConnection connection)
            where T : class
        {
            return connection.Processors().Select(p => p.Characteristic).OfType<T>().FirstOrDefault();
        }

        public static void SetWaterCoolingState(this IConnection connection, string context, double state)
        {
            Characteristics.Cooling.Water.AirProcessor.SetWaterCoolingState(connection, context, state);
        }

        #endregion
    }
}
