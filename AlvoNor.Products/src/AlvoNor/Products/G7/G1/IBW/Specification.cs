using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using System;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G7.G1.IBW
{
    /// <summary>
    /// Specifikace výrobku.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification, ISpecification
    {
        /// <summary>
        /// Data (geometrická, fyzika apod.) výrobku.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Aktualizuje typ a klíč k ceníku.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // The key is derived from the type, so it follows any change of type made before
            // saving.
            Helper.SetPriceListKeyFromType(this);
        }

        /// <summary>
        /// Vytvoří továrnu 3D modelu.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Uloží výrobek jeho vlastníkovi, pokud je definován.
        /// <param name="updateAppearances">Hodnota vyjadřující, zda se mají aktualizovat vzhledy</param>
        /// <returns>Hodnota vyjadřující, zda byl produkt přijat vlastníkem</returns>
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The price list key is refreshed before the product reaches its owner, so the owner
            // never receives a stale key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// Vytvořitel specifikace.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
        {
            /// <summary>
            /// Vytvoří objekt specifikace.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) { return new Specification(); }
        }
    }
}
