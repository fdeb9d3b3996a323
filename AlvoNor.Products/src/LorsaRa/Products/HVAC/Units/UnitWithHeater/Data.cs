/*
 * Holds the parts of a unit with a heater: the filter, fan and heater products and the input and
 * output port data, each exposed as an observable property. Setters route through SetValue with a
 * flag that says whether the value changed. Serialize, DoClone and Activator.FillProperties write
 * the backing fields directly and then call RegisterSubChange for each part. ProductContent yields
 * the parts that are present, and the specification connects them in that order.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Specifications.Flows;

namespace LorsaRa.Products.HVAC.Units.UnitWithHeater
{
	public abstract class Data : LorsaRa.Products.HVAC.Units.Data
	{
		/// <summary>
		/// These property descriptors are listed by AvailableProperties after the base ones; Fan,
		/// Filter and Heater carry a resource-backed display name, while Input and Output do not.
		/// </summary>
		public static readonly IProperty FanProperty = Helper.PropertyOf<Data>("Fan",
			false, false,
			new Common.Collections.ResourceValue<string>("Fan"));

		public static readonly IProperty InputProperty = Helper.PropertyOf<Data>("Input",
			false, false);

		public static readonly IProperty OutputProperty = Helper.PropertyOf<Data>("Output",
			false, false);

		public static readonly IProperty FilterProperty = Helper.PropertyOf<Data>("Filter",
			false, false,
			new Common.Collections.ResourceValue<string>("Filter"));

		public static readonly IProperty HeaterProperty = Helper.PropertyOf<Data>("Heater",
			false, false,
			new Common.Collections.ResourceValue<string>("Heater"));

		/// <summary>
		/// DoClone and Activator.FillProperties assign these fields directly, so they skip SetValue
		/// and its change notification.
		/// </summary>
		private Product _heater, _filter, _fan;
		private PortData _input, _output;

		public PortData Input
		{
			get
			{
				return _input;
			}
			set
			{
				// Ports count as changed by reference identity, so assigning a distinct PortData
				// with equal content still counts as a change.
				SetValue("Input", !object.ReferenceEquals(value, _input), value, ref _input, true);
			}
		}

		public PortData Output
		{
			get
			{
				return _output;
			}
			set
			{
				SetValue("Output", !object.ReferenceEquals(value, _output), value, ref _output, true);
			}
		}

		public Product Fan
		{
			get
			{
				return _fan;
			}
			set
			{
				SetValue("Fan", value != _fan, value, ref _fan, true);
			}
		}

		public Product Heater
		{
			get
			{
				return _heater;
			}
			set
			{
				SetValue("Heater", value != _heater, value, ref _heater, true);
			}
		}

		public Product Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				SetValue("Filter", value != _filter, value, ref _filter, true);
			}
		}

		public override IEnumerable<IProperty> AvailableProperties
		{
			get
			{
				foreach (IProperty property in base.AvailableProperties)
				{
					yield return property;
				}
				yield return FilterProperty;
				yield return FanProperty;
				yield return HeaterProperty;
				yield return InputProperty;
				yield return OutputProperty;
			}
		}

		/// <summary>
		/// Absent parts are skipped, so a unit with only a fan and a heater yields fan then heater;
		/// Specification.ConnectComponents and the schema symbol use this order.
		/// </summary>
		public override IEnumerable<Product> ProductContent
		{
			get
			{
				if (Filter != null)
					yield return Filter;
				if (Fan != null)
					yield return Fan;
				if (Heater != null)
					yield return Heater;
			}
		}

		#region Serialization

		/// <summary>
		/// The names written here must match the keys that Activator.FillProperties reads back.
		/// </summary>
		public override void Serialize(LorsaRa.Common.XML.ISerializationData data)
		{
			base.Serialize(data);
			data.AddReferenceType<Product>(_heater, "Heater");
			data.AddReferenceType<Product>(_filter, "Filter");
			data.AddReferenceType<Product>(_fan, "Fan");
			data.AddReferenceType<PortData>(_input, "Input");
			data.AddReferenceType<PortData>(_output, "Output");
		}

		protected override object DoClone(object context)
		{
			Data data = base.DoClone(context) as Data;
			// Each part is cloned with the same context, and the sub-changes are then registered
			// on the clone's own copies, not on the source's parts.
			data._fan = Fan.CloneWithContext(context);
			data._filter = Filter.CloneWithContext(context);
			data._heater = Heater.CloneWithContext(context);
			data._input = Input.CloneWithContext(context);
			data._output = Output.CloneWithContext(context);
			data.RegisterSubChange(true, data.Input, "Input");
			data.RegisterSubChange(true, data.Output, "Output");
			data.RegisterSubChange(true, data.Fan, "Fan");
			data.RegisterSubChange(true, data.Heater, "Heater");
			data.RegisterSubChange(true, data.Filter, "Filter");
			return data;
		}

		#endregion

		public abstract class Activator : LorsaRa.Products.HVAC.Units.Data.Activator
		{
			/// <summary>
			/// Reads the keys written by Serialize; the as casts leave a field null when a value is
			/// missing or has another type. It then registers sub-changes the same way DoClone
			/// does.
			/// </summary>
			public override void FillProperties(LorsaRa.Common.XML.IDeserializationData data, Object item)
			{
				base.FillProperties(data, item);
				Data uh = item as Data;
				uh._heater = data.GetPropertyValue("Heater") as Product;
				uh._filter = data.GetPropertyValue("Filter") as Product;
				uh._fan = data.GetPropertyValue("Fan") as Product;
				uh._input = data.GetPropertyValue("Input") as PortData;
				uh._output = data.GetPropertyValue("Output") as PortData;
				uh.RegisterSubChange(true, uh.Input, "Input");
				uh.RegisterSubChange(true, uh.Output, "Output");
				uh.RegisterSubChange(true, uh.Fan, "Fan");
				uh.RegisterSubChange(true, uh.Heater, "Heater");
				uh.RegisterSubChange(true, uh.Filter, "Filter");
			}
		}
	}
}
