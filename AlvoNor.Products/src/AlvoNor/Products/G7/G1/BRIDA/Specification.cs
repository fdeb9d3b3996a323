/*
 * Flange connector specification that exposes its data as this namespace's Data, supplies the
 * BRIDA 3D model factory, and refreshes the price list key from the type before each SetToOwner.
 * The nested Activator returns an empty Specification for deserialization.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.BRIDA
{
    public class Specification : LorsaRa.Products.HVAC.Components.FlangeConnector.Specification, ISpecification
    {
        public new Data Data
        {
            // The getter returns null when the stored data is of another type.
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // This runs first, so the price list key is set from the type before the base method
            // runs.
            UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }

        public new class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
