/*
 * An HT specification that exposes its data as HT Data, refreshes its price-list key from its type
 * whenever it is set to its owner, and builds its 3D appearance with the HT factory. The Activator
 * creates an empty instance for loading.
 */
namespace AlvoNor.Products.G7.G1.Belimo.HT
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
            // Returns null when the stored data is not HT Data. The setter's cast is an upcast to
            // the actuator base type and always succeeds.
            get => base.Data as Data;
            set => base.Data = (LorsaRa.Products.Electrical.Components.Actuator.Data) value;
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
