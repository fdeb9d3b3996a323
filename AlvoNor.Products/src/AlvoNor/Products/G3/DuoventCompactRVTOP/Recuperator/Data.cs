/*
 * Recuperator data for this unit with no dimensions of its own: each size returns -1 and
 * CreateShapeDescription returns null. Type is fixed to Rotational, and RecuperationCharacteristic
 * exposes the air inlet's characteristic. The recuperator specification names that property when
 * it builds its sealing property path.
 */
using System;
using LorsaRa.Common.XML;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Recuperator
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        public override double Depth
        {
            get
            {
                return -1;
            }
        }

        public override double Height
        {
            get
            {
                return -1;
            }
        }

        public override double Width
        {
            get
            {
                return -1;
            }
        }

        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type
        {
            get
            {
                // Always Rotational, whatever the characteristic holds.
                return LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotational;
            }
        }

        public ICharacteristic RecuperationCharacteristic
        {
            get
            {
                // Null when AirInlet is null, otherwise whatever the inlet holds.
                return AirInlet?.RecuperationCharacteristic;
            }
        }

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
