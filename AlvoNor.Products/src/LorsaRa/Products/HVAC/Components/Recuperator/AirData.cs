/*
 * Air-side pressure data for a recuperator that can also carry a recuperation characteristic. When
 * one is set, Processors yields a Processor wrapping it after the base processors. Serialize and
 * the nested Activator write and read it under the key "RecuperationCharacteristic", and DoClone
 * copies it through the clone context.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using System;
using System.Collections.Generic;

namespace LorsaRa.Products.HVAC.Components.Recuperator
{
    public class AirData : Specifications.Flows.PressureData
    {
        public class Activator : Specifications.Flows.PressureData.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new AirData();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as AirData).RecuperationCharacteristic = data.GetPropertyValue("RecuperationCharacteristic") as ICharacteristic;
            }
        }

        public ICharacteristic RecuperationCharacteristic { get; set; }


        public override IEnumerable<IFlowProcessor> Processors
        {
            get
            {
                var ps = base.Processors;

                if (RecuperationCharacteristic != null)
                {
                    // Each read of Processors builds a new Processor around the current
                    // characteristic, so a changed characteristic takes effect on the next read.
                    ps = ps.Concat(new IFlowProcessor[] { new Processor(RecuperationCharacteristic) });
                }

                return ps;
            }
        }




        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.Add(RecuperationCharacteristic, "RecuperationCharacteristic");
        }


        protected override object DoClone(object context)
        {
            var me = base.DoClone(context) as AirData;

            me.RecuperationCharacteristic = RecuperationCharacteristic.CloneWithContext(context);

            return me;
        }
    }

}
