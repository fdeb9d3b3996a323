/*
 * Derives the MBE-AFP heater's type text and price list key from its shape A and the owner's input
 * power. SetToOwner rebuilds the type before running the base update, and IsSetRequired makes an
 * input power change trigger that update. Regulators are always rejected, and CreateModel3DFactory
 * returns null.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using ConnectionHelper = LorsaRa.Common.Connections.Helper;

namespace AlvoNor.Products.G7.G1.MBE_AFP
{
    public class Specification: LorsaRa.Products.HVAC.Components.Heater.Electric.Specification, ISpecification
    {
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #region Support for specification businness logic

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            return false;
        }

        /// <summary>
        /// Uses the MBE format with the prefix "MBE-AFP "; e.g. A = 0.16 and 2100 give "MBE-AFP
        /// 160/2,1". Nothing happens without an owner or data.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Product product = Owner;
            Data data = Data;
            if (product == null || data == null)
            {
                return;
            }
            // Expects a Shape here, since ShapeDescription is dereferenced without a check.
            int shapeACoded = System.Convert.ToInt32(data.ShapeDescription.A * 1000);
            double inputPowerCoded = (double)product[LorsaRa.Products.Helper.InputPowerProperty]/1000;

            string type = "MBE-AFP " + shapeACoded.ToString() + "/"
                + string.Format(new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "," }, "{0:0.0}", inputPowerCoded);
            product.Type = type.Invariant();

            //price list key
            Helper.SetPriceListKey(product, type);
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        /// <summary>
        /// Voltage, poles, rated current and pressure state are left alone; the type is set before
        /// the base update, and true is returned whatever the base returns.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            double power = LorsaRa.Products.Helper.InputPower(Owner);

            UpdateTypeAndPriceListKey();
            base.SetToOwner(updateAppearances);
            return true;
        }

        /// <summary>
        /// Answers true for "Owner.InputPower", since the type text depends on the input power;
        /// other names use the base rule.
        /// </summary>
        protected override bool IsSetRequired(System.EventArgs args, string propertyName)
        {
            if (propertyName == "Owner.InputPower") return true;

            return base.IsSetRequired(args, propertyName);
        }


        #endregion Support for specification businness logic

        #region constructor(s)
        #endregion constructor(s)

        #region Activator
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
        #endregion Activator
    }
}
