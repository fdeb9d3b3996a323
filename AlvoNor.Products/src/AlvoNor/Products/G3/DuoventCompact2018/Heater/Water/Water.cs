/*
 * Water heater variant of this unit family, with the same sizeless Data that returns -1.0 for each
 * dimension. Its Specification adds the same resource suffix to the base name and builds no 3D
 * appearance. It does not override regulator validation, so the base rule applies.
 */
using AlvoNor.Products.Properties;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.Heater.Water
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        public override double Width => -1.0;

        public override double Height => -1.0;

        public override double Depth => -1.0;

        /// <summary>
        /// This is not an override and always returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }

    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        /// <summary>
        /// For example, base name N becomes N, a space, then the resource text.
        /// </summary>
        public override string Name => base.Name + " " + Resources.DuoventCompactDV_SpecificationName2018;

        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
