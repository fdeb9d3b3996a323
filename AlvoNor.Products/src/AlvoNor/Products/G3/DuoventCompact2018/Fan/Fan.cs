/*
 * Fan variant of this unit family. Its Data reports a fixed -1.0 for all three sizes and has no
 * shape description of its own. Its Specification drops the product regulator setting, accepts
 * only three regulator fan specifications and builds no 3D appearance. Each nested Activator only
 * creates the empty instance, and the base activators fill it during deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.Fan
{
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        public override double Width => -1.0;

        public override double Height => -1.0;

        public override double Depth => -1.0;

        /// <summary>
        /// This is not an override, so base code does not reach it through virtual dispatch; it
        /// always returns null.
        /// </summary>
        public ShapeDescription CreateShapeDescription() => null;

        /// <summary>
        /// Only delegates, because this Data declares no fields of its own that need copying.
        /// </summary>
        protected override object DoClone(object context)
        {
            return base.DoClone(context);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }

    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// Removes ProductRegulatorProperty from the base settings, so that setting is not offered
        /// for this fan.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Except(ProductRegulatorProperty);

        /// <summary>
        /// The result is true only for the DIGIREG, MINIREG or Universal fan specifications; any
        /// other type, or null, gives false because `is` is false for null.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return (specification is Products.G9.DIGIREG.Fan.Specification ||
                specification is Products.G9.MINIREG.Fan.Specification ||
                specification is Products.G9.Universal.Fan.Specification);
        }

        /// <summary>
        /// A null factory means the fan gets no 3D model of its own.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        protected override object DoClone(object context)
        {
            return base.DoClone(context);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
