/*
 * Roof specification that, each time it is applied to its owner, derives the price list key and
 * product type from the unit's roof size. It creates a 3D model factory but no schema symbol
 * factory.
 */
using LorsaRa.Common;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.RADB.Roof
{
    /// <summary>
    /// Represents the specification (catalog entry data) of a roof
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification
    {
        #region Public Properties

        /// <summary>
        /// Returns the data object associated with this entry
        /// </summary>
        public new Data Data => base.Data as Data;

        #endregion     

        #region Public Methods

        public void UpdateTypeAndPriceListKey()
        {           
            // With no owning product there is nothing to update.
            var product = Owner;

            if (product == null)
                return;

            var priceListKey = string.Empty;

            var unitRoofSize = Helper.UnitRoofSize(product);
            // double.Parse throws on a size string that is not a number. The test is strict:
            // "3500" gives the RADT key and "3000" gives the RADB key.
            if (double.Parse(unitRoofSize) > 3000)                            
                priceListKey = "STR-R-H-RADT-D/DI/DC " + unitRoofSize;                            
            else                            
                priceListKey = "STR-R-H-RADB-D/DI/DC " + unitRoofSize;
            
            Helper.SetPriceListKey(product, priceListKey);
            // The type is taken from the same key string, so type and price list key stay matched.
            product.Type = LorsaRa.Common.Collections.Helper.Invariant(priceListKey);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before the base call so the key and type are already on the product when the
            // base applies the specification.
            UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }

        #endregion

        #region Protected Methods

        protected override IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        /// <summary>
        /// Returning null means no schema symbol factory is created for the roof.
        /// </summary>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory() => null;

        #endregion
    }
}
