/*
 * Rebuilds the warning and information messages of a UnitData from its current configuration and
 * computed flows. RegenerateWarnings empties both lists, updates every branch and then runs each
 * check in a fixed order. Each check reads the unit, its air inlet branch or its component lists
 * and appends resource-keyed messages, to Warnings in most cases and to Informations in one. When
 * the current context is the combined winter/summer context, the output temperature and ERP checks
 * look at both that context and the summer context. The class keeps no state of its own.
 */
namespace AlvoNor.Core
{
    using System;
    using System.Linq;
    using LorsaRa.Common;
    using LorsaRa.Common.Collections;
    using LorsaRa.Physics.Flows.Connections;
    using LorsaRa.Data;
    using LorsaRa.Math;
    using LorsaRa.Physics.Flows;
    using LorsaRa.Physics.Flows.Characteristics.Pressure;
    using LorsaRa.Products;
    using LorsaRa.Products.HVAC.Components.DirectEvaporator;
    using LorsaRa.Products.HVAC.Components.Heater.Water;
    using LorsaRa.Products.HVAC.Units.Recuperator;

    using Project;
    using Report.ProductData;
    using LorsaRa.Products.HVAC.Components.Damper;
    using LorsaRa.Products.HVAC.Components.Heater.Electric;
    using LorsaRa.Products.Specifications;
    using AlvoNor.Products;
    using AlvoNor.Products.G3.DuoventModularDV;
    using AlvoNor.Products.UU;

    public static class WarningsService
    {
        /// <summary>
        /// Regenrates all unit warnings
        /// </summary>
        public static void RegenerateWarnings(UnitData unitData)
        {
            // Both lists are rebuilt from scratch, so repeated calls do not pile up messages from
            // earlier runs.
            unitData.Warnings.Clear();
            unitData.Informations.Clear();

            // Every branch is updated before any check runs, so the checks below see the branch
            // state produced by this update.
            foreach (var b in unitData.Branches)
            {
                b.UpdateOutputFlowIsValid();
            }

            AddTemperatureInsideUnitOffLimitsWarning(unitData);
            AddOutputTemperatureOffLimitWarning(unitData);
            AddValidFlowWarnings(unitData);
            AddDamperWarning(unitData);
            AddResidentialUnitsWarning(unitData);
            AddSyphonWarning(unitData);
            AddHeaterMixWarning(unitData);
            AddNoCondensationUnitIsUsableWarning(unitData);
            AddERPLimitWarnings(unitData);
            AddMixingValveWarning(unitData);
        }

        /// <summary>
        /// With no air inlet branch nothing is reported; an invalid inlet output yields a
        /// computation-failed message, and a valid one leads on to the output temperature checks.
        /// </summary>
        private static void AddValidFlowWarnings(UnitData unitData)
        {
            Branch inletBranch = unitData.AirInletBranch;
            if (inletBranch != null)
            {
                if (!inletBranch.OutputIsValid)
                {
                    // Collects the display text of each report item whose air flow is invalid; if
                    // the branch output is invalid but no item is flagged, no message is added.
                    string[] componentTypes =
                        unitData.ReportItems.Where(i => !i.IsAirFlowValid).Select(i => i.Text).ToArray();
                    if (componentTypes.Length > 0)
                    {
                        // Builds one numbered slot per component between a leading Computation and
                        // a trailing Failed resource. For components A and B the format becomes
                        // "{0} {1} {2} {3}" with parameters [Computation, A, B, Failed], which is
                        // why the array holds count + 2 entries.
                        string format = "{0} ";
                        object[] parameters = new object[componentTypes.Length + 2];
                        parameters[0] = new ResourceValue<string>("Computation");
                        for (int i = 0; i < componentTypes.Length; i++)
                        {
                            // Indices are formatted with the invariant culture so the placeholders
                            // stay plain digits under any current culture.
                            format += "{" + (i + 1).ToString(
                                          System.Globalization.CultureInfo.InvariantCulture) +
                                      "} ";
                            parameters[i + 1] = componentTypes[i];
                        }

                        format += "{" + (componentTypes.Length + 1).ToString(
                                      System.Globalization.CultureInfo.InvariantCulture) + "}";
                        parameters[parameters.Length - 1] = new ResourceValue<string>("Failed");

                        unitData.Warnings.Add(LorsaRa.Common.Collections.Helper.MultiCultureFormat(format, parameters));
                    }
                }
                else
                {
                    // In the combined winter/summer context the summer context is checked as well
                    // as the combined one; otherwise only the current context is checked.
                    if (unitData.CurrentContext == Contexts.WinterSummerContextId)
                    {
                        AddOutputTemperatureWarnings(unitData, inletBranch, new[] { Contexts.WinterSummerContextId, Contexts.SummerContextId });
                    }
                    else
                    {
                        AddOutputTemperatureWarnings(unitData, inletBranch, new[] { unitData.CurrentContext });
                    }
                }
            }
        }

        /// <summary>
        /// Runs the fan ERP check on the air inlet branch for the same set of contexts the output
        /// temperature check uses; without an inlet branch there is no check.
        /// </summary>
        private static void AddERPLimitWarnings(UnitData unitData)
        {
            Branch branch = unitData.AirInletBranch;
            if (branch == null)
            {
                return;
            }
            if (unitData.CurrentContext == Contexts.WinterSummerContextId)
            {
                AddERPLimitWarnings(unitData, branch, new[] { Contexts.WinterSummerContextId, Contexts.SummerContextId });
            }
            else
            {
                AddERPLimitWarnings(unitData, branch, new[] { unitData.CurrentContext });
            }

        }

        /// <summary>
        /// Warns when the air inlet branch holds a water heater but no damper; components outside
        /// that branch are not looked at.
        /// </summary>
        private static void AddDamperWarning(UnitData unitData)
        {
            Branch branch = unitData.AirInletBranch;
            if (branch != null)
            {
                if (branch.AllComponents.Any(i => i.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification))
                {
                    if (!branch.AllComponents.Any(i => i.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification))
                    {
                        unitData.Warnings.Add(new ResourceValue<string>("AddDamperWarning"));
                    }
                }
            }
        }

        private static void AddOutputTemperatureOffLimitWarning(UnitData unitData)
        {
            Branch branch = unitData.AirInletBranch;

            if (branch != null)
            {
                // Temperatures are in kelvin: 323.15 K is 50 °C, so only branch outputs above 50
                // °C are flagged.
                if (branch.OutputTemperature > 323.15)
                {
                    unitData.Warnings.Add(new ResourceValue<string>("OutputTemperatureOffLimits"));
                }
            }
        }

        private static void AddNoCondensationUnitIsUsableWarning(UnitData unitData)
        {

            // && binds tighter than ||, so the check is skipped for a custom computation or for a
            // unit whose condensation-unit flag is false; with no HVACUnit and no custom
            // computation the check still runs.
            if (unitData.IsCustomComputation() || unitData.HVACUnit != null &&
                !unitData.HVACUnit.Value<bool>(Helper.UseCondensationUnitProperty))
            {
                return;
            }

            Product[] components = unitData.AllComponents;
            Product[] accessories = unitData.Accessories;

            // The warning needs a direct evaporator among the unit's components and no UU
            // specification among its accessories, which are searched separately.
            if (components.Any(i => i.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification))
            {
                if (!accessories.Any(i => i.Specification is AlvoNor.Products.UU.Specification))
                {
                    unitData.Warnings.Add(new ResourceValue<string>("NoCondensationUnitIsUsableWarning"));
                }
            }
        }

        /// <summary>
        /// Runs two independent tests, one over all unit components and one over the air inlet
        /// branch, so HeaterMixWarning can be added twice in one run.
        /// </summary>
        private static void AddHeaterMixWarning(UnitData unitData)
        {
            Product[] components = unitData.AllComponents;

            if (components.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification))
            {
                if (components.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification))
                {
                    unitData.Warnings.Add(new ResourceValue<string>("HeaterMixWarning"));
                }
            }

            Branch branch = unitData.AirInletBranch;

            if (branch != null)
            {
                if (branch.AllComponents.Any(i => i.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification))
                {
                    // A water heater in the inlet branch together with an electric heater in front
                    // of or behind the unit triggers the warning; the early return stops a front
                    // and a back electric heater from each adding it.
                    if (branch.HeaterInFrontOfUnit != null)
                    {
                        if (branch.HeaterInFrontOfUnit.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                        {
                            unitData.Warnings.Add(new ResourceValue<string>("HeaterMixWarning"));
                            return;
                        }
                    }

                    if (branch.HeaterBehindUnit != null)
                    {
                        if (branch.HeaterBehindUnit.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                        {
                            unitData.Warnings.Add(new ResourceValue<string>("HeaterMixWarning"));
                        }
                    }
                }

            }
        }

        private static void AddSyphonWarning(UnitData unitData)
        {
            // A null HVACUnit gives a null spec, which matches none of the type tests below, so
            // nothing is added.
            LorsaRa.Products.Specifications.ISpecification spec = unitData.HVACUnit?.Specification;

            if (spec is AlvoNor.Products.G3.DuoventCompact2018.Specification ||
                spec is AlvoNor.Products.G3.DuoventCompactRV2018.Specification ||
                spec is AlvoNor.Products.G3.DuoventCompactRVTOP.Specification ||
                spec is AlvoNor.Products.G3.DuoventModularRV.Specification ||
                spec is AlvoNor.Products.G3.DuoventModularDV.Specification)
            {
                // This goes to Informations rather than Warnings and is added only when the
                // specification has a roof.
                if ((spec as LorsaRa.Products.HVAC.Units.Recuperator.Specification).Roof != null)
                {
                    unitData.Informations.Add(new ResourceValue<string>("SiphonWarning"));
                }
            }
        }
        
        /// <summary>
        /// Warns when the unit or its content has a reversible direct evaporator, no water or
        /// electric heater is present, and the unit's specification has neither air mixing nor
        /// circulation.
        /// </summary>
        private static void AddMixingValveWarning(UnitData unitData)
        {
            if (unitData.HVACUnit == null)
            {
                return;
            }

            var productsIncludingContent = unitData.HVACUnit.ThisAndAllContent();

            bool hasMixing = unitData.HVACUnit.Specification.Value<bool>(Products.Helper.HasAirMixingProperty);
            bool hasCirculation = unitData.HVACUnit.Specification.Value<bool>(Products.Helper.HasCirculationProperty);
            // A non-reversible direct evaporator does not count; comparing with true turns the
            // null from any other specification into false.
            bool hasHeatpump =
                productsIncludingContent.Any(
                    c => (c.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)?.IsReversible == true);
            bool hasHeater = productsIncludingContent.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification) ||
                             productsIncludingContent.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);

            if (hasHeatpump && !hasHeater && !hasMixing && !hasCirculation)
            {
                unitData.Warnings.Add(new ResourceValue<string>("AddAirMixingValveWarning"));
            }
        }

        private static void AddResidentialUnitsWarning(UnitData unitData)
        {
            // The specification's runtime type itself must be listed in ResidentialUnitTypes,
            // since Type values only equal the same type; a null unit or specification skips the
            // check.
            if (unitData.HVACUnit?.Specification != null &&
                Products.Helper.ResidentialUnitTypes.Contains(unitData.HVACUnit.Specification.GetType()))
            {
                // A missing inlet component list is treated like a list without any water or
                // electric heater.
                if (unitData.AirInletComponents == null || !unitData.AirInletComponents.Any(c =>
                      c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification ||
                      c.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification))
                {
                    unitData.Warnings.Add(new ResourceValue<string>("ResidentialUnitsWarning"));
                }
            }
        }

        private static void AddTemperatureInsideUnitOffLimitsWarning(UnitData unitData)
        {
            var unit = unitData.HVACUnit;
            if (unit != null)
            {
                // Takes the first unit port that is not an input of the unit and belongs to the
                // air inlet flow; without such a port nothing is checked.
                var inputPort = unit.Ports().FirstOrDefault(p => !unit.IsInput(p) && p.IsAirInletFlowPort());

                if (inputPort != null)
                {
                    var flow = inputPort.GetFlow(unitData.CurrentContext);
                    // A null flow makes the lifted comparison false, so there is no warning;
                    // 313.15 K is 40 °C.
                    if (flow?.Temperature() > 313.15)
                    {
                        unitData.Warnings.Add(new ResourceValue<string>("TemperatureInsideUnitOffLimits"));
                    }
                }
            }
        }

        /// <summary>
        /// Compares, for each context, the inlet branch output temperature with the requested one,
        /// with 0.1 K of tolerance. A requested temperature above the input is treated as heating,
        /// and any other case, equal temperatures included, as cooling. Example: requested 293.15
        /// K, input 273.15 K and output 293.00 K count as heating, and because 293.00 &lt; 293.05
        /// the heating warning is added if the unit contains a heater.
        /// </summary>
        private static void AddOutputTemperatureWarnings(UnitData unitData, Branch inletBranch,
            string[] contexts)
        {
            // Heater and cooler presence is read once for the whole unit and applies to every
            // context.
            bool containsHeater = unitData.ContainsHeater();
            bool containsCooler = unitData.ContainsCooler();

            foreach (var context in contexts)
            {
                var requestedTemp = inletBranch.GetRequestedOutputTemperature(context);
                var inputTemp = Helper.GetTemperature(inletBranch.InputPort, context);
                var outputTemp = Helper.GetTemperature(inletBranch.OutputPort, context);

                if (requestedTemp > inputTemp)
                {
                    // The heating case compares against the per-context requestedTemp.
                    if (containsHeater && outputTemp < requestedTemp - 0.1)
                    {
                        unitData.Warnings.Add(new ResourceValue<string>("Heating_RequestedTemperatureWasNotReached"));
                    }
                }
                else if (containsCooler && outputTemp > (requestedTemp + 0.1))
                {
                    unitData.Warnings.Add(new ResourceValue<string>("Cooling_RequestedTemperatureWasNotReached"));
                }
            }
        }

        /// <summary>
        /// Skips the check when there is no HVACUnit or when the original fan pressure
        /// characteristic is not a volume-flow-dependent graph. For each context, the branch input
        /// volume flow and the extern pressure loss stored for this branch in that context are
        /// passed to IsOutsideOfErpLimit.
        /// </summary>
        private static void AddERPLimitWarnings(UnitData unit, Branch branch,
            string[] contexts)
        {
            if (unit.HVACUnit == null)
            {
                return;
            }

            var fanCharacteristic = branch.OriginalFanPressureCharacteristic as VolumeFlowDependantGraphCharacteristic;
            if (fanCharacteristic == null)
            {
                return;
            }

            foreach (var context in contexts)
            {
                var volumeFlow = branch.InputPort.GetFlow(context).VolumeFlow();
                var externPressureLoss = branch.UnitData.GetBranchData(context, branch.FlowConnectionTag).ExternPressureLoss;

                if (Helper.IsOutsideOfErpLimit(fanCharacteristic, volumeFlow, externPressureLoss))
                {
                    // The combined winter/summer context is reported under the winter context's
                    // name; First throws if the unit has no context with that id.
                    var contextId = context;
                    if (contextId == Contexts.WinterSummerContextId)
                    {
                        contextId = Contexts.WinterContextId;
                    }

                    var contextName = unit.Contexts.First(c => c.Id == contextId).Name;

                    // The listed specifications get the ERPLimitWarning2018 text and all other
                    // units get the ERPLimitWarning2016 text; both are formatted as "message -
                    // context name".
                    if (unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventCompactDVTop2018.Specification ||
                        unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventCompact2018.Specification ||
                        unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Specification ||
                        unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventCompactRVTOP.Specification ||
                        unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventModularDV.Specification ||
                        unit.HVACUnit.Specification is AlvoNor.Products.G3.DuoventModularRV.Specification)
                    {
                        unit.Warnings.Add(LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} - {1}", new ResourceValue<string>("ERPLimitWarning2018"), contextName));
                    }
                    else
                    {
                        unit.Warnings.Add(LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} - {1}", new ResourceValue<string>("ERPLimitWarning2016"), contextName));
                    }
                }
            }
        }

    }
}
