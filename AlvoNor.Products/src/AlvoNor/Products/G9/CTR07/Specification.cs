/*
 * Specification of the CTR07 controller, a compound product whose Data holds a control unit and
 * two fan regulators. When the regulated product changes, it releases both regulators and hands
 * the inlet regulator, and for recuperators also the exhaust regulator, to the fans of the new
 * product. Each time it is set to its owner, it copies the control unit's type onto the owner and
 * derives the price list key from it. RevolutionControlType is exposed as a settings property with
 * a read-only value, read from whichever regulator is present.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G9.CTR07.Fan;
using AlvoNor.Products.G9.FanRegulator;
using AlvoNor.Products.Properties;
using System;
using System.Linq;

namespace AlvoNor.Products.G9.CTR07
{
    public class Specification : CompoundSpecification, IHaveDynamicProperties
    {
        #region Statics
        public static IProperty RevolutionControlTypeProperty;

        /// <summary>
        /// RevolutionControlType is registered as a sub-property of the product's
        /// SpecificationProperty, in the settings group and with a resource-backed name. Its value
        /// is flagged read-only, while the property itself and value access are not.
        /// </summary>
        static Specification()
        {
            IProperty property;

            // RevolutionControlTypeProperty
            var temp = LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(Product.SpecificationProperty, LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("RevolutionControlType"));

            property = RevolutionControlTypeProperty = temp;

            property.Metadata[Metadata.Group] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name.SetValue(property.Metadata, new ResourceValue<String>(nameof(RevolutionControlType)), null, null);
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;
        }

        #endregion
        #region IHaveDynamicProperties
        
        /// <summary>
        /// Typed view of the base data; it gives null when the base data is not a CTR07 Data.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public override String Name
        {
            get { return AlvoNor.Products.Properties.Resources.CRT07_Name; }
        }

        public override System.Collections.Generic.IEnumerable<IProperty> SettingsProperties
        {
            get { return base.SettingsProperties.Concat(RevolutionControlTypeProperty); }
        }

        #endregion
        #region public Methods / Propoerties

        /// <summary>
        /// The revolution control of the fan regulators, which their fan fixes; either regulator
        /// gives it, and with neither there is no value to report.
        /// </summary>
        public Helper.RevolutionControl RevolutionControlType
        {
            get
            {
                // The inlet regulator wins when both are set, and the value is read from its CTR07
                // Fan.Specification, which always reports MultiStateMotor.
                Product regulator = Data.InletFanRegulator ?? Data.ExhaustFanRegulator;
                if (regulator == null)
                    throw new InvalidOperationException();
                return (regulator.Specification as Fan.Specification).RevolutionControlType;
            }
        }

        /// <summary>
        /// The owner's Type is overwritten, in invariant form, only when the control unit has a
        /// non-empty current type. The price list key is recomputed from the owner's type in every
        /// case, even when Data or the control unit is missing.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // update type
            if (Data != null && Data.ControlUnit != null)
            {
                var unitName = Data.ControlUnit.Type.CurrentOrDefault();
                if (!String.IsNullOrEmpty(unitName))
                    Owner.Type = unitName.Invariant();
            }

            // update pricelist key
            this.SetPriceListKeyFromType();
        }

        #endregion
        #region protected Methods / Propoerties

        /// <summary>
        /// Base handling runs first; both regulators are then released from the old product before
        /// any fan of the new product receives one.
        /// </summary>
        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);

            // update product properties
            if (oldValue != null)
            {
                this.Data.InletFanRegulator.UnsetRegulatedProduct();
                this.Data.ExhaustFanRegulator.UnsetRegulatedProduct();
            }

            if (newValue != null)
            {
                var specification = newValue.Specification;

                // A unit with heater has a single fan, which gets the inlet regulator; a product
                // that is neither this kind of unit nor a recuperator gets no regulator.
                if (specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
                {
                    var specification2 = specification as LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;
                    SetFanRegulator(true, true, specification2.Data.Fan);
                }
                else if (specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                {
                    var specification2 = specification as LorsaRa.Products.HVAC.Units.Recuperator.Specification;
                    // Only the first HVAC fan among the inlet input components, then the inlet
                    // output components, gets the inlet regulator; the exhaust side below is
                    // searched the same way for the exhaust regulator.
                    foreach (var item in specification2.Data.AirInletInputComponents.Concat(specification2.Data.AirInletOutputComponents))
                    {
                        if(item.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
                        {
                            SetFanRegulator(true, true, item);
                            break;
                        }
                    }

                    foreach (var item in specification2.Data.AirExhaustInputComponents.Concat(specification2.Data.AirExhaustOutputComponents))
                    {
                        if (item.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
                        {
                            SetFanRegulator(true, false, item);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The base call runs before the type and price list key are refreshed, and its result is
        /// returned unchanged.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            var result = base.SetToOwner(updateAppearances);

            UpdateTypeAndPriceListKey();
            
            return result;
        }

        /// <summary>
        /// Returns false and changes nothing when the fan is null or its specification is not an
        /// HVAC fan specification. Otherwise it assigns the inlet or exhaust regulator, chosen by
        /// inlet, or clears the regulator when set is false, and returns true.
        /// </summary>
        private bool SetFanRegulator(bool set, bool inlet, Product fan)
        {
            if (fan == null)
                return false;

            var specification = fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
            if (specification == null)
                return false;            

            if(set)
            {
                if (inlet)
                    specification.Regulator = this.Data.InletFanRegulator;
                else
                    specification.Regulator = this.Data.ExhaustFanRegulator;
            }
            else
            {
                specification.Regulator = null;
            }

            return true;
        }
        #endregion
        #region Handling

        public new class Activator : SpecificationBase.Activator
        {
            public override object CreateObject( LorsaRa.Common.XML.IDeserializationData data )
            {
                return new Specification();
            }
        }

        #endregion
        /// <summary>
        /// Immutable pair of a revolution control type and a numeric parameter, fixed by the
        /// constructor and exposed only through getters.
        /// </summary>
        public struct State
        {
            private Helper.RevolutionControl _revolutionControlType;
            private double _parameter;

            public State( Helper.RevolutionControl  revolutionControlType, double parameter )
            {
                _parameter = parameter;
                _revolutionControlType = revolutionControlType;
            }

            public Helper.RevolutionControl RevolutionControlType
            {
                get { return _revolutionControlType; }
            }

            public double Parameter
            {
                get { return _parameter; }
            }
        }
    }
}
