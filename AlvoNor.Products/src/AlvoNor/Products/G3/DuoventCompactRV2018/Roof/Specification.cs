/*
 * Holds the roof's unit size and roof type and serializes both. Each time the specification is
 * applied to its owner, it writes a "ROOFPACK-…-DUO-RV-…" type and price list key. It supplies the
 * roof Model3DFactory and no schema symbol factory.
 */
using System;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.Properties;
using LorsaRa.Products.Specifications;


namespace AlvoNor.Products.G3.DuoventCompactRV2018.Roof
{
	public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification, ISpecification
    {
		#region properties

        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

		#endregion

		#region settings

        public int UnitSize
        {
            get { return _unitSize; }
            // SetValue receives a flag telling whether the unit size really changed.
            set { SetValue("UnitSize", _unitSize != value, value, ref _unitSize); }
        }

        public RoofType RoofType
        {
            get { return _roofType; }
            set { SetValue("RoofType", _roofType != value, value, ref _roofType); }
        }

        #endregion

        #region type and price list key

        public void UpdateTypeAndPriceListKey()
        {
            var p = Owner;

            // Without an owner no key is written.
            if (p == null)
                return;

            // Example: RoofType B and UnitSize 10 give "ROOFPACK-B-DUO-RV-10". The same key
            // becomes the price list key and the owner's type.
            string modelKey = $"ROOFPACK-{this.RoofType.ToString()}-DUO-RV-{this.UnitSize.ToString()}";
            Helper.SetPriceListKey(p, modelKey);
            p.Type = modelKey.Invariant();
        }

        #endregion

        #region serialization

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType(_unitSize, "UnitSize");
            data.AddValueType(_roofType, "RoofType");
        }

        #endregion

        #region value setter overrides

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Refreshes the key before the base applies the specification to the owner.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        #endregion

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
        {
            return null;
        }

        #region internal

        private RoofType _roofType;
        private int _unitSize;

        #endregion

        #region Activator

        public class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            /// <summary>
            /// Writes the fields directly, bypassing SetValue. Missing entries give 0 and the
            /// default RoofType.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                (item as Specification)._unitSize = data.GetPropertyValue<int>("UnitSize", 0);
                (item as Specification)._roofType = data.GetPropertyValue<RoofType>("RoofType", default(RoofType));
            }
        }

        #endregion
	}
}
