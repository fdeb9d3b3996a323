/*
 * Supplies a water heater specification whose nested activator creates a new, empty instance from
 * deserialization input; unlike the electric heater, it does not override the regulator check, so
 * the base rule applies.
 */
using LorsaRa.Common;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.Duovent.Heater.Water
{
    /// <summary>
    /// A water heater spec with no 3D model of its own.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            /// <summary>
            /// The data argument is not read here.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
