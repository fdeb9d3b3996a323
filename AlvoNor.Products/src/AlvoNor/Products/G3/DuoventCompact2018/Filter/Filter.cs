/*
 * Filter variant of this unit family, with the same sizeless Data as the other components. Its
 * Specification recomputes the owner's price list key each time it is set to the owner. The key is
 * either cleared when the helper says so, or built from a fixed prefix, the owner's unit type and
 * the filtration class.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompact2018.Filter
{
    public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
    {
        public override double Depth => -1.0;

        public override double Height => -1.0;

        public override double Width => -1.0;

        public ShapeDescription CreateShapeDescription() => null;

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }

    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
    {
        /// <summary>
        /// For example, unit type U and filtration class C give "FILTR DuoventCompact U C"; a null
        /// part concatenates as an empty string, which leaves a trailing or doubled space.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // The clearing check wins, so no key is built when it is true.
            if(Helper.ClearPriceListKey(Owner))
            {
                Helper.SetPriceListKey(Owner, null);
                return;
            }

            var idefPriceKey = "FILTR DuoventCompact " + Helper.UnitType(Owner) + " " + FiltrationClass;
            Helper.SetPriceListKey(Owner, idefPriceKey);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before base.SetToOwner runs, so the base step sees the new key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
