/*
 * Wraps one unit product, whose specification must be a UniversalCompoundSpecification, and
 * derives the values the rest of the program shows or reports from it: air inlet and outlet
 * branches and their components, ambience noise, humidity diagram data per context, transport
 * modules and accessories. The static constructor runs once, before any instance exists, and
 * attaches units, number formats, names and read-only flags to the property descriptors. Branches
 * are built lazily on first access to Branches, and most accessors read through AirInletBranch or
 * AirOutletBranch, so reading them can trigger branch regeneration. Many accessors build a new
 * result on every read, so repeated reads repeat the work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI.Base;
using static LorsaRa.Common.Qualities.SI.Prefixes;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Notifications;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Products.G8.G4.Siphon;
using AlvoNor.Products.UU;
using AlvoNor.Service.Common;

namespace AlvoNor.Core.Project;

public partial class UnitData : NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
{
	#region Static Stuffs
	/// <summary>
	/// Read-only report descriptors; each display name comes from a localized resource.
	/// </summary>
	public static readonly IProperty ReportSizeProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportSize), new ResourceValue<string>(nameof(Resources.Group_Dimensions)));
	public static readonly IProperty ReportWeightProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportWeight), new ResourceValue<string>(nameof(Resources.Weight)));
	public static readonly IProperty ReportWeightWithRoofProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportWeight), new ResourceValue<string>(nameof(Resources.WeightWithRoof)));
	/// <summary>
	/// The display name is the RatedCurrent resource text followed by " (230V)". The 400V and power
	/// descriptors below follow the same pattern.
	/// </summary>
	public static readonly IProperty ReportCurrent230VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportCurrent230V), LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (230V)", new ResourceValue<string>(nameof(Resources.RatedCurrent))));
	public static readonly IProperty ReportCurrent400VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportCurrent400V), LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (400V)", new ResourceValue<string>(nameof(Resources.RatedCurrent))));
	/// <summary>
	/// The label uses the NominalOutputPower resource, while the descriptor points at the
	/// ReportInputPower230V member.
	/// </summary>
	public static readonly IProperty ReportInputPower230VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportInputPower230V), LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (230V)", new ResourceValue<string>(nameof(Resources.NominalOutputPower))));
	public static readonly IProperty ReportInputPower400VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportInputPower400V), LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (400V)", new ResourceValue<string>(nameof(Resources.NominalOutputPower))));
	public static readonly IProperty ReportDesignProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportDesign), new ResourceValue<string>(nameof(Resources.ConstructionDesign)));
	public static readonly IProperty ReportPanelThicknessProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportPanelThickness), new ResourceValue<string>(nameof(Resources.PanelThickness)));
	public static readonly IProperty ReportPortsProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(ReportPorts), new ResourceValue<string>(nameof(Resources.PortsName)));
	public static readonly IProperty ReportEmptyProperty = new EmptyProperty();
	public static readonly IProperty CasingNoiseProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<UnitData>(nameof(CasingNoise), new ResourceValue<string>(nameof(Resources.UnitCasingNoise)));
	public static readonly IProperty HumidityDataProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(HumidityData));
	public static readonly IProperty InputPower230VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(InputPower230V));
	public static readonly IProperty InputPower400VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(InputPower400V));
	public static readonly IProperty Current230VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(Current230V));
	public static readonly IProperty Current400VProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(Current400V));
	public static readonly IProperty UnitPropertyProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<UnitData>(nameof(Unit));
	/// <summary>
	/// Static, so every UnitData instance shares this value, and setting it affects all of them.
	/// </summary>
	public static int BranchTimerDelay { get; set; } = 150;
	public static int ComputationDelay { get; set; } = 1000;

	/// <summary>
	/// Runs once per type before first use, so this metadata is in place before any descriptor is
	/// read.
	/// </summary>
	static UnitData()
	{
		// Both weight descriptors are shown in kilograms with one decimal place.
		Metadata.NumberFormat[ReportWeightProperty.Metadata] = "F1";
		Metadata.Quality[ReportWeightProperty.Metadata] = Kilogram;
		Metadata.NumberFormat[ReportWeightWithRoofProperty.Metadata] = "F1";
		Metadata.Quality[ReportWeightWithRoofProperty.Metadata] = Kilogram;

		// Registered with PropertyOf rather than the read-only helper, so read-only status is set
		// explicitly here.
		Metadata.Name[HumidityDataProperty.Metadata] = "HxDiagram";
		Metadata.IsReadOnly[HumidityDataProperty.Metadata] = true;
		Metadata.Name.SetValue(InputPower230VProperty.Metadata, LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (230V)", new ResourceValue<string>(nameof(Resources.NominalOutputPower))));
		// The value quality is the watt. The display quality is the watt multiplied by the Kilo
		// prefix, so a value stored in watts is set up to show in kilowatts with format F1.
		Metadata.Quality[InputPower230VProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt;
		Metadata.DisplayQuality[InputPower230VProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt.Multiply(Kilo);
		Metadata.IsReadOnly[InputPower230VProperty.Metadata] = true;
		Metadata.NumberFormat[InputPower230VProperty.Metadata] = "F1";
		Metadata.Name.SetValue(InputPower400VProperty.Metadata, LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (400V)", new ResourceValue<string>(nameof(Resources.NominalOutputPower))));
		Metadata.Quality[InputPower400VProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt;
		Metadata.DisplayQuality[InputPower400VProperty.Metadata] = LorsaRa.Common.Qualities.SI.Derived.Watt.Multiply(Kilo);
		Metadata.IsReadOnly[InputPower400VProperty.Metadata] = true;
		Metadata.NumberFormat[InputPower400VProperty.Metadata] = "F1";
		Metadata.Name.SetValue(Current230VProperty.Metadata, LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (230V)", new ResourceValue<string>(nameof(Resources.RatedCurrent))));
		// The current descriptors use amperes with one decimal place and no separate display
		// quality.
		Metadata.Quality[Current230VProperty.Metadata] = Ampere;
		Metadata.IsReadOnly[Current230VProperty.Metadata] = true;
		Metadata.NumberFormat[Current230VProperty.Metadata] = "F1";
		Metadata.Name.SetValue(Current400VProperty.Metadata, LorsaRa.Common.Collections.Helper.MultiCultureFormat("{0} (400V)", new ResourceValue<string>(nameof(Resources.RatedCurrent))));
		Metadata.Quality[Current400VProperty.Metadata] = Ampere;
		Metadata.IsReadOnly[Current400VProperty.Metadata] = true;
		Metadata.NumberFormat[Current400VProperty.Metadata] = "F1";
		Metadata.IsReadOnly[UnitPropertyProperty.Metadata] = true;
	}
	#endregion

	#region Variables
	/// <summary>
	/// SupportsRecursion lets a thread that already holds this lock take it again.
	/// </summary>
	private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
	private PropertyDescriptorCollection _propertyDescriptors;
	private string _currentContext;
	private BaseItem[] _reportItems;
	private FlangeConnectorProperty[] _flangeProperties;
	private WaterMixingValveProperty[] _waterMixingValveProperties;
	private IEnumerable<BaseItem> _unitReportItems;
	private IEnumerable<BaseItem> _hvacReportItems;
	private IList<BaseItem> _airInletUnitReportItems;
	private IList<BaseItem> _airOutletUnitReportItems;
	private bool _synchronizeBranchFlows = true;
	private bool _canUnsynchronizeBranchFlows = true;
	/// <summary>
	/// Null means the branches have not been built yet. The Branches getter fills this field on
	/// first read.
	/// </summary>
	private List<Branch> _branches;
	private string _previousHeaterBehindUnitType;
	private Product _unit;
	private NotifyChangeList<IMultiCulture<string>> _warnings;
	private NotifyChangeList<UnitDescription> _description;
	private CancellationTokenSource _branchInvalidationCancellationTokenSource;
	private CancellationTokenSource _flowDistributionCancellationTokenSource;
	private int _regenerateAgain;
	private bool _notify;
	/// <summary>
	/// While true, the Branches getter returns a temporary empty list instead of starting another
	/// build.
	/// </summary>
	private bool _regeneratingBranches;
	private bool _outputIsValid;
	#endregion

	#region Constructors
	public UnitData(Product unit, IContext<string>[] contexts, string currentContext)
	{
		// Unit and contexts are validated here, and contexts must also be non-empty.
		// currentContext is not checked, so it may be null.
		ValidationHelper.ValidateNonNullArgument(unit, nameof(unit));
		ValidationHelper.ValidateNonNullOrEmptyArgument(contexts, nameof(contexts));
		UniversalCompoundSpecification specification = unit.Specification as UniversalCompoundSpecification;
		// Any other specification type is rejected with an ArgumentException, because the contexts
		// below are handed to the compound specification.
		if (specification == null)
		{
			throw new ArgumentException("Not supported specification implementation", nameof(unit));
		}
		Contexts = contexts;
		_currentContext = currentContext;
		// The specification receives the same array instance, so it and this object work with one
		// set of contexts.
		specification.Contexts = Contexts;
		BranchesData = new Dictionary<string, BranchData[]>();
		PerspectiveCamera = new PerspectiveCameraNode(Vector3.Zero, Vector3.E3, Vector3.E2, 45.0, 0.125, 1000.0);
		// Points the camera along the normalized (1, -1, 1) diagonal.
		PerspectiveCamera.SetView(new Vector3(1.0, -1.0, 1.0).Normalized, Vector3.E2);
		NotificationsManager = new Manager();
		_warnings = new NotifyChangeList<IMultiCulture<string>>(false);
		// The handler is attached before any warning is added, so no change is missed.
		_warnings.CollectionChanged += OnWarningsChanged;
		_description = new NotifyChangeList<UnitDescription>(false);
		Informations = new NotifyChangeList<IMultiCulture<string>>(false);
		// Unit is assigned only after the lists, camera and notification manager exist.
		// RegisterSpecificationSetCompleted(true) comes last.
		Unit = unit;
		RegisterSpecificationSetCompleted(true);
	}
	#endregion

	#region New Props
	/// <summary>
	/// Contexts
	/// </summary>
	public IContext<string>[] Contexts { get; private set; }

	/// <summary>
	/// CurrentContext
	/// </summary>
	public string CurrentContext
	{
		get
		{
			return _currentContext;
		}
		set
		{
			// The change flag is value != _currentContext, so setting the same context again does
			// nothing. AmbienceNoise and HumidityData read this value, so changing it changes what
			// they return.
			SetValue(nameof(CurrentContext), value != _currentContext, value, ref _currentContext, false);
		}
	}

	/// <summary>
	/// SynchronizeBranchFlows
	/// </summary>
	public bool SynchronizeBranchFlows
	{
		get
		{
			return _synchronizeBranchFlows;
		}
		set
		{
			// Only a real change to the flag is passed to SetValue as a change.
			SetValue(nameof(SynchronizeBranchFlows), value != _synchronizeBranchFlows, value, ref _synchronizeBranchFlows, true);
		}
	}

	/// <summary>
	/// CanUnsynchronizeBranchFlows
	/// </summary>
	public bool CanUnsynchronizeBranchFlows
	{
		get
		{
			return _canUnsynchronizeBranchFlows;
		}
		set
		{
			SetValue(nameof(CanUnsynchronizeBranchFlows), value != _canUnsynchronizeBranchFlows, value, ref _canUnsynchronizeBranchFlows, true);
		}
	}

	/// <summary>
	/// BranchesData
	/// </summary>
	public Dictionary<string, BranchData[]> BranchesData { get; private set; }
	#endregion

	#region New Property Accessors
	/// <summary>
	/// AirInletComponents
	/// </summary>
	public Product[] AirInletComponents
	{
		get
		{
			// Null when no branch carries the air inlet tag, and the null propagates to the
			// caller.
			Branch branch = AirInletBranch;
			return branch?.Components;
		}
	}

	/// <summary>
	/// AirOutletComponents
	/// </summary>
	public Product[] AirOutletComponents
	{
		get
		{
			Branch branch = AirOutletBranch;
			return branch?.Components;
		}
	}

	/// <summary>
	/// AirInletAllComponents
	/// </summary>
	public Product[] AirInletAllComponents
	{
		get
		{
			Branch branch = AirInletBranch;
			return branch?.AllComponents;
		}
	}

	/// <summary>
	/// AirOutletAllComponents
	/// </summary>
	public Product[] AirOutletAllComponents
	{
		get
		{
			Branch branch = AirOutletBranch;
			return branch?.AllComponents;
		}
	}

	/// <summary>
	/// HasAirInletComponents
	/// </summary>
	public bool HasAirInletComponents
	{
		get
		{
			// False both when the inlet branch is missing and when it has no components.
			return !AirInletComponents.IsNullOrEmpty();
		}
	}

	/// <summary>
	/// HasAirOutletComponents
	/// </summary>
	public bool HasAirOutletComponents
	{
		get
		{
			return !AirOutletComponents.IsNullOrEmpty();
		}
	}

	/// <summary>
	/// AmbienceNoise
	/// </summary>
	public INoise AmbienceNoise
	{
		get
		{
			// Depends on CurrentContext, so it changes when the context switches.
			return GetAmbienceNoise(CurrentContext);
		}
	}

	/// <summary>
	/// AmbienceNoisePressure
	/// </summary>
	public INoise AmbienceNoisePressure
	{
		get
		{
			INoise ambienceNoise = AmbienceNoise;
			// Converts with an omnidirectional factor and 0.0 as the second argument. A missing
			// noise stays null instead of throwing.
			return ambienceNoise?.ToAcousticPressure(DirectionalFactor.Omnidirectional, 0.0);
		}
	}

	/// <summary>
	/// SummerAmbienceNoisePressure
	/// </summary>
	public INoise SummerAmbienceNoisePressure
	{
		get
		{
			INoise ambienceNoise = SummerAmbienceNoise;
			return ambienceNoise?.ToAcousticPressure(DirectionalFactor.Omnidirectional, 0.0);
		}
	}

	/// <summary>
	/// WinterAmbienceNoisePressure
	/// </summary>
	public INoise WinterAmbienceNoisePressure
	{
		get
		{
			INoise ambienceNoise = WinterAmbienceNoise;
			return ambienceNoise?.ToAcousticPressure(DirectionalFactor.Omnidirectional, 0.0);
		}
	}

	/// <summary>
	/// HasAmbienceNoise
	/// </summary>
	public bool HasAmbienceNoise
	{
		get
		{
			return AmbienceNoise != null;
		}
	}

	/// <summary>
	/// HumidityData
	/// </summary>
	public HumidityData HumidityData
	{
		get
		{
			// The winter and summer contexts return their dedicated properties; the summer one can
			// add extra points. Any other context builds lines and points for that context
			// directly.
			if (CurrentContext == AlvoNor.Core.Contexts.WinterContextId)
			{
				return WinterHumidityData;
			}
			if (CurrentContext == AlvoNor.Core.Contexts.SummerContextId)
			{
				return SummerHumidityData;
			}
			// A new object is built on every read, and nothing is cached.
			return new HumidityData
			{
				Lines = GetHumidityData(CurrentContext).ToList(),
				Points = GetPortHumidityData(CurrentContext).ToList(),
			};
		}
	}

	/// <summary>
	/// HasHumityData
	/// </summary>
	public bool HasHumityData
	{
		get
		{
			HumidityData humidityData = HumidityData;
			// True if either list has at least one item. Each read rebuilds the whole
			// HumidityData.
			return humidityData != null && (!humidityData.Points.IsNullOrEmpty() || !humidityData.Lines.IsNullOrEmpty());
		}
	}

	/// <summary>
	/// SummerHumidityData
	/// </summary>
	public HumidityData SummerHumidityData
	{
		get
		{
			HumidityData summerData = new HumidityData
			{
				Lines = GetHumidityData(AlvoNor.Core.Contexts.SummerContextId).ToList(),
				Points = GetPortHumidityData(AlvoNor.Core.Contexts.SummerContextId).ToList()
			};
			// Extra points are added only when the report items contain recuperator data. They
			// show the inlet branch output port in the summer-without-recuperation context.
			if (ReportItems.OfType<RecuperatorData>().Any())
			{
				double temperature = Helper.GetTemperature(AirInletBranch.OutputPort, AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId);
				double humidity = Helper.GetRelativeHumidity(AirInletBranch.OutputPort, AlvoNor.Core.Contexts.SummerWithoutRecuperationContextId);
				IColor color = Helper.GetBranchBrush(AirInletBranch);
				summerData.Points.Add(new HumidityPoint
				{
					Color = color,
					Temperature = temperature,
					Humidity = humidity,
					Name = AirInletBranch.OutputPort.Name + "\n" + Resources.WithoutRecuperation
				});
				// Index 0 is the first point from GetPortHumidityData. If that produced no points,
				// index 0 is the point just added, and the line starts and ends at the same state.
				HumidityPoint inletPoint = summerData.Points[0];
				summerData.Lines.Add(new HumidityLine
				{
					Color = color,
					StartHumidity = inletPoint.Humidity,
					StartTemperature = inletPoint.Temperature,
					EndHumidity = humidity,
					EndTemperature = temperature
				});
				// NaN marks that no water cooler or evaporator temperature was found.
				double waterTemperature = double.NaN;
				WaterCoolerData waterCoolerData = ReportItems.OfType<WaterCoolerData>().FirstOrDefault();
				if (waterCoolerData != null)
				{
					// Mean of the water inlet and outlet temperatures. For example, 7 and 12 give
					// 9.5.
					waterTemperature = (waterCoolerData.WaterTemperatureData.InputTemperature + waterCoolerData.WaterTemperatureData.OutputTemperature) / 2.0;
				}
				// The evaporator is checked after the cooler, so if both exist, the evaporation
				// temperature replaces the water mean.
				DirectEvaporatorData directEvaporatorData = ReportItems.OfType<DirectEvaporatorData>().FirstOrDefault();
				if (directEvaporatorData != null)
				{
					waterTemperature = directEvaporatorData.Value.Value(AlvoNor.Products.Helper.EvaporationTemperatureProperty);
				}
				// Adds a point at 100 % relative humidity at that temperature. A line is drawn
				// from it to the without-recuperation state, in a color built from the branch
				// color with 0.5.
				if (!double.IsNaN(waterTemperature))
				{
					summerData.Points.Add(new HumidityPoint
					{
						Color = color,
						Temperature = waterTemperature,
						Humidity = 100.0,
						Name = "CH"
					});
					summerData.Lines.Add(new HumidityLine
					{
						Color = new AColor(0.5, color),
						StartHumidity = 100.0,
						StartTemperature = waterTemperature,
						EndHumidity = humidity,
						EndTemperature = temperature
					});
				}
			}
			return summerData;
		}
	}

	/// <summary>
	/// WinterHumidityData
	/// </summary>
	public HumidityData WinterHumidityData
	{
		get
		{
			return new HumidityData
			{
				Lines = GetHumidityData(AlvoNor.Core.Contexts.WinterContextId).ToList(),
				Points = GetPortHumidityData(AlvoNor.Core.Contexts.WinterContextId).ToList()
			};
		}
	}

	/// <summary>
	/// RecuperationCharacteristic
	/// </summary>
	public IEffectivityCharacteristic RecuperationCharacteristic
	{
		get
		{
			// The first component with a recuperator specification is used; any later ones are
			// ignored.
			Product recuperator = AllComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification);
			if (recuperator == null)
			{
				return null;
			}
			// Returns null if the inlet recuperation characteristic is not an
			// IEffectivityCharacteristic.
			return (recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).Data.AirInlet.RecuperationCharacteristic as IEffectivityCharacteristic;
		}
	}

	/// <summary>
	/// ERPData
	/// </summary>
	public ErPData ERPData
	{
		get
		{
			// Null when there is no HVAC unit or it has no specification.
			return HVACUnit?.Specification?.Value(AlvoNor.Products.Helper.ErPDataProperty);
		}
	}

	/// <summary>
	/// PerspectiveCamera
	/// </summary>
	public PerspectiveCameraNode PerspectiveCamera { get; private set; }

	/// <summary>
	/// Text
	/// </summary>
	public string Text
	{
		get
		{
			// When an HVAC unit exists, its type is used even if null. The first component's type
			// is used only when there is no HVAC unit.
			if (HVACUnit != null)
			{
				return HVACUnit.Type?.Current;
			}
			return AllComponents.FirstOrDefault()?.Type?.Current;
		}
	}

	/// <summary>
	/// TransportModules
	/// </summary>
	public TransportModule[] TransportModules
	{
		get
		{
			// When there is no HVAC unit or no module data, null is
			// returned rather than an empty array.
			TransportModuleData[] transportModulesData = HVACUnit?.Value(AlvoNor.Products.Helper.TransportModulesProperty);
			// Also covers a missing HVAC unit, because the null-conditional call yields null.
			if (transportModulesData.IsNullOrEmpty())
			{
				return null;
			}
			TransportModule[] transportModules = new TransportModule[transportModulesData.Length];
			for (int i = 0; i < transportModules.Length; i++)
			{
				// Modules are numbered from 1. For example, i = 0 gives the resource text followed
				// by " 1".
				transportModules[i] = new TransportModule(Resources.TransportModuleText + " " + (i + 1), transportModulesData[i].Size, transportModulesData[i].Weight);
			}
			return transportModules;
		}
	}

	/// <summary>
	/// Unit
	/// </summary>
	public Product Unit
	{
		get
		{
			return _unit;
		}
		private set
		{
			// The setter is private, and the only assignment in the code here is in the
			// constructor.
			SetValue(nameof(Unit), value, ref _unit, true);
		}
	}

	/// <summary>
	/// Branches
	/// </summary>
	public List<Branch> Branches
	{
		get
		{
			// Lazy build on first read. A read during regeneration gets a throwaway empty list
			// that is not stored, so it does not start a second build.
			if (_branches == null)
			{
				if (RegeneratingBranches)
				{
					return new List<Branch>();
				}
				else
				{
					// The field is assigned before RegenerateBranches fills it. Nested reads
					// during the fill therefore get this same list instead of starting another
					// build.
					_branches = new List<Branch>();
					RegenerateBranches(_branches);
				}
			}
			return _branches;
		}
		private set
		{
			// Calls RegisterConnectionsChange(false) on every old branch before it is replaced, so
			// the old branches stop being tracked through this object.
			if (_branches != null)
			{
				foreach (Branch branch in _branches)
				{
					branch.RegisterConnectionsChange(false);
				}
			}
			_branches = value;
		}
	}

	/// <summary>
	/// AirInletBranch
	/// </summary>
	public Branch AirInletBranch
	{
		get
		{
			// Returns the first branch whose FlowConnectionTag equals the inlet tag. Equals is
			// called on the tag, so a branch with a null tag simply does not match.
			return Branches.FirstOrDefault(b => LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag.Equals(b.FlowConnectionTag));
		}
	}

	/// <summary>
	/// AirOutletBranch
	/// </summary>
	public Branch AirOutletBranch
	{
		get
		{
			return Branches.FirstOrDefault(b => LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag.Equals(b.FlowConnectionTag));
		}
	}

	/// <summary>
	/// HasAccessories
	/// </summary>
	public bool HasAccessories
	{
		get
		{
			// True only when Accessories returns at least one product.
			return !Accessories.IsNullOrEmpty();
		}
	}

	/// <summary>
	/// Accessories
	/// </summary>
	public Product[] Accessories
	{
		get
		{
			// Returns an empty array rather than null when there is no unit.
			if (Unit == null)
			{
				return new Product[0];
			}
			// The unit together with all its content, with duplicates and null entries removed.
			Product[] products = Unit.ThisAndAllContent().Distinct().NonNull().ToArray();
			if (products.Length == 0)
			{
				return new Product[0];
			}
			// Products with a roof, flange connector, Siphon or UU specification are always kept.
			// Any other product is kept only if it has no specification, no ports, and is
			// contained directly in the HVAC unit or the unit. The unit itself has a compound
			// specification, so it falls outside these cases.
			return products.Where(c => !(c.Specification is LorsaRa.Products.HVAC.Components.Roof.Specification) && !(c.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification) && !(c.Specification is AlvoNor.Products.G8.G4.Siphon.Specification) && !(c.Specification is AlvoNor.Products.UU.Specification) ? (c.Specification == null && c.Ports().IsNullOrEmpty()) && (c.Container == HVACUnit || c.Container == Unit) : true).ToArray();
		}
	}

	/// <summary>
	/// HasHVACAccessories
	/// </summary>
	public bool HasHVACAccessories
	{
		get
		{
			// True only when HVACAccessories is non-null and has at least one item.
			return !HVACAccessories.IsNullOrEmpty();
		}
	}
	#endregion
}
