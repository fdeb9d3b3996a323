/*
 * Electric heater variant of this unit family. Its Data is sizeless and returns -1.0 for every
 * dimension. Its Specification extends the base name with a resource text. It accepts only three
 * electric heater regulator specifications and supplies no 3D appearance factory.
 */
using AlvoNor.Products.Properties;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.Heater.Electric
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
    {
        public override double Width => -1.0;

        public override double Height => -1.0;

        public override double Depth => -1.0;

        /// <summary>
        /// This is not an override and always returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }

    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
    {
        /// <summary>
        /// For example, a base name "Heater" becomes "Heater" plus a space plus the resource text;
        /// a null base name leaves only the leading space and the suffix.
        /// </summary>
        public override string Name => base.Name + " " + Resources.DuoventCompactDV_SpecificationName2018;

        /// <summary>
        /// The result is true only for the DIGIREG, MINIREG or Universal electric heater
        /// specifications, and null gives false.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return (specification is Products.G9.DIGIREG.ElectricHeater.Specification ||
                specification is Products.G9.MINIREG.ElectricHeater.Specification ||
                specification is Products.G9.Universal.ElectricHeater.Specification);
        }

        /// <summary>
        /// Returning null leaves this heater without a 3D model.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
