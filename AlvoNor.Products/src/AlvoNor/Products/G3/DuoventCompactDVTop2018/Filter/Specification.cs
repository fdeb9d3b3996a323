/*
 * Filter specification for this unit family that keeps a price-list key on its owner in step with
 * the unit type and filtration class. Each time SetToOwner runs, the key is recomputed first and
 * then the base behaviour follows. No 3D appearance factory is created.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Connections;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.Filter
{
    using LorsaRa.Common.Specifications;
    using LorsaRa.Products.Specifications;
    using LorsaRa.Products.Regulators;
    using LorsaRa.Products.HVAC.Components.Filter;
    using ISpecification = AlvoNor.Products.ISpecification;
    using Helper = AlvoNor.Products.Helper;

    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
    {
		/// <summary>
		/// Either clears the owner's key or rebuilds it, depending on what ClearPriceListKey
		/// reports for the owner.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
        {
            // When this returns true, the key is set to null rather than built.
            if (Helper.ClearPriceListKey(Owner))
                Helper.SetPriceListKey(Owner, null);
            else
            {
                // For example, a unit type of "400" and a filtration class of "F7" give "FILTR
                // DuoventCompact 400 F7".
                string str = $"FILTR DuoventCompact {Helper.UnitType(Owner)} {FiltrationClass}";
                Helper.SetPriceListKey(Owner, str);
            }
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before the base call so that the owner already holds the
            // current key when the base logic runs.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
