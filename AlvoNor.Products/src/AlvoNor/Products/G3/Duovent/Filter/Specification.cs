/*
 * Supplies a filter specification whose nested activator creates a new, empty instance from
 * deserialization input; the specification changes only the 3D model factory step of its base.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.Duovent.Filter
{
    /// <summary>
    /// A filter spec with no 3D model of its own.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            /// <summary>
            /// The data argument is not read here.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
