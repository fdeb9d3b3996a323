/*
 * Electric heater specification for this unit. Name appends the unit's resource name to the base
 * name, and IsValidRegulator accepts only three regulator specification types for electric
 * heaters. CreateModel3DFactory returns null, and the Activator creates this type when data is
 * loaded.
 */
using System;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G9.DIGIREG.ElectricHeater;
using AlvoNor.Products.G9.MINIREG.ElectricHeater;
using AlvoNor.Products.G9.Universal.ElectricHeater;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Heater.Electric
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        public override string Name
        {
            get
            {
                // Built as base name, a space, then the unit resource string, so it changes if
                // either part changes.
                return base.Name + " " + AlvoNor.Products.Properties.Resources.DuoventCompactRVTOP_SpecificationName;
            }
        }

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Plain type tests, so a null argument or any other type gives false.
            return specification is AlvoNor.Products.G9.DIGIREG.ElectricHeater.Specification || specification is AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification
                 || specification is AlvoNor.Products.G9.Universal.ElectricHeater.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }

}
