using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.MVVM.Validation;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI;
using LorsaRa.Data;
using LorsaRa.Math.Connections;
using LorsaRa.Math.Functions;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.FlangeConnector;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Sensor.Pressure;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.UnitWithHeater;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using AlvoNor.Products.G9.Sensor.EDF;
using AlvoNor.Products.G9.Universal.DirectEvaporator;
using AlvoNor.Products.G9.Universal.ElectricHeater;
using AlvoNor.Products.G9.Universal.WaterCooler;
using AlvoNor.Products.G9.Universal.WaterHeater;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Help = LorsaRa.Common.Helper;

namespace AlvoNor.Core
{
	/// <summary>
	/// Provides functions and properties used by the application (both by UI and business logic code).
	/// </summary>
	public static class Helper
	{
		#region Dynamic properties

		public static readonly DynamicProperty OfferNumberProperty = DynamicProperty.Register<string>("OfferNumber", null, true, null, true);


		public static readonly DynamicProperty BackupFileNameProperty;

		public static readonly DynamicProperty PersistentBackupsFolderProperty;

		public static readonly DynamicProperty PersistentBackupDelayProperty;

		public static readonly DynamicProperty RequestedVolumeFlowProperty;

		public static readonly DynamicProperty ExternPressureLossProperty;

		public static readonly DynamicProperty WinterInletInputTemperatureProperty;

		public static readonly DynamicProperty WinterInletInputRelativeHumidityProperty;

		public static readonly DynamicProperty WinterRequestedTemperatureProperty;

		public static readonly DynamicProperty SummerInletInputTemperatureProperty;

		public static readonly DynamicProperty SummerInletInputRelativeHumidityProperty;

		public static readonly DynamicProperty SummerRequestedTemperatureProperty;

		public static readonly DynamicProperty CustomComputationUnitDataProperty;

		public static readonly DynamicProperty UseCondensationUnitProperty;
		#endregion

		#region Brushes
		public static readonly IColor InletComponentBrush = new ColorSRGB(50, 50, 255);
		public static readonly IColor OutletComponentBrush = new ColorSRGB(255, 0, 0);

		public static readonly IColor MARComponentBrush = new ColorSRGB(71, 147, 147);
		#endregion

		#region Layer Ids

		public static Guid BranchLinesLayerId = new Guid("{F2990579-56CD-48C1-8119-F5447437BA51}");

		#endregion Layer Ids

		#region Validation rules

		public static IValueValidator TemperatureValidationRule;

		public static IValueValidator ExternPressureLossValidationRule;

		#endregion Validation rules

		#region Fields

		/// <summary>
		/// Dictionary containing arbitary values indexed by their names. 
		/// The dictionary can be used e.g. to store configuration of the project scope.
		/// </summary>
		private static Dictionary<string, object> _infoDictionary = new Dictionary<string, object>();
		#endregion Fields

		#region Constructor

		/// <summary>
		/// Registers the dynamic properties together with their metadata and creates the validation rules.
		/// </summary>
		static Helper()
		{
			OfferNumberProperty.Metadata.Name(Properties.Resources.OfferNumber);

			BackupFileNameProperty = DynamicProperty.Register<string>("BackupFileNameProperty", null, true, null, true);
			// The backup file name is shown read-only, and is neither saved nor copied when the
			// project is cloned.
			LorsaRa.Common.Metadata.IsEnabled[BackupFileNameProperty.Metadata] = false;
			BackupFileNameProperty.SerializeValue = false;
			BackupFileNameProperty.CloneBehavior = DynamicProperty.CloneBehaviorModes.Ignore;

			// The default backup folder is "VentiCAD" under the user's Documents folder.
			var backupsFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "VentiCAD");
			PersistentBackupsFolderProperty = DynamicProperty.Register<string>("PersistentBackupsFolder", backupsFolder, true, null, true);
			PersistentBackupsFolderProperty.Metadata.Name(new ResourceValue<string>("PersistentBackupsFolder"));
			LorsaRa.Common.Metadata.Group[PersistentBackupsFolderProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_General;

			PersistentBackupDelayProperty = DynamicProperty.Register<int>("BackupDelay", 600, true, null, true);
			LorsaRa.Common.Metadata.Group[PersistentBackupDelayProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_General;
			PersistentBackupDelayProperty.Metadata.Name(Properties.Resources.BackupDelay);

			// 22 °C
			WinterRequestedTemperatureProperty = DynamicProperty.Register<double>("WinterRequestedTemperature", 295.15, true, null, true);
			DescribeProperty(WinterRequestedTemperatureProperty, "RequestedTemperature", Base.Kelvin, Derived.Celsius, Properties.Resources.Winter);

			// 22 °C
			SummerRequestedTemperatureProperty = DynamicProperty.Register<double>("SummerRequestedTemperature", 295.15, true, null, true);
			DescribeProperty(SummerRequestedTemperatureProperty, "RequestedTemperature", Base.Kelvin, Derived.Celsius, Properties.Resources.Summer);

			// 200 m³/h
			RequestedVolumeFlowProperty = DynamicProperty.Register<double>("RequestedVolumeFlow", 200.0 / 3600.0, true, null, true);
			DescribeProperty(RequestedVolumeFlowProperty, "VolumeFlow_Name", Derived.CubicMeterPerSecond, null, Properties.Resources.RequestedValues);

			// -12 °C
			WinterInletInputTemperatureProperty = DynamicProperty.Register<double>("WinterInletInputTemperature", 261.15, true, null, true);
			DescribeProperty(WinterInletInputTemperatureProperty, "InputTemperature", Base.Kelvin, Derived.Celsius, Properties.Resources.Winter);

			// 32 °C
			SummerInletInputTemperatureProperty = DynamicProperty.Register<double>("SummerInletInputTemperature", 305.15, true, null, true);
			DescribeProperty(SummerInletInputTemperatureProperty, "InputTemperature", Base.Kelvin, Derived.Celsius, Properties.Resources.Summer);

			// Relative humidity is stored in percent, 0 to 100.
			WinterInletInputRelativeHumidityProperty = DynamicProperty.Register<double>("WinterInletInputRelativeHumidity", 90.0, true, null, true);
			DescribeProperty(WinterInletInputRelativeHumidityProperty, "InputRelativeHumidity", Derived.RelativeHumidity, null, Properties.Resources.Winter);

			SummerInletInputRelativeHumidityProperty = DynamicProperty.Register<double>("SummerInletInputRelativeHumidity", 50.0, true, null, true);
			DescribeProperty(SummerInletInputRelativeHumidityProperty, "InputRelativeHumidity", Derived.RelativeHumidity, null, Properties.Resources.Summer);

			ExternPressureLossProperty = DynamicProperty.Register<double>("ExternPressureLoss", 100.0, true, null, true);
			DescribeProperty(ExternPressureLossProperty, "ExternPressureLoss", Derived.Pascal, null, Properties.Resources.RequestedValues);

			CustomComputationUnitDataProperty = DynamicProperty.Register<UnitData>("CustomComputationUnitDataProperty", null, true, null, true);
			// Custom computation data is never copied with clones and cannot be edited in the
			// property grid.
			CustomComputationUnitDataProperty.CloneBehavior = DynamicProperty.CloneBehaviorModes.Ignore;
			LorsaRa.Common.Metadata.IsEnabled[CustomComputationUnitDataProperty.Metadata] = false;

			UseCondensationUnitProperty = DynamicProperty.Register<bool>("UseCondensationUnitProperty", true, true, null, true);
			LorsaRa.Common.Metadata.Group[UseCondensationUnitProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
			UseCondensationUnitProperty.Metadata.Name(new ResourceValue<string>("CondensationUnit"));

			// The external pressure loss is accepted from 0 to 1500 Pa.
			ExternPressureLossValidationRule = new RangeValidationRule<double>(0.0, 1500.0, false, true, null, null);
			// -50 °C .. 50 °C
			TemperatureValidationRule = new RangeValidationRule<double>(LorsaRa.Physics.Flows.Helper.ZeroCelsius - 50.0, LorsaRa.Physics.Flows.Helper.ZeroCelsius + 50.0, false, true, Base.Kelvin, Derived.Celsius);
		}

		/// <summary>
		/// Sets the name, quality, display quality and group of the property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <param name="nameKey">The resource key of the name.</param>
		/// <param name="quality">The quality.</param>
		/// <param name="displayQuality">The display quality, or <c>null</c>.</param>
		/// <param name="group">The group.</param>
		private static void DescribeProperty(DynamicProperty property, string nameKey, IQuality quality, IQuality displayQuality, string group)
		{
			property.Metadata.Name(new ResourceValue<string>(nameKey));
			LorsaRa.Common.Metadata.Quality[property.Metadata] = quality;
			if (displayQuality != null)
			{
				LorsaRa.Common.Metadata.DisplayQuality[property.Metadata] = displayQuality;
			}
			LorsaRa.Common.Metadata.Group[property.Metadata] = group;
		}
		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets value of <see cref="InfoDictionary"/> property.
		/// </summary>
		/// <value>The info dictionary.</value>
		public static Dictionary<string, object> InfoDictionary
		{
			get { return _infoDictionary; }
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Gets the port condition tolerance based on the size of the region.
		/// </summary>
		/// <param name="region">The region.</param>
		/// <returns>System.Double.</returns>
		public static double GetPortConditionTolerance(IRegion region)
		{
			Size2 size = Size2.Zero;
			if (region is Rectangle rect)
			{
				size = rect.HalfSize;
			}
			else if (region is Ellipse ell)
			{
				size = ell.HalfSize;
			}
			// The tolerance is 7 % of the smaller half-size, but never below 2.5 mm. A 0.1 × 0.05
			// m rectangle gives 0.05 × 0.07 = 0.0035 m. A 0.02 m half-size gives 0.0014 m, which
			// is raised to the 0.0025 m floor. A region that is neither a rectangle nor an ellipse
			// keeps Size2.Zero and always gets the floor value.
			return Math.Max(Math.Min(size.Width, size.Height) * 0.07, PortRegionConditionTolerance);
		}
		/// <summary>
		/// This is the lower bound for GetPortConditionTolerance, in metres (2.5 mm).
		/// </summary>
		private static double PortRegionConditionTolerance = 2.5 / 1000.0;

		/// <summary>
		/// Creates the view mode for 3D scene.
		/// </summary>
		/// <returns>ViewMode.</returns>
		public static SceneViewMode<Vector3> CreateModelSceneViewMode()
		{
			var edgeMaterial = new LorsaRa.Modelling.Scene.Materials.CurveMaterial<Vector3>(2, new ColorBrush(LorsaRa.Common.Colors.Colors.Black), null, AlvoNor.Products.Helper.SurfaceMeshParametes);
			var surfaceMaterial = new LorsaRa.Modelling.Scene.Materials.SurfaceMaterial<Vector3>(SurfaceModes.Fill, new ColorBrush(LorsaRa.Common.Colors.Colors.White), Products.Helper.SurfaceMeshParametes, edgeMaterial);
			return new SceneViewMode<Vector3>() { DefaultMaterial = surfaceMaterial };
		}
		/// <summary>
		/// Creates the view mode for the schema scene.
		/// </summary>
		/// <returns>ViewMode.</returns>
		public static SceneViewMode<Vector2> CreateSchemaSceneViewMode()
		{
			var edgeMaterial = new LorsaRa.Modelling.Scene.Materials.CurveMaterial<Vector2>(1, new ColorBrush(LorsaRa.Common.Colors.Colors.Black), null, AlvoNor.Products.Helper.SurfaceMeshParametes2D);
			var surfaceMaterial = new LorsaRa.Modelling.Scene.Materials.SurfaceMaterial<Vector2>(SurfaceModes.Fill, new ColorBrush(LorsaRa.Common.Colors.Colors.Black), Products.Helper.SurfaceMeshParametes2D, edgeMaterial);
			return new SceneViewMode<Vector2>() { DefaultMaterial = surfaceMaterial };
		}
		/// <summary>
		/// Creates the 2D scene view mode.
		/// </summary>
		/// <returns>ISceneViewMode&lt;LorsaRa.Math.LinearAlgebra.Vector2&gt;.</returns>
		public static ISceneViewMode<Vector2> CreateSceneViewMode2D()
		{
			var backgroundMaterial = new LorsaRa.Modelling.Scene.Materials.CurveMaterial<Vector2>(1, new ColorBrush(LorsaRa.Common.Colors.Colors.Black), null, AlvoNor.Products.Helper.SurfaceMeshParametes2D);
			var defaulMaterial = new LorsaRa.Modelling.Scene.Materials.SurfaceMaterial<Vector2>(SurfaceModes.Line, new ColorBrush(LorsaRa.Common.Colors.Colors.LightGray), Products.Helper.SurfaceMeshParametes2D, backgroundMaterial);
			var textMaterial = new LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2>("Arial", 8, new ColorSRGB(0, 200, 0));
			return new LorsaRa.Modelling.Scene.SceneViewMode<Vector2>(defaulMaterial, textMaterial: textMaterial);
		}
		/// <summary>
		/// Creates the inlet text material.
		/// </summary>
		/// <param name="fontSize">Size of the font.</param>
		/// <param name="padding">The padding.</param>
		/// <param name="anchor">The content anchor.</param>
		/// <returns>TextMaterial&lt;Vector2&gt;.</returns>
		public static LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2> CreateInletTextMaterial(double fontSize = 7, double padding = 0, RelativePositions anchor = RelativePositions.Bottom)
		{
			return CreateTextMaterial(fontSize, Products.Helper.AirInletColor, padding, FontWeights.Regular, anchor);
		}
		/// <summary>
		/// Creates the outlet text material.
		/// </summary>
		/// <param name="fontSize">Size of the font.</param>
		/// <param name="padding">The padding.</param>
		/// <param name="anchor">The content anchor.</param>
		/// <returns>TextMaterial&lt;Vector2&gt;.</returns>
		public static LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2> CreateOutletTextMaterial(double fontSize = 7, double padding = 0, RelativePositions anchor = RelativePositions.Bottom)
		{
			return CreateTextMaterial(fontSize, Products.Helper.AirOutletColor, padding, FontWeights.Regular, anchor);
		}
		/// <summary>
		/// Creates the MAR text material.
		/// </summary>
		/// <param name="fontSize">Size of the font.</param>
		/// <returns>TextMaterial&lt;Vector2&gt;.</returns>
		public static LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2> CreateMARTextMaterial(double fontSize)
		{
			return CreateTextMaterial(fontSize, Products.Helper.MARColor);
		}
		/// <summary>
		/// Creates the dimension text material.
		/// </summary>
		/// <param name="size">Size of the font.</param>
		/// <returns>TextMaterial&lt;Vector2&gt;.</returns>
		public static LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2> CreateDimensionTextMaterial(double size)
		{
			var surfaceMaterial = new LorsaRa.Modelling.Scene.Materials.SurfaceMaterial<Vector2>(SurfaceModes.None, new ColorBrush(LorsaRa.Common.Colors.Colors.White), Products.Helper.SurfaceMeshParametes2D, null);
			var contentBox = new ContentBox<Vector2>(Size2.Zero, RelativePositions.Top | RelativePositions.Right, Alignment.Center, Alignment.Center, padding: 0, surfaceMaterial: surfaceMaterial);
			return new LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2>("Arial", size, FontStretches.Normal, FontStyles.Normal, FontWeights.Regular, TextDecorations.None, null, Products.Helper.DimensionColor, contentBox);
		}
		/// <summary>
		/// Creates the text material.
		/// </summary>
		/// <param name="size">Size of the font.</param>
		/// <param name="color">The color.</param>
		/// <param name="padding">The padding.</param>
		/// <param name="weight">The weight.</param>
		/// <param name="anchor">The content anchor.</param>
		/// <returns>TextMaterial&lt;Vector2&gt;.</returns>
		public static LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2> CreateTextMaterial(double size, IColor color, double padding = 0, FontWeights weight = FontWeights.Regular, RelativePositions anchor = RelativePositions.Bottom)
		{
			var contentBox = new ContentBox<Vector2>(Size2.Zero, anchor, Alignment.Center, Alignment.Center, padding: padding, surfaceMaterial: null);
			return new LorsaRa.Modelling.Scene.Materials.TextMaterial<Vector2>("Arial", size, FontStretches.Normal, FontStyles.Normal, weight, TextDecorations.None, null, color, contentBox);
		}
		/// <summary>
		/// Gets the pressure characteristic of the specified product.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns>LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantCharacteristic.</returns>
		public static IVolumeFlowDependantCharacteristic GetActivePressureCharacteristicFromProduct(Product product)
		{
			if (product == null)
			{
				return null;
			}
			var ports = product.Ports();
			if (ports.IsNullOrEmpty())
			{
				return null;
			}
			List<ConnectionPath> connectionPaths = new List<ConnectionPath>();
			List<IConnectionPort> loosePorts = new List<IConnectionPort>();
			LorsaRa.Common.Connections.Helper.FindInputsAndOutputs(ports, connectionPaths, loosePorts);
			foreach (var path in connectionPaths)
			{
				foreach (var connection in path.Connections)
				{
					if (connection.GetCharacteristic<LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic>() is IVolumeFlowDependantCharacteristic characteristic)
					{
						if (characteristic.IsActive)
						{
							// The first active pressure characteristic found along the connection
							// paths is returned.
							return characteristic;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Groups the name of the from item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>System.String.</returns>
		public static string GroupNameFromItem(object item)
		{
			if (!(item is Product product))
			{
				return string.Empty;
			}
			if (product.Specification == null)
			{
				return string.Empty;
			}
			return product.Specification.Name;
		}
		/// <summary>
		/// Calculates the condensation.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double Condesation(IConnectionPort input, IConnectionPort output, string context)
		{
			Flow inFlow = input.GetFlow(context);
			Flow outFlow = output.GetFlow(context);
			// Missing flow data on either side gives NaN, which the formatters turn into an empty
			// string.
			if (inFlow == null || outFlow == null)
			{
				return double.NaN;
			}
			var inTemp = inFlow.Temperature();
			var inHumidity = inFlow.RelativeHumidity();
			// Humidity ratios are computed at a fixed 100000 Pa. The inlet and outlet are each
			// evaluated at their own temperature.
			var inAbsHum = inFlow.RelativeHumidity().HumidityRatioOfMoistAir(100000.0, inTemp);
			var outAbsHum = outFlow.RelativeHumidity().HumidityRatioOfMoistAir(100000.0, outFlow.Temperature());
			// If the outlet holds as much moisture as the inlet, or more, nothing condenses and 0
			// is returned, never a negative value.
			if (outAbsHum >= inAbsHum)
			{
				return 0;
			}
			var delta = inAbsHum - outAbsHum;
			// Mass flow uses the inlet volume flow and the inlet air density. The result is kg of
			// water per second; FormatCondensation multiplies by 3600 to show kg/h.
			var massFlow = input.GetFlow(context).VolumeFlow() * inTemp.DensityOfMoistAir(100000.0, inHumidity);
			return delta * massFlow;
		}
		/// <summary>
		/// Gets the drop of the static pressure.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetStaticPressureDrop(this IConnectionPort input, IConnectionPort output, string context)
		{
			var inPress = GetStaticPressure(input, context, false);
			var outPress = GetStaticPressure(output, context, false);

			var drop = inPress - outPress;
			// The drop is taken from unclipped pressures and only the result is clamped. Inlet 120
			// Pa and outlet -30 Pa give 150; outlet above inlet gives 0.
			return Math.Max(0, drop);
		}
		/// <summary>
		/// Gets the static pressure.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <param name="cutNegativeValue">if set to <c>true</c> then negative value is cut to 0.</param>
		/// <returns>System.Double.</returns>
		public static double GetStaticPressure(IConnectionPort port, string context, bool cutNegativeValue = true)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			var press = flow.StaticPressure();
			if (cutNegativeValue)
			{
				// Negative static pressure is shown as 0 unless the caller asks for the raw value.
				return Math.Max(0, press);
			}
			return press;
		}
		/// <summary>
		/// Gets the volume flow.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetVolumeFlow(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			return flow.VolumeFlow();
		}
		/// <summary>
		/// Connects the flange connector.
		/// </summary>
		/// <param name="specification">The specification.</param>
		/// <param name="insertPointPort">The insert point port.</param>
		/// <param name="flangeConnector">The flange connector.</param>
		/// <param name="callSpecificationSet">if set to <c>true</c> [call specification set].</param>
		public static void ConnectFlangeConnector(UniversalCompoundSpecification specification, IConnectionPort insertPointPort, Product flangeConnector, bool callSpecificationSet)
		{
			var owner = insertPointPort.Owner as Product;
			IConnectionPort port = null;
			if (owner.IsInput(insertPointPort))
			{
				// An input port gets the connector's first port and an output port gets its
				// second. A connector with fewer than two ports throws.
				port = flangeConnector.Ports().First();
			}
			else
			{
				port = flangeConnector.Ports().ElementAt(1);
			}
			var connectionData = specification.CreateConnectionData(owner, insertPointPort, flangeConnector, port);
			specification.Data.ProductConnectionsData.Add(connectionData);
			if (callSpecificationSet)
			{
				// The connection is only recorded in the data until Set rebuilds the unit.
				specification.Set(specification.Owner);
			}
		}
		/// <summary>
		/// Gets the flow speed.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetFlowSpeed(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			return flow.Speed();
		}
		/// <summary>
		/// Gets the relative humidity.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetRelativeHumidity(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			return flow.RelativeHumidity();
		}
		/// <summary>
		/// Gets the humidity ratio.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetHumidityRatio(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			var tmp = flow.RelativeHumidity().HumidityRatioOfMoistAir(100000.0, flow.Temperature());
			// The kg/kg ratio is returned in g/kg. For example, 0.0075 becomes 7.5.
			return tmp * 1000;
		}
		/// <summary>
		/// Gets the dew point temperature.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetDewPointTemperature(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			return flow.RelativeHumidity().DewPoint(flow.Temperature());
		}
		/// <summary>
		/// Gets the enthalpy.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetEnthalpy(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			var temp = flow.Temperature();
			var x = flow.RelativeHumidity().HumidityRatioOfMoistAir(100000.0, temp);
			var enthalpy = temp.EnthalpyOf1kgMoistAir(x, 100000.0);
			// The enthalpy is per kg of moist air, at 100000 Pa.
			return enthalpy / 1000; // J -> kJ
		}
		/// <summary>
		/// Gets the temperature.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>System.Double.</returns>
		public static double GetTemperature(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return double.NaN;
			}
			return flow.Temperature();
		}
		/// <summary>
		/// Gets the noise.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <returns>LorsaRa.Physics.Noises.INoise.</returns>
		public static INoise GetNoise(IConnectionPort port, string context)
		{
			Flow flow = port.GetFlow(context);
			if (flow == null)
			{
				return null;
			}
			var noise = flow.Noise();
			if (noise == null)
			{
				return null;
			}
			// The noise is cloned before filtering, so the flow's own noise object is never
			// changed.
			noise = Help.CloneOrDefault<INoise>(noise, null);
			if (noise.WeightFilter != WeightFilter.A)
			{
				noise = noise.ToFilteredNoise(WeightFilter.A);
			}
			return noise;
		}
		/// <summary>
		/// Creates the offset noise.
		/// </summary>
		/// <returns>AcousticData.</returns>
		private static AcousticData CreateOffsetNoise()
		{
			// This sets a flat 4 for every octave band from 63 Hz to 8 kHz, A-weighted.
			return new AcousticData(WeightFilter.A)
			{
				[63.0] = 4,
				[125.0] = 4,
				[250.0] = 4,
				[500.0] = 4,
				[1000.0] = 4,
				[2000.0] = 4,
				[4000.0] = 4,
				[8000.0] = 4
			};
		}
		/// <summary>
		/// Formats the relative humidity.
		/// </summary>
		/// <param name="relativeHumidity">The relative humidity.</param>
		/// <returns>System.String.</returns>
		public static string FormatRelativeHumidity(double relativeHumidity)
		{
			if (double.IsNaN(relativeHumidity))
			{
				return string.Empty;
			}
			return string.Format("{0} {1}", relativeHumidity.ToString("F0", CultureInfo.CurrentCulture), "%");
		}
		/// <summary>
		/// Formats the temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <returns>System.String.</returns>
		public static string FormatTemperature(double temperature)
		{
			if (double.IsNaN(temperature))
			{
				return string.Empty;
			}
			// The value comes in kelvin and is shown in °C. For example, 295.15 is shown as "22.0
			// °C".
			return string.Format("{0} {1}", (temperature - LorsaRa.Physics.Flows.Helper.ZeroCelsius).ToString("F1", CultureInfo.CurrentCulture), "°C");
		}
		/// <summary>
		/// Formats the voltage.
		/// </summary>
		/// <param name="voltage">The voltage.</param>
		/// <returns>System.String.</returns>
		public static string FormatVoltage(double voltage)
		{
			if (double.IsNaN(voltage))
			{
				return string.Empty;
			}
			return string.Format("{0} {1}", voltage.ToString("F0", CultureInfo.CurrentCulture), "V");
		}
		/// <summary>
		/// Formats the current.
		/// </summary>
		/// <param name="voltage">The voltage.</param>
		/// <returns>System.String.</returns>
		public static string FormatCurrent(double voltage)
		{
			if (double.IsNaN(voltage))
			{
				return string.Empty;
			}
			return string.Format("{0} {1}", voltage.ToString("F1", CultureInfo.CurrentCulture), "A");
		}
		/// <summary>
		/// Formats the input power.
		/// </summary>
		/// <param name="inputPower">The input power.</param>
		/// <returns>System.String.</returns>
		public static string FormatInputPower(double inputPower)
		{
			if (double.IsNaN(inputPower))
			{
				return string.Empty;
			}
			// The value comes in watts and is shown in kW. For example, 2500 is shown as "2.50
			// kW".
			return string.Format("{0} {1}", (inputPower / 1000).ToString("F2", CultureInfo.CurrentCulture), "kW");
		}
		/// <summary>
		/// Formats the heat recovery efficiency.
		/// </summary>
		/// <param name="heatRecoveryEfficiency">The heat recovery efficiency.</param>
		/// <returns>System.String.</returns>
		public static string FormatHeatRecoveryEfficiency(double heatRecoveryEfficiency)
		{
			if (double.IsNaN(heatRecoveryEfficiency))
			{
				return string.Empty;
			}
			return string.Format("{0} {1}", heatRecoveryEfficiency.ToString("F0", CultureInfo.CurrentCulture), "%");
		}
		/// <summary>
		/// Formats the pressure.
		/// </summary>
		/// <param name="pressure">The pressure.</param>
		/// <returns>System.String.</returns>
		public static string FormatPressure(double pressure)
		{
			if (double.IsNaN(pressure))
			{
				return string.Empty;
			}
			// The cast truncates toward zero. For example, 99.9 is shown as "99 Pa" and -0.5 as "0
			// Pa".
			return string.Format("{0} {1}", (int)pressure, "Pa");
		}
		/// <summary>
		/// Formats the pressure KP.
		/// </summary>
		/// <param name="pressure">The pressure.</param>
		/// <returns>System.String.</returns>
		public static string FormatPressureKP(double pressure)
		{
			if (double.IsNaN(pressure))
			{
				return string.Empty;
			}
			// The interpolated string formats with the current culture, like the other formatters.
			return $"{pressure / 1000:F2} kPa";
		}
		/// <summary>
		/// Formats the flow speed.
		/// </summary>
		/// <param name="flowSpeed">The flow speed.</param>
		/// <returns>System.String.</returns>
		public static string FormatFlowSpeed(double flowSpeed)
		{
			if (double.IsNaN(flowSpeed))
			{
				return string.Empty;
			}
			return string.Format("{0} {1}", flowSpeed.ToString("F01", CultureInfo.CurrentCulture), "m/s");
		}
		/// <summary>
		/// Formats the revolutions.
		/// </summary>
		/// <param name="revolutions">The revolutions.</param>
		/// <returns>System.String.</returns>
		public static string FormatRevolutions(double revolutions)
		{
			if (double.IsNaN(revolutions))
			{
				return string.Empty;
			}
			// The value comes in revolutions per second and is shown per minute. For example, 25
			// is shown as 1500.
			return string.Format("{0} {1}", (revolutions * 60).ToString("F0", CultureInfo.CurrentCulture), Properties.Resources.Report_RevolutionsUnit);
		}
		/// <summary>
		/// Formats the condensation.
		/// </summary>
		/// <param name="condensation">The condensation.</param>
		/// <returns>System.String.</returns>
		public static string FormatCondensation(double condensation)
		{
			if (double.IsNaN(condensation))
			{
				return string.Empty;
			}
			// The value comes in kg/s and is shown in kg/h. For example, 0.001 is shown as "3.6
			// kg/h".
			return string.Format("{0} {1}", (condensation * 3600).ToString("F1", CultureInfo.CurrentCulture), "kg/h");
		}
		/// <summary>
		/// Determines whether this instance is arrow for port.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <returns><c>true</c> if this instance is arrow for port; otherwise, <c>false</c>.</returns>
		public static bool AddArrowForPort(this IConnectionPort port)
		{
			if (!port.IsAirFlowPort())
			{
				return false;
			}
			var product = port.Owner as Product;
			if (product == null)
			{
				return false;
			}
			// Components inside a container get arrows only when the container uses the universal
			// unit specification.
			if (product.Container != null)
			{
				// We need to draw arrow for every port of every component. 
				// If the specification is not universal unit specification, then we draw arrow only for ports belonging to the main product.
				if (!(product.Container.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification))
				{
					return false;
				}
			}
			var conn = port.Connections.FirstOrDefault();
			if (conn == null)
			{
				return false;
			}
			var other = conn.OtherPort(port);
			// A neighbour that does not expose input or output connections always gets an arrow.
			if (other.InputConnections == null || other.OutputConnections == null)
			{
				return true;
			}
			if (other.InputConnections.Contains(conn))
			{
				// An arrow is drawn only if exactly one of the connections on the neighbour's
				// matching side carries a FlowConnectionReactor. With several, the flow branches
				// and the arrow is left out.
				return other.InputConnections.Count(c => c.HasReactorOfType<FlowConnectionReactor>()) == 1;
			}
			return other.OutputConnections.Count(c => c.HasReactorOfType<FlowConnectionReactor>()) == 1;
		}
		/// <summary>
		/// Removes the component.
		/// </summary>
		/// <param name="unit">The unit.</param>
		/// <param name="removedProduct">The removed product.</param>
		/// <param name="callSpecificationSet">if set to <c>true</c> [call specification set].</param>
		/// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
		public static bool RemoveComponent(UnitData unit, Product removedProduct, bool callSpecificationSet = true)
		{
			// Spec updates are suppressed while several properties change. The single Set happens
			// afterwards in Products.Helper.RemoveComponent, depending on callSpecificationSet.
			using (unit.Specification.SuppressSpecificationSet(false))
			{
				// if we remove condenstation unit then we want to add back unit control product automatically
				if (removedProduct.Specification is AlvoNor.Products.UU.Specification)
				{
					// Removing the condensation unit turns the flag back on, so the unit control
					// product is added again.
					unit.Unit.SetValue(UseCondensationUnitProperty, true);
				}

				// Flange connectors are skipped here. For every other product, each flange
				// property that refers to it is cleared.
				if (!(removedProduct.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification))
				{
					var flangeProperties = unit.ProductFlangeProperties(removedProduct);
					if (flangeProperties != null)
					{
						foreach (var flangeProperty in flangeProperties)
						{
							flangeProperty[removedProduct] = null;
						}
					}
				}
				// if we remove a heater we also remove the water mixing valve if any
				// NOTE: Might be possible to add a steam heater with no wmv
				if (removedProduct.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
				{
					// Clearing the heater's water-mixing-valve property removes the valve together
					// with the heater.
					var wmvProperty = unit.WaterMixingValveProperty(removedProduct);
					if (wmvProperty != null)
					{
						wmvProperty[removedProduct] = null;
					}
				}
				// if we remove a wmv of a heater, then we need to remove the heater aswell, since it would become invalid without the wmv
				if (removedProduct.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification wmvToRemove)
				{
					// The reverse case: removing the valve also clears it on the product it
					// regulates.
					var wmvProperty = unit.WaterMixingValveProperty(wmvToRemove.RegulatedProduct);
					wmvProperty[wmvToRemove.RegulatedProduct] = null;
				}
			}
			return Products.Helper.RemoveComponent(unit.Specification, removedProduct, callSpecificationSet);
		}
		/// <summary>
		/// Gets the name of the component port.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="ownerPorts">The owner ports.</param>
		/// <param name="ownerPort">The owner port.</param>
		/// <returns>System.String.</returns>
		public static string GetComponentPortName(Product owner, IEnumerable<IConnectionPort> ownerPorts, IConnectionPort ownerPort)
		{
			int portCount = ownerPorts.Count();
			// Two-port components are named just input or output. Four-port components, such as
			// heat exchangers, also say which air path they are on.
			if (portCount == 2)
			{
				if (owner.IsInput(ownerPort))
				{
					return LorsaRa.Common.Properties.Resources.Input;
				}
				return LorsaRa.Common.Properties.Resources.Output;
			}
			if (portCount == 4)
			{
				if (owner.IsInput(ownerPort))
				{
					// The tag on the port's first connection decides whether the port belongs to
					// the inlet or the outlet path. A port with no connection makes First throw.
					if (ownerPort.Connections.First().FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
					{
						return Properties.Resources.InletInputPortName;
					}
					return Properties.Resources.OutletInputPortName;
				}
				if (ownerPort.Connections.First().FlowConnectionTag() == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag)
				{
					return Properties.Resources.InletOutputPortName;
				}
				return Properties.Resources.OutletOutputPortName;
			}
			// Any other port count gives an empty name.
			return string.Empty;
		}
		/// <summary>
		/// Gets the port description.
		/// </summary>
		/// <param name="port">The port.</param>
		/// <param name="context">The context.</param>
		/// <param name="cutPortName">Name of the cut port.</param>
		/// <returns>System.String.</returns>
		public static string GetPortDescription(this IConnectionPort port, string context, bool cutPortName)
		{
			string desc = null;
			desc = port.Name;
			if (cutPortName && desc != null)
			{
				int index = desc.IndexOf(" ");
				// The name is cut at the first space. A name that starts with a space is kept
				// whole.
				if (index > 0)
				{
					desc = desc.Substring(0, index);
				}
			}
			if (context != null)
			{
				var flow = port.GetFlow(context);
				if (flow != null)
				{
					// The temperature and humidity lines follow the name on new lines, or stand
					// alone when the port has no name.
					if (desc == null)
					{
						desc = string.Empty;
					}
					else
					{
						desc += "\n";
					}
					desc += FormatTemperature(flow.Temperature()) + "\n";
					desc += FormatRelativeHumidity(flow.RelativeHumidity());
				}
			}
			return desc;
		}
		/// <summary>
		/// Creates the water mixing valve condition.
		/// </summary>
		/// <param name="componentSpecification">The component specification.</param>
		/// <returns>ConditionGroup&lt;Product&gt;.</returns>
		/// <exception cref="System.ArgumentNullException">componentSpecification</exception>
		public static ConditionGroup<Product> CreateWaterMixingValveCondition(LorsaRa.Products.HVAC.Components.Specification componentSpecification)
		{
			ValidationHelper.ValidateNonNullArgument(componentSpecification, "componentSpecification");
			// The required Kv is computed once, when the condition is built, and captured by the
			// predicate.
			var kv = AlvoNor.Products.G7.G1.ESU.Specification.GetRequiredKv(componentSpecification);
			var res = new ConditionGroup<Product>(LogicalMultaryOperators.And);
			res.Children.Add(new ProductContainerCondition());
			res.Children.Add(new ProductSpecificationCondition(typeof(LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)));
			res.Children.Add(new LorsaRa.Common.Conditions.PredicateCondition<Product>(p =>
			{
				var wmvSpecification = p.Specification as AlvoNor.Products.G7.G1.ESU.Specification;
				if (wmvSpecification == null)
				{
					return false;
				}
				var type = p.Type?.Current;
				// Valves with no current type, or with a type starting with "ESUCH" in any letter
				// case, never satisfy this condition.
				if (type == null || type.StartsWith("ESUCH", StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				// After the type checks, any ESU specification passes. The result of IsUsableFor
				// does not affect the return value.
				wmvSpecification.IsUsableFor(componentSpecification, kv);
				return true;
			}
			));
			return res;
		}
		/// <summary>
		/// Creates the port region condition.
		/// </summary>
		/// <param name="connectionPort">The connection port.</param>
		/// <returns>IConditionWritable&lt;Product&gt;.</returns>
		public static LorsaRa.Common.Conditions.ICondition<Product> CreatePortRegionCondition(IConnectionPort connectionPort)
		{
			// A port with no region yields null instead of a condition. Callers that add the
			// result to a group add a null child.
			if (((connectionPort.DP.GetValue(RegionConnectionReactor.RegionProperty, true)) is IRegion region) == false)
			{
				return null;
			}
			return new ProductPortRegionCondition(region);
		}

		/// <summary>
		/// Creates the flange conenctor condition.
		/// </summary>
		/// <param name="firstPort">The first port.</param>
		/// <param name="secondPort">The second port.</param>
		/// <returns>IConditionWritable&lt;Product&gt;.</returns>
		public static LorsaRa.Common.Conditions.IConditionGroupWritable<Product> CreateFlangeConenctorCondition(IConnectionPort firstPort, IConnectionPort secondPort)
		{
			var res = new ConditionGroup<Product>(LogicalMultaryOperators.And);
			res.Operation = LogicalMultaryOperators.And;
			res.Children.Add(ProductContainerCondition.Instance);
			res.Children.Add(new ProductSpecificationCondition(typeof(LorsaRa.Products.HVAC.Components.FlangeConnector.Specification)));
			res.Children.Add(CreatePortRegionCondition(firstPort));
			if (secondPort != null)
			{
				var firstFlangeType = firstPort.FlangeType();
				var secondFlangeType = secondPort.FlangeType();
				res.Children.Add(new LorsaRa.Common.Conditions.PredicateCondition<Product>(p =>
				{
					var ownerPorts = p.Ports();
					// The candidate's first two ports are compared, in order, with the first and
					// second port's flange types. A connector with fewer than two ports makes
					// ElementAt throw.
					if (ownerPorts.ElementAt(0).FlangeType() != firstFlangeType)
					{
						return false;
					}
					if (ownerPorts.ElementAt(1).FlangeType() != secondFlangeType)
					{
						return false;
					}
					return true;
				}));
			}
			return res;
		}

		/// <summary>
		/// Creates the branch accessories condition.
		/// </summary>
		/// <param name="branch">The branch.</param>
		/// <param name="connectionPort">The connection port.</param>
		/// <returns>IConditionWritable&lt;Product&gt;.</returns>
		/// <exception cref="System.ArgumentNullException">branch</exception>
		public static LorsaRa.Common.Conditions.IConditionGroupWritable<Product> CreateBranchAccessoriesCondition(Branch branch, IConnectionPort connectionPort)
		{
			ValidationHelper.ValidateNonNullArgument(branch, "branch");
			var portRegionCondition = CreatePortRegionCondition(connectionPort);
			var specifications = new List<System.Type>();
			// EDF sensors are offered only when the branch contains an IDEO450 or DOMEO210FL unit.
			// Those sensors then skip the port-region check below.
			var allowEdfSensors = branch.AllComponents.Any(p => p.Specification is AlvoNor.Products.G3.IDEO450.Specification || p.Specification is AlvoNor.Products.G3.DOMEO210FL.Specification);

			specifications.Add(typeof(CompoundSpecificationWithPorts));
			if (branch != null)
			{
				if (branch.AllComponents.Any(p => p.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification))
				{
					specifications.Add(typeof(LorsaRa.Products.HVAC.Components.Fan.Specification));
				}
				if (branch.AllComponents.Any(p => p.Specification is LorsaRa.Products.HVAC.Components.Recuperator.Specification))
				{
					specifications.Add(typeof(LorsaRa.Products.HVAC.Components.Recuperator.Specification));
				}
			}
			// The two heater specification types are added to the list only when CanAddHeater
			// returns false. The list is otherwise built from the fan and recuperator types found
			// in the branch.
			if (!CanAddHeater(branch, connectionPort))
			{
				specifications.Add(typeof(LorsaRa.Products.HVAC.Components.Heater.Water.Specification));
				specifications.Add(typeof(LorsaRa.Products.HVAC.Components.Heater.Electric.Specification));
			}
			var res = new ConditionGroup<Product>(LogicalMultaryOperators.And);
			res.Children.Add(ProductContainerCondition.Instance);
			// The listed types (units, and the fan, recuperator and heaters the branch cannot take
			// again) are kept out, subtypes included.
			res.Children.Add(new LorsaRa.Common.Conditions.PredicateCondition<Product>(p => !specifications.Any(t => t.IsInstanceOfType(p.Specification))));
			res.Children.Add(new LorsaRa.Common.Conditions.PredicateCondition<Product>(p =>
			{

				if (p.Groups != null)
				{
					// Products tagged with the component group id are always excluded.
					if (p.Groups.Any(g => g.Id == Products.Helper.ComponentGroupGuId))
					{
						return false;
					}
				}
				if (allowEdfSensors && p.Specification is AlvoNor.Products.G9.Sensor.EDF.Specification)
				{
					return true;
				}
				var ownerPorts = p.Ports();
				if (ownerPorts == null)
				{
					return false;
				}
				if (!ownerPorts.Any(port => port.IsAirFlowPort()))
				{
					return false;
				}
				// portRegionCondition is null when the port has no region.
				return portRegionCondition.IsSatisfied(p);
			}
			));
			var unitSpecification = branch.UnitData.HVACUnit?.Specification;
			if (unitSpecification != null)
			{
				var unitName = unitSpecification.GetType().FullName;
				// This strips "Specification" but keeps the dot before it, so the prefix ends with
				// the namespace separator. "A.G3.X.Specification" becomes "A.G3.X.", so StartsWith
				// matches only types inside that namespace and not a sibling such as "A.G3.X2".
				unitName = unitName.Substring(0, unitName.Length - (".Specification".Length - 1));
				res.Children.Add(new LorsaRa.Common.Conditions.PredicateCondition<Product>(p =>
				{
					// If the unit + main specification is in G2 or G3 family, then we allow only the component, which support 
					var fullName = p.Specification?.GetType().FullName;
					if (fullName != null)
					{
						// Only G2 and G3 component specifications are tied to the unit's
						// namespace. Components from any other family, and products without a
						// specification, always pass this check.
						if (fullName.Contains(".G2.") || fullName.Contains(".G3."))
						{
							return fullName.StartsWith(unitName);
						}
					}
					return true;
				}
				));
			}
			return res;
		}

		/// <summary>
		/// Determines whether [can add heater] [the specified branch].
		/// </summary>
		/// <param name="branch">The branch.</param>
		/// <param name="port">The port.</param>
		/// <returns><c>true</c> if [can add heater] [the specified branch]; otherwise, <c>false</c>.</returns>
		private static bool CanAddHeater(Branch branch, IConnectionPort port)
		{
			// We cannot have heater in outlet air flow
			if (string.Equals(branch.FlowConnectionTag, LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag))
			{
				// No heater is ever allowed in the outlet air flow.
				return false;
			}
			// The input port of the branch decides whether the front or the rear heater slot is
			// checked. Each slot holds at most one heater.
			if (branch.InputPort == port)
			{
				// We can have heater in inlet ait flow path when there is no such in the path already (now!)
				return branch.HeaterInFrontOfUnit == null;
			}
			// We can have heater in outlet ait flow path when there is no such in the path already (now!)
			return branch.HeaterBehindUnit == null;
		}

		/// <summary>
		/// Inserts the component.
		/// </summary>
		/// <param name="specification">The unit specification.</param>
		/// <param name="insertPointPort">The port where the new componene will be inserted.</param>
		/// <param name="newComponent">The product with new component.</param>
		/// <param name="callSpecificationSet">if set to <c>true</c> then Specification.Set is called after data modification.</param>
		/// <returns>UniversalCompoundSpecificationData.ConnectionData.</returns>
		public static UniversalCompoundSpecificationData.ConnectionData InsertComponent(UniversalCompoundSpecification specification, IConnectionPort insertPointPort, Product newComponent, bool callSpecificationSet = true)
		{
			// Insert the component at the end / the beginning of the air flow path
			UniversalCompoundSpecificationData.ConnectionData connectionData = null;
			if (insertPointPort == null)
			{
				// Without an insert point the component is added on its own, with no connection.
				connectionData = new UniversalCompoundSpecificationData.ConnectionData(newComponent);
			}
			else
			{
				if (insertPointPort.Owner == specification.Owner)
				{
					if (insertPointPort.Connections.IsNullOrEmpty())
					{
						var ownerPorts = specification.Owner.Ports();
						// if port does not have any connection (we can not compare ports from different job), find the port with the same name
						insertPointPort = ownerPorts.FirstOrDefault(p => string.Equals(p.Name, insertPointPort.Name));
						if (insertPointPort == null)
						{
							// As a last resort the first air-flow port of the owner is used, and
							// the substitution is logged. First throws if the owner has no
							// air-flow port.
							insertPointPort = ownerPorts.First(p => p.IsAirFlowPort());
							ApplicationLog.Instance.AddEntry("InsertComponent was called with insertPointPort which was not usable.");
						}
					}
					// A port of the unit itself is replaced by the port on the other side of its
					// connection owned by this specification. The new component is attached to
					// that neighbouring component, not to the unit. First throws if no such
					// connection exists.
					insertPointPort = insertPointPort.Connections.First(c => c.Owner == specification).OtherPort(insertPointPort);
				}
				var insertPointProduct = insertPointPort.Owner as Product;
				var region = insertPointPort.DP.GetValue(RegionConnectionReactor.RegionProperty, false) as IRegion;
				var tolerance = GetPortConditionTolerance(region);
				var newComponentPorts = newComponent.Ports();
				var flipHandOrientation = false;
				if (newComponent.Specification is ISpecificationWithRotationRestriction rs)
				{
					flipHandOrientation = !rs.CanRotate;
				}
				// For an input port, the new component goes upstream of the insert point and must
				// offer an output port. For an output port, the new component goes downstream and
				// must offer an input port.
				if (insertPointProduct.IsInput(insertPointPort))
				{
					// find out new input port
					var nextPort = GetCompatiblePort(newComponent, region, tolerance, newComponentPorts, flipHandOrientation, false);
					if (nextPort.IsNull())
					{
						// If no port matches, the component is still added, but as an unconnected
						// entry.
						connectionData = new UniversalCompoundSpecificationData.ConnectionData(newComponent);
					}
					else
					{
						connectionData = specification.CreateConnectionData(newComponent, nextPort, insertPointProduct, insertPointPort);
					}
				}
				else
				{
					// find out new output port
					var nextPort = GetCompatiblePort(newComponent, region, tolerance, newComponentPorts, flipHandOrientation, true);
					if (nextPort.IsNull())
					{
						connectionData = new UniversalCompoundSpecificationData.ConnectionData(newComponent);
					}
					else
					{
						connectionData = specification.CreateConnectionData(insertPointProduct, insertPointPort, newComponent, nextPort);
					}
				}
			}
			if (connectionData != null)
			{
				specification.Data.ProductConnectionsData.Add(connectionData);
			}
			if (callSpecificationSet)
			{
				specification.Set(specification.Owner);
			}
			return connectionData;
		}

		/// <summary>
		/// Gets the compatible port.
		/// </summary>
		/// <param name="newComponent">The new component.</param>
		/// <param name="region">The region.</param>
		/// <param name="tolerance">The tolerance.</param>
		/// <param name="newComponentPorts">The new component ports.</param>
		/// <param name="testOrientation">if set to <c>true</c> [test orientation].</param>
		/// <param name="hasToBeInput">if set to <c>true</c> [has to be input].</param>
		/// <returns>IConnectionPort.</returns>
		private static IConnectionPort GetCompatiblePort(Product newComponent, IRegion region, double tolerance, IList<IConnectionPort> newComponentPorts, bool testOrientation, bool hasToBeInput)
		{
			// Ports are first filtered by region compatibility with the insert point. The first
			// air-flow port whose direction matches hasToBeInput is then taken. ToArray forces the
			// filter to run now, before Reverse can change the component.
			var nextPort = newComponentPorts.Where(p => RegionConnectionReactor.AreCompatible(region, p.DP.GetValue(RegionConnectionReactor.RegionProperty, false) as IRegion, testOrientation, tolerance)).ToArray().FirstOrDefault(p => p.IsAirFlowPort() && hasToBeInput == newComponent.IsInput(p));
			// A reversible component that has no matching port gets one retry after Reverse.
			// Reverse changes the component itself, so a component that still fails stays
			// reversed.
			if (nextPort.IsNull() && newComponent.Specification is IReversibleSpecification reversibleSpecification)
			{
				reversibleSpecification.Reverse();
				// This is the same query as above, run again after the reversal. IsInput is
				// evaluated anew, so the swapped directions take effect.
				nextPort = newComponentPorts.Where(p => RegionConnectionReactor.AreCompatible(region, p.DP.GetValue(RegionConnectionReactor.RegionProperty, false) as IRegion, testOrientation, tolerance)).ToArray().FirstOrDefault(p => p.IsAirFlowPort() && hasToBeInput == newComponent.IsInput(p));
			}
			return nextPort;
		}

		/// <summary>
		/// Inserts the component between products.
		/// </summary>
		/// <param name="specification">The specification.</param>
		/// <param name="firstComponent">The first component.</param>
		/// <param name="secondComponent">The second component.</param>
		/// <param name="newComponent">The new component.</param>
		/// <param name="callSpecificationSet">if set to <c>true</c> [call specification set].</param>
		/// <exception cref="System.InvalidOperationException">First and second component can not be the same product.</exception>
		public static void InsertComponentBetweenProducts(UniversalCompoundSpecification specification, Product firstComponent, Product secondComponent, Product newComponent, bool callSpecificationSet = true)
		{
			if (firstComponent == secondComponent)
			{
				throw new InvalidOperationException("First and second component can not be the same product.");
			}

			// The existing direct connection from first to second must exist, or First throws. The
			// two new connections are added before the old one is removed, so the list never loses
			// the link between the two products.
			var connectionData = specification.Data.ProductConnectionsData.First(cd => cd.InputProduct == firstComponent && cd.OutputProduct == secondComponent);
			// The new component must have one air-flow input and one air-flow output. Otherwise
			// First throws before anything is changed.
			var firstFlowPort = newComponent.Ports().First(p => p.IsAirFlowPort() && newComponent.IsInput(p));
			var secondFlowPort = newComponent.Ports().First(p => p.IsAirFlowPort() && !newComponent.IsInput(p));
			var addedCd = specification.CreateConnectionData(connectionData.InputProduct, connectionData.InputProductPort, newComponent, firstFlowPort);
			specification.Data.ProductConnectionsData.Add(addedCd);
			addedCd = specification.CreateConnectionData(newComponent, secondFlowPort, connectionData.OutputProduct, connectionData.OutputProductPort);
			specification.Data.ProductConnectionsData.Add(addedCd);
			specification.Data.ProductConnectionsData.Remove(connectionData);
			if (callSpecificationSet)
			{
				specification.Set(specification.Owner);
			}
		}
		/// <summary>
		/// Selects the regulator.
		/// </summary>
		/// <param name="specificationWithRegulator">The specification with regulator.</param>
		/// <returns>Product.</returns>
		public static Product SelectRegulator(ISpecificationWithRegulator specificationWithRegulator)
		{
			// Without a specification or a catalogue, no regulator is chosen.
			if (specificationWithRegulator == null || DataSource.Instance == null)
			{
				return null;
			}
			if (specificationWithRegulator is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
			{
				// A new default G9 regulator product matching the component kind is tried first.
				// It is returned only if the component accepts it.
				var heater = new Product
				{
					Specification = new AlvoNor.Products.G9.Universal.ElectricHeater.Specification
					{
						Data = new AlvoNor.Products.G9.Universal.ElectricHeater.Data()
					}
				};
				if (specificationWithRegulator.IsValidRegulator(heater.Specification as LorsaRa.Products.Regulators.ISpecificationBase))
				{
					return heater;
				}
			}
			else if (specificationWithRegulator is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
			{
				var heater2 = new Product
				{
					Specification = new AlvoNor.Products.G9.Universal.WaterHeater.Specification
					{
						Data = new AlvoNor.Products.G9.Universal.WaterHeater.Data()
					}
				};
				if (specificationWithRegulator.IsValidRegulator(heater2.Specification as LorsaRa.Products.Regulators.ISpecificationBase))
				{
					return heater2;
				}
			}
			else if (specificationWithRegulator is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
			{
				var heater = new Product
				{
					Specification = new AlvoNor.Products.G9.Universal.DirectEvaporator.Specification
					{
						Data = new AlvoNor.Products.G9.Universal.DirectEvaporator.Data()
					}
				};
				if (specificationWithRegulator.IsValidRegulator(heater.Specification as LorsaRa.Products.Regulators.ISpecificationBase))
				{
					return heater;
				}
			}
			else if (specificationWithRegulator is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
			{
				var heater = new Product
				{
					Specification = new AlvoNor.Products.G9.Universal.WaterCooler.Specification
					{
						Data = new AlvoNor.Products.G9.Universal.WaterCooler.Data()
					}
				};
				if (specificationWithRegulator.IsValidRegulator(heater.Specification as LorsaRa.Products.Regulators.ISpecificationBase))
				{
					return heater;
				}
			}
			// The fallback is the first G9 universal product in the catalogue, and a clone of it
			// is returned.
			var item = DataSource.Instance.Query<Product>().FirstOrDefault(p => p.Specification is AlvoNor.Products.G9.Universal.Specification);
			if (!item.IsNull() && specificationWithRegulator.IsValidRegulator(item.Specification as LorsaRa.Products.Regulators.ISpecificationBase))
			{
				return Help.CloneOrDefault<Product>(item, null);
			}
			return null;
		}

		/// <summary>
		/// Translates the branch name.
		/// </summary>
		/// <param name="flowConnectionTag">The flow connection tag.</param>
		/// <returns>System.String.</returns>
		public static string TranslateBranchName(string flowConnectionTag)
		{
			if (flowConnectionTag == LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag ||
				flowConnectionTag == LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag)
			{
				// The first "Air" in the tag is removed, and the rest is used as the resource key.
				// Other tags are returned unchanged.
				return new LorsaRa.Common.Collections.ResourceValue<string>(flowConnectionTag.Remove(flowConnectionTag.IndexOf("Air"), 3)).Current;
			}
			return flowConnectionTag;
		}
		/// <summary>
		/// Gets the product description.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <param name="context">The context.</param>
		/// <param name="forTooltip">if set to <c>true</c> [for tooltip].</param>
		/// <returns>System.String.</returns>
		/// <exception cref="System.ArgumentNullException">unitData</exception>
		public static string GetProductDescription(this UnitData unitData, Product product, string context, bool forTooltip = false)
		{
			ValidationHelper.ValidateNonNullArgument(unitData, "unitData");
			if (product == null)
			{
				return null;
			}
			var spec = product.Specification;
			var res = new List<string>();
			// add product type - skip for unit since it is available in the unit block
			if (product.Type != null && !(spec is LorsaRa.Products.HVAC.Units.Specification))
			{
				res.Add(product.Type.Current);
			}
			// Add additional info
			if (spec is LorsaRa.Products.HVAC.Components.Fan.Specification)
			{
				res.Add(FormatVoltage(LorsaRa.Products.Helper.RatedVoltage(product)));
				res.Add(FormatInputPower(LorsaRa.Products.Helper.InputPower(product)));
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Filter.Specification)
			{
				if (forTooltip)
				{
					var filterContent = LorsaRa.Common.Collections.Helper.Value<List<string>>(product, Products.Helper.FilterContentProperty);
					if (filterContent != null)
					{
						res.AddRange(filterContent);
					}
				}
				else
				{
					// Tooltips list the full filter content; otherwise only the filtration class
					// is shown.
					res.Add(((spec as LorsaRa.Products.HVAC.Components.Filter.Specification).FiltrationClass.ToString()));
				}
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Recuperator.Specification)
			{
				if (context != null)
				{
					var effectivity = LorsaRa.Common.Collections.Helper.Value<double>(product, AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty.ForContext(context));
					res.Add(FormatHeatRecoveryEfficiency(effectivity));
					if (context.Contains("Winter"))
					{
						var condensationValueProperty = AlvoNor.Products.Helper.ImmediateOutletWaterCondensationProperty.ForContext(context);
						// A stored condensation value takes precedence over computing one from the
						// port flows.
						if (product.Contains(condensationValueProperty))
						{
							res.Add(FormatCondensation(LorsaRa.Common.Collections.Helper.Value<double>(product, condensationValueProperty)));
						}
						else
						{
							var ports = product.Ports();
							if (!ports.IsNullOrEmpty())
							{
								var recuperator = spec as LorsaRa.Products.HVAC.Components.Recuperator.Specification;
								// Only the outlet-flow ports are used, so the condensation
								// reported is that of the extract air passing through the
								// exchanger.
								var recuperatorPorts = ports.Where(p => p.IsAirOutletFlowPort());
								var inlet = recuperatorPorts.IsNullOrEmpty() ? null : recuperatorPorts.FirstOrDefault(p => product.IsInput(p));
								var outlet = recuperatorPorts.IsNullOrEmpty() ? null : recuperatorPorts.FirstOrDefault(p => !product.IsInput(p));
								var condensation = Condesation(inlet, outlet, context);
								// Rotary condensation exchangers label the value as humidity
								// transfer.
								if (recuperator.Data.Type == LorsaRa.Products.HVAC.Components.Recuperator.Type.RotoCondensation)
								{
									res.Add(AlvoNor.Products.Properties.Resources.HumidityTransfer + " " + FormatCondensation(condensation));
								}
								else
								{
									res.Add(FormatCondensation(condensation));
								}
							}
						}
					}
				}
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Damper.Specification)
			{
				var damper = spec as LorsaRa.Products.HVAC.Components.Damper.Specification;
				if (damper.Actuator != null && damper.Actuator.Type != null)
				{
					res.Add(damper.Actuator.Type.Current);
				}
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
			{
				res.Add(FormatVoltage(LorsaRa.Products.Helper.RatedVoltage(product)));
				if (context != null)
				{
					res.Add(FormatInputPower(LorsaRa.Products.Helper.ImmediateInputPower(product, context)));
				}
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
			{
				res.Add(unitData.GetWaterTemperatureData(product, context, LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag).ToString());
			}
			else if (spec is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
			{
				res.Add(unitData.GetWaterTemperatureData(product, context, LorsaRa.Physics.Flows.Helper.WaterCoolingFlowConditionTag).ToString());
			}
			return res.ToText();
		}
		/// <summary>
		/// Determines whether [is outside of erp limit] [the specified fan characteristic].
		/// </summary>
		/// <param name="fanCharacteristic">The fan characteristic.</param>
		/// <param name="volumeFlow">The volume flow.</param>
		/// <param name="externPressureLoss">The extern pressure loss.</param>
		/// <returns><c>true</c> if [is outside of erp limit] [the specified fan characteristic]; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.ArgumentNullException">fanCharacteristic</exception>
		public static bool IsOutsideOfErpLimit(VolumeFlowDependantGraphCharacteristic fanCharacteristic, double volumeFlow, double externPressureLoss)
		{
			ValidationHelper.ValidateNonNullArgument(fanCharacteristic, "fanCharacteristic");
			var spline = GetERPLimitSpline(fanCharacteristic, null, null);
			if (spline == null)
			{
				return false;
			}
			var splineDomain = spline.Domain as IInterval<double>;
			if (splineDomain == null)
			{
				return false;
			}
			// The spline's domain end maps to fromVf and its start maps to toVf, so fromVf is the
			// larger volume flow of the limit. maxPress is the pressure at the normalised value 1
			// of the Y axis.
			var fromVf = fanCharacteristic.XAxis.GetInverseValue(splineDomain.ToValue);
			var toVf = fanCharacteristic.XAxis.GetInverseValue(splineDomain.FromValue);
			var maxPress = fanCharacteristic.YAxis.GetInverseValue(1);

			// The requested flow arrives in m³/s and is converted to the fan characteristic's
			// X-axis quality before any comparison.
			volumeFlow = LorsaRa.Common.Qualities.Helper.Convert(volumeFlow, Derived.CubicMeterPerSecond, fanCharacteristic.XAxisQuality);
			// Both margins are 7 %. With fromVf = 1000 and maxPress = 800, the flow must exceed
			// 1070 to fail outright, and a pressure must exceed the limit by more than 56.
			var deltaX = fromVf * 0.07;
			var deltaY = maxPress * 0.07;
			if (fromVf + deltaX < volumeFlow)
			{
				return true;
			}
			// The pressure limit is checked only between toVf and fromVf, and only when that span
			// is wider than 50 in X-axis units. Narrower spans are never rejected here.
			if (toVf < volumeFlow && fromVf - toVf > 50 && !(fromVf < volumeFlow))
			{
				// find real Vf in that point
				var realFan = fanCharacteristic.XAxis.Function.Evaluate(volumeFlow - deltaX);
				// find px in that point
				var maxFanPressure = spline.Evaluate(realFan);
				var tmp = fanCharacteristic.YAxis.GetInverseValue(maxFanPressure);
				if ((tmp - deltaY) > externPressureLoss)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Gets the er p_ limit spline.
		/// </summary>
		/// <param name="fanCharacteristic">The fan characteristic.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="range">The range.</param>
		/// <returns>IFunction1&lt;System.Double, System.Double&gt;.</returns>
		public static IFunction1<double, double> GetERPLimitSpline(VolumeFlowDependantGraphCharacteristic fanCharacteristic, Interval<double> domain, Interval<double> range)
		{
			if (fanCharacteristic == null)
			{
				return null;
			}
			var fromToVolFlows = fanCharacteristic.Domain as IInterval<double>;
			var pxRange = fanCharacteristic.YAxis.Range;

			// A characteristic without an "ERPLimit" spline set has no limit, and null is
			// returned.
			if (fanCharacteristic.Page.SingleItem.SplineSets.TryGetValue("ERPLimit", out var erpLimit))
			{
				var spline = erpLimit.Evaluate(1.0).Spline;
				// Without both domain and range, the spline is returned in its normalised 0..1
				// coordinates.
				if (domain != null && range != null)
				{
					//1. nacist bod z splines (0.0 - 1.0)
					//2. prevest na fakticky rozsah v casti X pocitam Y,Z z domainu
					//3. prevest na fakticky rozsah v casti Y pocitam X,Z z rangeu
					//4. vypocet je dany: Y = domain.FromValue + (domain.ToValue - domain.FromValue) * point.X , nyni vypocet Z : Z = (Y - domain.FromValue) / (domain.ToValue - domain.FromValue)

					var points = spline.Points.ToList();
					for (int i = 0; i < points.Count; i++)
					{
						var x = points[i].X1;
						// This maps normalised x to a real volume flow and then into the requested
						// domain. With flows 0..1000, x = 0.5 gives 500; with domain 0..2000 that
						// becomes 0.25.
						x = fromToVolFlows.FromValue + (fromToVolFlows.ToValue - fromToVolFlows.FromValue) * x;
						x = (x - domain.FromValue) / (domain.ToValue - domain.FromValue);

						var y = points[i].X2;
						// Pressure goes the same way through the Y-axis range and the requested
						// range. The result is capped at 1.0, so the curve never leaves the top of
						// the view; values below 0 are left as they are.
						y = pxRange.FromValue + (pxRange.ToValue - pxRange.FromValue) * y;
						y = (y - range.FromValue) / (range.ToValue - range.FromValue);

						if (y > 1.0)
						{
							y = 1.0;
						}
						points[i] = new Vector2(x, y);
					}
					// If the curve ends below 0.95 of the height, a point is appended at the x
					// where the inverted spline reaches 1.0, so the line extends to the top edge.
					if (points.Last().X2 < 0.95)
					{
						var spl = new LinearSplineInterpolation(points).Invert();
						var zeroX = spl.Evaluate(1.0);
						points.Add(new Vector2(zeroX, 1.0));
					}

					// Extrapolation is turned off, so evaluating outside the rescaled points is
					// left to LinearSplineInterpolation's own handling of that case.
					return new LinearSplineInterpolation(points) { AllowExtrapolation = false };
				}
				return spline;
			}
			return null;
		}
		/// <summary>
		/// Gets the color of the branch brush.
		/// </summary>
		/// <param name="branch">The branch.</param>
		/// <returns>LorsaRa.Common.Colors.IColor.</returns>
		public static IColor GetBranchBrush(this Branch branch)
		{
			if (branch == null)
			{
				return null;
			}
			if (branch.FlowConnectionTag != null && branch.FlowConnectionTag.Contains("Inlet"))
			{
				return InletComponentBrush;
			}
			return OutletComponentBrush;
		}

		/// <summary>
		/// Gets the product type.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns>System.String.</returns>
		public static string GetType(Product product)
		{
			string type = product.Type.CurrentOrDefault();
			if (product.Container != null)
			{
				// For recuperator units and units with a heater, the container's type is appended,
				// or it stands alone when the product has no type.
				if (product.Container.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification || product.Container.Specification is LorsaRa.Products.HVAC.Units.UnitWithHeater.Specification)
				{
					if (string.IsNullOrEmpty(type))
					{
						type = product.Container.Type.CurrentOrDefault();
					}
					else
					{
						type = type + " " + product.Container.Type.CurrentOrDefault();
					}
				}
			}
			return type;
		}
		/// <summary>
		/// Converts the port to text.
		/// </summary>
		/// <param name="connectionPort">The connection port.</param>
		/// <returns>System.String.</returns>
		public static string PortToText(this IConnectionPort connectionPort)
		{
			var region = connectionPort.Region();
			if (region is Ellipse ellipse)
			{
				// Half-sizes are in metres; × 2000 gives the full size in mm. For example, 0.0625
				// is shown as 125.
				return string.Format(Properties.Resources.PortCircle, (ellipse.HalfSize.Width * 2000).FormatWithRounding("F0"));
			}
			if (region is Rectangle rect)
			{
				return string.Format(Properties.Resources.PortRectangular, (rect.HalfSize.Width * 2000).FormatWithRounding("F0"), (rect.HalfSize.Height * 2000).FormatWithRounding("F0"));
			}
			return null;
		}
		/// <summary>
		/// Reconfigures the minireg digireg.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="dataSource">The data source.</param>
		/// <param name="unit">The unit.</param>
		/// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
		public static bool ReconfigureMiniregDigireg(IList<Product> items, IDataSource dataSource, UnitData unit)
		{
			var u = unit.HVACUnit;
			var airInletBranch = unit.AirInletBranch;
			if (u != null && airInletBranch != null)
			{
				var ht = 0.0;
				var hb = airInletBranch.HeaterBehindUnit;
				if (hb != null)
				{
					ht += hb.InputPower();
				}
				var ht2 = u.Content.FirstOrDefault(i => i.Item.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);
				if (ht2 != null)
				{
					ht += ht2.Item.InputPower();
				}
				// Without any electric heater power, nothing is reconfigured.
				if (ht > 0)
				{
					// in winter (and in fact always, we can query summer now), heater2 has got always higher required power. Because of that we can replace both heaters
					return ReplaceDigireg(items, ht, 0, dataSource) || ReplaceMigireg(items, ht, dataSource);
				}
			}
			return false;
		}
		/// <summary>
		/// Replaces the miniregates MINIREG.
		/// </summary>
		/// <param name="itemsSource">The items source.</param>
		/// <param name="heaterInputPower">The heater input power.</param>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
		public static bool ReplaceMigireg(IList<Product> itemsSource, double heaterInputPower, IDataSource dataSource)
		{
			var pos = itemsSource.IndexOf(p => p.Specification is AlvoNor.Products.G9.MINIREG.Specification, true);
			if (pos < 0)
			{
				return false;
			}
			var clone = itemsSource[pos].Clone();
			var spec = clone.Specification as AlvoNor.Products.G9.MINIREG.Specification;
			double maxUnitHeaterPower = GetUnitHeaterPower(spec.Data.ControlUnit, 0);
			// do not replace, if there is the same or greater power
			if (maxUnitHeaterPower >= heaterInputPower)
			{
				return false;
			}
			// find max required heater power, MINIREG can reconfigure just one heater
			heaterInputPower = Math.Max(maxUnitHeaterPower, heaterInputPower);

			var q = dataSource.Query<Product>();
			// This picks the control unit with the smallest power that still covers the demand.
			// When none covers it, the regulator is removed from the list. Either way true is
			// returned, because the list has changed.
			var best = q.Where(p => p.Specification is AlvoNor.Products.G9.MINIREG.ControlUnit.Specification && GetUnitHeaterPower(p, 0) >= heaterInputPower).ToArray().OrderBy(p => GetUnitHeaterPower(p, 0)).FirstOrDefault();
			if (best != null)
			{
				spec.Data.ControlUnit = best.Clone();
				spec.UpdateTypeAndPriceListKey();
				itemsSource[pos] = clone;
			}
			else
			{
				itemsSource.RemoveAt(pos);
			}
			return true;
		}
		/// <summary>
		/// Replaces the digireg DIGIREG.
		/// </summary>
		/// <param name="itemsSource">The items source.</param>
		/// <param name="heaterInputPower">The heater input power.</param>
		/// <param name="heaterRatedVoltage">The heater rated voltage.</param>
		/// <param name="dataSource">The data source.</param>
		/// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
		public static bool ReplaceDigireg(IList<Product> itemsSource, double heaterInputPower, double heaterRatedVoltage, IDataSource dataSource)
		{
			var pos = itemsSource.IndexOf(p => p.Specification is AlvoNor.Products.G9.DIGIREG.Specification, true);
			if (pos < 0)
			{
				return false;
			}
			var clone = itemsSource[pos].Clone();
			var spec = clone.Specification as AlvoNor.Products.G9.DIGIREG.Specification;
			double maxUnitHeaterPower = GetUnitHeaterPower(spec.Data.ControlUnit, heaterRatedVoltage);
			// do not replace, if there is the same or greater power
			if (maxUnitHeaterPower >= heaterInputPower)
			{
				return false;
			}
			// find max required heater power, DIGIREG can refonfigure just only one heater
			heaterInputPower = Math.Max(maxUnitHeaterPower, heaterInputPower);

			var q = dataSource.Query<Product>();
			// This is the same selection as for MINIREG, with the power evaluated at the given
			// rated voltage.
			var best = q.Where(p => p.Specification is AlvoNor.Products.G9.DIGIREG.ControlUnit.Specification && GetUnitHeaterPower(p, heaterRatedVoltage) >= heaterInputPower).ToList().OrderBy(p => GetUnitHeaterPower(p, heaterRatedVoltage)).FirstOrDefault();
			if (best != null)
			{
				spec.Data.ControlUnit = best.Clone();
				spec.UpdateTypeAndPriceListKey();
				itemsSource[pos] = clone;
			}
			else
			{
				itemsSource.RemoveAt(pos);
			}
			return true;
		}
		/// <summary>
		/// Gets the type of the revolution control.
		/// </summary>
		/// <param name="revolutionControl">The revolution control.</param>
		/// <param name="param">The parameter.</param>
		/// <returns>System.String.</returns>
		public static string GetRevolutionControlText(AlvoNor.Products.Helper.RevolutionControl revolutionControl, object param)
		{
			Product motor = null;
			if (revolutionControl == AlvoNor.Products.Helper.RevolutionControl.PowerCharacteristicsOfMotor)
			{
				var item = param as Product;
				if (item == null)
				{
					var ud = param as UnitData;
					if (ud != null)
					{
						motor = ud.HVACUnit;
					}
				}
				else if (item.Specification is LorsaRa.Products.Regulators.ISpecificationBase sb)
				{
					motor = sb.RegulatedProduct;
				}
				else if (item.Specification is LorsaRa.Products.HVAC.Units.Specification)
				{
					motor = item;
				}
				// If no single motor can be found, the text is the multi-state motor; otherwise it
				// is the single-state one. Control types other than motor power characteristics
				// use their enum name.
				if (motor == null)
				{
					return AlvoNor.Products.Properties.Resources.MultiStateMotor;
				}
				return AlvoNor.Products.Properties.Resources.SignleStateMotor;
			}
			return revolutionControl.ToString();
		}
		/// <summary>
		/// Creates the scheme arrow.
		/// </summary>
		/// <returns>LorsaRa.Math.LinearAlgebra.Geometry.D2.Polygon.</returns>
		public static Polygon CreateSchemeArrow()
		{
			// The arrow points along +x. Its shaft is s wide, its head is 3s tall, and the lengths
			// are scaled by 1.5 at the tip and 1.25 at the tail.
			var s = AlvoNor.Products.Helper.SymbolSize / 3.0;
			var s2 = s / 2.0;
			return new Polygon(
					new Vector2[] {
							new Vector2(0,s2 ),
							new Vector2(0,s+s2 ),
							new Vector2((s + s2) * 1.5,0.0),
							new Vector2(0,-s -s2),
							new Vector2(0,-s2),
							new Vector2((-s-s2) * 1.25,-s2),
							new Vector2((-s -s2)* 1.25,s2)
					}
					);
		}
		/// <summary>
		/// Gets the center in world space.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>Vector2.</returns>
		public static Vector2 GetCenterInWorldSpace(LorsaRa.Modelling.Scene.Nodes.ISceneNode<Vector2> node)
		{
			var box = node?.BoundingBox;
			if (box == null)
			{
				// A node without a bounding box gives the origin.
				return Vector2.Zero;
			}
			var position = box.Position;
			if (node.Parent != null && node.Parent.HasTransformation)
			{
				// The box position is in the parent's space and is moved to world space only when
				// the parent has a transformation.
				position = node.Parent.GlobalTransformation.TransformPoint(position);
			}
			return position;
		}
		/// <summary>
		/// Determines whether [is in regulation group] [the specified product].
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns><c>true</c> if [is in regulation group] [the specified product]; otherwise, <c>false</c>.</returns>
		public static bool IsInRegulationGroup(Product product)
		{
			if (!(product.Specification is LorsaRa.Products.Regulators.ISpecificationBase))
			{
				if (!(product.Specification is LorsaRa.Products.HVAC.Components.Sensor.Pressure.Specification))
				{
					if (!(product.Specification is LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification))
					{
						if (!(product.Specification is AlvoNor.Products.G9.DIGIREG.ControlUnit.Specification))
						{
							if (!(product.Specification is AlvoNor.Products.G9.MINIREG.ControlUnit.Specification))
							{
								// Anything inside a regulator container counts as part of the
								// regulation group.
								if (!(product.Container != null && product.Container.Specification is LorsaRa.Products.Regulators.ISpecificationBase))
								{
									if (!(product.Specification is LorsaRa.Products.Electrical.Components.Actuator.Specification))
									{
										return product.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification;
									}
								}
							}
						}
					}
				}
			}
			// Reached when any of the checks above matched.
			return true;
		}

		/// <summary>
		/// Determines whether the specified view is curve.
		/// </summary>
		/// <typeparam name="V"></typeparam>
		/// <param name="view">The view.</param>
		/// <returns><c>true</c> if the specified view is curve; otherwise, <c>false</c>.</returns>
		public static bool IsCurve<V>(this LorsaRa.Modelling.Scene.Views.IGeometryView<V> view) where V : struct, LorsaRa.Math.LinearAlgebra.IVector<V, double>
		{
			return view.Material is LorsaRa.Modelling.Scene.Materials.CurveMaterial<V>;
		}
		#region Product report properties
		public static IProperty[] CondensationUnitReportProperties
		{
			get;
			private set;
		}

		public static IProperty[] CommunicationModuleTypeReportProperties
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes the properties.
		/// </summary>
		public static void InitProperties()
		{
			var typeProperty = LorsaRa.Products.Product.TypeProperty.CloneWithForcedMetadata();
			var dimensionsProperty = new LorsaRa.Products.DimensionsProperty(
				Properties.Resources.DimensionsProperty,
				(LorsaRa.Common.Qualities.Helper.Multiply(Base.Meter, Prefixes.Milli)),
				LorsaRa.Products.Helper.WidthProperty,
				LorsaRa.Products.Helper.DepthProperty,
				LorsaRa.Products.Helper.HeightProperty);
			dimensionsProperty.Metadata.NumberFormat("F0");
			typeProperty.Metadata.Name(new ResourceValue<string>(nameof(Properties.Resources.CondensationUnitType)));
			var powerCableProprty = Products.Helper.PowerCableTypeProperty.Property.CloneWithForcedMetadata();
			var powerCableVoltageProperty = powerCableProprty.Metadata.Name();
			// The power-cable column is marked with " *)" to refer to a footnote.
			powerCableProprty.Metadata.Name(powerCableVoltageProperty + " *)");
			var cooling = new LorsaRa.Common.PropertyDefinitions.CombinedProperty(
				Properties.Resources.TotalCoolingPower + " (MIN/NOM/MAX)",
				" / ",
				Products.Helper.TotalMinimalCoolingPowerProperty.Property,
				Products.Helper.TotalNominalCoolingPowerProperty.Property,
				Products.Helper.TotalMaximalCoolingPowerProperty.Property);
			cooling.Metadata.NumberFormat("F1");

			var heating = new LorsaRa.Common.PropertyDefinitions.CombinedProperty(
				Properties.Resources.TotalHeatingPower + " (MIN/NOM/MAX)",
				" / ",
				Products.Helper.TotalMinimalHeatingPowerProperty.Property,
				Products.Helper.TotalNominalHeatingPowerProperty.Property,
				Products.Helper.TotalMaximalHeatingPowerProperty.Property);
			heating.Metadata.NumberFormat("F1");
			CondensationUnitReportProperties = new IProperty[]
			{
				typeProperty,
				cooling,
				heating,
				DelegateProperty.Create<Product, string>(Properties.Resources.Voltage, (product) =>
				{
					// Any rated voltage other than exactly 230.0, including NaN, is reported as
					// the three-phase 400 V supply.
					if (LorsaRa.Products.Helper.RatedVoltage(product) != 230.0)
					{
						return new Tuple<bool, object>(true, "400 V / 3Ph / 50Hz");
					}
					return new Tuple<bool, object>(true, "230 V / 1Ph / 50Hz");
				}),
				Products.Helper.RatedCoolingPowerProperty.Property,
				Products.Helper.RatedHeatingPowerProperty.Property,
				Products.Helper.OperatingCoolingCurrentProperty.Property,
				Products.Helper.OperatingHeatingCurrentProperty.Property,
				powerCableProprty,
				Products.Helper.RecomendedBreakerCurrentProperty.Property,
				Products.Helper.AmountOfPreloadedCoolingMediumProperty.Property,
				Products.Helper.CoolingMediumAmountPerMeterProperty.Property,
				Products.Helper.GasConnectionProperty.Property,
				Products.Helper.LiquidConnectionProperty.Property,
				dimensionsProperty,
				LorsaRa.Products.Helper.WeightProperty.Property,
				DelegateProperty.Create<Product, string>(Properties.Resources.PowerRegulationModule, (product) =>
				{
					// This assumes the product uses the UU specification. With any other
					// specification the cast gives null and the access throws.
					if (!string.IsNullOrEmpty((product.Specification as AlvoNor.Products.UU.Specification).PowerRegulationModuleType))
					{
						return new Tuple<bool, object>(true, LorsaRa.Common.Properties.Resources.Yes.ToUpper());
					}
					return new Tuple<bool, object>(true, LorsaRa.Common.Properties.Resources.No.ToUpper());
				})
			};
			// A fresh clone is made so that renaming does not change the type column of the
			// condensation-unit report.
			typeProperty = LorsaRa.Products.Product.TypeProperty.CloneWithForcedMetadata();
			typeProperty.Metadata.Name(new ResourceValue<string>(nameof(Properties.Resources.CommunicationModuleType)));
			CommunicationModuleTypeReportProperties = new IProperty[]
			{
				typeProperty,
				dimensionsProperty,
				LorsaRa.Products.Helper.WeightProperty.Property
			};
		}

		#endregion

		#region Temp

		/// <summary>
		/// Determines whether the specified view is transparent.
		/// </summary>
		/// <typeparam name="V"></typeparam>
		/// <param name="view">the geometry view</param>
		/// <returns><c>true</c> if the specified view is transparent; otherwise, <c>false</c>.</returns>
		public static bool IsTransparent<V>(this LorsaRa.Modelling.Scene.Views.IGeometryView<V> view) where V : struct, LorsaRa.Math.LinearAlgebra.IVector<V, double>
		{
			var brush = view.Material.Brush();
			// Ask for resource first, because ResourceBrush.Opacity always returns 1.0
			if (brush == null || brush is ResourceBrush || brush.Opacity < 1.0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Gets the unit heater power.
		/// </summary>
		/// <param name="controlUnit">The control unit.</param>
		/// <param name="heaterRatedVoltage">The heater rated voltage.</param>
		/// <returns>System.Double.</returns>
		private static double GetUnitHeaterPower(Product controlUnit, double heaterRatedVoltage)
		{
			double heaterPower = controlUnit.Value<double>(AlvoNor.Products.Helper.HeaterPowerProperty);
			// These two control-unit types are taken as 8000 W per section when tested at 400 V.
			// At other voltages the stored property value is kept.
			if (controlUnit.Type?.Current == "M3-E8-2" || controlUnit.Type?.Current == "M1-E8-2")
			{
				// could be 8 kW or 11 kW, if it is tested in 400V
				if (heaterRatedVoltage == 400.0)
				{
					heaterPower = 8000.0;
				}
			}
			// The total is the power per section times the section count. For example, 8000 W × 2
			// sections = 16000 W.
			return heaterPower * controlUnit.Value<int>(AlvoNor.Products.Helper.HeatingSectionsProperty);
		}
		#endregion
		#endregion Methods
	}
}
