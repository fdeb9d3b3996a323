/*
 * Specifies the IDEO 450 filter component, supplying no 3D appearance factory and a nested
 * activator that builds a default instance during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.IDEO450.Filter
{
    /// <summary>
    /// Represents a specification for the filter.
    /// </summary>
    public class Specification
        : LorsaRa.Products.HVAC.Components.Filter.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null means the filter has no 3D model of its own.
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            #region Overriden methods

            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            #endregion
        }
    }
}
