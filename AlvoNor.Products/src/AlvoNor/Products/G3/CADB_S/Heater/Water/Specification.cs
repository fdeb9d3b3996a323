/*
 * Water heater specification that supplies no 3D appearance factory; its Activator creates
 * instances during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S.Heater.Water
{
    /// <summary>
    /// Heater with water Specification.      
    /// </summary>    
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
    {
        #region Methods

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        #endregion Methods

        #region Nested Types

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        #endregion Nested Types
    }
}
