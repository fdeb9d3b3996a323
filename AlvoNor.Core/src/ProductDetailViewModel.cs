/*
 * Builds the detail view state for one Product: the list of characteristics shown for it and a 3D
 * model node taken from its appearances. When Model changes, OnModelChanged rebuilds both.
 * SetCharacteristics fills a fresh list through GetCharacteristicsFromProduct, which walks every
 * connection path of the product's ports and collects effectivity, pressure, electric heating and
 * noise characteristics, each paired with a state value. Setting ContextId after a model is
 * present lists them again, because the states are read for that context.
 * FormulaToGraphCharacteristic samples a formula heating characteristic into a normalized spline
 * graph.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Data;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using AlvoNor.Products;
using NoiseCharacteristic = LorsaRa.Physics.Noises.Characteristics.ICharacteristic;
using NoiseProcessor = LorsaRa.Physics.Noises.Characteristics.Processor;
using PressureCharacteristic = LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic;
using PressureProcessor = LorsaRa.Physics.Flows.Characteristics.Pressure.Processor;
using RecuperationProcessor = LorsaRa.Physics.Flows.Characteristics.Recuperation.Processor;
using WaterMixingValveSpecification = LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification;
using GraphCharacteristic = LorsaRa.Physics.Flows.Characteristics.Heating.Electric.GraphCharacteristic;
namespace AlvoNor.Core
{

	public class ProductDetailViewModel : SimpleViewModelBase<Product>
	{
		/// <summary>
		/// Holds the scene node shown for the model. OnModelChanged replaces it on every model
		/// change, and sets it to null when no 3D appearance is found.
		/// </summary>
		private ISceneNode<Vector3> _modelNode;
		private IPropertyProvider _productPropertiesProvider;
		/// <summary>
		/// Snapshot array built by SetCharacteristics. It is replaced as a whole and never changed
		/// in place, so each rebuild raises one change notification.
		/// </summary>
		private object[] _characteristics;
		private string _contextId;
		public ProductDetailViewModel()
		{
			// Starts with the shared provider instance. A caller may swap it through the
			// ProductPropertiesProvider setter.
			_productPropertiesProvider = AvailablePropertiesProvider.Instance;
		}

		public object[] Characteristics
		{
			get
			{
				return _characteristics;
			}
			set
			{
				SetValue("Characteristics", _characteristics != value, value, ref _characteristics, true);
			}
		}

		public string ContextId
		{
			get
			{
				return _contextId;
			}
			set
			{
				// The states listed are the context's, so a context set after the model lists them again.
				if (SetValue("ContextId", _contextId != value, value, ref _contextId, true) && Model != null)
				{
					SetCharacteristics(Model);
				}
			}
		}

		public ISceneNode<Vector3> ModelNode
		{
			get
			{
				return _modelNode;
			}
			set
			{
				SetValue("ModelNode", _modelNode != value, value, ref _modelNode, true);
			}
		}

		public IPropertyProvider ProductPropertiesProvider
		{
			get
			{
				return _productPropertiesProvider;
			}
			set
			{
				SetValue("ProductPropertiesProvider", _productPropertiesProvider != value, value, ref _productPropertiesProvider, true);
			}
		}

		/// <summary>
		/// Appends to the caller's list instead of returning a new one, so SetCharacteristics can
		/// run it twice into one list. The duplicate checks then apply across both products. A null
		/// product, or one without ports, adds nothing at all, not even the ambience noise.
		/// </summary>
		public static void GetCharacteristicsFromProduct(Product product, IList<object> characteristics, string context = null)
		{
			IList<IConnectionPort> ports = ((product != null) ? product.Ports() : null);
			if (ports.IsNullOrEmpty<IConnectionPort>())
			{
				return;
			}
			NoiseCharacteristic ambienceCharacteristic;
			// Walks every connection on every path. A characteristic type kept only once is
			// therefore taken from the first connection met that carries it.
			foreach (ConnectionPath connectionPath in ports.FindConnectionPaths())
			{
				foreach (IConnection connection in connectionPath.Connections)
				{
					IEffectivityCharacteristic effectivityCharacteristic = connection.GetCharacteristic<IEffectivityCharacteristic>();
					// Only one effectivity entry is allowed in the whole list. It is inserted at
					// index 0, so it is listed first even when it is found after other entries.
					if (effectivityCharacteristic != null && !characteristics.Any((object i) => i is CharacteristicStateData<IEffectivityCharacteristic>))
					{
						characteristics.Insert(0, new CharacteristicStateData<IEffectivityCharacteristic>(effectivityCharacteristic, RecuperationProcessor.RecuperationState(connection, context)));
					}
					PressureCharacteristic pressureCharacteristic = connection.GetCharacteristic<PressureCharacteristic>();
					// Pressure characteristics of the three excluded kinds are never listed. For
					// the rest, only the first one found is kept, as with effectivity.
					if (pressureCharacteristic != null && !(pressureCharacteristic is AlvoNor.Core.OemBat.CharacteristicBase) && !(pressureCharacteristic is KVPressureCharacteristic) && !(pressureCharacteristic is AlvoNor.Products.G2.RM.Filter.FormulaPressureCharacteristic) && !characteristics.Any((object i) => i is CharacteristicStateData<PressureCharacteristic>))
					{
						// An active pressure characteristic gets the fixed state 1.0. Any other
						// gets the state PressureProcessor reports for this connection and
						// context.
						characteristics.AddNotContained(new CharacteristicStateData<PressureCharacteristic>(pressureCharacteristic, pressureCharacteristic.IsActive ? 1.0 : PressureProcessor.PressureState(connection, context)));
					}
					LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic heatingCharacteristic = connection.GetCharacteristic<LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic>();
					if (heatingCharacteristic != null)
					{
						double maxVolumeFlow = 0.0;
						if (product.Groups != null && Enumerable.Any<Group>(product.Groups, (Group g) => g.Id == AlvoNor.Products.Helper.ComponentGroupGuId))
						{
							maxVolumeFlow = (double)MaxVolumeFlowProperty.Instance[product.Container, 0.0];
						}
						else
						{
							maxVolumeFlow = (double)MaxVolumeFlowProperty.Instance[product, 0.0];
						}
						if (maxVolumeFlow == 0.0)
						{
							maxVolumeFlow = 2.7777777777777777;
						}
						// Heating characteristics of the formula type are not added to the list.
						// Every other heating characteristic is listed with the fixed state 1.0.
						if (!(heatingCharacteristic is FormulaCharacteristic))
						{
							characteristics.AddNotContained(new CharacteristicStateData<LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic>(heatingCharacteristic, 1.0));
						}
					}
					NoiseCharacteristic noiseCharacteristic = connection.GetCharacteristic<NoiseCharacteristic>();
					if (noiseCharacteristic != null)
					{
						characteristics.AddNotContained(new CharacteristicStateData<NoiseCharacteristic>(noiseCharacteristic, NoiseProcessor.NoiseState(connection, context)));
					}
					// Noise characteristics also come from each NoiseProcessor on the connection.
					// Their state is still read from the connection, not from the processor.
					IEnumerable<NoiseProcessor> noiseProcessors = connection.Processors<NoiseProcessor>();
					if (noiseProcessors != null && Enumerable.Any<NoiseProcessor>(noiseProcessors))
					{
						foreach (NoiseProcessor noiseProcessor in noiseProcessors)
						{
							noiseCharacteristic = noiseProcessor.Characteristic;
							if (noiseCharacteristic != null)
							{
								characteristics.AddNotContained(new CharacteristicStateData<NoiseCharacteristic>(noiseCharacteristic, NoiseProcessor.NoiseState(connection, context)));
							}
						}
					}
				}
			}
			// The ambience noise is searched once per product, after all paths, and is listed with
			// the fixed state 1.0.
			ambienceCharacteristic = GetAmbienceCharacteristic(product);
			if (ambienceCharacteristic != null)
			{
				characteristics.AddNotContained(new CharacteristicStateData<NoiseCharacteristic>(ambienceCharacteristic, 1.0));
			}
		}

		/// <summary>
		/// Characteristics are rebuilt even for a null model. GetCharacteristicsFromProduct then
		/// adds nothing, so the array becomes empty.
		/// </summary>
		protected override void OnModelChanged(Product newValue, Product oldValue)
		{
			base.OnModelChanged(newValue, oldValue);
			SetCharacteristics(newValue);
			if (newValue != null)
			{
				// Uses the first appearance tagged "AppearanceTag_3DModel". If that appearance is
				// not a ProductSceneNodeAppearance<Vector3>, the cast yields null and no model is
				// shown.
				ProductSceneNodeAppearance<Vector3> appearance = Enumerable.FirstOrDefault(newValue.Appearances, (IAppearance a) => object.Equals(a.Tag, "AppearanceTag_3DModel")) as ProductSceneNodeAppearance<Vector3>;
				ISceneNode<Vector3> sceneNode = ((appearance != null) ? appearance.SceneNode : null);
				if (sceneNode != null)
				{
					// Wraps the CloneOrDefault result of the appearance node as the only child of
					// a new SceneNode.
					ModelNode = new SceneNode<Vector3>(new ISceneNode<Vector3>[]
					{
						sceneNode.CloneOrDefault(null)
					});
					return;
				}
				ModelNode = null;
				return;
			}
			ModelNode = null;
		}
		protected override void InitCommands()
		{
		}
		/// <summary>
		/// Searches depth first: the product's own ambience noise wins; otherwise each content item
		/// is searched recursively, in order. The first one found is returned, and null when none
		/// exists anywhere in the tree.
		/// </summary>
		private static NoiseCharacteristic GetAmbienceCharacteristic(Product product)
		{
			NoiseCharacteristic ambienceNoiseCharacteristic = product.AmbienceNoiseCharacteristic();
			if (ambienceNoiseCharacteristic != null)
			{
				return ambienceNoiseCharacteristic;
			}
			foreach (IItemQuantity<Product, double> itemQuantity in product.Content)
			{
				ambienceNoiseCharacteristic = ProductDetailViewModel.GetAmbienceCharacteristic(itemQuantity.Item);
				if (ambienceNoiseCharacteristic != null)
				{
					return ambienceNoiseCharacteristic;
				}
			}
			return null;
		}
		private static GraphCharacteristic FormulaToGraphCharacteristic(FormulaCharacteristic formulaCharacteristic, double maximalVolumeFlow)
		{
			GraphCharacteristic graphCharacteristic = new GraphCharacteristic();
			// The page is created from the given maximal flow. The axis ranges are later set from
			// the sampled range instead.
			graphCharacteristic.Page = graphCharacteristic.CreatePage(maximalVolumeFlow, 50.0, 0.0, 0.0);
			graphCharacteristic.XAxisQuality = Units.CubicMeterPerHour;
			graphCharacteristic.YAxisQuality = SI.Derived.CelsiusDifference;
			Flow flow = new Flow();
			flow.SetTemperature(LorsaRa.Physics.Flows.Helper.ZeroCelsius);
			// The first loop scans upward from 0 in fixed steps. It looks for the first flow at
			// which the gradient for a factor of 1.0 drops below 60.
			double step = 0.002777777777777778;
			double minimalVolumeFlow = -1.0;
			for (double volumeFlow = 0.0; volumeFlow <= maximalVolumeFlow; volumeFlow += step)
			{
				flow.SetVolumeFlow(volumeFlow);
				if (formulaCharacteristic.FlowToTemperatureGradient(1.0, flow) < 60.0)
				{
					// Backs off one step, then scales by 3600 and rounds down to a multiple of 10
					// before scaling back. Example: a scaled value of 37.4 has remainder 7.4 and
					// becomes 30. If the first sample at 0 already qualifies, the value is -step,
					// which scales to -10 and stays negative.
					minimalVolumeFlow = volumeFlow - step;
					minimalVolumeFlow *= 3600.0;
					minimalVolumeFlow -= minimalVolumeFlow % 10.0;
					minimalVolumeFlow /= 3600.0;
					break;
				}
			}
			// Clamps that negative case, and the -1.0 left when no sample drops below 60, to 0.
			minimalVolumeFlow = System.Math.Max(minimalVolumeFlow, 0.0);
			// Splits the remaining range into 20 steps. The loop therefore takes at most 21
			// samples; floating-point accumulation can drop the last one.
			step = (maximalVolumeFlow - minimalVolumeFlow) / 20.0;
			List<Vector2> points = new List<Vector2>();
			double minGradient = 0.0;
			double maxGradient = 0.0;
			// minGradient and maxGradient start at 0, so the y range always includes 0, whatever
			// the sampled gradients.
			for (double currentFlow = minimalVolumeFlow; currentFlow <= maximalVolumeFlow; currentFlow += step)
			{
				flow.SetVolumeFlow(currentFlow);
				double gradient = formulaCharacteristic.FlowToTemperatureGradient(1.0, flow);
				if (gradient < minGradient)
				{
					minGradient = gradient;
				}
				if (gradient > maxGradient)
				{
					maxGradient = gradient;
				}
				double x = LorsaRa.Common.Qualities.Helper.Convert<double>(currentFlow, SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality);
				double y = LorsaRa.Common.Qualities.Helper.Convert<double>(gradient, SI.Derived.KelvinDifference, graphCharacteristic.YAxisQuality);
				points.Add(new Vector2(x, y));
				// Sampling stops at the first gradient below 5. That point is still plotted, and
				// maximalVolumeFlow is cut to it, so the x range ends there.
				if (gradient < 5.0)
				{
					maximalVolumeFlow = currentFlow;
					break;
				}
			}
			Interval<double> xRange = new Interval<double>(LorsaRa.Common.Qualities.Helper.Convert<double>(minimalVolumeFlow, SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality), true, LorsaRa.Common.Qualities.Helper.Convert<double>(maximalVolumeFlow, SI.Derived.CubicMeterPerSecond, graphCharacteristic.XAxisQuality), true, false);
			// Moves a negative minimum toward zero to a multiple of 5, since C# % keeps the sign:
			// -7 % 5 is -2, so -7 becomes -5. The top gets 10 added after truncation, so 43.7
			// gives 53.
			minGradient -= minGradient % 5.0;
			Interval<double> yRange = new Interval<double>((int)minGradient, true, (int)maxGradient + 10, true, false);
			graphCharacteristic.XAxis.Range = xRange;
			// Both axis functions map their range linearly onto 0 to 1. The points are converted
			// into that unit space below before the spline is built.
			graphCharacteristic.XAxis.Function = new LinearSplineInterpolation(new Vector2[]
			{
				new Vector2(xRange.FromValue, 0.0),
				new Vector2(xRange.ToValue, 1.0)
			});
			graphCharacteristic.YAxis.Range = yRange;
			graphCharacteristic.YAxis.Function = new LinearSplineInterpolation(new Vector2[]
			{
				new Vector2(yRange.FromValue, 0.0),
				new Vector2(yRange.ToValue, 1.0)
			});
			for (int i = points.Count - 1; i >= 0; i--)
			{
				Vector2 point = points[i];
				points[i] = new Vector2(graphCharacteristic.XAxis.GetValue(point.X1), graphCharacteristic.YAxis.GetValue(point.X2));
			}
			// The cubic spline, its set item and the set itself all have extrapolation disabled.
			// The curve is therefore only defined over the sampled span.
			CubicSplineInterpolation spline = new CubicSplineInterpolation(points);
			spline.AllowExtrapolation = false;
			graphCharacteristic.SplineSetInterpolation.Items.Add(new SplineSetItem(spline, 1.0, null));
			graphCharacteristic.SplineSetInterpolation.AllowSplineExtrapolation = false;
			graphCharacteristic.SplineSetInterpolation.AllowSplineSetExtrapolation = false;
			return graphCharacteristic;
		}
		/// <summary>
		/// Always builds a new list, so entries from an earlier model or context never carry over.
		/// </summary>
		private void SetCharacteristics(Product product)
		{
			List<object> characteristics = new List<object>();
			ProductDetailViewModel.GetCharacteristicsFromProduct(product, characteristics, this.ContextId);
			// For a water mixing valve, the pump's characteristics are appended to the same list.
			// Effectivity and pressure already found on the valve therefore block the pump's
			// entries of those kinds.
			if (product?.Specification is WaterMixingValveSpecification)
			{
				ProductDetailViewModel.GetCharacteristicsFromProduct((product.Specification as WaterMixingValveSpecification).Pump, characteristics, ContextId);
			}
			Characteristics = characteristics.ToArray();
		}
	}
}
