/*
 * Specification for the flange connector: it exposes Data typed as this namespace's Data and
 * refreshes the price-list key before handing off to the base SetToOwner. Model3DFactory supplies
 * its 3D appearance.
 */
using System;

namespace AlvoNor.Products.G7.G1.VBM
{
    public class Specification: LorsaRa.Products.HVAC.Components.FlangeConnector.Specification, ISpecification
    {
        public new Data Data { get => base.Data as Data; set => base.Data = value; }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Updated first so the base call runs with the current key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // Returns an empty Specification for deserialization.
                return new Specification();
            }
        }
    }
}
