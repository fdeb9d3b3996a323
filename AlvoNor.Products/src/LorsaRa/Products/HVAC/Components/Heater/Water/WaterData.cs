/*
 * Water-side pressure data of a water heater. Its processors are the base ones plus a new
 * WaterProcessor, which is the type Specification.WaterProcessor searches connections for.
 */
using System.Collections.Generic;

using LorsaRa.Common.Collections;

using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Specifications.Flows;


namespace LorsaRa.Products.HVAC.Components.Heater.Water;

public class WaterData : PressureData
{
    #region FLOW
    public override IEnumerable<IFlowProcessor> Processors => base.Processors.Concat(new Physics.Flows.Characteristics.Heating.Water.WaterProcessor());
    #endregion

    public class Activator : PressureData.Activator
    {
        public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
        {
            return new WaterData();
        }
    }
}
