/*
 * Exposes the water mixing valve or regulator attached to one product as an editable property
 * whose value type is Product. Reading first looks through the unit specification's connection
 * data for the owner, then falls back to the regulator held by a water heater or cooler
 * specification. Writing removes whatever was found, clears the owner's regulator and connects the
 * new product. Both write paths do this while specification set is suppressed on the unit
 * specification, and only SetValue follows with a single Set call.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using AlvoNor.Products;
using Specification = LorsaRa.Products.HVAC.Units.Universal.Specification;

namespace AlvoNor.Core.Project
{
    public class WaterMixingValveProperty : Property
    {
        #region Fields

        /// <summary>
        /// Unit specification whose connection data is searched and edited; every removal,
        /// connection and Set goes through it.
        /// </summary>
        private Specification _unitSpecification;

        #endregion

        #region Construction and Destruction

        public WaterMixingValveProperty(
            Specification unitSpecification, Product owner)
            : base("WaterMixingValveProperty", null, typeof(Product),
                new LorsaRa.Common.MetadataCollection())
        {
            ValidationHelper.ValidateNonNullArgument(unitSpecification, "unitData");
            ValidationHelper.ValidateNonNullArgument(owner, "owner");

            _unitSpecification = unitSpecification;
            // GetValue answers only for this product; any other owner argument yields no value.
            Owner = owner;
        }

        #endregion


        #region Public Properties

        public Product Owner { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Does the same removal and reconnection as SetValue, but skips a found null value and
        /// makes no Set call afterwards, leaving the unit specification's Set to the caller.
        /// </summary>
        public void SetValueWithoutSpecificationSet(object owner, object value)
        {
            // Removal and connection both run while specification set is suppressed on the unit
            // specification.
            using (_unitSpecification.SuppressSpecificationSet(false))
            {
                if (GetValue(owner, out var existingItem, false) &&
                    existingItem != null)
                {
                    Products.Helper.RemoveComponent(_unitSpecification,
                        existingItem as Product, false);
                    (Owner.Specification as ISpecificationWithRegulator).Regulator = null;
                }

                // A null or non-Product value leaves the owner with nothing attached.
                if (value is Product)
                {
                    Products.Helper.ConnectWaterMixingValve(_unitSpecification, Owner,
                        value as Product, false);
                }
            }
        }

        #endregion

        #region Protected methods

        protected override object GetDefaultValue(object owner)
        {
            return null;
        }

        protected override bool GetIsReadOnly(object owner)
        {
            return false;
        }

        protected override bool GetValue(object owner, out object value,
            bool throwExceptionIfNotFound)
        {
            // This is a reference comparison, so only the product passed to the constructor is
            // answered.
            if (owner == Owner)
            {
                // A valve connected to the owner takes priority over a heater or cooler regulator.
                // The first product with a water mixing valve specification, in connection order,
                // is returned.
                var connections = _unitSpecification.Data.ProductConnectionData(Owner);
                if (connections != null)
                {
                    foreach (var connection in connections)
                    {
                        foreach (var product in connection.Products)
                        {
                            if (product.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)
                            {
                                value = product;
                                return true;
                            }
                        }
                    }
                }

                // With no connected valve, a water heater or cooler reports its own Regulator and
                // returns true even when that regulator is null.
                var specifiation = (owner as Product).Specification;
                if (specifiation is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                {
                    value = ((LorsaRa.Products.HVAC.Components.Heater.Water.Specification)specifiation).Regulator;
                    return true;
                }
                if (specifiation is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                {
                    value = ((LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)specifiation).Regulator;
                    return true;
                }

                value = null;
                return false;
            }
            value = null;
            return false;
        }

        protected override Type GetValueType(object owner)
        {
            return typeof(Product);
        }

        protected override void SetValue(object owner, object value)
        {
            var changed = false;

            using (_unitSpecification.SuppressSpecificationSet(false))
            {
                // Any found value counts as a change, including a null regulator reported by a
                // heater or cooler.
                if (GetValue(owner, out var existingItem, false))
                {
                    Products.Helper.RemoveComponent(_unitSpecification,
                        existingItem as Product, false);
                    (Owner.Specification as ISpecificationWithRegulator).Regulator = null;
                    changed = true;
                }

                if (value is Product)
                {
                    Products.Helper.ConnectWaterMixingValve(_unitSpecification, Owner,
                        value as Product, false);
                    changed = true;
                }
            }

            // Set runs once, after the suppression scope has ended, and only when something was
            // removed or connected. Setting null on an owner with nothing attached does nothing.
            if (changed)
            {
                _unitSpecification.Set(_unitSpecification.Owner, true);
            }
        }

        #endregion
    }
}
