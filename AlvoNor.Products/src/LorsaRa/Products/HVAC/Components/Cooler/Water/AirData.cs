/*
 * Extends pressure flow data with an optional cooling characteristic that adds one more flow
 * processor. When a characteristic is set, Processors appends an AirProcessor built from it after
 * the base processors; otherwise the base list is returned unchanged. The characteristic is
 * written as a definition under the key "CoolingCharacteristic", copied with the clone context,
 * and read back by the nested Activator. During deserialization the Activator first creates a
 * blank instance and then fills the base properties before the characteristic.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Cooling.Water;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Specifications.Flows;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LorsaRa.Products.HVAC.Components.Cooler.Water
{
    public class AirData : LorsaRa.Products.Specifications.Flows.PressureData
    {
        /// <summary>
        /// Descriptor that exposes CoolingCharacteristic through AvailableProperties, built once in
        /// the static constructor.
        /// </summary>
        public static readonly IProperty HeatingCharacteristicProperty;

        static AirData()
        {
            HeatingCharacteristicProperty = Common.PropertyDefinitions.Helper.PropertyOf<AirData>(nameof(CoolingCharacteristic), false, false, new ResourceValue<string>("WaterHeatingCharacteristic"));
        }

        public ICharacteristic CoolingCharacteristic
        {
            get;
            set;
        }

        public override IEnumerable<IFlowProcessor> Processors
        {
            get
            {
                // Each read of Processors with a characteristic set constructs a new AirProcessor,
                // placed after every base processor.
                if (!ReferenceEquals(CoolingCharacteristic, null))
                    return base.Processors.Concat(new IFlowProcessor[] { new LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor(CoolingCharacteristic) });

                return base.Processors;
            }
        }

        public override IEnumerable<IProperty> AvailableProperties =>
            base.AvailableProperties.Concat(HeatingCharacteristicProperty);

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The key must match the one Activator.FillProperties reads, or the characteristic is
            // lost on a round trip.
            data.Add(CoolingCharacteristic, "CoolingCharacteristic", SerializationType.Definition);
        }

        protected override object DoClone(object context)
        {
            var instance = base.DoClone(context) as AirData;
            // The clone's characteristic is copied with the same context as the rest of the clone
            // instead of sharing this instance's reference.
            instance.CoolingCharacteristic = Common.Helper.CloneWithContext(CoolingCharacteristic, context);
            return instance;
        }

        public class Activator : LorsaRa.Products.Specifications.Flows.PressureData.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new AirData();
            }

            /// <summary>
            /// A stored value that is not an ICharacteristic becomes null through the "as" cast,
            /// leaving the instance without the extra processor.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                (item as AirData).CoolingCharacteristic = data.GetPropertyValue("CoolingCharacteristic") as ICharacteristic;
            }
        }
    }
}
