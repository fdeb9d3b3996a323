/*
 * Keeps a unit's report view and derived state in step with its product tree. Products are turned
 * into report items chosen by specification type. Property-change handlers react to flow, context,
 * heater, cooler and refrigerant edits by syncing branches, applying water temperatures, checking
 * the condensation unit or queuing flow distribution. After branches are regenerated, a hook
 * checks the regulator and condensation unit, refreshes warnings and drops cached report items
 * when the configuration changed. Cloning deep-copies branch data, resets caches, cancellation
 * sources and notifications, then re-applies specifications and rebuilds branches before hooking
 * change tracking. Helpers pick a replacement regulator, name air ports and intersect branch flow
 * domains.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Units.Universal;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Products.G9.CORRIGO;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using LorsaRa.Common.Specifications;
using System.Collections;
using System.Runtime.CompilerServices;
using Type = System.Type;


namespace AlvoNor.Core.Project
{
    public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
    {
        /// <summary>
        /// Walks the products in order and adds report items for each, choosing by the first
        /// specification type test that matches. The two unit-level specifications add nothing.
        /// DIGIREG and MINIREG regulators each add three items for the same product. Any other
        /// specification falls back to a plain BaseItem, so most products yield exactly one entry.
        /// </summary>
        public static IList<BaseItem> ConvertToReportItems(IEnumerable<Product> components,
            UnitData unitData)
        {
            List<BaseItem> res = new List<BaseItem>();

            foreach (Product c in components)
            {
                // These empty branches stop the unit-level specifications from reaching the
                // BaseItem fallback, so the units themselves get no report entry.
                if (c.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
                {
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)
                {
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                {
                    res.Add(new WaterHeaterData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                {
                    res.Add(new ElectricHeaterData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification)
                {
                    res.Add(new RecuperatorData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Filter.Specification)
                {
                    res.Add(new FilterData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification)
                {
                    res.Add(new FanData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification)
                {
                    res.Add(new ActuatorData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                {
                    res.Add(new WaterCoolerData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)
                {
                    res.Add(new WaterMixingValveData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                {
                    res.Add(new DirectEvaporatorData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification)
                {
                    res.Add(new FlangeConnectorData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification)
                {
                    res.Add(new DamperData(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is AlvoNor.Products.G9.DIGIREG.Specification)
                {
                    // Three entries for one product: basic regulation properties, regulator data
                    // and regulation settings, in this order.
                    res.Add(new DigiRegRegulationBasicProperties(c, unitData, IsComponent(c)));
                    res.Add(new DigiregData(c, unitData, IsComponent(c)));
                    res.Add(new RegulationSettingsItem(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is AlvoNor.Products.G9.MINIREG.Specification)
                {
                    res.Add(new MiniRegRegulationBasicProperties(c, unitData, IsComponent(c)));
                    res.Add(new MiniregData(c, unitData, IsComponent(c)));
                    res.Add(new RegulationSettingsItem(c, unitData, IsComponent(c)));
                }
                else if (c.Specification is AlvoNor.Products.G9.CORRIGO.Specification)
                {
                    res.Add(new CorrigoData(c, unitData, IsComponent(c)));
                }
                else
                {
                    res.Add(new BaseItem(c, unitData, IsComponent(c)));
                }
            }

            return res;
        }

        /// <summary>
        /// Concatenates components, then accessories, then MAR components; a product found in more
        /// than one collection appears more than once.
        /// </summary>
        public static List<Product> GetProducts(UnitData unitData)
        {
            List<Product> products = new List<Product>();

            products.AddRange(unitData.AllComponents);
            products.AddRange(unitData.Accessories);
            products.AddRange(unitData.MARComponents);

            return products;
        }

        /// <summary>
        /// False when the product has no container or sits directly in a Universal unit; true for
        /// any other container. For example, a heater inside a UnitWithHeater counts as a
        /// component, while one placed in a Universal unit does not.
        /// </summary>
        private static bool IsComponent(Product p)
        {
            if (p.Container == null)
            {
                return false;
            }
            return !(p.Container.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification);
        }

        /// <summary>
        /// The base handler runs first, so listeners see the change before the follow-up work.
        /// Because the method is async void, the caller resumes as soon as the awaited branch
        /// invalidation yields.
        /// </summary>
        protected override async void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == "SynchronizeBranchFlows")
            {
                // Only switching synchronization on triggers a sync; switching it off leaves the
                // branches as they are.
                if (SynchronizeBranchFlows)
                {
                    SynchronizeBranches();
                }
            }
            else if (propertyName == "CurrentContext")
            {
                // Branches are rebuilt for the new context only if they already exist; otherwise
                // nothing is built here.
                if (AreBranchesGenerated())
                {
                    await InvalidateBranches(true, true);
                }
            }
            else if (propertyName == "Branches")
            {
                // AirInletBranch and AirOutletBranch are read from Branches, so listeners of those
                // two properties are told as well.
                base.OnPropertyChanged("AirInletBranch");
                base.OnPropertyChanged("AirOutletBranch");
            }
        }

        /// <summary>
        /// Handles changes bubbled up from nested objects, matched by their full property path.
        /// Each path string must match the bubbled path exactly, including the "Item[Int32]"
        /// indexer segments.
        /// </summary>
        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);

            string propertyName = LorsaRa.Common.Events.Helper.PropertyName(e);

            if (propertyName == "Unit.Content.Item[Int32].Item.Specification.Data.Heater")
            {
                // Uses the first report item with a water heater specification; if that item is
                // not a WaterHeaterData, the cast gives null and nothing happens. Only the first
                // valid temperature data set is applied, under the heating flow condition tag.
                WaterHeaterData heater = ReportItems.FirstOrDefault(i => i.Value.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification) as WaterHeaterData;
                if (heater != null)
                {
                    IEnumerable<WaterTemperatureData> heaterTemperatureData = heater.Value.ValidWaterTemperatureData();
                    if (!heaterTemperatureData.IsNullOrEmpty())
                    {
                        SetWaterTemperatureData(heater.Value, heaterTemperatureData.First(), LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag);
                    }
                }
            }
            else if (propertyName == "Unit.Content.Item[Int32].Item.Specification.Data.Cooler")
            {
                // Mirrors the heater case for the water cooler, using the cooling flow condition
                // tag.
                WaterCoolerData cooler = ReportItems.FirstOrDefault(i => i.Value.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification) as WaterCoolerData;
                if (cooler != null)
                {
                    IEnumerable<WaterTemperatureData> coolerTemperatureData = cooler.Value.ValidWaterTemperatureData();
                    if (!coolerTemperatureData.IsNullOrEmpty())
                    {
                        SetWaterTemperatureData(cooler.Value, coolerTemperatureData.First(), LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag);
                    }
                }
            }
            else if (propertyName == "Unit.Content.Item[Int32].Item.Content.Item[Int32].Item.DP.NumberOfCircuits")
            {
                // A change in circuit count may require a different condensation unit.
                EnsureCondensationUnit();
            }
            else if (propertyName == "Unit.Content.Item[Int32].Item.Content.Item[Int32].Item.DP.CoolingMedium"
               || propertyName == "Unit.Content.Item[Int32].Item.Content.Item[Int32].Item.DP.CondensationTemperature"
               || propertyName == "Unit.Content.Item[Int32].Item.Content.Item[Int32].Item.DP.EvaporationTemperature")
            {
                // Medium or temperature edits invalidate any custom computation data before a new
                // flow distribution is queued.
                ClearCustomComputationUnitData();
                EnqueDistributeFlow();
            }
            else if (propertyName == "Unit.Content.Item[Int32].Item.Content.Item[Int32].Item.DP.WaterTemperatureData")
            {
                ClearCustomComputationUnitData();
                EnqueDistributeFlow();
            }

            else if (propertyName == "Unit.Content.Item[Int32].Item.DP.UseCondensationUnitProperty")
            {
                // The returned task is not awaited, so this handler returns before invalidation
                // finishes.
                InvalidateBranches(true, true);
            }
        }

        /// <summary>
        /// Runs once branches are rebuilt and returns true when the configuration changed. The
        /// regulator and condensation checks and the warning refresh need a DataSource instance.
        /// Invalid components are replaced and datasheets downloaded whether or not a DataSource
        /// exists.
        /// </summary>
        protected bool OnBranchesRegenerated()
        {
            bool classChanged = false;

            if (DataSource.Instance != null)
            {
                // The non-short-circuit |= makes sure both Ensure calls run even when the first
                // already reports a change.
                classChanged |= EnsureUnitRegulator();
                classChanged |= EnsureCondensationUnit();

                WarningsService.RegenerateWarnings(this);
            }

            if (ReplaceInvalidComponents())
            {
                classChanged = true;
            }

            DownloadDataSheetsOfAllComponents();

            if (classChanged)
            {
                // Drops cached report items so they are rebuilt against the changed products.
                _reportItems = null;
            }

            return classChanged;
        }

        /// <summary>
        /// Produces an independent copy: branch data arrays are cloned per key, and every cache is
        /// cleared. The unit is cloned, while the warnings, description and notification state are
        /// created new.
        /// </summary>
        protected override object DoClone(object context)
        {
            UnitData res = base.DoClone(context) as UnitData;

            res.BranchesData = new Dictionary<string, BranchData[]>();
            foreach (KeyValuePair<string, BranchData[]> p in BranchesData)
            {
                // Each array is copied element by element with CloneOrDefault, so the clone never
                // shares BranchData arrays with the original.
                res.BranchesData[p.Key] = p.Value.Select(bd => LorsaRa.Common.Helper.CloneOrDefault(bd)).ToArray();
            }

            res._reportItems = null;
            res._flangeProperties = null;
            res._waterMixingValveProperties = null;
            res._unitReportItems = null;
            res._hvacReportItems = null;
            res._unit = _unit.Clone();
            res._branches = null;

            // A fresh warnings list needs the clone's own handler; the description list starts
            // empty.
            res._warnings = new NotifyChangeList<IMultiCulture<string>>(false);
            res._warnings.CollectionChanged += res.OnWarningsChanged;
            res._description = new NotifyChangeList<UnitDescription>(false);

            // Cleared so the clone does not share pending branch or flow operations with the
            // original.
            res._branchInvalidationCancellationTokenSource = null;
            res._flowDistributionCancellationTokenSource = null;

            res.NotificationsManager = new Manager();

            // ToArray takes a snapshot of the content before Set is called on each item's
            // specification with the item as owner.
            foreach (IItemQuantity<Product, double> item in res._unit.AllContent().ToArray())
            {
                LorsaRa.Products.Specifications.ISpecification itemSpec = item.Item.Specification;

                if (itemSpec != null)
                {
                    itemSpec.Set(item.Item, true);
                }
            }

            // Blocks until branch invalidation has finished, so branches exist before completion
            // and change tracking are registered.
            res.InvalidateBranches(false, false).Wait();
            res.RegisterSpecificationSetCompleted(true);

            // Registered last, so changes inside the cloned unit bubble up under the "Unit" prefix
            // that the path handlers above expect.
            res.RegisterSubChange(true, res._unit, "Unit");

            return res;
        }

        /// <summary>
        /// Queries every product whose specification is a valid regulator for the given
        /// specification. It returns null when there are none and the old regulator when no
        /// replacement is made.
        /// </summary>
        protected Product SelectNewRegulator(ISpecificationWithRegulator specification, Product oldRegulator)
        {
            LorsaRa.Products.Product newRegulator = null;
            Type oldRegulatorSpecificationType = oldRegulator.Specification.GetType();

            List<Product> regulators = DataSource.Instance.Query<LorsaRa.Products.Product>().Where
                (p => specification.IsValidRegulator(p.Specification as ISpecificationBase)).ToList();

            if (regulators.Count == 0)
                return null;

            // An item equal to the old regulator is keyed -1 instead of 0; OrderBy is stable, so
            // ties keep query order. For example, comparison results 2, 0, -1 give keys 2, -1, -1,
            // so the equal item and the smaller item come first in query order, followed by the
            // greater one.
            regulators = regulators.OrderBy(r => r.CompareTo(oldRegulator) == 0 ? -1 : r.CompareTo(oldRegulator)).ToList();

            // Remembers the revolution control type of an old DIGIREG or MINIREG regulator (0
            // otherwise) so it can be carried over.
            AlvoNor.Products.Helper.RevolutionControl digiregSettings = 0;
            if (oldRegulator.Specification is AlvoNor.Products.G9.DIGIREG.Specification digireg)
                digiregSettings = digireg.RevolutionControlType;
            else if (oldRegulator.Specification is AlvoNor.Products.G9.MINIREG.Specification minireg)
                digiregSettings = minireg.RevolutionControlType;

            // Only the top candidate is compared. When its type and Digireg subtype both match the
            // old regulator, nothing is replaced.
            bool sameSize = regulators.First().Type.CurrentOrDefault() == oldRegulator.Type.CurrentOrDefault();
            bool sameDigiregSubtype = regulators.First().DigiregUnitType() == oldRegulator.DigiregUnitType();

            if (!sameSize || !sameDigiregSubtype)
            {
                // If reconfiguring the existing MINIREG/DIGIREG setup succeeds, no new regulator
                // is created and the old one is returned.
                if (!Helper.ReconfigureMiniregDigireg(regulators, DataSource.Instance, this))
                {
                    // The list is known to be non-empty here, so this clones the top candidate.
                    newRegulator = regulators.FirstOrDefault().CloneWithContext(new CloningContext(false));

                    // The notification text is the owner's type followed by a period, or null when
                    // the owner has no type.
                    string message = ((IOwnerWritable<Product>)specification).Owner.Type.CurrentOrDefault();
                    if (message != null)
                        message += ".";
                    NotificationsManager.Notifications.Add(new ProductNotification(Resources.Message_RegulatorUpdated, message));

                    if (newRegulator != null && oldRegulator != null)
                    {
                        if (newRegulator.Specification is AlvoNor.Products.G9.DIGIREG.Specification newDigireg)
                            newDigireg.RevolutionControlType = digiregSettings;
                        else if (newRegulator.Specification is AlvoNor.Products.G9.MINIREG.Specification newMinireg)
                            newMinireg.RevolutionControlType = digiregSettings;
                    }
                }
            }

            if (newRegulator == null)
                return oldRegulator;

            return newRegulator;
        }

        /// <summary>
        /// True once branches have been assigned; cloning resets this to false on the copy.
        /// </summary>
        private bool BranchesCreated
        {
            get { return _branches != null; }
        }

        /// <summary>
        /// A unit counts as custom computation exactly when it has two contexts.
        /// </summary>
        public bool IsCustomComputation()
        {
            return Contexts.Length == 2;
        }

        /// <summary>
        /// Gives the branch ports and the HVAC unit's air ports resource names by air side and
        /// direction. The explicit casts require the branch ports to be ConnectionPort instances.
        /// </summary>
        private void FixPortNames()
        {

            Branch inletBranch = AirInletBranch;
            if (inletBranch != null)
            {
                ((ConnectionPort)inletBranch.InputPort).Name = new ResourceValue<string>("InletInputPortShortcut");
                ((ConnectionPort)inletBranch.OutputPort).Name = new ResourceValue<string>("InletOutputPortShortcut");
            }

            Branch outletBranch = AirOutletBranch;
            if (outletBranch != null)
            {
                ((ConnectionPort)outletBranch.InputPort).Name = new ResourceValue<string>("OutletInputPortShortcut");
                ((ConnectionPort)outletBranch.OutputPort).Name = new ResourceValue<string>("OutletOutputPortShortcut");
            }


            // Stops when there is no HVAC unit or it returns no port list; the branch ports above
            // are already named by then.
            IList<IConnectionPort> ports = HVACUnit?.Ports();
            if (ports == null)
                return;

            // Ports of other types are skipped. Each air port is named by side (inlet or outlet)
            // and by whether the unit treats it as an input.
            foreach (ConnectionPort p in ports.OfType<ConnectionPort>())
            {
                if (p.IsAirInletFlowPort())
                {
                    if (HVACUnit.IsInput(p))
                        p.Name = new LorsaRa.Common.Collections.ResourceValue<string>("InletInputPortShortcut");
                    else
                        p.Name = new LorsaRa.Common.Collections.ResourceValue<string>("InletOutputPortShortcut");
                }
                else if (p.IsAirOutletFlowPort())
                {
                    if (HVACUnit.IsInput(p))
                        p.Name = new LorsaRa.Common.Collections.ResourceValue<string>("OutletInputPortShortcut");
                    else
                        p.Name = new LorsaRa.Common.Collections.ResourceValue<string>("OutletOutputPortShortcut");
                }
            }
        }

        /// <summary>
        /// Narrows every branch domain to the intersection of all non-null domains: the largest
        /// lower bound and the smallest upper bound. For example, [0, 5000] and [200, 3000] both
        /// become [200, 3000]. With [0, 100] and [200, 300] both become From 200, To 100.
        /// </summary>
        private void UniteBranchDomains()
        {
            // Starting at 0 means negative lower bounds are raised: a lone domain [-10, 50]
            // becomes [0, 50].
            double maxFrom = 0;
            double minTo = double.MaxValue;

            foreach (Branch b in Branches)
            {
                Interval<double> d = b.Domain;
                if (d == null)
                    continue;

                if (d.FromValue > maxFrom)
                    maxFrom = d.FromValue;

                if (d.ToValue < minTo)
                    minTo = d.ToValue;
            }

            foreach (Branch b in Branches)
            {
                Interval<double> d = b.Domain;
                if (d == null)
                    continue;

                d.FromValue = maxFrom;
                d.ToValue = minTo;
            }

            // Runs after the domains have been narrowed.
            SetRequestedVolumeFlowToValidValue();
        }
    }
}
