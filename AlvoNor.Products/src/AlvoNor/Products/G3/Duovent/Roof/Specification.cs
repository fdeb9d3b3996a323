/*
 * Specifies a Duovent roof that takes its type name and price list key from the unit it sits in
 * and is drawn by the local Model3DFactory. Each time the specification is set to its owner, the
 * key is recomputed first. A change of the owner's container, or of that container's construction,
 * causes Set to run on the owner again. Cloning rewires the data and the container subscription
 * onto the copy.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Specifications;
using System;
using System.ComponentModel;

namespace AlvoNor.Products.G3.Duovent.Roof
{
    public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification, ISpecification
    {
        /// <summary>
        /// Narrows the inherited Data to this roof's data type. The getter gives null if the stored
        /// data is of another type.
        /// </summary>
        public new Data Data
        {
            get
            {
                return base.Data as Data;
            }
            set
            {
                base.Data = value;
            }
        }

        /// <summary>
        /// Does nothing unless the roof has an owner, the owner has a container, and that container
        /// has a Duovent unit specification; the checks run in that order.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var roof = this.Owner;
            if (roof == null)
                return;

            var unit = roof.Container;
            if (unit == null)
                return;

            var unitSpec = unit.Specification as AlvoNor.Products.G3.Duovent.Specification;
            if (unitSpec == null)
                return;

            var roofSize = Helper.UnitRoofSize(roof);
            var typeAndPriceListKey = string.Empty;

            // Horizontal units get the H form of the key and every other construction gets the V
            // form, each followed by the size from Helper.UnitRoofSize.
            if (unitSpec.Construction == Construction.Horizontal)
                typeAndPriceListKey = "STR-R-H-DUOVENT-D/DI/DC " + roofSize;
            else
                typeAndPriceListKey = "STR-R-V-DUOVENT-D/DI/DC " + roofSize;

            Helper.SetPriceListKey(roof, typeAndPriceListKey);

            roof.Type = typeAndPriceListKey.Invariant();
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Runs before the base call so that the type and key are already current when the base
            // applies this specification to the owner.
            this.UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return null;
        }

        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);

            var propertyName = e.PropertyName;
            if (propertyName == "Owner.Container")
            {
                // Moves the sub-change registration from the old container to the new one, so that
                // construction changes on the new unit keep reaching this specification.
                var args = e.SubArguments() as LorsaRa.Common.Collections.DynamicProperties.PropertyChangedEventArgs;

                if (args.OldValue is Product)
                    this.RegisterSubChange(false, args.OldValue as Product, "Owner.Container");
                if (args.NewValue is Product)
                {
                    this.RegisterSubChange(true, args.NewValue as Product, "Owner.Container");
                    this.Set(this.Owner);
                }
            }
            else if (propertyName == "Owner.Container.Specification.Construction")
                this.Set(this.Owner);
        }

        protected override object DoClone(object context)
        {
            var result = base.DoClone(context) as Specification;
            // Points the cloned data back at the clone.
            result.Data.Specification = result;

            // Registers the clone with the owner's container so that it also receives container
            // property changes.
            if (result.Owner != null)
                result.RegisterSubChange(true, result.Owner.Container, "Owner.Container");

            return result;
        }
    }
}
