using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Roof;

namespace AlvoNor.Products.G3.LORVILIA.Roof
{
    /// <summary>
    /// Specification of the roof of the recovery unit.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification, ISpecification
    {
        /// <summary>
        /// Gets or sets supported data for this specification
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Update price list key according to current state of specification and product.
        /// </summary>
        /// <remarks>
        /// This method is mainly for internal use. It should be called whenever the specification
        /// (the type of specification is real time product) is updated.
        /// </remarks>
        public void UpdateTypeAndPriceListKey()
        {
            // Any missing owner, container or RHE container stops here and the key is left
            // unchanged.
            var owner = Owner;

            if (owner == null)
                return;

            var productContainer = owner.Container;

            if (productContainer == null)
                return;

            var containerSpecification = productContainer.Specification as AlvoNor.Products.G3.LORVILIA.Specification;

            if (containerSpecification == null)
                return;

            var unitRoofSizeString = Helper.UnitRoofSize(owner);
            // Keys look like "STR-R-H-CADB-DI/DC 1900 BP". Electric and water heaters share the
            // same code.
            var priceListKey = "STR-R-";
            
            if (containerSpecification.Construction == Construction.Horizontal)
                priceListKey += "H-CADB-";
            else
                priceListKey += "V-CADB-";

            if (containerSpecification.Data.Heater != null)
                priceListKey += "DI/DC ";
            else
                priceListKey += "D ";

            priceListKey += unitRoofSizeString;

            if (containerSpecification.RecuperatorHasBypass)
                priceListKey += " BP";

            Helper.SetPriceListKey(owner, priceListKey);
            owner.Type = priceListKey.Invariant();
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>Created default model3D factory</returns>
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// See base
        /// </summary>
        /// <returns></returns>
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // This roof has no schema symbol.
            return null;
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is updated before the base set, so the owner carries the current type.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override object DoClone(object context)
        {
            Specification clone = (Specification)base.DoClone(context);

            if (clone.Owner != null)
            {
                // Registers the container as a sub-change, so the key is rebuilt when the clone's
                // container changes.
                clone.RegisterSubChange(true, clone.Owner.Container, "Owner.Container");
            }

            return clone;
        }

        /// <summary>
        /// Custom activator of the specification.
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
