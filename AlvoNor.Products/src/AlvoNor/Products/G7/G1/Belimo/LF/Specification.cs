/*
 * An LF specification that exposes its data as LF Data, refreshes its price-list key from its type
 * whenever it is set to its owner, and uses the LF 3D factory for its appearance. The Activator
 * creates an empty instance when stored data is loaded.
 */
namespace AlvoNor.Products.G7.G1.Belimo.LF
{
    using LorsaRa.Common.Specifications;
    using LorsaRa.Common.XML;
    using LorsaRa.Products;
    using LorsaRa.Products.Specifications;
    using Helper = AlvoNor.Products.Helper;

    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification, ISpecification
    {
        public new Data Data
        {
            // Returns null when the stored data is some other type. The LF 3D factory reads this
            // result without a null check.
            get => base.Data as Data;
            set => base.Data = value;
        }


        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }


        protected override bool SetToOwner(bool updateAppearances)
        {
            // Refreshed before base.SetToOwner so the base sees the current key.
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
