/*
 * Supplies the read-only and report-facing properties of a unit. Products are gathered from the
 * branches and classified by their specification type into HVAC unit, accessories, regulation
 * components, flange and water-mixing-valve properties. The electrical, size, weight, port, design
 * and noise values are computed on each read, mostly by branching on whether an HVAC unit product
 * is present. The flange and valve property arrays are built on first read and then cached.
 * ReportProperties yields the rows of the unit report in a fixed order, and ReportItems fills its
 * backing array through EnsureReportItems before returning it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.Connections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Specifications;
using static LorsaRa.Products.Specifications.UniversalCompoundSpecificationData;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Products.G3.EHR280;
using AlvoNor.Products.G3.EHR280.RemoteControler;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.Sensor.EDF;
using AlvoNor.Products.G9.Sensor.General;
using RegulatorG9Specification = AlvoNor.Products.G9.DIGIREG.Specification;
using RegulatorMiniSpecification = AlvoNor.Products.G9.MINIREG.Specification;
using RegulatorCorrigoSpecification = AlvoNor.Products.G9.CORRIGO.Specification;
using EDFSpecification = AlvoNor.Products.G9.Sensor.EDF.Specification;
using GeneralSpecification = AlvoNor.Products.G9.Sensor.General.Specification;
using ActuatorSpecification = LorsaRa.Products.Electrical.Components.Actuator.Specification;
using WaterMixingValveSpecification = LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification;
using UniversalSpecification = LorsaRa.Products.HVAC.Units.Universal.Specification;
using UnitRecuperatorSpecification = LorsaRa.Products.HVAC.Units.Recuperator.Specification;
using UnitSpecification = LorsaRa.Products.HVAC.Units.Specification;
using WaterHeaterSpecification = LorsaRa.Products.HVAC.Components.Heater.Water.Specification;
using WaterCoolerSpecification = LorsaRa.Products.HVAC.Components.Cooler.Water.Specification;
using FlangeConnectorSpecification = LorsaRa.Products.HVAC.Components.FlangeConnector.Specification;
using DamperSpecification = LorsaRa.Products.HVAC.Components.Damper.Specification;
using static AlvoNor.Products.Helper;
using Ellipse = LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse;

namespace AlvoNor.Core.Project
{
    public partial class UnitData: NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
    {
        /// <summary>
        /// Combines components and accessories and leaves out the HVAC unit product itself. Concat
        /// does not remove duplicates, so a product found in both lists appears twice. Each read
        /// builds a new array.
        /// </summary>
        public IEnumerable<Product> HVACAccessories
        {
            get
            {
                return Components.Concat(Accessories).Where(c => c.Specification is not LorsaRa.Products.HVAC.Units.Specification).ToArray();
            }
        }

        /// <summary>
        /// Runs the full MARComponents scan on every read.
        /// </summary>
        public bool HasMARComponents => MARComponents.Length > 0;

        /// <summary>
        /// Returns the regulation-related products found by ThisAndAllContent for Unit, such as
        /// regulators, controllers and sensors, with duplicates dropped.
        /// </summary>
        public Product[] MARComponents
        {
            get
            {
                // Returns an empty array rather than null, so callers can use Length and Any
                // without a null check.
                if (Unit == null)
                    return new Product[0];

                return ThisAndAllContent(Unit).Where(c =>
                {
                    switch (c.Specification)
                    {
                        case RegulatorG9Specification:
                        case RegulatorMiniSpecification:
                        case RegulatorCorrigoSpecification:
                        case  AlvoNor.Products.G3.EHR325.RemoteControler.Specification:
                        case  AlvoNor.Products.G3.EHR280.RemoteControler.Specification:
                        case AlvoNor.Products.G3.EHR280.WiredControler.Specification:
                        case AlvoNor.Products.G3.EHR140.RemoteControler.Specification:
                        case AlvoNor.Products.G3.EHR140.WiredControler.Specification:
                        case EDFSpecification:
                        case  GeneralSpecification:
                            return true;

                        // An actuator or water mixing valve counts only when its container's
                        // specification is not a regulator specification. For example, an actuator
                        // held by a damper is kept and one held by a regulator is dropped.
                        case  ActuatorSpecification:
                        case WaterMixingValveSpecification:
                        {
                            // A null container makes the pattern test false, so a product with no
                            // container is kept.
                            if(c.Container?.Specification is LorsaRa.Products.Regulators.ISpecificationBase)
                                return false;
                        }
                        // Leaving the switch by break reaches the final return true, which keeps
                        // the product.
                        break;

                        // Any other specification type is excluded.
                        default: return false;
                    }

                    return true;

                }).Distinct().ToArray();
            }
        }

        /// <summary>
        /// Distinct drops a product that more than one branch reports. AllComponents reads each
        /// branch's AllComponents, while Components below reads only each branch's Components.
        /// </summary>
        public Product[] AllComponents => Branches.SelectMany(b => b.AllComponents).Distinct().ToArray();

        public Product[] Components => Branches.SelectMany(b => b.Components).Distinct().ToArray();

        /// <summary>
        /// Null when there is no Unit or its specification is not a universal specification.
        /// </summary>
        public UniversalSpecification Specification => Unit?.Specification as UniversalSpecification;

        public bool IsEmpty
        {
            get
            {
                // A null anywhere in the chain, or a list with no connections, counts as empty.
                var list = ((UniversalCompoundSpecification)Specification)?.Data?.ProductConnectionsData;
                return list == null || list.Count == 0;
            }
        }

        /// <summary>
        /// The 230 V and 400 V values are computed separately, and ReportProperties shows each pair
        /// only when its input power is positive.
        /// </summary>
        public double InputPower230V => GetInputPower(Unit, 230d);

        public double InputPower400V => GetInputPower(Unit, 400d);

        public double Current230V => GetCurrent(Unit, 230d);

        public double Current400V => GetCurrent(Unit, 400d);

        /// <summary>
        /// Returns the first component with an HVAC unit specification, or null. Many report
        /// getters below branch on this.
        /// </summary>
        public Product HVACUnit => Components.FirstOrDefault(p => p.Specification is LorsaRa.Products.HVAC.Units.Specification);

        public Notifications.Manager NotificationsManager { get; private set; }

        public IList<IMultiCulture<string>> Warnings => _warnings;

        public bool HasInformationsOrWarnings => !Informations.IsNullOrEmpty() || !_warnings.IsNullOrEmpty();
        public IList<IMultiCulture<string>> Informations { get; }

        public bool HasWarnings => !_warnings.IsNullOrEmpty();

        public IList<UnitDescription> Description => _description;

        public bool HasDescription => !_description.IsNullOrEmpty();

        /// <summary>
        /// A roof exists only for recuperator units, so other unit types always report no roof.
        /// </summary>
        public bool HasRoof => ((HVACUnit?.Specification as UnitRecuperatorSpecification)?.Roof) != null;

        public string RoofType => ((HVACUnit?.Specification as UnitRecuperatorSpecification)?.Roof)?.Type.CurrentOrDefault();

        /// <summary>
        /// Has content only for a DIGIREG regulator placed as externally connected, giving a single
        /// line built from the placement and its info text. In every other case it returns null,
        /// not an empty array.
        /// </summary>
        public string[] UserRequests
        {
            get
            {
                var spec = (HVACUnit?.Specification as UnitSpecification)?.Regulator?.Specification as RegulatorG9Specification;
                if (spec == null)
                    return null;

                var placement = spec.Value(AlvoNor.Products.Helper.RegulatorPlacementProperty);

                if (placement == RegulatorPlacement.ExternalyConnected)
                {
                    // If the key is missing, info stays null, and the interpolation below renders
                    // it as empty text.
                    Helper.InfoDictionary.TryGetValue(placement.ToString(), out object info);
                    return new[] { $"{AlvoNor.Products.Properties.Resources.RegulatorPlacement}: {placement} - {info}" };
                }

                return null;
            }
        }

        public bool ContainsDigiReg
        {
            get
            {
                var regulator = (HVACUnit?.Specification as UnitSpecification)?.Regulator;
                if (regulator == null)
                    return false;

                return regulator.Specification is RegulatorG9Specification;
            }
        }

        public bool ContainsMiniReg
        {
            get
            {
                var regulator = (HVACUnit?.Specification as UnitSpecification)?.Regulator;
                if (regulator == null)
                    return false;

                return regulator.Specification is RegulatorMiniSpecification;
            }
        }

        public bool RegeneratingBranches
        {
            get => _regeneratingBranches;
            // Passes the result of the inequality test along with the new value, and the setter is
            // private, so only this class changes the flag.
            private set => SetValue(nameof(RegeneratingBranches), _regeneratingBranches != value, value, ref _regeneratingBranches, false);
        }

        public bool OutputIsValid
        {
            get => _outputIsValid;
            set => SetValue(nameof(OutputIsValid), _outputIsValid != value, value, ref _outputIsValid, true);
        }

        public bool WillDistributeFlow { get; private set; }

        public bool SuppressRegenerationAfterFlowIsDistributed { get; set; }

        /// <summary>
        /// Built on the first read when Unit has a universal specification and then cached. For
        /// other unit types the field stays null, so the check is repeated on each read and null is
        /// returned.
        /// </summary>
        public FlangeConnectorProperty[] FlangeProperties
        {
            get
            {
                if (_flangeProperties == null)
                {
                    if (Unit?.Specification is UniversalSpecification)
                    {
                        var properties = new List<FlangeConnectorProperty>();
                        foreach (var product in  Components)
                        {
                            var all = product.Ports();
                            if (all != null)
                            {
                                // Keeps only the product's air-flow ports whose region is an
                                // ellipse.
                                all = all.Where(p => p.IsAirFlowPort() && p.Region() is Ellipse).ToArray();
                                // A product gets properties only if every one of these ports is an
                                // adjustable flange, so one fixed round port excludes all its
                                // ports. All is true for an empty set, but the loop then adds
                                // nothing.
                                if (all.All(p => p.FlangeType() == AlvoNor.Products.FlangeType.AdjustableFlange))
                                {
                                    // The index restarts for each product. For example, a product
                                    // with two adjustable ports gets 0 and 1.
                                    int index = 0;
                                    foreach (var port in all)
                                    {
                                        var property = new FlangeConnectorProperty(index++, this, product, port);
                                        // The display name comes from the port's position among
                                        // the product's filtered ports, and all flange properties
                                        // share one group.
                                        Metadata.Name[property.Metadata] = Helper.GetComponentPortName(product, all, port);
                                        Metadata.Group[property.Metadata] = Core.Properties.Resources.FlangeConnectors_Group;
                                        Metadata.IsReadOnly[property.Metadata] = false;
                                        Metadata.IsReadOnlyValue[property.Metadata] = true;
                                        Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
                                        properties.Add(property);
                                    }
                                }
                            }
                        }

                        _flangeProperties = properties.ToArray();
                    }
                }

                return _flangeProperties;
            }
        }

        /// <summary>
        /// Returns an empty sequence when FlangeProperties is null, for example for a non-universal
        /// unit.
        /// </summary>
        public IEnumerable<FlangeConnectorProperty> ProductFlangeProperties(Product owner)
        {
            return FlangeProperties?.Where(p => p.Owner == owner) ?? Enumerable.Empty<FlangeConnectorProperty>();
        }

        /// <summary>
        /// Built once, on the first read, from AllComponents, so heaters and coolers nested below
        /// the top level are included. Each water heater or cooler gets exactly one property.
        /// </summary>
        public WaterMixingValveProperty[] WaterMixingValveProperties
        {
            get
            {
                if (_waterMixingValveProperties == null)
                {
                    var properties = new List<WaterMixingValveProperty>();

                    foreach (var product in AllComponents)
                    {
                        if (product.Specification is WaterHeaterSpecification || product.Specification is WaterCoolerSpecification)
                        {
                            var property = new WaterMixingValveProperty(Specification, product);
                            Metadata.Name[property.Metadata] = AlvoNor.Products.Properties.Resources.WaterMixingValve;
                            Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;

                            // Container is dereferenced directly, so every heater or cooler must
                            // have one. Only those placed directly in the universal unit get an
                            // editable setup. Nested ones are fully read-only.
                            if (product.Container.Specification is UniversalSpecification)
                            {
                                Metadata.IsReadOnly[property.Metadata] = false;
                                Metadata.IsReadOnlyValue[property.Metadata] = true;
                                Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
                            }
                            else
                            {
                                Metadata.IsReadOnly[property.Metadata] = true;
                            }

                            properties.Add(property);
                        }
                    }

                    _waterMixingValveProperties = properties.ToArray();
                }

                return _waterMixingValveProperties;
            }
        }

        /// <summary>
        /// Returns null when the product is not a heater or cooler with a generated property.
        /// </summary>
        public WaterMixingValveProperty WaterMixingValveProperty(Product waterHeater)
        {
            return WaterMixingValveProperties.FirstOrDefault(p => p.Owner == waterHeater);
        }

        /// <summary>
        /// An iterator, so the conditions are evaluated again on each enumeration. For a unit with
        /// only 230 V power and no roof, the rows are size, weight, 230 V current and power, ports,
        /// then spacing rows.
        /// </summary>
        public IEnumerable<IProperty> ReportProperties
        {
            get
            {
                yield return ReportSizeProperty;
                if (HasRoof)
                    yield return ReportWeightWithRoofProperty;
                else
                    yield return ReportWeightProperty;

                if (InputPower230V > 0)
                {
                    yield return ReportCurrent230VProperty;
                    yield return ReportInputPower230VProperty;
                }

                if (InputPower400V > 0)
                {
                    yield return ReportCurrent400VProperty;
                    yield return ReportInputPower400VProperty;
                }

                yield return ReportPortsProperty;

                // Empty properties act as blank spacer rows around the design and panel rows.
                yield return ReportEmptyProperty;
                if (HVACUnit != null)
                {
                    yield return ReportEmptyProperty;
                    yield return ReportDesignProperty;
                    yield return ReportEmptyProperty;
                    yield return ReportPanelThicknessProperty;
                }

                // Unit is dereferenced without a check, so enumerating this far requires a Unit.
                if (!string.IsNullOrEmpty(Unit.Description.CurrentOrDefault()))
                    yield return UnitPropertyProperty.SubProperty(ItemWithNameDescription.DescriptionProperty);

                if (!string.IsNullOrEmpty(Unit.Value<IMultiCulture<string>>(LorsaRa.Products.Helper.MemoProperty).CurrentOrDefault()))
                    yield return UnitPropertyProperty.SubProperty(LorsaRa.Products.Helper.MemoProperty.Property);

                // ReportDigiregSize is non-empty only through the same regulator chain, so spec is
                // non-null inside this block.
                if (!string.IsNullOrEmpty(ReportDigiregSize))
                {
                    var spec = (HVACUnit?.Specification as LorsaRa.Products.Regulators.ISpecificationWithRegulator)?.Regulator?.Specification as RegulatorG9Specification;
                    yield return LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportDigiregSize), new ResourceValue<string>(spec.SizePropertyName));

                }
            }
        }

        /// <summary>
        /// Null without an HVAC unit specification. Otherwise the exterior-design value picks the
        /// text, and false or null gives the interior design.
        /// </summary>
        public string ReportDesign
        {
            get
            {

                if (HVACUnit?.Specification == null)
                    return null;
                       
                if( HVACUnit?.Specification.Value(AlvoNor.Products.Helper.ExteriorDesignProperty) ?? false)
                    return AlvoNor.Products.Properties.Resources.ExteriorDesign;

                return AlvoNor.Products.Properties.Resources.InteriorDesign;
            }
        }

        /// <summary>
        /// A fixed text, not derived from any product.
        /// </summary>
        public string ReportPanelThickness => "45 mm";

        /// <summary>
        /// Reports non-compliance only when the warnings contain a resource value with that exact
        /// name. With no warnings, it reports compliance.
        /// </summary>
        public string ReportERPStatus
        {
            get
            {
                if (Warnings.OfType<ResourceValue<string>>().Any(i => i.Name == "ERPLimitWarning2018"))
                {
                    return Core.Properties.Resources.NotCompliesERPLimits;
                }

                return Core.Properties.Resources.CompliesERPLimits;
            }
        }

        /// <summary>
        /// Prefers the merged global bounding box of the HVAC unit model's nodes in the
        /// bounding-box or feet groups. The half-size is doubled and scaled by 1000, so a half-size
        /// of 0.6, 0.45 and 1.2 gives "1200 x 900 x 2400 mm".
        /// </summary>
        public string ReportSize
        {
            get
            {
                if (HVACUnit != null)
                {
                    var appearances = LorsaRa.Products.Helper.Model3DNode(HVACUnit.Appearances);
                    if (appearances != null)
                    {
                        var box = appearances.Children.
                            Where(n => AlvoNor.Products.Helper.BoundingBoxDimesionsGroup(n) == AlvoNor.Products.Helper.BoundingBoxGroup
                                       || AlvoNor.Products.Helper.BoundingBoxDimesionsGroup(n) == AlvoNor.Products.Helper.FeetGroup).
                            Select(n => n.GlobalBoundingBox).NonNull().Merge();
                        if (box != null)
                        {
                            return $"{(box.HalfSize.X1 * 2000):F0} x {(box.HalfSize.X2 * 2000):F0} x {(box.HalfSize.X3 * 2000):F0} mm";
                        }
                    }
                }
                // Fallback when there is no HVAC unit, no model, or no box. It scales Unit's
                // width, height and depth by 1000 and rounds, so 0.85 becomes 850.
                return string.Format("{0:F0} x {1:F0} x {2:F0} {3}",
                    Unit.Width()*1000,
                    Unit.Height()*1000,
                    Unit.Depth()*1000,
                    "mm");
            }
        }

        public string ReportDigiregSize
        {
            get
            {
                // Gives an empty string, not null, when any link is missing, which
                // ReportProperties relies on in its check.
                return (((HVACUnit?.Specification as LorsaRa.Products.Regulators.ISpecificationWithRegulator)?.Regulator)?.Specification as RegulatorG9Specification)?.ReportDigiregSize ?? string.Empty;
            }
        }

        /// <summary>
        /// Uses the HVAC unit product's weight when present, otherwise the whole Unit's weight.
        /// </summary>
        public double ReportWeight
        {
            get
            {
                if (HVACUnit != null)
                    return HVACUnit.Weight();

                return Unit.Weight();
            }
        }

        public object ReportInputPower230V => Helper.FormatInputPower(InputPower230V);

        public object ReportInputPower400V => Helper.FormatInputPower(InputPower400V);

        public object ReportCurrent230V => Helper.FormatCurrent(Current230V);

        public object ReportCurrent400V => Helper.FormatCurrent(Current400V);

        /// <summary>
        /// Gives one "name: description" line per port, inlet before outlet. It returns null only
        /// when the HVAC unit has no ports, and an empty string when nothing matched.
        /// </summary>
        public string ReportPorts
        {
            get
            {
                var sb = new StringBuilder();

                if (HVACUnit == null)
                {
                    // Without an HVAC unit, the branches' own input and output ports are
                    // described.
                    if (AirInletBranch != null)
                    {
                        sb.AppendLine($"{AirInletBranch.InputPort.Name}: {Helper.PortToText(AirInletBranch.InputPort)}");
                        sb.AppendLine($"{AirInletBranch.OutputPort.Name}: {Helper.PortToText(AirInletBranch.OutputPort)}");
                    }
                    if (AirOutletBranch != null)
                    {
                        sb.AppendLine($"{AirOutletBranch.InputPort.Name}: {Helper.PortToText(AirOutletBranch.InputPort)}");
                        sb.AppendLine($"{AirOutletBranch.OutputPort.Name}: {Helper.PortToText(AirOutletBranch.OutputPort)}");
                    }
                }
                else
                {
                    var ports = HVACUnit.Ports();
                    if (ports.IsNullOrEmpty())
                        return null;

                    // With an HVAC unit, connection paths through its ports are traced. The path
                    // tagged with each air flow condition supplies the endpoints, while the labels
                    // still come from the branch ports, so the matching branch must exist when a
                    // path is found.
                    var paths = ports.FindConnectionPaths();
                    ConnectionPath path = paths.FindAlongFlowTag(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                    if (path != null)
                    {
                        sb.AppendLine($"{AirInletBranch.InputPort.Name}: {Helper.PortToText(path.Input)}");
                        sb.AppendLine($"{AirInletBranch.OutputPort.Name}: {Helper.PortToText(path.Output)}");
                    }
                    path = paths.FindAlongFlowTag(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);
                    if (path != null)
                    {
                        sb.AppendLine($"{AirOutletBranch.InputPort.Name}: {Helper.PortToText(path.Input)}");
                        sb.AppendLine($"{AirOutletBranch.OutputPort.Name}: {Helper.PortToText(path.Output)}");
                    }
                }

                return sb.ToString();
            }
        }

        public INoise WinterAmbienceNoise => GetAmbienceNoise(Core.Contexts.WinterContextId);

        public INoise SummerAmbienceNoise => GetAmbienceNoise(Core.Contexts.SummerContextId);

        /// <summary>
        /// The casing noise values are the ambience noise pressure values under another name.
        /// </summary>
        public INoise CasingNoise => AmbienceNoisePressure;

        public INoise WinterCasingNoise => WinterAmbienceNoisePressure;

        public INoise SummerCasingNoise => SummerAmbienceNoisePressure;

        // Report data

        public BaseItem[] ReportItems
        {
            // EnsureReportItems must run first, because it fills the array returned here.
            get
            {
                EnsureReportItems();
                return _reportItems;
            }
        }

        /// <summary>
        /// Reading ReportActuators can fill ReportItems. Beyond that, a general sensor among the
        /// regulation components or a flange connector accessory also makes this true.
        /// </summary>
        public bool ContainsSensorOrFlangeAccessories
        {
            get
            {
                if (!ReportActuators.IsNullOrEmpty())
                    return true;

                return MARComponents.Any(p=> p.Specification is GeneralSpecification) ||
                       Accessories.Any(p => p.Specification is FlangeConnectorSpecification);
            }
        }

        /// <summary>
        /// Empty when the unit has a regulator. Otherwise it returns the actuator items whose
        /// product's container is a damper.
        /// </summary>
        public BaseItem[] ReportActuators
        {
            get
            {
                if ((HVACUnit?.Specification as UnitSpecification)?.Regulator != null)
                    return new BaseItem[0];

                return ReportItems.OfType<ActuatorData>().
                    Where(a => a.Value.Container?.Specification is DamperSpecification).ToArray();
            }
        }

        /// <summary>
        /// With no ambience noise, acoustic data exists only if some branch has input or output
        /// noise.
        /// </summary>
        public bool HasAcousticData
        {
            get
            {
                if (AmbienceNoise == null)
                    return Branches.Any(b => b.InputNoise != null || b.OutputNoise != null);
                else return true;
            }
        }

        public bool HasAirInletUnitReportItems => !AirInletUnitReportItems.IsNullOrEmpty();
        public bool HasAirOutletUnitReportItems => !AirOutletUnitReportItems.IsNullOrEmpty();
    }
}
