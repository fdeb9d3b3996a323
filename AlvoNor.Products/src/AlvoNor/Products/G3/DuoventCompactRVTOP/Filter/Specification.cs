/*
 * Filter specification that keeps its owner's price list key in step with the unit. SetToOwner
 * first runs UpdateTypeAndPriceListKey and then defers to the base. That method either clears the
 * key when Helper.ClearPriceListKey says so, or builds it from the unit type and the filtration
 * class. No 3D factory is supplied.
 */
using System;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using AlvoNor.Products.G3.DuoventCompactRVTOP;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Filter
{
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
    {
        public void UpdateTypeAndPriceListKey()
        {
            // The clear check comes first; when it is true the key is set to null and no key text
            // is built.
            if (Helper.ClearPriceListKey(this.Owner))
            {
                Helper.SetPriceListKey(Owner, null);
                return;
            }

            // If Helper.UnitType returns U and FiltrationClass is F7, the key becomes "FILTR
            // DuoventCompact U F7".
            var key = $"FILTR DuoventCompact {Helper.UnitType(Owner)} {FiltrationClass}";
            Helper.SetPriceListKey(Owner, key);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before the base call runs.
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }

}
