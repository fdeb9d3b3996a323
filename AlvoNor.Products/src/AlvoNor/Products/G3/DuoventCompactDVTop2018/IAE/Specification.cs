/*
 * Specification for this unit family's anti-vibration coupling that exposes a typed Data view and
 * a pressure state held per context. It keeps a price-list key derived from its type, refreshing
 * it on every SetToOwner before the base logic runs. It forces a set when a property ending in
 * "DP.State" changes, and supplies the Model3DFactory as its 3D appearance.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G9;

namespace AlvoNor.Products.G3.DuoventCompactDVTop2018.IAE
{
    public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
    {
        public new Data Data
        {
            // The "as" cast returns null when the base data is not this Data type.
            get => base.Data as Data;
            set => base.Data = value;
        }

        public double PressureState
        {
            // Reads the state stored under the null context.
            get => LorsaRa.Physics.Flows.Helper.State(this, null);
            set
            {
                // Writes the value to every context first, and the null-context write that follows
                // always runs, even when Contexts is null.
                if (Contexts != null)
                    foreach (var context in Contexts)
                        LorsaRa.Physics.Flows.Helper.SetState(this, context.Id, value);
                LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
            }
        }

        /// <summary>
        /// The price-list key is derived from this specification's type.
        /// </summary>
        public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            // Any property name ending in "DP.State" forces a set; null names skip this check and
            // fall through to the base rule.
            if (propertyName != null && propertyName.EndsWith("DP.State"))
                return true;
            return base.IsSetRequired(args, propertyName);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before the base call so that the owner already holds it when
            // the base logic runs.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        public class Activator : ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
