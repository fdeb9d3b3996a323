/*
 * Holds the roof's chosen construction, unit size and roof type, and derives the owner product's
 * price list key and type from them each time the specification is applied to its owner. Serialize
 * writes the three values, and the nested Activator reads them back with defaults Horizontal, 0
 * and A. It supplies the roof 3D model factory and no schema symbol factory.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Specifications;
using System;
using static LorsaRa.Products.HVAC.Components.Roof.Data;

namespace AlvoNor.Products.G3.DuoventCompact2018.Roof
{
    public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification, ISpecification
    {
        /// <summary>
        /// Narrows the base Data with `as`, so any Data that is not this roof's type reads as null.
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


        private Construction _construction;
        public Construction Construction
        {
            get { return _construction; }
            // SetValue receives the property name, whether the value differs, the new value and
            // the backing field.
            set { SetValue(nameof(Construction), _construction != value, value, ref _construction); }
        }

        private int _unitSize;
        public int UnitSize
        {
            get { return _unitSize; }
            set { SetValue(nameof(UnitSize), _unitSize != value, value, ref _unitSize); }
        }

        private RoofType _roofType;
        public RoofType RoofType
        {
            get { return _roofType; }
            set { SetValue(nameof(RoofType), _roofType != value, value, ref _roofType); }
        }

        /// <summary>
        /// Without an owner product, nothing is set. Otherwise the key is built as
        /// ROOFPACK-{RoofType}-DUO-DV-{H or V}-{UnitSize}; roof type B, vertical, unit size 3 gives
        /// ROOFPACK-B-DUO-DV-V-3. Any construction other than Horizontal maps to V, and the same
        /// key, passed through Invariant, becomes the product type.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            LorsaRa.Products.Product p = Owner;
            if (p == null)
                return;

            string priceListKey = $"ROOFPACK-{RoofType}-DUO-DV-{(this.Construction == Construction.Horizontal ? "H" : "V")}-{UnitSize}";
            Helper.SetPriceListKey(p, priceListKey);
            p.Type = priceListKey.Invariant();
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType(_unitSize, nameof(UnitSize));
            data.AddValueType(_construction, nameof(Construction));
            data.AddValueType(_roofType, nameof(RoofType));
        }

        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            /// <summary>
            /// Writes the backing fields directly, skipping the property setters and their SetValue
            /// calls. Missing values fall back to Horizontal, 0 and A.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Specification)._construction = data.GetPropertyValue<Construction>(nameof(Construction), Construction.Horizontal);
                (item as Specification)._unitSize = data.GetPropertyValue<int>(nameof(UnitSize), 0);
                (item as Specification)._roofType = data.GetPropertyValue<RoofType>(nameof(RoofType), RoofType.A);
            }
        }


        /// <summary>
        /// The price list key and type are refreshed before the base applies the specification, so
        /// the owner receives values matching the current settings.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            // No schema symbol is produced for this roof.
            return null; 
        }
    }
}
