/*
 * Filters products by which heating and cooling components they contain, using four flags for
 * electric heater, water heater, water cooler and direct evaporator. IsSatisfied asks
 * ConditionBase.GetComponents for specification types built from the flags. A requested type must
 * be found, the evaporator and the cooler must each be found on their own when set, and each type
 * whose flag is off must be absent. Construction and every flag change copy the four flags into
 * the shared DataSource.Instance.CurrentOptions. CreateToolTip turns the same flags into a
 * multi-line text.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Products;

using AlvoNor.Core.Properties;
using AlvoNor.Products;

using System;
using System.Collections.Generic;

using CCollections = LorsaRa.Common.Collections;
using CProductComponents = LorsaRa.Products.HVAC.Components;
using CProductUnits = LorsaRa.Products.HVAC.Units;

namespace AlvoNor.Core.Project.Wizards
    {
    public class HeatingTypeCondition : ConditionBase
        {
        /// <summary>
        /// The electric heater starts requested, so a new condition asks for an electric heater and
        /// forbids the other three types.
        /// </summary>
        private bool _electricHeater = true;
        private bool _waterHeater;
        private bool _waterCooler;
        private bool _directEvaporator;
        /// <summary>
        /// The four component specification types, built once for the class, are used only when
        /// every flag is off, to require that none of them is present.
        /// </summary>
        private static readonly Type[] _componentTypes;

        static HeatingTypeCondition()
            {
            _componentTypes = new[]
            {
                typeof(CProductComponents.Heater.Electric.Specification),
                typeof(CProductComponents.Heater.Water.Specification),
                typeof(CProductComponents.Cooler.Water.Specification),
                typeof(CProductComponents.DirectEvaporator.Specification)
            };
            }

        public HeatingTypeCondition()
            {
            // The starting flag values are pushed into the global data source options at
            // construction, so they are in place before any property change.
            EnsureToolTip();
            EnsureDataSourceOptions();
            }

        #region Bindings
        public bool ElectricHeater
            {
            get { return _electricHeater; }
            set { this.SetValue("ElectricHeater", value != _electricHeater, value, ref _electricHeater, false); }
            }

        public bool WaterHeater
            {
            get { return _waterHeater; }
            set { this.SetValue("WaterHeater", value != _waterHeater, value, ref _waterHeater, false); }
            }

        public bool WaterCooler
            {
            get { return _waterCooler; }
            set { this.SetValue("WaterCooler", value != _waterCooler, value, ref _waterCooler, false); }
            }

        public bool DirectEvaporator
            {
            get { return _directEvaporator; }
            set { this.SetValue("DirectEvaporator", value != _directEvaporator, value, ref _directEvaporator, false); }
            }

        #endregion

        public override bool IsSatisfied(Product item)
            {
            // With every flag off, the condition means "none of the four types": it is satisfied
            // only when GetComponents finds nothing for _componentTypes.
            if (!ElectricHeater && !WaterHeater && !WaterCooler && !DirectEvaporator)
                {
                return CCollections.Helper.IsNullOrEmpty(ConditionBase.GetComponents(item, _componentTypes));
                }

            var requestedComponents = RequestedComponents();
            // The requested types are looked up together in one call, so this step fails only when
            // that lookup returns nothing for the whole list.
            if (!requestedComponents.IsEmpty() && ConditionBase.GetComponents(item, requestedComponents).IsNullOrEmpty())
                {
                return false;
                }

            // The direct evaporator and the water cooler are each required on their own when requested.
            if (DirectEvaporator && ConditionBase.GetComponents(item, new[] { typeof(CProductComponents.DirectEvaporator.Specification) }).IsNullOrEmpty())
                {
                return false;
                }

            if (WaterCooler && ConditionBase.GetComponents(item, new[] { typeof(CProductComponents.Cooler.Water.Specification) }).IsNullOrEmpty())
                {
                return false;
                }

            // Forbidden types are those whose flag is off. With only ElectricHeater set, a unit
            // holding an electric heater and a water cooler fails here, because the cooler type is
            // forbidden.
            var forbidenComponents = ForbidenComponents();
            if (!forbidenComponents.IsEmpty() && !ConditionBase.GetComponents(item, forbidenComponents).IsNullOrEmpty())
                {
                return false;
                }

            return true;
            }

        public override bool IsAlwaysSatisfied()
            {
            return false;
            }

        /// <summary>
        /// Every flag combination counts as valid, including all flags off.
        /// </summary>
        protected override bool DoIsValid()
            {
            return true;
            }

        protected override object CreateToolTip()
            {
            // The heater sentence is built first, and the evaporator and cooler sentences are then
            // appended, each after a newline.
            var resultValue = (string)null;

            if (!IsValid)
                {
                resultValue = Resources.InvalidCondition;
                }
            else
                {
                // Only the two heater flags shape the first sentence; the evaporator and cooler
                // get their own lines below.
                if (ElectricHeater)
                    {
                    resultValue = Resources.UnitHasToContain + " " + Products.Properties.Resources.ElectricHeater.ToLower();
                    }

                if (WaterHeater)
                    {
                    if (String.IsNullOrEmpty(resultValue))
                        {
                        resultValue = Resources.UnitHasToContain + " " + Products.Properties.Resources.WaterHeater.ToLower();
                        }
                    else
                        {
                        // If both heater flags are set, they are joined with the localized "or",
                        // giving "must contain electric heater or water heater".
                        resultValue += " " + LorsaRa.Common.Properties.Resources.Or + " " + Products.Properties.Resources.WaterHeater.ToLower();
                        }
                    }

                // With neither heater flag set, the first sentence becomes a single "must not
                // contain heater".
                if (String.IsNullOrEmpty(resultValue))
                    {
                    resultValue = Resources.UnitHasToNotContain + " " + Products.Properties.Resources.Heater.ToLower();
                    }
                }

            // These lines are appended in both the valid and the invalid case, so an invalid
            // tooltip also carries the evaporator and cooler lines.
            if (DirectEvaporator)
                {
                resultValue += "\n" + Resources.UnitHasToContain + " " + Products.Properties.Resources.DirectEvaporator.ToLower();
                }
            else
                {
                resultValue += "\n" + Resources.UnitHasToNotContain + " " + Products.Properties.Resources.DirectEvaporator.ToLower();
                }

            if (WaterCooler)
                {
                resultValue += "\n" + Resources.UnitHasToContain + " " + Products.Properties.Resources.WaterCooler.ToLower();
                }
            else
                {
                resultValue += "\n" + Resources.UnitHasToNotContain + " " + Products.Properties.Resources.WaterCooler.ToLower();
                }

            return resultValue;
            }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
            {
            // Only the four flag names re-sync the global options; the base handling then runs for
            // every property.
            if (propertyName == "ElectricHeater" || propertyName == "WaterHeater" || propertyName == "WaterCooler" || propertyName == "DirectEvaporator")
                {
                this.EnsureDataSourceOptions();
                }
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            }

        #region Helper Methods

        /// <summary>
        /// This writes into the DataSource.Instance singleton, so CurrentOptions holds the flags
        /// from the most recent construction or flag change of any instance.
        /// </summary>
        private void EnsureDataSourceOptions()
            {
            var ds = DataSource.Instance;

            ds.CurrentOptions.ElectricHeater = this.ElectricHeater;
            ds.CurrentOptions.WaterHeater = this.WaterHeater;
            ds.CurrentOptions.WaterCooler = this.WaterCooler;
            ds.CurrentOptions.DirectEvaporator = this.DirectEvaporator;
            }

        /// <summary>
        /// This is a lazy iterator, so each enumeration reflects the flags at that moment. It
        /// yields nothing when all flags are off, a case IsSatisfied handles before calling it.
        /// </summary>
        private IEnumerable<Type> RequestedComponents()
            {
            if (ElectricHeater)
                {
                yield return typeof(CProductComponents.Heater.Electric.Specification);
                }

            if (WaterHeater)
                {
                yield return typeof(CProductComponents.Heater.Water.Specification);
                }

            if (DirectEvaporator)
                {
                yield return typeof(CProductComponents.DirectEvaporator.Specification);
                }

            if (WaterCooler)
                {
                yield return typeof(CProductComponents.Cooler.Water.Specification);
                }
            }

        /// <summary>
        /// Yields the complement of RequestedComponents over the same four types. It is empty only
        /// when all four flags are set, and then the forbidden check is skipped.
        /// </summary>
        private IEnumerable<Type> ForbidenComponents()
            {
            if (!ElectricHeater)
                {
                yield return typeof(CProductComponents.Heater.Electric.Specification);
                }

            if (!WaterHeater)
                {
                yield return typeof(CProductComponents.Heater.Water.Specification);
                }

            if (!DirectEvaporator)
                {
                yield return typeof(CProductComponents.DirectEvaporator.Specification);
                }

            if (!WaterCooler)
                {
                yield return typeof(CProductComponents.Cooler.Water.Specification);
                }
            }

        #endregion
        }
    }
