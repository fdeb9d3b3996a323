/*
 * Compound regulator that regulates a unit to an operating point by handing the sub-regulators
 * held in its Data to the components of the regulated product. When the regulated product changes,
 * the old product's regulators are detached first. The new product is then inspected: a unit with
 * a heater gets its fan and heater assigned directly. A recuperator gets its first inlet-side fan,
 * its first exhaust-side fan, and every inlet-side component offered as a heater. The two private
 * helpers pick a regulator by component type and report whether the component type was recognized.
 */
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using AlvoNor.Products.G9;
using AlvoNor.Products.G9.Universal.DirectEvaporator;
using AlvoNor.Products.G9.Universal.ElectricHeater;
using AlvoNor.Products.G9.Universal.Fan;
using AlvoNor.Products.G9.Universal.WaterCooler;
using AlvoNor.Products.G9.Universal.WaterHeater;
using System.Linq;

namespace AlvoNor.Products.G9.Universal
{
	public class Specification : CompoundSpecification
	{
        /// <summary>
        /// Hides the base Data with a typed view; the `as` cast yields null if the base data is of
        /// another type.
        /// </summary>
        new public Data Data { get => base.Data as Data; set => base.Data = value; }

        public override string Name => AlvoNor.Products.Properties.Resources.RegulateToOperationPoint;

        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);

            // Detaches the five sub-regulators from whatever they regulated before new assignments
            // are made; the water heater uses a separate helper.
            if (oldValue != null)
            {
                Helper.UnsetRegulatedProduct(Data.InletFanRegulator);
                Helper.UnsetRegulatedProduct(Data.ExhaustFanRegulator);
                Helper.UnsetRegulatedProduct(Data.ElectricHeaterRegulator);
                Helper.UnsetWaterMixingValve(Data.WaterHeaterRegulator);
                Helper.UnsetRegulatedProduct(Data.DirectEvaporatorRegulator);
            }
            if (newValue != null)
            {
                var spec = newValue.Specification;
                if (spec is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
                {
                    var unit = spec as LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;
                    // In this unit type the single fan always receives the inlet fan regulator.
                    SetFanRegulator(true, true, unit.Data.Fan);
                    SetHeaterRegulator(true, newValue, unit.Data.Heater);
                }
                else if (spec is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                {
                    var unit = spec as LorsaRa.Products.HVAC.Units.Recuperator.Specification;
                    // Searches input then output components on the inlet side and stops at the
                    // first fan, so at most one fan gets the inlet regulator.
                    foreach (var fan1 in unit.Data.AirInletInputComponents.Concat(unit.Data.AirInletOutputComponents))
                    {
                        var fanSpec = fan1.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
                        if (fanSpec != null)
                        {
                            SetFanRegulator(true, true, fan1);
                            break;
                        }
                    }
                    // Same search on the exhaust side, assigning the exhaust regulator to the
                    // first fan found.
                    foreach (var fan1 in unit.Data.AirExhaustInputComponents.Concat(unit.Data.AirExhaustOutputComponents))
                    {
                        var fanSpec = fan1.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
                        if (fanSpec != null)
                        {
                            SetFanRegulator(true, false, fan1);
                            break;
                        }
                    }

                    // Every inlet-side component is offered; non-heater components, fans included,
                    // are rejected by SetHeaterRegulator, which returns false for them.
                    foreach (var heater1 in unit.Data.AirInletInputComponents.Concat(unit.Data.AirInletOutputComponents))
                    {
                        SetHeaterRegulator(true, newValue, heater1);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false for a null product or a product that is not a fan; with set false the
        /// fan's regulator is cleared. Callers ignore the result.
        /// </summary>
        private bool SetFanRegulator(bool set, bool inlet, Product fan)
        {
            if (fan == null)
                return false;
            var fanSpec = fan.Specification as LorsaRa.Products.HVAC.Components.Fan.Specification;
            if (fanSpec == null)
                return false;
            if (set)
            {
                if (inlet)
                    fanSpec.Regulator = Data.InletFanRegulator;
                else
                    fanSpec.Regulator = Data.ExhaustFanRegulator;
            }
            else
            {
                fanSpec.Regulator = null;
            }
            return true;
        }
        /// <summary>
        /// Checks electric heater, then water heater, then direct evaporator, and returns true at
        /// the first type that matches. It returns true even if a water heater ended up without a
        /// regulator.
        /// </summary>
        private bool SetHeaterRegulator(bool set, Product unit, Product heater)
        {
            if (heater == null)
                return false;
            var electricHeaterSpec = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Electric.Specification;
            if (electricHeaterSpec != null)
            {
                if (set)
                    electricHeaterSpec.Regulator = Data.ElectricHeaterRegulator;
                else
                    electricHeaterSpec.Regulator = null;
                return true;
            }
            var waterHeaterSpec = heater.Specification as LorsaRa.Products.HVAC.Components.Heater.Water.Specification;
            if (waterHeaterSpec != null)
            {
                // A water heater gets the regulator only when the regulated unit or a container above
                // it has a universal compound specification; the walk stops at the top of the tree.
                var parent = unit;
                // Expects a non-null unit; callers pass the new regulated product, which is
                // checked for null.
                while (!(parent.Specification is LorsaRa.Products.Specifications.UniversalCompoundSpecification))
                {
                    parent = parent.Container;
                    if (parent == null)
                        break;
                }
                // Rechecked because the loop also ends via break with parent null.
                if (parent != null && parent.Specification is LorsaRa.Products.Specifications.UniversalCompoundSpecification)
                {
                    // With set false the water heater's regulator is left unchanged here.
                    if (set)
                        waterHeaterSpec.Regulator = Data.WaterHeaterRegulator;
                }

                return true;
            }
            var directEvaporatorSpec = heater.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification;
            if (directEvaporatorSpec != null)
            {
                if (set)
                    directEvaporatorSpec.Regulator = Data.DirectEvaporatorRegulator;
                else
                    directEvaporatorSpec.Regulator = null;

                return true;
            }
            
            // Not one of the three heater types handled here.
            return false;
        }
        public class Activator : SpecificationBase.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
