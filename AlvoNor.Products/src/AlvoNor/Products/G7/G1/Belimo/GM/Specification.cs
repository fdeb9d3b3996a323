/*
 * A GM specification that refreshes its price-list key from its type each time it is set to its
 * owner, and supplies the GM 3D factory for its appearance. The nested Activator creates an empty
 * specification when stored data is loaded.
 */
namespace AlvoNor.Products.G7.G1.Belimo.GM
{
    using LorsaRa.Common.Specifications;
    using LorsaRa.Common.XML;
    using LorsaRa.Products;
    using LorsaRa.Products.Specifications;
    using Helper = AlvoNor.Products.Helper;

    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification, ISpecification
    {
        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }


        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before base.SetToOwner so that the base sees the refreshed key.
            this.UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }


        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
