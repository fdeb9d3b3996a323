/*
 * Abstract recuperator component data that holds two AirData sides, inlet and exhaust, on top of
 * the inherited component data. Each side is a property with its own descriptor.
 * AvailableProperties yields the inherited descriptors first, then these two, then a read-only one
 * for the abstract Type. Serialize stores both sides by reference under "AirInlet" and
 * "AirExhaust", the nested Activator reads them back by those keys, and DoClone clones each side
 * with the same context.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;

using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using static LorsaRa.Common.PropertyDefinitions.Helper;

namespace LorsaRa.Products.HVAC.Components.Recuperator
{
    public abstract class Data : LorsaRa.Products.HVAC.Components.Data
    {
        

        public static readonly IProperty AirInletProperty = PropertyOf<Data>(nameof(AirInlet), false, true, new ResourceValue<string>("Inlet"));
        public static readonly IProperty AirExhaustProperty = PropertyOf<Data>(nameof(AirExhaust), false, true, new ResourceValue<string>("Outlet"));
        public static readonly IProperty TypeProperty = PropertyOfReadOnly<Data>(nameof(Type));

        public abstract Type Type { get; }
        

        AirData _airInlet, _airExhaust;



        /// <summary>
        /// SetValue receives the property name and a flag that is true only when the new value
        /// differs from the stored field.
        /// </summary>
        public AirData AirInlet { get { return _airInlet; } set { SetValue(nameof(AirInlet), value != _airInlet, value, ref _airInlet); } }
        public AirData AirExhaust { get { return _airExhaust; } set { SetValue(nameof(AirExhaust), value != _airExhaust, value, ref _airExhaust); } }





        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                foreach (var p in base.AvailableProperties)
                {
                    yield return p;
                }

                yield return AirInletProperty;
                yield return AirExhaustProperty;
                yield return TypeProperty;
            }
        }

        public abstract class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Data)._airInlet = data.GetPropertyValue("AirInlet") as AirData;
                (item as Data)._airExhaust = data.GetPropertyValue("AirExhaust") as AirData;
            }


        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            // These keys must match the ones read in Activator.FillProperties, or both sides come
            // back null on reload.
            data.AddReferenceType(_airInlet, "AirInlet");
            data.AddReferenceType(_airExhaust, "AirExhaust");
        }

        protected override object DoClone(object context)
        {
            var me = base.DoClone(context) as Data;

            me._airInlet = _airInlet.CloneWithContext(context);
            me._airExhaust = _airExhaust.CloneWithContext(context);

            return me;
        }
    }

}
