/*
 * Specifies an ESU water mixing valve and selects one to pair with a water heater or cooler. The
 * valve's Kvs is parsed from its type text. The required Kv is computed from the coil's water flow
 * and pressure drop, then rounded up to a standard step. IsUsableFor matches the type prefix to
 * the coil kind, compares Kvs with the requirement, and checks that the pump covers the coil's
 * pressure drop with a margin. FindReplacementFor runs these checks over every ESU product in a
 * data source, narrows heaters by type suffix, sorts with Helper.EsuComparer and returns a clone
 * of the first result.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Cooler.Water;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.Specifications;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows.Characteristics;
using System;
using System.Collections.Generic;
using System.Linq;
using static LorsaRa.Common.Qualities.SI.Derived;
using static LorsaRa.Common.Qualities.Units;


namespace AlvoNor.Products.G7.G1.ESU
{
	public class Specification : LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification
	{
		/// <summary>
		/// Property definition exposing KVS, with a resource value keyed by its name.
		/// </summary>
		public static readonly LorsaRa.Common.PropertyDefinitions.IProperty KVSProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>(nameof(KVS), true, true, new LorsaRa.Common.Collections.ResourceValue<string>(nameof(KVS)), null);

		public Data Data
		{
			get { return base.Data as Data; }
			set { base.Data = value; }
		}
		/// <summary>
		/// Zero without an owner; otherwise parsed from the current or default type, which must
		/// have the form GetKVS expects.
		/// </summary>
		public double KVS => (Owner == null) ? 0 : GetKVS(Owner.Type.CurrentOrDefault());

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		/// <summary>
		/// Standard Kv steps in ascending order; GetRequiredKv relies on that order to return the
		/// smallest step above the requirement.
		/// </summary>
		private static double[] _kvValues = new double[] { 0.6, 1.0, 1.6, 2.5, 4.0, 6.3, 10.0, 16.0 };

		/// <summary>
		/// Only the ESU pump specification is accepted as this valve's pump.
		/// </summary>
		public override bool IsValidPump(LorsaRa.Products.HVAC.Components.Pump.Specification specification)
		{
			return specification is G7.G1.ESU.Pump.Specification;
		}

		public bool IsUsableFor(LorsaRa.Products.HVAC.Components.Specification component, double requiredKv)
		{
			ValidationHelper.ValidateNonNullArgument(component, nameof(component));
			// Reads Type.Current rather than CurrentOrDefault as KVS does, so an unset current
			// type makes the valve unusable.
			String type = this.Owner?.Type?.Current;
			if (this.Pump == null || string.IsNullOrEmpty(type))
			{
				return false;
			}
			// The prefixes exclude each other: types starting with "ESUCH " serve only water
			// coolers, and types starting with "ESU " serve only water heaters; a type with
			// neither prefix passes this step.
			if (type.StartsWith("ESUCH ") && !(component is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification))
			{
				return false;
			}
			if (type.StartsWith("ESU ") && !(component is LorsaRa.Products.HVAC.Components.Heater.Water.Specification))
			{
				return false;
			}
			double kvs = GetKVS(type);
			// Equal Kvs is enough; only a larger requirement rejects the valve.
			if (requiredKv > kvs)
			{
				return false;
			}
			double waterHeaterPressureDrop;
			Flow flow;
			// Throws InvalidOperationException unless the component is a water heater or cooler
			// with at least four ports.
			GetWaterPressureDropAndWaterFlow(component, out waterHeaterPressureDrop, out flow);
			if (flow == null)
			{
				return false;
			}
			var pump = Pump?.Specification as LorsaRa.Products.HVAC.Components.Pump.Specification;
			if (pump?.Data?.Water?.PressureCharacteristic == null)
			{
				return false;
			}
			double minFlow = 1.0;
			double pumpMaxPressure = pump.Data.Water.PressureCharacteristic.FlowToPressureGradient(minFlow, flow);
			// The pump pressure from its characteristic at this flow must cover the coil drop plus
			// 10 percent; for example, a drop of 20000 needs at least 22000.
			return pumpMaxPressure >= (waterHeaterPressureDrop * 1.1);
		}

		public static double GetRequiredKv(LorsaRa.Products.HVAC.Components.Specification componentSpecification)
		{
			ValidationHelper.ValidateNonNullArgument(componentSpecification, nameof(componentSpecification));
			double waterHeaterPressureDrop;
			Flow flow;
			GetWaterPressureDropAndWaterFlow(componentSpecification, out waterHeaterPressureDrop, out flow);
			if (flow == null)
			{
				return 0;
			}
			// Returns 0 when no flow is found at the fourth port.
			return GetRequiredKv(flow.VolumeFlow(), waterHeaterPressureDrop);
		}

		/// <summary>
		/// Converts the flow from m³/s to m³/h, applies Kv = 10·Q/√(Δp/1000), then rounds up to a
		/// listed step. Example: 0.0005 m³/s is 1.8 m³/h; with Δp 10000 the root is √10 ≈ 3.162, so
		/// the requirement is about 5.69 and 6.3 is returned.
		/// </summary>
		public static double GetRequiredKv(double waterVolumeFlow, double waterPressureDrop)
		{
			if (waterVolumeFlow <= 0)
			{
				return 0;
			}
			waterVolumeFlow = LorsaRa.Common.Qualities.Helper.Convert(waterVolumeFlow, CubicMeterPerSecond.Instance, CubicMeterPerHour.Instance);
			double requiredKv = 10 * waterVolumeFlow / Math.Sqrt(waterPressureDrop / 1000);
			foreach (double kvOption in _kvValues)
			{
				// The comparison is strictly greater, so a requirement of exactly 4.0 yields 6.3.
				if (kvOption > requiredKv)
				{
					return kvOption;
				}
			}
			// Reached when the requirement is above 16.0, or when a zero or negative pressure drop
			// makes it infinite or NaN; the largest step, 16.0, is returned.
			return _kvValues.Last();
		}

		public static Product FindReplacementFor(Product oldWaterMixingValve, IDataSource dataSource, Product heatExchanger)
		{
			ValidationHelper.ValidateNonNullArgument(dataSource, nameof(dataSource));
			ValidationHelper.ValidateNonNullArgument(heatExchanger, nameof(heatExchanger));
			bool isDirectEvaporatorReversible = false;
			if (heatExchanger.Container != null)
			{
				// Any reversible direct evaporator in the same container as the heat exchanger
				// switches heater selection to types ending in A.
				var evaporators = heatExchanger.Container?.Content.Where(i => i.Item?.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)?.ToArray();
				if (evaporators?.Length > 0)
				{
					if (evaporators.Any(de => (de.Item.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible))
					{
						isDirectEvaporatorReversible = true;
					}
				}
			}

			var component = heatExchanger.Specification as LorsaRa.Products.HVAC.Components.Specification;

			bool shouldBeHeater = component is LorsaRa.Products.HVAC.Components.Heater.Water.Specification;
			bool shouldBeCooler = component is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification;

			// Throws unless the heat exchanger is a water heater or cooler with at least four
			// ports, so the loop below runs only for those two kinds.
			var requiredKv = GetRequiredKv(component);
			List<Product> products = new List<Product>();
			List<Product> productsWithoutUsageCheck = new List<Product>();
			// Every product with this specification type and the matching prefix goes into
			// productsWithoutUsageCheck; only those that also pass IsUsableFor go into products.
			foreach (var p in dataSource.Query<Product>())
			{
				if (p.Specification is Specification specification)
				{
					if (shouldBeHeater)
					{
						if (!(p.Type.Current ?? String.Empty).StartsWith("ESU "))
						{
							continue;
						}
					}
					else if (shouldBeCooler)
					{
						if (!(p.Type.Current ?? String.Empty).StartsWith("ESUCH "))
						{
							continue;
						}
					}

					productsWithoutUsageCheck.Add(p);
					if (specification.IsUsableFor(component, requiredKv))
					{
						products.Add(p);
					}
				}
			}
			if (shouldBeHeater)
			{
				// Heaters keep only types ending in A when a reversible evaporator is present, and
				// only types ending in B otherwise; coolers are not filtered by suffix.
				if (isDirectEvaporatorReversible)
				{
					products.Remove(c => !(c.Type?.Current ?? string.Empty).EndsWith("A"));
					productsWithoutUsageCheck.Remove(c => !(c.Type?.Current ?? string.Empty).EndsWith("A"));
				}
				else
				{
					products.Remove(c => !(c.Type?.Current ?? string.Empty).EndsWith("B"));
					productsWithoutUsageCheck.Remove(c => !(c.Type?.Current ?? string.Empty).EndsWith("B"));
				}
			}
			if (products.Count > 0)
			{
				products.Sort(Helper.EsuComparer);
			}
			else
			{
				// With no usable product, all prefix-matched candidates are sorted and then
				// reversed, so the fallback is the last one in EsuComparer order.
				productsWithoutUsageCheck.Sort(Helper.EsuComparer);
				products.AddRange(productsWithoutUsageCheck);
				products.Reverse();
			}
			return products.FirstOrDefault().CloneOrDefault(null);
		}

		protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		
		protected override bool SetToOwner(bool updateAppearances)
		{
			// Runs before the base update, so the price list key already reflects the type when
			// base.SetToOwner runs.
			this.UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}

		static double GetKVS(string type)
		{
			// Kvs sits between the first "V" and the next space. For a type like "ESU V2.5 B" the
			// index points just past "V", the space ends the number, and 2.5 is returned. Without
			// a "V" the result is 0. Without a space after the number, Substring gets a negative
			// length and throws.
			int index = type.IndexOf("V") + 1;
			if (index <= 0)
			{
				return 0;
			}

			return double.Parse(type.Substring(index, type.IndexOf(" ", index) - index), System.Globalization.CultureInfo.InvariantCulture);
		}

		static private void GetWaterPressureDropAndWaterFlow(LorsaRa.Products.HVAC.Components.Specification componentSpecification, out double waterHeaterPressureDrop, out Flow flow)
		{
			// Four ports are required because the water side is taken from indexes 2 and 3.
			var ports = componentSpecification.Ports;
			if (ports == null || ports.Count < 4)
			{
				throw new InvalidOperationException("Component has to have at least 4 ports.");
			}
			string processName;
			DynamicProperties waterFlowProcessor;
			if (componentSpecification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
			{
				waterFlowProcessor = LorsaRa.Products.HVAC.Components.Heater.Water.Specification.WaterProcessor(ports.ElementAt(2), ports.ElementAt(3));
				// Heaters use the winter process name and coolers the summer one; the same name
				// drives both the pressure drop and the flow lookup.
				processName = "WinterWithoutRecuperationAndDirectEvaporation";
			}
			else if (componentSpecification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
			{
				waterFlowProcessor = LorsaRa.Products.HVAC.Components.Cooler.Water.Specification.WaterProcessor(ports.ElementAt(2), ports.ElementAt(3));
				processName = "SummerWithoutRecuperation";
			}
			else
			{
				throw new InvalidOperationException("Component has to be water heater, or water cooler");
			}
			waterHeaterPressureDrop = LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradient(waterFlowProcessor, processName);
			// The flow is read at port index 3 under the chosen process.
			flow = LorsaRa.Physics.Flows.Connections.Helper.GetFlow(ports[3], processName);
		}

		/// <exclude />
		public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
