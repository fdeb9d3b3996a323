/*
 * Recuperator specification that reports no bypass on the inlet and supplies no 3D appearance
 * factory.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Recuperator
{
    /// <summary>
    /// Recuperator Specification.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// Constant false in every state.
        /// </summary>
        public override bool ByPassOnInlet
        {
            get { return false; }
        }

        #region Methods

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        #endregion Methods


        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        #endregion Nested Types
    }
}
