/*
 * Holds the data model of an HVAC selection project: its units (Products), an ordered list of
 * calculation contexts with one current context, per-context default branch data, report settings
 * and location. CreateInitialized builds a new project with default contexts and with branch
 * defaults read from application settings. On load, the nested Activator first builds the instance
 * from the stored contexts and then fills the remaining properties; OnActivated then adds any
 * missing contexts and defaults. SetupUnitBranchData copies cloned defaults into one unit for
 * every context, and UpdateReportContent rebuilds the report item list from the enabled units.
 * Changing the current context pushes its id into every unit, and changes to the unit list
 * recompute which contexts are visible.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Data.Project;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Report;
using ProductData = AlvoNor.Core.Report.ProductData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Project
{
    public class Project : LorsaRa.Data.Project.Project, IDeserializable
    {
        /// <summary>
        /// Loads a project in two steps: CreateObject builds the instance from the stored
        /// "Contexts" value, and FillProperties then sets every other stored value on that
        /// instance.
        /// </summary>
        public class Activator : LorsaRa.Data.Project.Project.Activator
        {
            #region IItemFromXmlActivator members
            public override object CreateObject(IDeserializationData data)
            {
                // The cast throws if the stored value is missing or has another type, so
                // "Contexts" is required in the stored data.
                NotifyChangeListWithCurrent<IContext<string>> contexts = (NotifyChangeListWithCurrent<IContext<string>>)data.GetPropertyValue("Contexts");
                for (int i = 0; i < contexts.Count; i++)
                {
                    // Enableable wrappers are replaced in place by the context they wrap, so the
                    // project works only with plain contexts after loading.
                    if (contexts[i] is EnableableContext<string>)
                    {
                        contexts[i] = (contexts[i] as EnableableContext<string>).Context;
                    }
                }

                // Only indices 0 to 2 are accepted, which are the three contexts that
                // VisibleContexts normally shows; a stored index of 5 or -1 becomes 0.
                if (contexts.CurrentIndex < 0 || contexts.CurrentIndex > 2)
                {
                    contexts.CurrentIndex = 0;
                }
                return new Project(contexts);
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // The base class fills the inherited project properties before the values specific
                // to this class are read.
                base.FillProperties(data, item);
                Project project = item as Project;
                project.ReportSettings = (ReportSettingsData)data.GetPropertyValue("ReportSettings");
                // "Products" is optional here; when it is absent the list created by the
                // constructor stays empty.
                IEnumerable<UnitData> units = data.GetPropertyValue("Products", null) as IEnumerable<UnitData>;
                if (units != null)
                {
                    project.Products.Add(units);
                }

                // Branch defaults may be stored keyed either by context objects or by context id
                // strings, and both forms end up keyed by id; a key whose Id is the winter context
                // id becomes that id string.
                object obj = data.GetPropertyValue("DefaultBranchesData");
                if (obj is IDictionary<IContext<string>, IEnumerable<UnitData.BranchData>>)
                {
                    Dictionary<string, IEnumerable<UnitData.BranchData>> tmp = new Dictionary<string, IEnumerable<UnitData.BranchData>>();
                    foreach (KeyValuePair<IContext<string>, IEnumerable<UnitData.BranchData>> keyValuePair in obj as IDictionary<IContext<string>, IEnumerable<UnitData.BranchData>>)
                    {
                        // If two context objects share an id, the later entry overwrites the
                        // earlier one.
                        tmp[keyValuePair.Key.Id] = keyValuePair.Value;
                    }
                    project.DefaultBranchesData.Add(tmp);
                }
                else if (obj is IDictionary<string, IEnumerable<UnitData.BranchData>>)
                {
                    project.DefaultBranchesData.Add(obj as IDictionary<string, IEnumerable<UnitData.BranchData>>);
                }
                // Writing the field directly skips SetValue, so loading the location raises no
                // property change.
                project._location = data.GetPropertyValue<AreaWeatherData>("Location");
            }
            #endregion
        }

        /// <summary>
        /// Default branch data per context id, which SetupUnitBranchData clones into units; the
        /// Default*InputMaterial lookups throw when a context id has no entry here.
        /// </summary>
        private Dictionary<string, IEnumerable<UnitData.BranchData>> _defaultBranchesData = new Dictionary<string, IEnumerable<UnitData.BranchData>>();

        private NotifyChangeList<UnitData> _products;
        private NotifyChangeListWithCurrent<IContext<string>> _contexts;
        private ReportSettingsData _reportSettings;
        private AreaWeatherData _location;

        /// <summary>
        /// Property descriptor for Location, which is exposed through AvailableProperties.
        /// </summary>
        public static readonly IProperty LocationProperty =
            LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Project>("Location", true, false, null);

        #region constructors
        /// <summary>
        /// The property stays assignable while its current value is marked read-only; its display
        /// name and group are taken from resources.
        /// </summary>
        static Project()
        {
            Metadata.IsReadOnlyValueAccess[LocationProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[LocationProperty.Metadata] = true;
            Metadata.IsReadOnly[LocationProperty.Metadata] = false;
            Metadata.Name[LocationProperty.Metadata] = Properties.Resources.AreaWeatherData;
            Metadata.Group[LocationProperty.Metadata] = Properties.Resources.Project_EnvironmentProperties;
        }

        /// <summary>
        /// The contexts list is required and is kept as given, not copied. Products starts as an
        /// empty list, and OnProductsChanged is attached only to that list, not to a list assigned
        /// later through the Products setter.
        /// </summary>
        public Project(NotifyChangeListWithCurrent<IContext<string>> contexts)
        {
            ValidationHelper.ValidateNonNullArgument(contexts, "contexts");

            Products = new NotifyChangeList<UnitData>();
            Contexts = contexts;
            this.Products.CollectionChanged += OnProductsChanged;
        }
        #endregion

        #region public properties
        public ReportSettingsData ReportSettings
        {
            get { return _reportSettings; }
            // The change flag is based on reference identity, so assigning a different but equal
            // object still counts as a change.
            set { SetValue("ReportSettings", !(ReferenceEquals(value, _reportSettings)), value, ref _reportSettings, true); }
        }

        public NotifyChangeListWithCurrent<IContext<string>> Contexts
        {
            get { return _contexts; }
            private set { SetValue("Contexts", !(ReferenceEquals(value, _contexts)), value, ref _contexts, true); }
        }

        /// <summary>
        /// When at least one unit exists and every unit reports HVACUnitIsInletUnit as true, only
        /// the winter context is offered; otherwise the first three contexts are offered. The Count
        /// check is needed because All returns true for an empty list; a null HVACUnitIsInletUnit
        /// counts as not an inlet unit.
        /// </summary>
        public IContext<string>[] VisibleContexts
        {
            get
            {
                if (Products.Count > 0)
                {
                    if (Products.All((u) => u.HVACUnitIsInletUnit == true))
                    {
                        return _contexts.Where((c) => c.Id == AlvoNor.Core.Contexts.WinterContextId).ToArray();
                    }
                }

                return _contexts.Take(3).ToArray();
            }
        }

        public NotifyChangeList<UnitData> Products
        {
            get { return _products; }
            set { SetValue("Products", !(ReferenceEquals(value, _products)), value, ref _products, true); }
        }

        public IEnumerable<UnitData> NonEmptyUnits
        {
            // Evaluated lazily, so each enumeration filters the current product list again.
            get { return _products.Where(u => !u.IsEmpty); }
        }

        /// <summary>
        /// Adds Location and the offer number to the properties the base project exposes.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                return base.AvailableProperties.Concat(new IProperty[]
                {
                    LocationProperty,
                    Helper.OfferNumberProperty.Property
                });
            }
        }

        /// <summary>
        /// Returns the live dictionary, so callers change the project's defaults directly.
        /// </summary>
        public Dictionary<string, IEnumerable<UnitData.BranchData>> DefaultBranchesData {get { return _defaultBranchesData; }}

        public AreaWeatherData Location
        {
            get { return _location; }
            set { SetValue("Location", !(ReferenceEquals(_location, value)), value, ref _location, true); }
        }

        /// <summary>
        /// Stays null until UpdateReportContent runs, and is replaced as a whole on each call.
        /// </summary>
        public DataItem[] ReportContent { get; private set; }
        
        /// <summary>
        /// Returns null when the table of contents is disabled or when no non-empty unit has an
        /// HVAC unit. Otherwise the title page is listed before the table of contents only if the
        /// title page is enabled and there are at most 4 non-empty units; with 5 units only the
        /// table of contents item is returned. ReportSettings must be set before this is read.
        /// </summary>
        public DataItem[] TableOfContentItems
        {
            get
            {
                Report.Item tableOfContentItem = ReportSettings.TableOfContentItem;
                if (!tableOfContentItem.IsEnabled)
                {
                    return null;
                }

                if (NonEmptyUnits.IsEmpty())
                {
                    return null;
                }

                // There are no HVAC units, so the content is empty
                if (!NonEmptyUnits.Any(us => us.HVACUnit != null)) {
                    return null;
                }

                Report.Item titlePageItem = ReportSettings.TitlePageItem;
                if (!titlePageItem.IsEnabled || NonEmptyUnits.Count() > 4)
                {
                    return new[] {new DataItem("TableOfContentAtTheEndId", tableOfContentItem.Name, this) };
                }

                return new[] { new DataItem(titlePageItem.Id, titlePageItem.Name, this), new DataItem("TableOfContentAtTheEndId", tableOfContentItem.Name, this)};
            }
        }
        #endregion

        /// <summary>
        /// Each lookup returns the InputFlow object stored in the defaults itself, so callers clone
        /// it before changing it. The lookup throws when the context id is missing or when no
        /// branch has the tag; the inlet, outlet and heater lookups take the first match.
        /// </summary>
        public DynamicProperties DefaultInletInputMaterial(string context)
        {
            return _defaultBranchesData[context].First(bd => bd.FlowConnectionTag.Equals(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)).InputFlow;
        }

        public DynamicProperties DefaultOutletInputMaterial(string context)
        {
            return _defaultBranchesData[context].First(bd => bd.FlowConnectionTag.Equals(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag)).InputFlow;
        }

        public DynamicProperties DefaultWaterHeaterInputMaterial(string context)
        {
            return _defaultBranchesData[context].First(bd => bd.FlowConnectionTag.Equals(LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag)).InputFlow;
        }

        public DynamicProperties DefaultWaterCoolerInputMaterial(string context)
        {
            // Cooling water and direct evaporation take the last branch with the tag, not the
            // first.
            return _defaultBranchesData[context].Last(bd => bd.FlowConnectionTag.Equals(LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag)).InputFlow;
        }

        public DynamicProperties DefaulDirectEvaporationInputMaterial(string context)
        {
            return _defaultBranchesData[context].Last(bd => bd.FlowConnectionTag.Equals(LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag)).InputFlow;
        }

        #region ISerializable members
        /// <summary>
        /// Values are written under the names that the Activator reads back, with products stored
        /// by value and the contexts and branch defaults stored by reference.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddDictionary(_defaultBranchesData, "DefaultBranchesData", false, SerializationType.Reference, SerializationType.Reference);
            data.AddArray(_products, "Products", true, SerializationType.Value);
            data.AddArray(_contexts, "Contexts", false, SerializationType.Reference);
            data.AddReferenceType(_reportSettings, "ReportSettings");
            data.AddReferenceType(Location, "Location");
        }

        /// <summary>
        /// A project created by CreateInitialized has six default branch entries, so a loaded
        /// project with fewer entries gets the missing contexts and defaults added.
        /// </summary>
        public void OnActivated(IReader reader)
        {
            if (DefaultBranchesData.Count < 6)
            {
                AddMissingContexts(this);
            }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Rebuilds ReportSettings.UnitItems and ReportContent from the non-empty units. For
        /// example, with two HVAC units and the enabled items TitlePage, TableOfContent, X and
        /// SummaryInformationOfWholeProject in that order, the result is TitlePage, TableOfContent,
        /// X for the first unit, X for the second unit, and the summary last.
        /// </summary>
        public void UpdateReportContent()
        {
            List<DataItem> reportContent = new List<DataItem>();
            bool isTile = false, isTableOfContents = false;
            DataItem summaryInformationOfWholeProject = null;
            // The snapshot is taken before Clear so that the enabled flag of units already listed
            // can be kept.
            UnitItem[] tempUnitItems = ReportSettings.UnitItems.ToArray();
            ReportSettings.UnitItems.Clear();
            foreach (UnitData unit in NonEmptyUnits)
            {
                UnitItem tempReportItem = tempUnitItems.FirstOrDefault(i => i.Unit == unit);
                // Units already in the list keep their enabled flag, new units start enabled, and
                // units that are no longer non-empty drop out.
                if (tempReportItem != null)
                {
                    ReportSettings.UnitItems.Add(new UnitItem(unit, tempReportItem.IsEnabled));
                }
                else
                {
                    ReportSettings.UnitItems.Add(new UnitItem(unit, true));
                }
            }

            foreach (var unit in from ui in ReportSettings.UnitItems where ui.IsEnabled select ui.Unit)
            {
                IEnumerable<ProductData.BaseItem> items = unit.UnitReportItems;
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        item.InvalidateReportProperties();
                    }
                }

                // When the CondensationUnit report item exists and is disabled, the cooling medium
                // row is removed from every direct evaporator entry of the unit.
                Report.Item cond = ReportSettings.Items.FirstOrDefault(i => i.Id == "CondensationUnit");
                if (cond != null && !cond.IsEnabled && items != null)
                {
                    foreach (ProductData.DirectEvaporatorData dir in unit.UnitReportItems.OfType<ProductData.DirectEvaporatorData>())
                    {
                        dir.ReportProperties.Remove(i => i.Path == "Value.CoolingMedium");
                    }
                }

                if (unit.HVACUnit != null)
                {
                    foreach (var item in ReportSettings.Items.Where(i => i.IsEnabled))
                    {
                        // Title page and table of contents are added once, when the first HVAC
                        // unit is processed, and are not repeated for later units.
                        if (item.Id == "TitlePage")
                        {
                            if (!isTile)
                            {
                                isTile = true;
                                reportContent.Add(new DataItem(item.Id, item.Name, this));
                            }
                        }
                        else if (item.Id == "TableOfContent")
                        {
                            if (!isTableOfContents)
                            {
                                isTableOfContents = true;
                                reportContent.Add(new DataItem(item.Id, item.Name, this));
                            }
                        }
                        else if (item.Id == "SummaryInformationOfWholeProject")
                        {
                            // The project summary is created once and added only after all units,
                            // so it ends the report.
                            if (summaryInformationOfWholeProject == null)
                            {
                                summaryInformationOfWholeProject = new DataItem(item.Id, item.Name, this);
                            }
                        }
                        else
                        {
                            // Every other enabled item is added once for each unit.
                            reportContent.Add(new DataItem(item.Id, item.Name, this, unit));
                        }
                    }
                }
                else
                {
                    // Units without an HVAC unit get a single compact template entry titled with
                    // the unit's text instead of the configured items.
                    reportContent.Add(new DataItem("CompactUnitTemplate", unit.Text, this, unit));
                }
            }
            // The summary is added only when at least one HVAC unit was processed with the summary
            // item enabled.
            reportContent.AddNotNull(summaryInformationOfWholeProject);
            ReportContent = reportContent.ToArray();
        }
        /// <summary>
        /// For each context, builds the five branches in the order inlet, outlet, heater, cooler
        /// and direct evaporation from cloned defaults, then applies the requested flows and
        /// pressure losses and replaces the unit's branch array for that context id. The lookups
        /// throw if any context lacks default data.
        /// </summary>
        public void SetupUnitBranchData(UnitData unitData, double inletVolumeFlow, double inletExternalPressureLoss, double requestedWinterTemperature, double requestedSummerTemperature, double outletVolumeFlow, double outletExternalPressureLoss)
        {
            ValidationHelper.ValidateNonNullArgument(unitData, "unitData");
            // Defaut BranchesData
            foreach (var context in Contexts)
            {
                // we have to clone to use default data in few units and to have project stable
                DynamicProperties inletMaterial = DefaultInletInputMaterial(context.Id).CloneOrDefault();
                DynamicProperties outletMaterial = DefaultOutletInputMaterial(context.Id).CloneOrDefault();
                DynamicProperties heaterMaterial = DefaultWaterHeaterInputMaterial(context.Id).CloneOrDefault();
                DynamicProperties coolerMaterial = DefaultWaterCoolerInputMaterial(context.Id).CloneOrDefault();
                DynamicProperties directEvMaterial = DefaulDirectEvaporationInputMaterial(context.Id).CloneOrDefault();

                UnitData.BranchData inletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, inletMaterial);
                UnitData.BranchData outletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag, outletMaterial);
                UnitData.BranchData heaterBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag, heaterMaterial);
                UnitData.BranchData coolerBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag, coolerMaterial);
                UnitData.BranchData directEvBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag, directEvMaterial);

                inletBranchData.RequestedVolumeFlow = inletVolumeFlow;
                inletBranchData.ExternPressureLoss = inletExternalPressureLoss;
                // The test is a substring match, so the combined winter and summer context also
                // takes the winter temperature.
                if (context.Id.Contains("Winter"))
                {
                    inletBranchData.RequestedOutputTemperature = requestedWinterTemperature;
                }
                else
                {
                    inletBranchData.RequestedOutputTemperature = requestedSummerTemperature;
                }
                outletBranchData.RequestedVolumeFlow = outletVolumeFlow;
                outletBranchData.ExternPressureLoss = outletExternalPressureLoss;


                // for heater branchdata
                heaterBranchData.RequestedVolumeFlow = 0;
                // Heater flow and pressure loss are reset to 0, while the cooler and direct
                // evaporation branches keep their values as built.
                heaterBranchData.ExternPressureLoss = 0;


                // Assign to unit
                unitData.BranchesData[context.Id] = new[] { inletBranchData, outletBranchData, heaterBranchData, coolerBranchData, directEvBranchData };
            }

            // Flow distribution is queued only when the unit reports that its branches are already
            // generated.
            if (unitData.AreBranchesGenerated())
            {
                unitData.EnqueDistributeFlow();
            }
        }

        /// <summary>
        /// Creates a new instance and initializes it with given product.
        /// </summary>
        /// <param name="product">Base product</param>
        /// <param name="unitName">Unit name</param>
        /// <returns>New instance.</returns>
        public UnitData CreateUnitData(Product product, string unitName)
        {
            // The given product becomes the single connection of a new universal compound
            // specification, which is wrapped in a new product named unitName with an empty
            // description and memo.
            UniversalCompoundSpecification universalSpec = new LorsaRa.Products.HVAC.Units.Universal.Specification();
            universalSpec.Data = new UniversalCompoundSpecificationData();
            universalSpec.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(product));

            // to Data
            Product p = new Product();

            p.Name = new MultiCulture<string>(unitName);
            p.Description = new MultiCulture<string>();
            p.Specification = universalSpec;
            p.SetValueFast(LorsaRa.Products.Helper.MemoProperty, new MultiCulture<string>());

            // The null-conditional read does not make product optional, because
            // product.Specification is read again below without a check.
            ISpecificationWithRegulator regulatorSpec = product?.Specification as ISpecificationWithRegulator;
            if (regulatorSpec != null)
            {
                regulatorSpec.Regulator = Helper.SelectRegulator(regulatorSpec);
            }

            // The unit starts in the current context, except units with a heater specification,
            // which start in the winter context.
            string defaultContext = Contexts.Current.Id;

            if (product.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
            {
                defaultContext = AlvoNor.Core.Contexts.WinterContextId;
            }

            // The unit receives a copy of the context list as an array, not the live list.
            return new UnitData(p, Contexts.ToArray(), defaultContext);
        }

        /// <summary>
        /// Builds a new project with the default contexts, the first context current, today's date,
        /// empty supplier and customer records, default branch data for all six context ids, and
        /// empty report settings.
        /// </summary>
        public static Project CreateInitialized()
        {
            var newProject = new Project(new NotifyChangeListWithCurrent<IContext<string>>(AlvoNor.Core.Contexts.CreateContexts(), true)
                                             {CurrentIndex = 0});

            newProject.Date = DateTime.Today;
            newProject.Supplier = new Company()
                                      {
                                          Address = new LorsaRa.Data.Address(),
                                          Email = new Email(),
                                          PhoneNumber = new PhoneNumber(),
                                          WebSite = new WebSite(),
                                          ContactPerson = new Person()
                                      };
            newProject.Customer = new Company()
                                      {
                                          Address = new LorsaRa.Data.Address(),
                                          Email = new Email(),
                                          PhoneNumber = new PhoneNumber(),
                                          WebSite = new WebSite(),
                                          ContactPerson = new Person()
                                      };

            string key = AlvoNor.Core.Contexts.WinterSummerContextId;
            UnitData.BranchData[] defaultBranchesData = InitWinterSummerBranchData();
            newProject.DefaultBranchesData[key] = defaultBranchesData;

            key = AlvoNor.Core.Contexts.WinterContextId;
            // ToArray gives each winter key its own array, but the arrays hold the same BranchData
            // objects, so a change to one entry's data shows under all four winter keys.
            newProject.DefaultBranchesData[key] = defaultBranchesData.ToArray();
            key = AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId;
            newProject.DefaultBranchesData[key] = defaultBranchesData.ToArray();
            key = AlvoNor.Core.Contexts.WinterWithoutRecuperationAndDirectEvaporationId;
            newProject.DefaultBranchesData[key] = defaultBranchesData.ToArray();

            defaultBranchesData = InitSummerBranchData();
            key = AlvoNor.Core.Contexts.SummerContextId;
            // Both summer keys are given the same array instance.
            newProject.DefaultBranchesData[key] = defaultBranchesData;

            key = AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId;
            newProject.DefaultBranchesData[key] = defaultBranchesData;

            // ReportSettings must be set, because TableOfContentItems and UpdateReportContent read
            // it without a null check.
            newProject.ReportSettings = new ReportSettingsData();

            return newProject;
        }

        /// <summary>
        /// Appends any default context whose id is missing, then moves the combined winter and
        /// summer context to index 0, winter to 1 and summer to 2, which are the three contexts
        /// VisibleContexts shows. For example, Summer, Winter, WinterSummer becomes WinterSummer,
        /// Summer, Winter after the first move and WinterSummer, Winter, Summer after the second,
        /// with no third move needed.
        /// </summary>
        public static void AddMissingContexts(Project project)
        {
            IContext<string>[] contexts = AlvoNor.Core.Contexts.CreateContexts();
            foreach (IContext<string> context in contexts)
            {
                if (!project.Contexts.Any(c => c.Id == context.Id))
                {
                    project.Contexts.Add(context);
                }
            }

            // All three ids exist at this point because the loop above added any that were
            // missing.
            int index = project.Contexts.IndexOf(c => c.Id == AlvoNor.Core.Contexts.WinterSummerContextId);
            if (index != 0)
            {
                project.Contexts.Move(index, 0);
            }

            index = project.Contexts.IndexOf(c => c.Id == AlvoNor.Core.Contexts.WinterContextId);
            if (index != 1)
            {
                project.Contexts.Move(index, 1);
            }

            index = project.Contexts.IndexOf(c => c.Id == AlvoNor.Core.Contexts.SummerContextId);
            if (index != 2)
            {
                project.Contexts.Move(index, 2);
            }

            // The winter and summer defaults must exist, since the indexer throws otherwise;
            // missing keys are filled with array copies of them.
            IEnumerable<UnitData.BranchData> storedWinter = project.DefaultBranchesData[AlvoNor.Core.Contexts.WinterContextId];
            IEnumerable<UnitData.BranchData> storedSummer = project.DefaultBranchesData[AlvoNor.Core.Contexts.SummerContextId];
            if (!project.DefaultBranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterSummerContextId))
            {
                project.DefaultBranchesData[AlvoNor.Core.Contexts.WinterSummerContextId] = storedWinter.ToArray();
            }

            if (!project.DefaultBranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId))
            {
                project.DefaultBranchesData[AlvoNor.Core.Contexts.WinterWithoutRecuperationContextId] = storedWinter.ToArray();
            }

            if (!project.DefaultBranchesData.ContainsKey(AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId))
            {
                project.DefaultBranchesData[AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId] = storedSummer.ToArray();
            }

            if (!project.DefaultBranchesData.ContainsKey(AlvoNor.Core.Contexts.WinterWithoutRecuperationAndDirectEvaporationId))
            {
                project.DefaultBranchesData[AlvoNor.Core.Contexts.WinterWithoutRecuperationAndDirectEvaporationId] = storedWinter.ToArray();
            }

            // Every call ends with the combined winter and summer context selected as current.
            project.Contexts.CurrentIndex = project.Contexts.IndexOf(c => c.Id == AlvoNor.Core.Contexts.WinterSummerContextId);
        }
        #endregion


        #region overrides
        /// <summary>
        /// The base handler runs first; this override then reacts to a change of the current
        /// context and to the replacement of an item in the product list.
        /// </summary>
        protected override void DoOnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);
            string name = e.PropertyName;

            if (name == "Contexts.Current")
            {
                EnableableContext<string> enableable = Contexts.Current as EnableableContext<string>;
                if (enableable != null)
                {
                    // Change notifications are suppressed so that enabling the context raises no
                    // further change while this one is being handled.
                    using (enableable.SuppressChangeNotifications())
                    {
                        enableable.IsEnabled = true;
                    }
                }

                // Every unit follows the project's current context.
                foreach (UnitData unit in Products)
                {
                    unit.CurrentContext = Contexts.Current.Id;
                }
            }
            else if (name == "Products.Item[Int32]")
            {
                // When a unit in the product list is replaced, the contexts of the replaced unit's
                // product specification are set to null.
                IndexedItemsChangedEventArgs<int> iice = e.SubArguments() as IndexedItemsChangedEventArgs<int>;
                if (iice != null && iice.OldValue is UnitData)
                {
                    Product prod = (iice.OldValue as UnitData).Unit;
                    if (prod.Specification is LorsaRa.Products.Specifications.Specification)
                    {
                        (prod.Specification as ContextualSpecification).Contexts = null;
                    }
                }
            }
        }
        /// <summary>
        /// Raises an IsDirty change with no old or new value for code in the same assembly.
        /// </summary>
        internal void FirePropertyChanged()
        {
            OnPropertyChanged("IsDirty", null, null);
        }
        #endregion
        #region private
        /// <summary>
        /// When only one context is visible, as when every unit is an inlet unit, it is made the
        /// current context before listeners are told that VisibleContexts changed.
        /// </summary>
        private void OnProductsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IContext<string>[] visibleContext = VisibleContexts;
            if (visibleContext.Length == 1)
            {
                Contexts.Current = visibleContext[0];
            }

            OnPropertyChanged("VisibleContexts", null, null);
        }

        /// <summary>
        /// Returns summer defaults in the same five-branch order that SetupUnitBranchData builds.
        /// Inlet temperature, requested temperature and volume flow come from application settings;
        /// inlet and outlet air use 50 percent relative humidity, and outlet air is set to the
        /// requested summer temperature.
        /// </summary>
        private static UnitData.BranchData[] InitSummerBranchData()
        {
            DynamicProperties inletMaterial = new DynamicProperties();
            inletMaterial.SetStaticPressureFast(0);
            inletMaterial.SetTemperatureFast(ApplicationSettings.Instance.GetValue<double>(Helper.SummerInletInputTemperatureProperty));
            inletMaterial.SetRelativeHumidityFast(50);

            UnitData.BranchData inletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, inletMaterial);
            inletBranchData.RequestedOutputTemperature = ApplicationSettings.Instance.GetValue<double>(Helper.SummerRequestedTemperatureProperty);
            inletBranchData.RequestedVolumeFlow = ApplicationSettings.Instance.GetValue<double>(Helper.RequestedVolumeFlowProperty);

            DynamicProperties outletMaterial = new DynamicProperties();
            outletMaterial.SetStaticPressureFast(0);
            outletMaterial.SetTemperatureFast(ApplicationSettings.Instance.GetValue<double>(Helper.SummerRequestedTemperatureProperty));
            outletMaterial.SetRelativeHumidityFast(50);

            UnitData.BranchData outletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag, outletMaterial);
            outletBranchData.RequestedVolumeFlow = ApplicationSettings.Instance.GetValue<double>(Helper.RequestedVolumeFlowProperty);

            DynamicProperties heaterInletMaterial = new DynamicProperties();
            heaterInletMaterial.SetStaticPressureFast(0);
            // Water temperatures are given as offsets from ZeroCelsius: 80 degrees above it for
            // the heater, 4 for the cooler and 50 for direct evaporation, all at zero static
            // pressure.
            heaterInletMaterial.SetTemperatureFast(80 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData heaterBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag, heaterInletMaterial);

            DynamicProperties coolerInletMaterial = new DynamicProperties();
            coolerInletMaterial.SetStaticPressureFast(0);
            coolerInletMaterial.SetTemperatureFast(4 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData coolerBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag, coolerInletMaterial);

            DynamicProperties directEvInletMaterial = new DynamicProperties();
            directEvInletMaterial.SetStaticPressureFast(0);
            directEvInletMaterial.SetTemperatureFast(50 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData directEvBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag, directEvInletMaterial);

            return new[] { inletBranchData, outletBranchData, heaterBranchData, coolerBranchData, directEvBranchData };
        }

        /// <summary>
        /// Same layout as InitSummerBranchData, but the inlet takes its temperature and relative
        /// humidity from the winter settings and the outlet takes the requested winter temperature;
        /// the heater, cooler and direct evaporation values are the same.
        /// </summary>
        private static UnitData.BranchData[] InitWinterSummerBranchData()
        {
            DynamicProperties inletMaterial = new DynamicProperties();
            inletMaterial.SetStaticPressureFast(0);
            inletMaterial.SetTemperatureFast(ApplicationSettings.Instance.GetValue<double>(Helper.WinterInletInputTemperatureProperty));
            inletMaterial.SetRelativeHumidityFast(ApplicationSettings.Instance.GetValue<double>(Helper.WinterInletInputRelativeHumidityProperty));

            UnitData.BranchData inletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag, inletMaterial);
            inletBranchData.RequestedOutputTemperature = ApplicationSettings.Instance.GetValue<double>(Helper.WinterRequestedTemperatureProperty);
            inletBranchData.RequestedVolumeFlow = ApplicationSettings.Instance.GetValue<double>(Helper.RequestedVolumeFlowProperty);

            DynamicProperties outletMaterial = new DynamicProperties();
            outletMaterial.SetStaticPressureFast(0);
            outletMaterial.SetTemperatureFast(ApplicationSettings.Instance.GetValue<double>(Helper.WinterRequestedTemperatureProperty));
            outletMaterial.SetRelativeHumidityFast(50);

            UnitData.BranchData outletBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag, outletMaterial);
            outletBranchData.RequestedVolumeFlow = ApplicationSettings.Instance.GetValue<double>(Helper.RequestedVolumeFlowProperty);

            DynamicProperties heaterInletMaterial = new DynamicProperties();
            heaterInletMaterial.SetStaticPressureFast(0);
            heaterInletMaterial.SetTemperatureFast(80 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData heaterBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag, heaterInletMaterial);

            DynamicProperties coolerInletMaterial = new DynamicProperties();
            coolerInletMaterial.SetStaticPressureFast(0);
            coolerInletMaterial.SetTemperatureFast(4 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData coolerBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag, coolerInletMaterial);

            DynamicProperties directEvInletMaterial = new DynamicProperties();
            directEvInletMaterial.SetStaticPressureFast(0);
            directEvInletMaterial.SetTemperatureFast(50 + LorsaRa.Physics.Flows.Helper.ZeroCelsius);

            UnitData.BranchData directEvBranchData = new UnitData.BranchData(LorsaRa.Physics.Flows.Helper.DirectEvaporationConditionTag, directEvInletMaterial);

            return new[] { inletBranchData, outletBranchData, heaterBranchData, coolerBranchData, directEvBranchData };
        }

        #endregion
    }
}
