/*
 * Links the silencer data to its 3D factory. Whenever the specification is set to an owner, it
 * calls Helper.SetPriceListKeyFromType on itself ahead of the base handling.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MAA {
    public class Specification : LorsaRa.Products.HVAC.Components.Silencer.Specification, ISpecification {

        /// <summary>
        /// Yields null if the stored data is another type.
        /// </summary>
        public new Data Data { get => base.Data as Data; set => base.Data = value; }

        public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

        protected override IProductAppearanceFactory CreateModel3DFactory() {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances) {
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public new class Activator : ContextualSpecification.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Specification();
            }
        }
    }
}
