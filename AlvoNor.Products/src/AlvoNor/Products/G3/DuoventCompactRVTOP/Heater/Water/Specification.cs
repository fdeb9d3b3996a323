/*
 * Water heater specification for this unit. Name is the base name plus the unit's resource name,
 * CreateModel3DFactory returns null, and the Activator creates this type when data is loaded.
 */
using System;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Water
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        public override string Name
        {
            get
            {
                // Base name, a space, then the unit resource string.
                return base.Name + " " + AlvoNor.Products.Properties.Resources.DuoventCompactRVTOP_SpecificationName;
            }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }

}
