/*
 * Extends the library's report settings with a logo flag, a custom computation flag, a list of
 * report section toggles and a list of per-unit toggles. The section list always ends up as the
 * same ordered set of Item entries built by FillItems, both for new settings and after loading.
 * Stored enabled states are kept, and any missing ids get their defaults. Changes inside both
 * lists are forwarded as change notifications through RegisterSubChange, and the nested Activator
 * restores everything from XML.
 */
using System.Linq;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Common.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using PageOrientation = LorsaRa.Common.Reports.PageOrientation;

namespace AlvoNor.Core.Report;

using System;

public class ReportSettingsData : LorsaRa.Common.Reports.ReportSettingsData
{
    private bool _showAlvoNorLogo;
    private bool _printCustomComputation;

    /// <summary>
    /// Static property definitions created in the static constructor and appended to
    /// AvailableProperties.
    /// </summary>
    public static readonly IProperty ShowAlvoNorLogoProperty;
    public static readonly IProperty PrintCustomComputationProperty;

    /// <summary>
    /// Ids of report sections. These strings are saved with each Item and matched against Item.Id
    /// on load, so changing one makes that section fall back to its default.
    /// </summary>
    public const string TitlePageId = "TitlePage";
    public const string TableOfContentId = "TableOfContent";
    public const string UnitTechnicalDataId = "UnitTechnicalData";
    public const string ComponentPropertiesId = "ComponentProperties";
    public const string MARPropertiesId = "MAR_Text";
    public const string ValveSchemesId = "ValveSchemes";
    public const string AcousticDataId = "AcousticData";
    public const string HxDiagramId = "Report_ShowHxDiagram";
    public const string DrawingsId = "Report_ShowDimensions";
    public const string IsoViewId = "Report_ShowIsoView";
    public const string SchemaId = "Report_ShowSchema";
    public const string RegulatorSchemaId = "Report_RegulatorDiagram";
    public const string CondensationUnitId = "CondensationUnit";
    public const string ErpTableId = "Report_ERPTable";
    public const string SummaryInformationId = "SummaryInformation";
    public const string OptionalUnitDesignId = "OptionalUnitDesign";
    public const string CompactUnitTemplateId = "CompactUnitTemplate";
    public const string SummaryInformationOfWholeProjectId = "SummaryInformationOfWholeProject";
    public const string TableOfContentAtTheEndId = "TableOfContentAtTheEndId";

    static ReportSettingsData()
    {
        // The logo property gets a resource name and explicit read-only metadata; the custom
        // computation property only gets its display name.
        var logoProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(ShowAlvoNorLogo), true, false);
        ShowAlvoNorLogoProperty = logoProperty;
        LorsaRa.Common.Metadata.Name[ShowAlvoNorLogoProperty.Metadata] = Resources.Report_ShowLogo;
        LorsaRa.Common.Metadata.IsReadOnly[ShowAlvoNorLogoProperty.Metadata] = false;
        LorsaRa.Common.Metadata.IsReadOnlyValue[ShowAlvoNorLogoProperty.Metadata] = true;
        LorsaRa.Common.Metadata.IsReadOnlyValueAccess[ShowAlvoNorLogoProperty.Metadata] = false;
        PrintCustomComputationProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<ReportSettingsData>(nameof(PrintCustomComputation), true, false, new ResourceValue<string>("CustomComputation"));
    }
    
    /// <summary>
    /// New settings start in landscape with both flags on. The hx diagram section is the only one
    /// of the seventeen sections created disabled.
    /// </summary>
    public ReportSettingsData()
    {
        _showAlvoNorLogo = true;
        _printCustomComputation = true;
        PageSize = PageSize.Default;
        PageMargin = Margin.Default.Multiple(0.5);
        PageOrientation = PageOrientation.Landscape;
        UnitItems = new();
        Items = new();
        // Items is empty here, so FillItems skips the lookup and just adds the defaults.
        FillItems(Items, true, true, true, true, true, false, true, true, true, true, true, true, true, true, true, true, true);
        // Registered after the lists exist. The Activator repeats this because loading replaces
        // both list instances.
        RegisterSubChange(true, Items, nameof(Items));
        RegisterSubChange(true, UnitItems, nameof(UnitItems));
    }

    /// <summary>
    /// Filters the page orientation property out of the inherited list, so it isn't offered here,
    /// then appends the two flags of this class.
    /// </summary>
    public override IEnumerable<IProperty> AvailableProperties
    {
        get
        {
            foreach (var property in base.AvailableProperties)
            {
                if (property != PageOrientationProperty)
                {
                    yield return property;
                }
            }
            yield return ShowAlvoNorLogoProperty;
            yield return PrintCustomComputationProperty;
        }
    }

    public bool ShowAlvoNorLogo
    {
        get { return _showAlvoNorLogo; }
        set
        {
            SetValue(nameof(ShowAlvoNorLogo), value != _showAlvoNorLogo, value, ref _showAlvoNorLogo, false);
        }
    }
    
    public bool PrintCustomComputation
    {
        get { return _printCustomComputation; }
        set
        {
            SetValue(nameof(PrintCustomComputation), _printCustomComputation != value, value, ref _printCustomComputation, true);
        }
    }

    public NotifyChangeList<Item> Items { get; private set; }

    public NotifyChangeList<UnitItem> UnitItems { get; private set; }

    /// <summary>
    /// Returns false both when no table-of-contents item exists and when that item is disabled.
    /// </summary>
    public bool TableOfContentItemIsEnabled
    {
        get
        {
            var item = TableOfContentItem;
            return item != null && item.IsEnabled;
        }
    }

    /// <summary>
    /// FirstOrDefault returns null if the id is absent and the first match if the id occurs twice.
    /// </summary>
    public Item TableOfContentItem => Items.FirstOrDefault(i => i.Id == TableOfContentId);

    public Item TitlePageItem => Items.FirstOrDefault(i => i.Id == TitlePageId);

    /// <summary>
    /// Writes the base data first, then the two flags and both lists as elements; the Activator
    /// reads them back under the same names.
    /// </summary>
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);
        data.AddValueType(PrintCustomComputation, nameof(PrintCustomComputation));
        data.AddValueType(ShowAlvoNorLogo, nameof(ShowAlvoNorLogo));
        data.AddArray(Items, nameof(Items), false, SerializationType.Element);
        data.AddArray(UnitItems, nameof(UnitItems), false, SerializationType.Element);
    }

    /// <summary>
    /// Rebuilds items as exactly seventeen entries in a fixed order, one per flag parameter. When
    /// the list already has entries, each flag is first overwritten by the IsEnabled of the first
    /// item with the matching id, so loaded states win over the defaults passed in, and ids outside
    /// this set are dropped by Clear. Example: a loaded list holding only an enabled HxDiagram item
    /// and an unknown id becomes seventeen items, with HxDiagram enabled, the rest at the given
    /// defaults and the unknown id gone.
    /// </summary>
    public static void FillItems(NotifyChangeList<Item> items, bool titlePage, bool tableOfContent, bool basicProperties, bool componentProperties, bool noiseGraphs, bool hxDiagram, bool schema, bool marProperties, bool valveSchemes, bool regulatorSchema, bool condensationUnit, bool drawings, bool isoView, bool erpTable, bool summaryInformation, bool optionalUnitDesign, bool summaryInformationOfWholeProject)
    {
        if (items.Count > 0)
        {
            CheckItem(items, TitlePageId, ref titlePage);
            CheckItem(items, TableOfContentId, ref tableOfContent);
            CheckItem(items, UnitTechnicalDataId, ref basicProperties);
            CheckItem(items, ComponentPropertiesId, ref componentProperties);
            CheckItem(items, AcousticDataId, ref noiseGraphs);
            CheckItem(items, HxDiagramId, ref hxDiagram);
            CheckItem(items, SchemaId, ref schema);
            CheckItem(items, MARPropertiesId, ref marProperties);
            CheckItem(items, ValveSchemesId, ref valveSchemes);
            CheckItem(items, RegulatorSchemaId, ref regulatorSchema);
            CheckItem(items, CondensationUnitId, ref condensationUnit);
            CheckItem(items, DrawingsId, ref drawings);
            CheckItem(items, IsoViewId, ref isoView);
            CheckItem(items, ErpTableId, ref erpTable);
            CheckItem(items, SummaryInformationId, ref summaryInformation);
            CheckItem(items, OptionalUnitDesignId, ref optionalUnitDesign);
            CheckItem(items, SummaryInformationOfWholeProjectId, ref summaryInformationOfWholeProject);
            items.Clear();
        }

        items.Add(new(TitlePageId, titlePage));
        items.Add(new(TableOfContentId, tableOfContent));
        items.Add(new(UnitTechnicalDataId, basicProperties));
        items.Add(new(ComponentPropertiesId, componentProperties));
        items.Add(new(AcousticDataId, noiseGraphs));
        items.Add(new(HxDiagramId, hxDiagram));
        items.Add(new(SchemaId, schema));
        items.Add(new(MARPropertiesId, marProperties));
        items.Add(new(ValveSchemesId, valveSchemes));
        items.Add(new(RegulatorSchemaId, regulatorSchema));
        items.Add(new(CondensationUnitId, condensationUnit));
        items.Add(new(DrawingsId, drawings));
        items.Add(new(IsoViewId, isoView));
        items.Add(new(ErpTableId, erpTable));
        items.Add(new(SummaryInformationId, summaryInformation));
        items.Add(new(OptionalUnitDesignId, optionalUnitDesign));
        items.Add(new(SummaryInformationOfWholeProjectId, summaryInformationOfWholeProject));
    }

    /// <summary>
    /// Leaves the ref flag unchanged when no item has the id, so the caller's default stays.
    /// </summary>
    private static void CheckItem(NotifyChangeList<Item> items, string id, ref bool titlePage)
    {
        var item = items.FirstOrDefault(i => i.Id == id);
        if (item != null)
        {
            titlePage = item.IsEnabled;
        }
    }

    public class Activator : LorsaRa.Common.Reports.ReportSettingsData.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new ReportSettingsData();
        }

        /// <summary>
        /// Lists missing from the data become empty before FillItems runs, and FillItems then
        /// brings Items up to the full set of seventeen.
        /// </summary>
        public override void FillProperties(IDeserializationData data, object item)
        {
            base.FillProperties(data, item);
            var r = item as ReportSettingsData;
            r.Items = data.GetPropertyValue<NotifyChangeList<Item>>(nameof(Items));
            if (r.Items == null)
            {
                r.Items = new();
            }
            r.UnitItems = data.GetPropertyValue<NotifyChangeList<UnitItem>>(nameof(UnitItems));
            if (r.UnitItems == null)
            {
                r.UnitItems = new();
            }
            FillItems(r.Items, true, true, true, true, true, false, true, true, true, true, true, true, true, true, true, true, true);
            // Sets the fields directly, bypassing the setters, so no change notification is
            // raised. True is passed as the value to use when the entry is absent.
            r._showAlvoNorLogo = data.GetPropertyValue<bool>(nameof(ShowAlvoNorLogo), true);
            r._printCustomComputation = data.GetPropertyValue<bool>(nameof(PrintCustomComputation), true);
            r.RegisterSubChange(true, r.Items, nameof(Items));
            r.RegisterSubChange(true, r.UnitItems, nameof(UnitItems));
        }
    }
}
