/*
 * Exposes a unit's components as report items for a property grid and reports, and finds diagram
 * and schema files for its regulator and water mixing valves. The ICustomTypeDescriptor members
 * pass type-level queries to TypeDescriptor for the runtime type. They replace the property list
 * with one descriptor per entry in ReportItems, built once and cached. The unit, accessory and
 * inlet/outlet report lists are built lazily and kept in fields, while MARReportItems and the
 * diagram lookups are recomputed on every read. Diagram lookups filter data sheets by file name
 * and turn a match into an absolute path under the deployment's local Data folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AlvoNor.Core.Report.ProductData;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Physics;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using AlvoNor.Products;
using AlvoNor.Products.G3;
using AlvoNor.Products.G3.DOMEO210FL;
using AlvoNor.Products.G3.EHR140;
using AlvoNor.Products.G3.EHR325;
using AlvoNor.Products.G3.IDEO450;
using AlvoNor.Products.G9;
using AlvoNor.Products.G9.CORRIGO;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.Sensor.General;

namespace AlvoNor.Core.Project;

public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
{
    #region Custom Type Descriptor

    AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(GetType());

    string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(GetType());

    /// <summary>
    /// Returning null reports that this object has no component name.
    /// </summary>
    string ICustomTypeDescriptor.GetComponentName()
    {
        return null;
    }

    TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(GetType());

    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(GetType());

    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(GetType());

    object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(GetType(), editorBaseType);

    public void NotifyAmbienceNoiseChanged()
    {
        OnPropertyChanged(nameof(AmbienceNoise));
    }

        /// <summary>
        /// Events come from the runtime type, filtered by the given attributes.
        /// </summary>
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
    {
        return TypeDescriptor.GetEvents(GetType(), attributes);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
        // Passing null asks TypeDescriptor for the events without an attribute filter.
        return ((ICustomTypeDescriptor)this).GetEvents(null);
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
    {
        // The attribute filter is ignored, so both overloads return the same cached collection.
        return ((ICustomTypeDescriptor)this).GetProperties();
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
        // The collection is built on the first call from ReportItems as it is at that moment.
        // Later changes to ReportItems are not seen while the cached value is kept.
        if (_propertyDescriptors == null)
        {
            var items = ReportItems;
            var properties = new PropertyDescriptor[items.Length];
            for (var i = 0; i < items.Length; ++i)
                properties[i] = new Descriptor("ReportItem_" + i, i);
            _propertyDescriptors = new PropertyDescriptorCollection(properties);
        }
        return _propertyDescriptors;
    }

        /// <summary>
        /// Every descriptor in the collection is owned by this UnitData instance.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
    {
        return this;
    }

    #endregion

    /// <summary>
    /// Branches must contain at least one branch, since First throws on an empty sequence. The
    /// first branch's requested flow and external pressure loss are read before the loop, then
    /// written to every branch, including the first.
    /// </summary>
    public void SynchronizeBranches()
    {
        Branch branch = Branches.First();
        double volumeFlow = branch.RequestedVolumeFlow;
        double pressureLoss = branch.ExternPressureLoss;
        foreach (Branch b in Branches)
        {
            b.RequestedVolumeFlow = volumeFlow;
            b.ExternPressureLoss = pressureLoss;
        }
    }

    public double RequestedVolumeFlow(string branchName, string contextId)
    {
        // The arguments are passed to GetBranchData in the opposite order to this method's
        // parameters: context id first, branch name second.
        BranchData data = GetBranchData(contextId, branchName);
        return data.RequestedVolumeFlow;
    }

    public double ExternPressureLoss(string branchName, string contextId)
    {
        BranchData data = GetBranchData(contextId, branchName);
        return data.ExternPressureLoss;
    }

    public IList<BaseItem> AirInletUnitReportItems
    {
        get
        {
            // Once set, the field is returned as is, including a cached empty array. Inlet
            // components that appear later are not picked up from here.
            if (_airInletUnitReportItems != null) return _airInletUnitReportItems;

            Product[] components = AirInletAllComponents;
            // UnitReportItems is null when no component has a unit specification, so in that case
            // the inlet list stays empty even if inlet components exist.
            if (components == null || UnitReportItems == null)
            {
                _airInletUnitReportItems = Array.Empty<BaseItem>();
            }
            else
            {
                // Called with true here and with false in the outlet counterpart below.
                _airInletUnitReportItems = PrepareReportBranchComponents(components, true);
            }

            return _airInletUnitReportItems;
        }
    }

    public IList<BaseItem> AirOutletUnitReportItems
    {
        get
        {
            if (_airOutletUnitReportItems != null) return _airOutletUnitReportItems;

            Product[] components = AirOutletAllComponents;
            if (components == null || UnitReportItems == null)
            {
                _airOutletUnitReportItems = Array.Empty<BaseItem>();
            }
            else
            {
                _airOutletUnitReportItems = PrepareReportBranchComponents(components, false);
            }

            return _airOutletUnitReportItems;
        }
    }

    public IEnumerable<BaseItem> UnitReportItems
    {
        get
        {
            // Nothing is cached when no unit component is found, so the search runs again on the
            // next read and the property returns null meanwhile.
            if (_unitReportItems == null)
            {
                Product checkBase = Components.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Units.Specification);
                if (checkBase != null)
                {
                    // The unit product itself comes first, followed by each item in its Content,
                    // leaving out any product with a regulator or roof specification.
                    IEnumerable<Product> products = checkBase.ToEnumerable().Concat(checkBase.Content.Select(i => i.Item))
                        .Where(c => c.Specification is not LorsaRa.Products.Regulators.ISpecificationBase && c.Specification is not LorsaRa.Products.HVAC.Components.Roof.Specification);
                    _unitReportItems = ConvertToReportItems(products, this);
                }
            }

            return _unitReportItems;
        }
    }

    public IEnumerable<BaseItem> AirInletHVACAccessoriesReportItems =>
        HVACAccessoriesReportItems.Where(c => AirInletBranch.AllComponents.Contains(c.Value));

    public bool HasHVACAccessoriesReportItems => HasAirInletHVACAccessoriesReportItems || HasAirOutletHVACAccessoriesReportItems;
    public bool HasAirInletHVACAccessoriesReportItems => !AirInletHVACAccessoriesReportItems.IsNullOrEmpty();
    public bool HasAirOutletHVACAccessoriesReportItems => !AirOutletHVACAccessoriesReportItems.IsNullOrEmpty();

    public IEnumerable<BaseItem> AirOutletHVACAccessoriesReportItems
    {
        get
        {
            Branch outletBranch = AirOutletBranch;
            // Returns null rather than an empty sequence when there is no outlet branch.
            // HasAirOutletHVACAccessoriesReportItems uses IsNullOrEmpty, so it handles both.
            return outletBranch == null ? null : HVACAccessoriesReportItems.Where(c => outletBranch.AllComponents.Contains(c.Value));
        }
    }

    public IEnumerable<BaseItem> HVACAccessoriesReportItems
    {
        get
        {
            // Built once from HVACAccessories and then reused on every later read.
            if (_hvacReportItems == null)
            {
                _hvacReportItems = ConvertToReportItems(HVACAccessories, this);
            }

            return _hvacReportItems;
        }
    }

    public IList<BaseItem> MARReportItems
    {
        get
        {
            // A new list is built on every read, since this property has no cache field.
            var items = ConvertToReportItems(MARComponents, this).ToList();
            // General sensor items are dropped before ordering.
            items.Remove(i => i.Value.Specification is AlvoNor.Products.G9.Sensor.General.Specification);
            // DigiReg and MiniReg basic properties sort first (int.MinValue), then DigiregData,
            // then RegulationSettingsItem, and everything else (key 0) last. OrderBy is stable, so
            // items sharing a key keep their original relative order.
            return items.OrderBy(i =>
                i is DigiRegRegulationBasicProperties ? int.MinValue :
                i is MiniRegRegulationBasicProperties ? int.MinValue :
                i is DigiregData ? int.MinValue + 1 :
                i is RegulationSettingsItem ? int.MinValue + 2 : 0).ToList();
        }
    }

    public bool HasReportItems => !ReportItems.IsNullOrEmpty();
    /// <summary>
    /// These diagram and schema properties query the unit again on each access.
    /// </summary>
    public Uri MainRegulatorDiagram => FindMainRegulatorDiagramUri(HVACUnit);
    public IEnumerable<Uri> RegulatorDiagramUri => FindRegulatorDiagramUris(HVACUnit);

    /// <summary>
    /// Passing true selects the valve regulating a water heater, and false the valve regulating a
    /// water cooler.
    /// </summary>
    public Uri WaterHeaterWaterMixingValveSchema => FindWaterMixingValveSchemeUri(HVACUnit, true);
    public Uri WaterCoolerWaterMixingValveSchema => FindWaterMixingValveSchemeUri(HVACUnit, false);

    public List<Product> WaterHeaterWaterMixingValveContent
    {
        get
        {
            // A fresh list is created on each read and filled by GetWaterMixingValveContent, so
            // callers can change it without affecting later reads.
            var content = new List<Product>();
            GetWaterMixingValveContent(WaterHeaterWaterMixingValve, content);

            return content;
        }
    }

    public List<Product> WaterCoolerWaterMixingValveContent
    {
        get
        {
            var content = new List<Product>();
            GetWaterMixingValveContent(WaterCoolerWaterMixingValve, content);

            return content;
        }
    }

    public Product WaterHeaterWaterMixingValve => FindWaterMixingValve(HVACUnit, true);
    public Product WaterCoolerWaterMixingValve => FindWaterMixingValve(HVACUnit, false);

    public bool HasWaterHeaterWaterMixingValveSchema => WaterHeaterWaterMixingValveSchema != null;
    public bool HasWaterCoolerWaterMixingValveSchema => WaterCoolerWaterMixingValveSchema != null;

    /// <summary>
    /// Always returns a list, which is empty for a null unit or when nothing matches. Regulator
    /// sheets are collected first, then sheets that depend on the unit's own specification.
    /// </summary>
    public static List<Uri> FindRegulatorDiagramUris(Product hvacUnit)
    {
        var result = new List<Uri>();

        if (hvacUnit == null)
        {
            return result;
        }

        var unitWithRegulator = hvacUnit.Specification as ISpecificationWithRegulator;
        if (unitWithRegulator != null)
        {
            var regulator = unitWithRegulator.Regulator;
            if (regulator != null)
            {
                IEnumerable<IMultiCulture<INamedUri>> dataSheets = null;
                // Only DIGIREG, MINIREG and CORRIGO regulators supply sheets here. For any other
                // regulator type dataSheets stays null and this part adds nothing.
                if (regulator.Specification is AlvoNor.Products.G9.DIGIREG.Specification)
                {
                    dataSheets = (regulator.Specification as AlvoNor.Products.G9.DIGIREG.Specification).Data.ControlUnit.DataSheetUris();
                }
                else if (regulator.Specification is AlvoNor.Products.G9.MINIREG.Specification)
                {
                    dataSheets = (regulator.Specification as AlvoNor.Products.G9.MINIREG.Specification).Data.ControlUnit.DataSheetUris();
                }
                else if (regulator.Specification is AlvoNor.Products.G9.CORRIGO.Specification)
                {
                    dataSheets = (regulator.Specification as AlvoNor.Products.G9.CORRIGO.Specification).Data.ControlUnit.DataSheetUris();
                }

                if (dataSheets != null)
                {
                    // Each filtered sheet is added as its own entry, so the regulator may
                    // contribute zero, one or several URIs.
                    result.AddRange(dataSheets
                        .Where(namedUri =>
                        {
                            var source = namedUri.Current.Uri.Value.OriginalString;
                            // A sheet is kept when its original path text contains "1F" or "3F"
                            // anywhere.
                            return source.Contains("1F") || source.Contains("3F");
                        })
                        .Select(namedUri => CreateFullPathUri(namedUri)));
                }
            }
        }

        // The is-pattern is false when unitWithRegulator is null, so a unit without a
        // regulator-capable specification skips both unit-specific branches.
        if (unitWithRegulator is AlvoNor.Products.G3.DOMEO210FL.Specification or AlvoNor.Products.G3.IDEO450.Specification or AlvoNor.Products.G3.EHR325.Specification)
        {
            var dataSheets = hvacUnit.DataSheetUris();
            if (dataSheets != null)
            {
                foreach (var namedUri in dataSheets)
                {
                    // Sheets with no current-culture entry are skipped instead of being
                    // dereferenced.
                    var uri = namedUri.Current?.Uri.Value;
                    if (uri == null)
                        continue;

                    var source = uri.LocalPath;
                    if (!string.IsNullOrEmpty(source))
                    {
                        // For these three unit types, every PNG data sheet of the unit itself is
                        // added.
                        if (source.EndsWith(".png"))
                        {
                            result.Add(CreateFullPathUri(namedUri));
                        }
                    }
                }
            }
        }
        else if (unitWithRegulator is AlvoNor.Products.G3.EHR140.Specification)
        {
            var dataSheets = hvacUnit.DataSheetUris();
            // The suffixes exclude each other: a name ending in "SchemeWired.png" does not end
            // with "Scheme.png". For example, with UseRemoteControler false only a name like
            // "XSchemeWired.png" matches.
            string fileEnd = (unitWithRegulator as AlvoNor.Products.G3.EHR140.Specification).Data.UseRemoteControler
                ? "Scheme.png"
                : "SchemeWired.png";
            if (dataSheets != null)
            {
                foreach (var namedUri in dataSheets)
                {
                    var uri = namedUri.Current?.Uri.Value;
                    if (uri == null)
                        continue;

                    var source = uri.LocalPath;
                    if (!string.IsNullOrEmpty(source))
                    {
                        if (source.EndsWith(fileEnd))
                        {
                            result.Add(CreateFullPathUri(namedUri));
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null at each missing link, whether that is the unit, a regulator-capable
    /// specification, the regulator, or the DIGIREG sheets. Other regulator types never yield a
    /// main diagram.
    /// </summary>
    public static Uri FindMainRegulatorDiagramUri(Product hvacUnit)
    {
        if (hvacUnit == null)
        {
            return null;
        }

        var unitWithRegulator = hvacUnit.Specification as ISpecificationWithRegulator;
        if (unitWithRegulator == null)
        {
            return null;
        }

        var regulator = unitWithRegulator.Regulator;
        if (regulator == null)
        {
            return null;
        }

        IEnumerable<IMultiCulture<INamedUri>> dataSheets = null;
        if (regulator.Specification is AlvoNor.Products.G9.DIGIREG.Specification)
        {
            dataSheets = (regulator.Specification as AlvoNor.Products.G9.DIGIREG.Specification)?.Data?.ControlUnit?.
                DataSheetUris();
        }

        if (dataSheets == null)
        {
            return null;
        }
        else
        {
            foreach (var uri in dataSheets)
            {
                // The first sheet whose original path ends in ".svg" wins, and any later SVG
                // sheets are ignored.
                if (uri.Current.Uri.Value.OriginalString.EndsWith(".svg"))
                {
                    return CreateFullPathUri(uri);
                }
            }
        }

        return null;
    }

    private static Uri FindWaterMixingValveSchemeUri(Product hvacUnit, bool heater)
    {
        if (hvacUnit == null)
        {
            return null;
        }

        // Walks the unit and all of its nested content. A matching valve without a PDF sheet does
        // not stop the search; the loop moves on to the next matching valve.
        foreach (Product component in hvacUnit.ThisAndAllContent())
        {
            var specification = component.Specification as LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification;
            if (specification != null
                && (heater && specification.RegulatedProduct?.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification
                    || !heater && specification.RegulatedProduct?.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification))
            {
                var dataSheets = component.DataSheetUris();
                if (dataSheets != null)
                {
                    // When a valve has several PDF sheets, the last one in sequence order is used.
                    var result = dataSheets.LastOrDefault(i => i.Current.Uri.Value.OriginalString.EndsWith(".pdf"));

                    if (result != null)
                    {
                        return CreateFullPathUri(result);
                    }
                }
            }
        }

        return null;
    }

    private static Uri CreateFullPathUri(IMultiCulture<INamedUri> uri)
    {
        // The sheet's path is joined under the local directory and a "Data" folder. For example,
        // local directory "C:\App" and sheet "Diagrams\x.svg" give "C:\App\Data\Diagrams\x.svg".
        // Path.Combine drops the earlier parts if the sheet path is rooted.
        return new Uri(System.IO.Path.Combine(DeploymentManager.Instance.FileProvider.LocalDirectory, "Data", uri.Value.Uri.Value.OriginalString));
    }

    /// <summary>
    /// Uses the same heater/cooler matching as FindWaterMixingValveSchemeUri, but returns the first
    /// matching valve whatever its data sheets are. It can therefore differ from the valve whose
    /// schema was found.
    /// </summary>
    private static Product FindWaterMixingValve(Product hvacUnit, bool heater)
    {
        if (hvacUnit == null)
        {
            return null;
        }

        foreach (Product component in hvacUnit.ThisAndAllContent())
        {
            var specification = component.Specification as LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification;
            if (specification != null
                && (heater && specification.RegulatedProduct?.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification
                    || !heater && specification.RegulatedProduct?.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification))
            {
                return component;
            }
        }

        return null;
    }

    public bool HasRegulatorSchema => !RegulatorDiagramUri.IsNullOrEmpty();

    public bool HasComponentsWithModels
    {
        get
        {
            var components = Components;
            // False for a null or empty component list, so the loop below never sees null.
            if (components.IsNullOrEmpty())
            {
                return false;
            }

            foreach (var component in components)
            {
                // The HVAC unit itself is left out, so only other components count toward having
                // 3D models.
                if (component == HVACUnit)
                {
                    continue;
                }

                // A component counts when it has at least one scene-node appearance typed on
                // Vector3; other appearance types are ignored.
                var appearances = component.Appearances
                    .OfType<SceneNodeAppearance<Vector3>>();

                if (appearances.Any())
                {
                    return true;
                }
            }
            return false;
        }
    }
    public bool HasHVACUnit => HVACUnit != null;
    /// <summary>
    /// True only when the unit's specification is the unit-with-heater type; a null unit gives
    /// false.
    /// </summary>
    public bool HVACUnitIsInletUnit => HVACUnit?.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification;

    #region ISerializable implementation
    /// <summary>
    /// The keys are fixed strings that deserialization must read back unchanged. Renaming one
    /// breaks loading of previously saved data.
    /// </summary>
    public void Serialize(ISerializationData data)
    {
        data.AddReferenceType(_unit, "Unit");
        data.AddReferenceType(_previousHeaterBehindUnitType, "_previousHeaterBehindUnitType");
        data.AddDictionary(BranchesData, "BranchData", true, SerializationType.Reference, SerializationType.Reference);
        data.AddValueType(_synchronizeBranchFlows, "SynchronizeBranchFlows");
        // The computed CanUnsynchronizeBranchFlows property is written, not a backing field.
        data.AddValueType(CanUnsynchronizeBranchFlows, "CanUnsynchronizeBranchFlows");
        data.Add(PerspectiveCamera, "ProjectionCamera", SerializationType.Reference);
        data.AddArray(Contexts, "Contexts", false, SerializationType.Reference);
        data.AddArray(CurrentContext, "CurrentContext", false, SerializationType.Reference);
    }
    #endregion
}
