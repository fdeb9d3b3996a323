/*
 * Actuator specification for the Belimo SM that exposes its data as this namespace's Data and
 * supplies the SM 3D model factory. Each SetToOwner first sets the price list key from the type
 * and then defers to the base, and the nested Activator gives deserialization an empty
 * Specification to fill.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.Belimo.SM
{
    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification, ISpecification
    {
        public new Data Data
        {
            get
            {
                return base.Data as Data;
            }
            set
            {
                base.Data = value as Data;
            }
        }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is updated before the base call, so the base method already sees the new
            // key.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
           return new Model3DFactory(this);
        }

        public new class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // The new object has no data yet; deserialization fills it afterwards.
                return new Specification();
            }
        }
    }
}
