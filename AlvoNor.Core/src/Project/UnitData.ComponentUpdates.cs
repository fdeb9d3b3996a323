/*
 * Keeps the components of a unit consistent and turns them into data for reports. It fills in
 * missing per-context state values on component specifications, swaps outdated water mixing valves
 * on the two regulator types, adds and removes cloned components and condensation units, and
 * replaces invalid components along the inlet and outlet air chains. For reports, it filters and
 * orders the report items of one air branch and gathers humidity lines and port points per
 * context. It also wires the unit specification's set-completed event to branch invalidation, and
 * it can cancel pending branch invalidation or flow distribution through their token sources.
 */
using LorsaRa.Common;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using static LorsaRa.Physics.Flows.Flow;
using static LorsaRa.Physics.Flows.Helper;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using static AlvoNor.Core.Contexts;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Products.G7.G1;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.UU;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace AlvoNor.Core.Project
{
    /// <summary>
    /// Data of an elektro unit.
    /// </summary>
    public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
    {
        #region Private Methods

        /// <summary>
        /// Gives each component a default state for the contexts it should not work in, choosing
        /// the values by the component's specification type. Most writes sit behind a Contains
        /// check, so a state already stored for that context is kept. The unconditional writes for
        /// the direct evaporator and the recuperator overwrite whatever was there before.
        /// </summary>
        public void EnsureComponentStates(Product[] components)
        {
            // These context properties are created once, before the loop, and reused as keys on
            // every component's DP.
            var coolerContextProperty = StateProperty.ForContext(SummerContextId);
            var heaterContextProperty = StateProperty.ForContext(WinterContextId);
            var heaterCoolerContextProperty = StateProperty.ForContext(WinterSummerContextId);
            var coolerWithoutRecuperationContextProperty = StateProperty.ForContext(SummerWithoutRecuperationContextId);
            var heaterWithoutRecuperationContextProperty = StateProperty.ForContext(WinterWithoutRecuperationContextId);
            var heaterCoolerWithoutRecuperationDXContextProperty = StateProperty.ForContext(WinterWithoutRecuperationAndDirectEvaporationId);

            foreach (var component in components)
            {
                var specification = component.Specification;

                // Electric and water heaters get 0 in the two summer contexts, which leaves their
                // winter states untouched.
                if (specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification || specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                {
                    if (!specification.DP.Contains(coolerContextProperty))
                    {
                        specification.DP.SetValue(coolerContextProperty, 0d);
                    }
                    if (!specification.DP.Contains(coolerWithoutRecuperationContextProperty))
                    {
                        specification.DP.SetValue(coolerWithoutRecuperationContextProperty, 0d);
                    }
                }
                else if (specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                {
                    if (!specification.DP.Contains(heaterContextProperty))
                    {
                        specification.DP.SetValue(heaterContextProperty, 0d);
                    }
                    if (!specification.DP.Contains(heaterWithoutRecuperationContextProperty))
                    {
                        specification.DP.SetValue(heaterWithoutRecuperationContextProperty, 0d);
                    }
                    if (!specification.DP.Contains(heaterCoolerContextProperty))
                    {
                        specification.DP.SetValue(heaterCoolerContextProperty, 0d);
                    }
                    if (!specification.DP.Contains(heaterCoolerWithoutRecuperationDXContextProperty))
                    {
                        specification.DP.SetValue(heaterCoolerWithoutRecuperationDXContextProperty, 0d);
                    }
                }
                else if (specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                {
                    // The heating-context default depends on reversibility: a non-reversible
                    // evaporator gets 0 and a reversible one gets 1. Only the three contexts that
                    // are still unset are written.
                    if ((specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible == false)
                    {
                        if (specification.DP.Contains(heaterContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterContextProperty, 0d);
                        }
                        if (specification.DP.Contains(heaterWithoutRecuperationContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterWithoutRecuperationContextProperty, 0d);
                        }
                        if (specification.DP.Contains(heaterCoolerContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterCoolerContextProperty, 0d);
                        }
                    }
                    else
                    {
                        if (specification.DP.Contains(heaterContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterContextProperty, 1d);
                        }
                        if (specification.DP.Contains(heaterWithoutRecuperationContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterWithoutRecuperationContextProperty, 1d);
                        }
                        if (specification.DP.Contains(heaterCoolerContextProperty) == false)
                        {
                            specification.DP.SetValue(heaterCoolerContextProperty, 1d);
                        }
                    }

                    // This context is forced to 0 whatever was stored before, and the two cooling
                    // contexts default to -1 when absent.
                    specification.DP.SetValue(heaterCoolerWithoutRecuperationDXContextProperty, 0d);
                    if (specification.DP.Contains(coolerContextProperty) == false)
                    {
                        specification.DP.SetValue(coolerContextProperty, -1d);
                    }
                    if (specification.DP.Contains(coolerWithoutRecuperationContextProperty) == false)
                    {
                        specification.DP.SetValue(coolerWithoutRecuperationContextProperty, -1d);
                    }
                }
                else if (specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification)
                {
                    // A recuperator is always forced to 0 in the three without-recuperation
                    // contexts, so those contexts never keep a stored state for it.
                    specification.DP.SetValue(coolerWithoutRecuperationContextProperty, 0d);
                    specification.DP.SetValue(heaterWithoutRecuperationContextProperty, 0d);
                    specification.DP.SetValue(heaterCoolerWithoutRecuperationDXContextProperty, 0d);
                }


            }
        }
        /// <summary>
        /// Yields two points per branch, input port first and then output port, and both points
        /// share the branch brush. The iterator is deferred, so Branches and the port values are
        /// read only when the caller enumerates.
        /// </summary>
        IEnumerable<HumidityPoint> GetPortHumidityData(string context)
        {
            foreach (var branch in Branches)
            {
                var brush = Helper.GetBranchBrush(branch);
                yield return new HumidityPoint() { Color = brush, Temperature = Helper.GetTemperature(branch.InputPort, context), Humidity = Helper.GetRelativeHumidity(branch.InputPort, context), Name = branch.InputPort.Name };
                yield return new HumidityPoint() { Color = brush, Temperature = Helper.GetTemperature(branch.OutputPort, context), Humidity = Helper.GetRelativeHumidity(branch.OutputPort, context), Name = branch.OutputPort.Name };
            }
        }

        /// <summary>
        /// Builds one humidity line for each active report item of a supported type, in ReportItems
        /// order. Items whose State is exactly 0 are skipped. The capacity of 5 is only the list's
        /// starting size, not a limit.
        /// </summary>
        IEnumerable<HumidityLine> GetHumidityData(string contextId)
        {
            var lines = new List<HumidityLine>(5);

            foreach (var item in ReportItems)
            {
                if (item.State != 0d)
                {
                    // Each supported type supplies its own GetHumidityData for the context, and
                    // items of any other type add no line.
                    if (item is ElectricHeaterData)
                    {
                        lines.Add((item as ElectricHeaterData).GetHumidityData(contextId));
                    }
                    else if (item is WaterHeaterData)
                    {
                        lines.Add((item as WaterHeaterData).GetHumidityData(contextId));
                    }
                    else if (item is WaterCoolerData)
                    {
                        lines.Add((item as WaterCoolerData).GetHumidityData(contextId));
                    }
                    else if (item is RecuperatorData)
                    {
                        lines.Add((item as RecuperatorData).GetHumidityData(contextId));
                    }
                    else if (item is DirectEvaporatorData)
                    {
                        lines.Add((item as DirectEvaporatorData).GetHumidityData(contextId));
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns true only when the heater regulator was actually swapped and reapplied. It
        /// returns false when the MINIREG data is missing, no product is regulated, the regulated
        /// product holds no water heater, no replacement is found, or the replacement has the same
        /// type. The product must carry a MINIREG specification, because the cast result is
        /// dereferenced directly.
        /// </summary>
        bool UpdateMiniregWaterHeaterMixingValve(Product minireg)
        {
            var spec = minireg.Specification as AlvoNor.Products.G9.MINIREG.Specification;
            var data = spec.Data;
            if (data is null)
            {
                return false;
            }
            var producRegulated = spec.RegulatedProduct;
            if (producRegulated == null)
            {
                return false;
            }
            // Only the first water heater found in the regulated product's content is used to pick
            // the valve.
            var waterHeater = producRegulated.Content.FirstOrDefault(c => c.Item.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification);
            if (waterHeater is null)
            {
                return false;
            }
            var mixingValve = Products.G7.G1.ESU.Specification.FindReplacementFor(data.WaterHeaterRegulator, DataSource.Instance, waterHeater.Item);
            if (mixingValve == null)
            {
                return false;
            }
            // The type strings are compared with CurrentOrDefault on both sides. A matching type
            // means the existing valve is kept and nothing is reapplied.
            if (data.WaterHeaterRegulator != null && string.Equals(data.WaterHeaterRegulator.Type.CurrentOrDefault(), mixingValve.Type.CurrentOrDefault()))
            {
                return false;
            }

            var regulatorSpec = data.WaterHeaterRegulator?.Specification as LorsaRa.Products.Regulators.ISpecification;
            if (!(regulatorSpec is null) && regulatorSpec.RegulatedProduct != null)
            {
                NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(Helper.GetType(regulatorSpec.RegulatedProduct), mixingValve?.Type?.Current));
            }

            // The data is assigned before Set, so reapplying the specification to the product uses
            // the new valve.
            data.WaterHeaterRegulator = mixingValve;
            spec.Set(minireg, true);
            return true;
        }
        /// <summary>
        /// This mirrors the heater variant but works on the water cooler found in the regulated
        /// product and on WaterCoolerRegulator. It has the same false cases, and it returns true
        /// only after the cooler regulator is replaced and the specification is reapplied.
        /// </summary>
        bool UpdateMiniregWaterCoolerMixingValve(Product minireg)
        {
            var spec = minireg.Specification as AlvoNor.Products.G9.MINIREG.Specification;
            var data = spec.Data;
            if (data is null)
            {
                return false;
            }
            var producRegulated = spec.RegulatedProduct;
            if (producRegulated == null)
            {
                return false;
            }
            var waterCooler = producRegulated.Content.FirstOrDefault(c => c.Item.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification);
            if (waterCooler is null)
            {
                return false;
            }
            var mixingValve = Products.G7.G1.ESU.Specification.FindReplacementFor(data.WaterCoolerRegulator, DataSource.Instance, waterCooler.Item);
            if (mixingValve == null)
            {
                return false;
            }
            if (data.WaterCoolerRegulator != null && string.Equals(data.WaterCoolerRegulator.Type.CurrentOrDefault(), mixingValve.Type.CurrentOrDefault()))
            {
                return false;
            }

            var regulatorSpec = data.WaterHeaterRegulator?.Specification as LorsaRa.Products.Regulators.ISpecification;
            if (!(regulatorSpec is null) && regulatorSpec.RegulatedProduct != null)
            {
                NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(Helper.GetType(regulatorSpec.RegulatedProduct), mixingValve?.Type?.Current));
            }

            // The product is refreshed with Set, using true as in the other three valve updates.
            data.WaterCoolerRegulator = mixingValve;
            spec.Set(minireg, true);
            return true;
        }

        /// <summary>
        /// This is the DIGIREG counterpart of the MINIREG heater update, with the same checks and
        /// order. The product must carry a DIGIREG specification for the unchecked cast to succeed.
        /// </summary>
        bool UpdateDigiregWaterHeaterMixingValve(Product digireg)
        {
            var spec = digireg.Specification as AlvoNor.Products.G9.DIGIREG.Specification;
            var data = spec.Data;
            if (data is null)
            {
                return false;
            }
            var producRegulated = spec.RegulatedProduct;
            if (producRegulated == null)
            {
                return false;
            }
            var waterHeater = producRegulated.Content.FirstOrDefault(c => c.Item.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification);
            if (waterHeater is null)
            {
                return false;
            }
            var mixingValve = Products.G7.G1.ESU.Specification.FindReplacementFor(data.WaterHeaterRegulator, DataSource.Instance, waterHeater.Item);
            if (mixingValve == null)
            {
                return false;
            }
            if (data.WaterHeaterRegulator != null && string.Equals(data.WaterHeaterRegulator.Type.CurrentOrDefault(), mixingValve.Type.CurrentOrDefault()))
            {
                return false;
            }

            var regulatorSpec = data.WaterHeaterRegulator?.Specification as LorsaRa.Products.Regulators.ISpecification;
            if (!(regulatorSpec is null) && regulatorSpec.RegulatedProduct != null)
            {
                NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(Helper.GetType(regulatorSpec.RegulatedProduct), mixingValve?.Type?.Current));
            }

            data.WaterHeaterRegulator = mixingValve;
            spec.Set(digireg, true);
            return true;
        }
        /// <summary>
        /// This is the DIGIREG cooler update. It returns false on any missing piece or an unchanged
        /// valve type, and true after WaterCoolerRegulator is replaced and the product is
        /// reapplied.
        /// </summary>
        bool UpdateDigiregWaterCoolerMixingValve(Product digireg)
        {
            var spec = digireg.Specification as AlvoNor.Products.G9.DIGIREG.Specification;
            var data = spec.Data;
            if (data is null)
            {
                return false;
            }
            var producRegulated = spec.RegulatedProduct;
            if (producRegulated == null)
            {
                return false;
            }
            var waterCooler = producRegulated.Content.FirstOrDefault(c => c.Item.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification);
            if (waterCooler is null)
            {
                return false;
            }
            var mixingValve = Products.G7.G1.ESU.Specification.FindReplacementFor(data.WaterCoolerRegulator, DataSource.Instance, waterCooler.Item);
            if (mixingValve == null)
            {
                return false;
            }
            if (data.WaterCoolerRegulator != null && string.Equals(data.WaterCoolerRegulator.Type.CurrentOrDefault(), mixingValve.Type.CurrentOrDefault()))
            {
                return false;
            }

            var regulatorSpec = data.WaterHeaterRegulator?.Specification as LorsaRa.Products.Regulators.ISpecification;
            if (!(regulatorSpec is null) && regulatorSpec.RegulatedProduct != null)
            {
                NotificationsManager.Notifications.Add(new WaterMixingValveUpdatedNotification(Helper.GetType(regulatorSpec.RegulatedProduct), mixingValve?.Type?.Current));
            }

            data.WaterCoolerRegulator = mixingValve;
            spec.Set(digireg, true);
            return true;
        }

        /// <summary>
        /// Builds the report items for one air branch: inlet when inlet is true, outlet otherwise.
        /// It returns null if UnitReportItems has not been built. Items are kept only if their
        /// product appears in components, and they are then ordered by their position in that
        /// array.
        /// </summary>
        List<BaseItem> PrepareReportBranchComponents(Product[] components, bool inlet)
        {
            if (UnitReportItems is null)
            {
                return null;
            }

            var result = UnitReportItems.Where(i =>
            {
                // The recuperator unit itself is listed only on the inlet branch.
                if (!inlet)
                {
                    if (i.Value.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                    {
                        return false;
                    }
                }
                if (!components.Contains(i.Value))
                {
                    return false;
                }
                // When the unit holds a recuperator whose bypass is on the inlet, the actuator
                // appears only in the inlet report. Without such a recuperator it appears on both
                // branches.
                if (i.Value.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification)
                {
                    var recuperator = Unit.ThisAndAllContent().FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification);
                    if (recuperator != null)
                    {
                        var specRecu = recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification;
                        if (specRecu.ByPassOnInlet)
                        {
                            return inlet;
                        }
                    }
                }
                return true;
            }).ToList();
            // Every item that is left is in components after the filter, so the -1 guard returns 0
            // only if that filter changes. List.Sort is not stable, so this guard does not keep
            // the original order of equal items.
            result.Sort((a, b) =>
            {
                var indexA = Array.IndexOf(components, a.Value);
                var indexB = Array.IndexOf(components, b.Value);
                if (indexA < 0 || indexB < 0)
                {
                    return 0;
                }

                return indexA.CompareTo(indexB);
            });

            var index = result.IndexOf(i => i.Value.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification, true);
            if (index >= 0)
            {
                // On the outlet, the recuperator item is rebuilt as a RecuperatorData with the
                // extra true argument. Its contextual properties are cleared and it gets the
                // outlet memo. On the inlet, the item keeps its data but gets the pre-heater
                // warning memo.
                if (!inlet)
                {
                    result[index] = new RecuperatorData(result[index].Value, this, true);
                    result[index].ContextualProperties.Clear();
                    result[index].ReportMemo = new[] { Resources.RecuperatorReportOutletMemo };
                }
                else
                {
                    result[index].ReportMemo = new[] { Resources.AddPreHeaterWarning };
                }
            }
            // The actuator is moved only when both a recuperator and an actuator were found and
            // the actuator is not first. For example, with recuperator at index 1 and actuator at
            // index 3, it is moved to position 2, right after the recuperator.
            var clapIndex = result.IndexOf(i => i.Value.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification, true);
            if (index >= 0 && clapIndex > 0)
            {
                result.Move(clapIndex, index + 1);
            }
            return result;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the report items on first use and caches them in _reportItems. Later calls return
        /// at once until the field is set back to null.
        /// </summary>
        void EnsureReportItems()
        {
            if (_reportItems == null)
            {
                var products = GetProducts(this);
                _reportItems = ConvertToReportItems(products, this).ToArray();
            }
        }

        /// <summary>
        /// Rebuilds the branches when the unit specification finishes a set. It does nothing while
        /// setting is suppressed or before branches exist. As an async void handler, any exception
        /// from InvalidateBranches is raised on the caller's synchronization context and cannot be
        /// awaited.
        /// </summary>
        async void OnSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {
            if (!(sender as LorsaRa.Products.Specifications.UniversalCompoundSpecification).IsSpecificationSetSuppressed && AreBranchesGenerated())
            {
                await InvalidateBranches(true, true);
            }
        }

        /// <summary>
        /// Always unsubscribes first, so calling with true more than once keeps exactly one
        /// subscription, and calling with false just detaches. Units whose specification is not a
        /// UniversalCompoundSpecification are left alone.
        /// </summary>
        void RegisterSpecificationSetCompleted(bool register)
        {
            if (_unit.Specification is LorsaRa.Products.Specifications.UniversalCompoundSpecification spec)
            {
                spec.SpecificationSetCompleted -= OnSpecificationSetCompleted;
                if (register)
                {
                    spec.SpecificationSetCompleted += OnSpecificationSetCompleted;
                }
            }
        }

        /// <summary>
        /// Only signals cancellation; the source is neither disposed nor cleared here.
        /// </summary>
        void CancelBranchInvalidation()
        {
            if (_branchInvalidationCancellationTokenSource != null)
            {
                _branchInvalidationCancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// WillDistributeFlow is cleared even when no distribution source exists.
        /// </summary>
        void CancelFlowDistribution()
        {
            if (_flowDistributionCancellationTokenSource != null)
            {
                _flowDistributionCancellationTokenSource.Cancel();
            }
            WillDistributeFlow = false;
        }

        /// <summary>
        /// Inserts count separate clones of component into the unit specification, so no two
        /// inserted instances share the same product object. It returns false for a null component
        /// or a count of 0 or less. Otherwise it returns true if at least one insert returned a
        /// non-null result.
        /// </summary>
        bool AddComponent(Product component, int count, bool isGenerated)
        {
            if (component == null || count <= 0)
            {
                return false;
            }

            var anyAdded = false;

            for (int x = 0; x < count; x++)
            {
                var clone = component.Clone();
                if (isGenerated)
                {
                    // Generated clones are flagged before insertion, so the flag is already
                    // present when the clone is inserted.
                    clone.SetValueFast(Products.Helper.IsGeneratedComponentProperty, true);
                }
                anyAdded |= (Helper.InsertComponent(Specification, null, clone, false) != null);
            }

            return anyAdded;
        }

        /// <summary>
        /// Removes each condensation unit together with the accessories whose current type equals
        /// its communication module type or its power regulation module type. It returns true if
        /// any removal succeeded, and false for a null or empty input.
        /// </summary>
        bool RemoveCondensationUnits(Product[] condensationUnits)
        {
            if (condensationUnits.IsNullOrEmpty())
            {
                return false;
            }

            var removed = false;
            // The accessories are snapshotted into a list, and removed accessories are dropped
            // from it. Because of that, a second unit with the same module type matches a
            // different remaining accessory instead of one already removed.
            var allAccessories = Accessories.ToList();

            foreach (var item in condensationUnits)
            {
                removed |= Helper.RemoveComponent(this, item, false);

                // Both types come from a UU specification; for any other specification they are
                // null.
                var cumType = (item.Specification as AlvoNor.Products.UU.Specification)?.CommunicationModuleType;
                var cummType = (item.Specification as AlvoNor.Products.UU.Specification)?.PowerRegulationModuleType;

                var cum = allAccessories.FirstOrDefault(a => a.Type?.Current == cumType);
                if (!(cum is null))
                {
                    if (Helper.RemoveComponent(this, cum, false))
                    {
                        removed = true;
                        allAccessories.Remove(cum);
                    }
                }

                var cumm = allAccessories.FirstOrDefault(a => a.Type?.Current == cummType);
                if (!(cumm is null))
                {
                    if (Helper.RemoveComponent(this, cumm, false))
                    {
                        removed = true;
                        allAccessories.Remove(cumm);
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Walks the inlet and outlet component chains outward from the HVAC unit and lets
        /// CheckComponent replace each invalid neighbour. A unit with no connections, or with only
        /// one singleton connection, is skipped and returns false.
        /// </summary>
        bool ReplaceInvalidComponents()
        {
            var _connectionsData = Specification.Data.ProductConnectionsData;
            if (_connectionsData.Count == 0 || (_connectionsData.Count == 1 && _connectionsData[0].IsSingleton))
            {
                return false;
            }

            var replaced = false;
            var components = AirInletComponents;
            if (components != null)
            {
                // The walk starts at the HVAC unit's index, or at 0 when the unit is not in the
                // array. With 5 components and the unit at index 2, the backward pass checks
                // indices 2 and 1 and the forward pass checks 2 and 3. Index 0 is never checked
                // backward, and the last index is never checked forward.
                int startIndex = Math.Max(0, Array.IndexOf(components, HVACUnit));
                for (int x = startIndex; x >= 1; x--)
                {
                    // The non-short-circuit |= makes every check run even after an earlier
                    // replacement.
                    replaced |= CheckComponent(components, x, false);
                }
                for (int x = startIndex; x < components.Length - 1; x++)
                {
                    replaced |= CheckComponent(components, x, true);
                }
            }
            components = AirOutletComponents;
            if (components != null)
            {
                int startIndex = Math.Max(0, Array.IndexOf(components, HVACUnit));
                for (int x = startIndex; x >= 1; x--)
                {
                    replaced |= CheckComponent(components, x, false);
                }
                for (int x = startIndex; x < components.Length - 1; x++)
                {
                    replaced |= CheckComponent(components, x, true);
                }
            }

            // A single notification is added and the specification is reapplied once, after both
            // chains are done, and only if something was replaced.
            if (replaced)
            {
                NotificationsManager.Notifications.Add(new Notifications.Notification(Resources.ComponentsReplaced));
                Specification.Set(Specification.Owner, true);
            }
            return replaced;
        }

        #endregion
    }
}
