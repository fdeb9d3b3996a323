/*
 * Specifies the IDEO 450 recuperator: its bypass is not on the inlet and it has no 3D appearance
 * factory, while an activator creates default instances.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.IDEO450.Recuperator
{
    /// <summary>
    /// Represents a specification for the recuperator.
    /// </summary>
    public class Specification
        : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// Fixed false: this recuperator reports no bypass on the inlet.
        /// </summary>
        public override bool ByPassOnInlet => false;

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }
        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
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
