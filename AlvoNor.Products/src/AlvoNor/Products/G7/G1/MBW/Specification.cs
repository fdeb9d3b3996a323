/*
 * Ties a water heater product to this namespace's typed Data and 3D model factory. It refreshes
 * the price-list key from the type each time it is set to an owner, and deserialization creates an
 * empty instance through the nested Activator.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MBW
{
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification, ISpecification
    {
        public new Data Data
        {
            // Returns null when the stored data is not this namespace's Data.
            get => base.Data as Data;
            set => base.Data = value;
        }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType( this );
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory( this );
        }

        protected override bool SetToOwner( bool updateAppearances )
        {
            // The key is refreshed before the base handling runs, so the base always sees a key
            // matching the current type.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner( updateAppearances );
        }

        #region Nested Types

        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            public override object CreateObject( IDeserializationData data )
            {
                return new Specification();
            }
        }

        #endregion
    }
}
