/*
 * Lets the water heater find the water processor on its connections and pass state changes on to
 * both the air and the water connections.
 */
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;

using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Water;
using LorsaRa.Physics.Flows.Connections;

namespace LorsaRa.Products.HVAC.Components.Heater.Water;

public partial class Specification
{
    /// <summary>
    /// Returns the first WaterProcessor found on the connections between the two ports. It returns
    /// null when there are no connections or when none of them carries one.
    /// </summary>
    public static WaterProcessor WaterProcessor(IConnectionPort waterInputPort, IConnectionPort waterOutputPort)
    {
        IConnection[] connections = Common.Connections.Helper.ConnectionsBetweenPorts(waterInputPort, waterOutputPort);
        if (connections is not null)
            foreach (IConnection connection in connections)
            {
                WaterProcessor processor = connection.Processor<WaterProcessor>();
                if (processor is not null) return processor;
            }

        return null;
    }

    protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
    {
        base.DoOnPropertyChanged(property, newValue, oldValue);

        // Only changes to the flow state property are forwarded. The new state goes to every
        // connection between ports 0 and 1 (air) and between ports 2 and 3 (water), under the
        // changed property's context.
        if (property.DefaultContextProperty == Physics.Flows.Helper.StateProperty)
        {
            double state = (double)newValue;

            foreach (IConnection connection in Common.Connections.Helper.ConnectionsBetweenPorts(Ports.ElementAt(0), Ports.ElementAt(1)))
                connection.SetWaterHeatingStateState(property.Context, state);

            foreach (IConnection connection in Common.Connections.Helper.ConnectionsBetweenPorts(Ports.ElementAt(2), Ports.ElementAt(3)))
                connection.SetWaterHeatingStateState(property.Context, state);
        }
    }
}
