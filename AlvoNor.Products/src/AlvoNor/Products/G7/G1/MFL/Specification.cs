/*
 * Describes an MFL filter specification. It types its Data as the MFL Data, supplies the MFL
 * Model3DFactory and maps four filtration classes to numeric filter states. Before each attach to
 * an owner, it refreshes the price-list key from the type.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G7.G1.MFL
{
    public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
    {
        public class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }

        public new Data Data
        {
            // This returns null when the base data is not an MFL Data.
            get => base.Data as Data;
            set => base.Data = value;
        }

        public Specification() { }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        /// <summary>
        /// The values rise in steps of 0.25 in the order G3, G4, M5, F7 (0.25, 0.5, 0.75, 1). Any
        /// other class throws ArgumentException.
        /// </summary>
        protected override double GetFilterState(LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses filtrationClass)
        {
            switch (filtrationClass)
            {
                case LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.M5:
                    return 0.75;
                case LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.F7:
                    return 1;
                case LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G3:
                    return 0.25;
                case LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G4:
                    return 0.5;
                default:
                    throw new ArgumentException("Invalid filtrationClass");
            }
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is set from the type before the base attach runs, so that step sees the
            // current key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }
    }
}
