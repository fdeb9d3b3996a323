/*
 * Groups twenty Product references, eighteen public and two protected sets, into one compound
 * product and decides which of them count as its components. Values enter through property setters
 * that call SetValue. Serialize writes them out, and the nested Activator reads them back by
 * creating a blank instance and assigning each reference through those setters. DoClone copies
 * them. Components walks the references in a fixed order, filters the two fan regulators by the
 * control type of their fan specification, and appends a CAV or COP set chosen from the inlet
 * fan's control type. Those sets are built on first read, so enumerating Components can create
 * them.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G9.CORRIGO;
using CommonHelper = LorsaRa.Common.Helper;
using PropertyHelper = LorsaRa.Common.PropertyDefinitions.Helper;

namespace AlvoNor.Products.G9.CORRIGO
{
	public class Data : CompoundData
	{
		#region Product Management

		/// <summary>
		/// Appends descriptors for the four regulator properties to those of the base class.
		/// ControlUnit, the actuators, the sensors and the sets get no IProperty here, so this
		/// property does not list them.
		/// </summary>
		public override IEnumerable<IProperty> AvailableProperties
		{
			get { return base.AvailableProperties.Concat(InletFanRegulatorProperty, ExhaustFanRegulatorProperty, ElectricHeaterRegulatorProperty, WaterHeaterRegulatorProperty); }
		}

		/// <summary>
		/// As an iterator this runs its checks again on every enumeration, so property changes show
		/// up without any caching. Each branch is independent: any subset of the references may
		/// appear, in declaration order, and the sequence is empty when nothing is set and the
		/// inlet fan is neither CAV nor COP.
		/// </summary>
		public override IEnumerable<Product> Components
		{
			get
			{
				if (ControlUnit != null)
				{
					yield return ControlUnit;
				}
				// A fan regulator is listed only when its specification is a Fan.Specification
				// whose control type is not MultiStateMotor. A regulator with another
				// specification type, or one driving a multi-state motor, is left out even though
				// the property holds it.
				if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification && (InletFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
				{
					yield return InletFanRegulator;
				}

				// Uses the same filter as the inlet regulator. The exhaust fan's control type only
				// decides whether this regulator is listed and plays no part in choosing a set
				// below.
				if (ExhaustFanRegulator != null && ExhaustFanRegulator.Specification is Fan.Specification && (ExhaustFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
				{
					yield return ExhaustFanRegulator;
				}
				if (ElectricHeaterRegulator != null)
				{
					yield return ElectricHeaterRegulator;
				}
				if (WaterHeaterRegulator != null)
				{
					yield return WaterHeaterRegulator;
				}
				if (InletActuator != null)
				{
					yield return InletActuator;
				}
				if (ExhaustActuator != null)
				{
					yield return ExhaustActuator;
				}
				if (InletFanPressureSensor != null)
				{
					yield return InletFanPressureSensor;
				}
				if (InletFilterPressureSensor != null)
				{
					yield return InletFilterPressureSensor;
				}
				if (ExhaustFilterPressureSensor != null)
				{
					yield return ExhaustFilterPressureSensor;
				}
				if (ExternalInletInputThermalSensor != null)
				{
					yield return ExternalInletInputThermalSensor;
				}
				if (ExternalInletOutputThermalSensor != null)
				{
					yield return ExternalInletOutputThermalSensor;
				}
				if (InletInputThermalSensor != null)
				{
					yield return InletInputThermalSensor;
				}
				if (InletOutputThermalSensor != null)
				{
					yield return InletOutputThermalSensor;
				}
				if (ExhaustInputThermalSensor != null)
				{
					yield return ExhaustInputThermalSensor;
				}
				if (ExhaustOutputThermalSensor != null)
				{
					yield return ExhaustOutputThermalSensor;
				}
				if (WaterHeaterIcingSensor != null)
				{
					yield return WaterHeaterIcingSensor;
				}
				if (RecuperatorIcingSensor != null)
				{
					yield return RecuperatorIcingSensor;
				}
				// The set depends only on the inlet fan's control type and is checked apart from
				// the MultiStateMotor filter above. For example, a CAV inlet fan yields the
				// regulator earlier and CavSet last. MultiStateMotor or any other type yields
				// neither set.
				if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification)
				{
					switch ((InletFanRegulator.Specification as Fan.Specification).RevolutionControlType)
					{
						case (Helper.RevolutionControl.CAV):
							// Reading CavSet creates and stores it when _cavSet is null, so the
							// first enumeration changes state that Serialize later writes out.
							yield return CavSet;
							break;
						case (Helper.RevolutionControl.COP):
							yield return CopSet;
							break;
					}
				}

			}
		}

		#endregion Product Management

		#region Properties-Variablen

		/// <summary>
		/// The setters write these backing fields through SetValue by ref, and DoClone writes them
		/// directly. Serialize reads the fields, not the getters.
		/// </summary>
		private Product _controlUnit;

		private Product _inletFanRegulator;

		private Product _exhaustFanRegulator;

		private Product _electricHeaterRegulator;

		private Product _waterHeaterRegulator;

		private Product _inletActuator;

		private Product _exhaustActuator;

		private Product _inletFanPressureSensor;

		private Product _inletFilterPressureSensor;

		private Product _exhaustFilterPressureSensor;

		private Product _externalInletInputThermalSensor;

		private Product _externalInletOutputThermalSensor;

		private Product _inletInputThermalSensor;

		private Product _inletOutputThermalSensor;

		private Product _exhaustInputThermalSensor;

		private Product _exhaustOutputThermalSensor;

		private Product _waterHeaterIcingSensor;

		private Product _recuperatorIcingSensor;

		/// <summary>
		/// These two have no public property. They are filled by the lazy CopSet and CavSet getters
		/// below, or by the Activator through their setters.
		/// </summary>
		private Product _copSet;

		private Product _cavSet;


		#endregion Properties-Variablen

		#region Properties

		/// <summary>
		/// Runs once before Data is first used. For each of the four regulator properties it
		/// creates a descriptor and sets all three read-only flags in Metadata to false. Only these
		/// four get descriptors, which matches AvailableProperties.
		/// </summary>
		static Data()
		{
			InletFanRegulatorProperty = PropertyHelper.PropertyOf<Data>(nameof(InletFanRegulator), true, false, null);
			Metadata.IsReadOnlyValueAccess[InletFanRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[InletFanRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnly[InletFanRegulatorProperty.Metadata] = false;

			ExhaustFanRegulatorProperty = PropertyHelper.PropertyOf<Data>(nameof(ExhaustFanRegulator), true, false, null);
			Metadata.IsReadOnlyValueAccess[ExhaustFanRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[ExhaustFanRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnly[ExhaustFanRegulatorProperty.Metadata] = false;

			ElectricHeaterRegulatorProperty = PropertyHelper.PropertyOf<Data>(nameof(ElectricHeaterRegulator), true, false, null);
			Metadata.IsReadOnlyValueAccess[ElectricHeaterRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[ElectricHeaterRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnly[ElectricHeaterRegulatorProperty.Metadata] = false;

			WaterHeaterRegulatorProperty = PropertyHelper.PropertyOf<Data>(nameof(WaterHeaterRegulator), true, false, null);
			Metadata.IsReadOnlyValueAccess[WaterHeaterRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnlyValue[WaterHeaterRegulatorProperty.Metadata] = false;
			Metadata.IsReadOnly[WaterHeaterRegulatorProperty.Metadata] = false;
		}

		public static readonly IProperty InletFanRegulatorProperty;

		public Product InletFanRegulator
		{
			get { return _inletFanRegulator; }
			// SetValue receives reference inequality as its change flag. Assigning a distinct
			// Product with identical content therefore counts as a change, while reassigning the
			// same instance does not.
			set { SetValue(nameof(InletFanRegulator), !ReferenceEquals(value, _inletFanRegulator), value, ref _inletFanRegulator); }
		}

		public static readonly IProperty ExhaustFanRegulatorProperty;

		/// <summary>
		/// Unlike the regulator properties around it, ControlUnit has no static IProperty
		/// descriptor.
		/// </summary>
		public Product ControlUnit
		{
			get { return _controlUnit; }
			set { SetValue(nameof(ControlUnit), !ReferenceEquals(value, _controlUnit), value, ref _controlUnit); }
		}

		public Product ExhaustFanRegulator
		{
			get { return _exhaustFanRegulator; }
			set { SetValue(nameof(ExhaustFanRegulator), !ReferenceEquals(value, _exhaustFanRegulator), value, ref _exhaustFanRegulator); }
		}

        public static readonly IProperty ElectricHeaterRegulatorProperty;

        public Product ElectricHeaterRegulator
		{
			get { return _electricHeaterRegulator; }
			set { SetValue(nameof(ElectricHeaterRegulator), !ReferenceEquals(value, _electricHeaterRegulator), value, ref _electricHeaterRegulator); }
		}


        public static readonly IProperty WaterHeaterRegulatorProperty;

        public Product WaterHeaterRegulator
		{
			get { return _waterHeaterRegulator; }
			set { SetValue(nameof(WaterHeaterRegulator), !ReferenceEquals(value, _waterHeaterRegulator), value, ref _waterHeaterRegulator); }
		}

		public Product InletActuator
		{
			get { return _inletActuator; }
			set { SetValue(nameof(InletActuator), !ReferenceEquals(value, _inletActuator), value, ref _inletActuator); }
		}

		public Product ExhaustActuator
		{
			get { return _exhaustActuator; }
			set { SetValue(nameof(ExhaustActuator), !ReferenceEquals(value, _exhaustActuator), value, ref _exhaustActuator); }
		}

		public Product InletFanPressureSensor
		{
			get { return _inletFanPressureSensor; }
			set { SetValue(nameof(InletFanPressureSensor), !ReferenceEquals(value, _inletFanPressureSensor), value, ref _inletFanPressureSensor); }
		}

		public Product InletFilterPressureSensor
		{
			get { return _inletFilterPressureSensor; }
			set { SetValue(nameof(InletFilterPressureSensor), !ReferenceEquals(value, _inletFilterPressureSensor), value, ref _inletFilterPressureSensor); }
		}

		public Product ExhaustFilterPressureSensor
		{
			get { return _exhaustFilterPressureSensor; }
			set { SetValue(nameof(ExhaustFilterPressureSensor), !ReferenceEquals(value, _exhaustFilterPressureSensor), value, ref _exhaustFilterPressureSensor); }
		}

		public Product ExternalInletInputThermalSensor
		{
			get { return _externalInletInputThermalSensor; }
			set { SetValue(nameof(ExternalInletInputThermalSensor), !ReferenceEquals(value, _externalInletInputThermalSensor), value, ref _externalInletInputThermalSensor); }
		}

		public Product ExternalInletOutputThermalSensor
		{
			get { return _externalInletOutputThermalSensor; }
			set { SetValue(nameof(ExternalInletOutputThermalSensor), !ReferenceEquals(value, _externalInletOutputThermalSensor), value, ref _externalInletOutputThermalSensor); }
		}

		public Product InletInputThermalSensor
		{
			get { return _inletInputThermalSensor; }
			set { SetValue(nameof(InletInputThermalSensor), !ReferenceEquals(value, _inletInputThermalSensor), value, ref _inletInputThermalSensor); }
		}

		public Product InletOutputThermalSensor
		{
			get { return _inletOutputThermalSensor; }
			set { SetValue(nameof(InletOutputThermalSensor), !ReferenceEquals(value, _inletOutputThermalSensor), value, ref _inletOutputThermalSensor); }
		}

		public Product ExhaustInputThermalSensor
		{
			get { return _exhaustInputThermalSensor; }
			set { SetValue(nameof(ExhaustInputThermalSensor), !ReferenceEquals(value, _exhaustInputThermalSensor), value, ref _exhaustInputThermalSensor); }
		}

		public Product ExhaustOutputThermalSensor
		{
			get { return _exhaustOutputThermalSensor; }
			set { SetValue(nameof(ExhaustOutputThermalSensor), !ReferenceEquals(value, _exhaustOutputThermalSensor), value, ref _exhaustOutputThermalSensor); }
		}

		public Product WaterHeaterIcingSensor
		{
			get { return _waterHeaterIcingSensor; }
			set { SetValue(nameof(WaterHeaterIcingSensor), !ReferenceEquals(value, _waterHeaterIcingSensor), value, ref _waterHeaterIcingSensor); }
		}

		public Product RecuperatorIcingSensor
		{
			get { return _recuperatorIcingSensor; }
			set { SetValue(nameof(RecuperatorIcingSensor), !ReferenceEquals(value, _recuperatorIcingSensor), value, ref _recuperatorIcingSensor); }
		}

		#endregion Properties

		#region Serialization

		public override void Serialize(ISerializationData data)
		{
			// Writes the base data first, then each reference under its property name. Because the
			// fields are read directly, _copSet and _cavSet are written as null when neither their
			// getter nor their setter has filled them, and saving never creates a set.
			base.Serialize(data);

			data.AddReferenceType(_controlUnit, nameof(ControlUnit));
			data.AddReferenceType(_inletFanRegulator, nameof(InletFanRegulator));
			data.AddReferenceType(_exhaustFanRegulator, nameof(ExhaustFanRegulator));
			data.AddReferenceType(_electricHeaterRegulator, nameof(ElectricHeaterRegulator));
			data.AddReferenceType(_waterHeaterRegulator, nameof(WaterHeaterRegulator));

			data.AddReferenceType(_inletActuator, nameof(InletActuator));
			data.AddReferenceType(_exhaustActuator, nameof(ExhaustActuator));
			data.AddReferenceType(_inletFanPressureSensor, nameof(InletFanPressureSensor));
			data.AddReferenceType(_inletFilterPressureSensor, nameof(InletFilterPressureSensor));
			data.AddReferenceType(_exhaustFilterPressureSensor, nameof(ExhaustFilterPressureSensor));
			data.AddReferenceType(_externalInletInputThermalSensor, nameof(ExternalInletInputThermalSensor));
			data.AddReferenceType(_externalInletOutputThermalSensor, nameof(ExternalInletOutputThermalSensor));
			data.AddReferenceType(_inletInputThermalSensor, nameof(InletInputThermalSensor));
			data.AddReferenceType(_inletOutputThermalSensor, nameof(InletOutputThermalSensor));
			data.AddReferenceType(_exhaustInputThermalSensor, nameof(ExhaustInputThermalSensor));
			data.AddReferenceType(_exhaustOutputThermalSensor, nameof(ExhaustOutputThermalSensor));
			data.AddReferenceType(_waterHeaterIcingSensor, nameof(WaterHeaterIcingSensor));
			data.AddReferenceType(_recuperatorIcingSensor, nameof(RecuperatorIcingSensor));
			data.AddReferenceType(_copSet, nameof(CopSet));
			data.AddReferenceType(_cavSet, nameof(CavSet));
		}

		#endregion Serialization

		public class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			/// <summary>
			/// Returns a blank instance whose references stay null until FillProperties assigns
			/// them.
			/// </summary>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			/// <summary>
			/// Es werden nur Eigenschaften bearbeitet, nicht die Serialisierung der Produkt Basisdaten.
			/// </summary>
			public override void FillProperties(IDeserializationData data, object item)
			{
				// Every value is assigned through its public setter, so SetValue runs for each
				// one, including CopSet and CavSet. The `as` casts turn a stored value of another
				// type into null instead of throwing. If item is not a Data, `item as Data` is
				// null and the first assignment throws NullReferenceException.
				base.FillProperties(data, item);
				(item as Data).ControlUnit = data.GetPropertyValue(nameof(ControlUnit)) as Product;
				(item as Data).InletFanRegulator = data.GetPropertyValue(nameof(InletFanRegulator)) as Product;
				(item as Data).ExhaustFanRegulator = data.GetPropertyValue(nameof(ExhaustFanRegulator)) as Product;
				(item as Data).ElectricHeaterRegulator = data.GetPropertyValue(nameof(ElectricHeaterRegulator)) as Product;
				(item as Data).WaterHeaterRegulator = data.GetPropertyValue(nameof(WaterHeaterRegulator)) as Product;
				(item as Data).InletActuator = data.GetPropertyValue(nameof(InletActuator)) as Product;
				(item as Data).ExhaustActuator = data.GetPropertyValue(nameof(ExhaustActuator)) as Product;
				(item as Data).InletFanPressureSensor = data.GetPropertyValue(nameof(InletFanPressureSensor)) as Product;
				(item as Data).InletFilterPressureSensor = data.GetPropertyValue(nameof(InletFilterPressureSensor)) as Product;
				(item as Data).ExhaustFilterPressureSensor = data.GetPropertyValue(nameof(ExhaustFilterPressureSensor)) as Product;
				(item as Data).ExternalInletInputThermalSensor = data.GetPropertyValue(nameof(ExternalInletInputThermalSensor)) as Product;
				(item as Data).ExternalInletOutputThermalSensor = data.GetPropertyValue(nameof(ExternalInletOutputThermalSensor)) as Product;
				(item as Data).InletInputThermalSensor = data.GetPropertyValue(nameof(InletInputThermalSensor)) as Product;
				(item as Data).InletOutputThermalSensor = data.GetPropertyValue<Product>(nameof(InletOutputThermalSensor), null);
				(item as Data).ExhaustInputThermalSensor = data.GetPropertyValue<Product>(nameof(ExhaustInputThermalSensor), null);
				(item as Data).ExhaustOutputThermalSensor = data.GetPropertyValue(nameof(ExhaustOutputThermalSensor)) as Product;
				(item as Data).WaterHeaterIcingSensor = data.GetPropertyValue(nameof(WaterHeaterIcingSensor)) as Product;
				(item as Data).RecuperatorIcingSensor = data.GetPropertyValue(nameof(RecuperatorIcingSensor)) as Product;
				(item as Data).CopSet = data.GetPropertyValue(nameof(CopSet)) as Product;
				(item as Data).CavSet = data.GetPropertyValue(nameof(CavSet)) as Product;

			}
		}

		/// <summary>
		/// Soll Vollkopie sein
		/// </summary>
		protected override object DoClone(object context)
		{
			// Casts the base clone to Data, then copies each reference with CloneOrDefault
			// straight into the clone's fields. This bypasses the setters and so does not call
			// SetValue on the clone.
			var clone = base.DoClone(context) as Data;

			clone._controlUnit = CommonHelper.CloneOrDefault(ControlUnit);
			clone._inletFanRegulator = CommonHelper.CloneOrDefault(InletFanRegulator);
			clone._exhaustFanRegulator = CommonHelper.CloneOrDefault(ExhaustFanRegulator);
			clone._electricHeaterRegulator = CommonHelper.CloneOrDefault(ElectricHeaterRegulator);
			clone._waterHeaterRegulator = CommonHelper.CloneOrDefault(WaterHeaterRegulator);
			clone._inletActuator = CommonHelper.CloneOrDefault(InletActuator);
			clone._exhaustActuator = CommonHelper.CloneOrDefault(ExhaustActuator);
			// Reads the field instead of the property. The getter returns that same field, so the
			// result is identical to the other lines.
			clone._inletFanPressureSensor = CommonHelper.CloneOrDefault(_inletFanPressureSensor);
			clone._inletFilterPressureSensor = CommonHelper.CloneOrDefault(InletFilterPressureSensor);
			clone._exhaustFilterPressureSensor = CommonHelper.CloneOrDefault(ExhaustFilterPressureSensor);
			clone._externalInletInputThermalSensor = CommonHelper.CloneOrDefault(ExternalInletInputThermalSensor);
			clone._externalInletOutputThermalSensor = CommonHelper.CloneOrDefault(ExternalInletOutputThermalSensor);
			clone._inletInputThermalSensor = CommonHelper.CloneOrDefault(InletInputThermalSensor);
			clone._inletOutputThermalSensor = CommonHelper.CloneOrDefault(InletOutputThermalSensor);
			clone._exhaustInputThermalSensor = CommonHelper.CloneOrDefault(ExhaustInputThermalSensor);
			clone._exhaustOutputThermalSensor = CommonHelper.CloneOrDefault(ExhaustOutputThermalSensor);
			clone._waterHeaterIcingSensor = CommonHelper.CloneOrDefault(WaterHeaterIcingSensor);
			clone._recuperatorIcingSensor = CommonHelper.CloneOrDefault(RecuperatorIcingSensor);

			// Since the fields were assigned without SetValue, each copied component is registered
			// on the clone with RegisterSubChange. It uses the same name as the setter and
			// Serialize.
			clone.RegisterSubChange(true, clone.ControlUnit, nameof(ControlUnit));
			clone.RegisterSubChange(true, clone.InletFanRegulator, nameof(InletFanRegulator));
			clone.RegisterSubChange(true, clone.ExhaustFanRegulator, nameof(ExhaustFanRegulator));
			clone.RegisterSubChange(true, clone.ElectricHeaterRegulator, nameof(ElectricHeaterRegulator));
			clone.RegisterSubChange(true, clone.WaterHeaterRegulator, nameof(WaterHeaterRegulator));
			clone.RegisterSubChange(true, clone.InletActuator, nameof(InletActuator));
			clone.RegisterSubChange(true, clone.ExhaustActuator, nameof(ExhaustActuator));
			clone.RegisterSubChange(true, clone.InletFanPressureSensor, nameof(InletFanPressureSensor));
			clone.RegisterSubChange(true, clone.InletFilterPressureSensor, nameof(InletFilterPressureSensor));
			clone.RegisterSubChange(true, clone.ExhaustFilterPressureSensor, nameof(ExhaustFilterPressureSensor));
			clone.RegisterSubChange(true, clone.ExternalInletInputThermalSensor, nameof(ExternalInletInputThermalSensor));
			clone.RegisterSubChange(true, clone.ExternalInletOutputThermalSensor, nameof(ExternalInletOutputThermalSensor));
			clone.RegisterSubChange(true, clone.InletInputThermalSensor, nameof(InletInputThermalSensor));
			clone.RegisterSubChange(true, clone.InletOutputThermalSensor, nameof(InletOutputThermalSensor));
			clone.RegisterSubChange(true, clone.ExhaustInputThermalSensor, nameof(ExhaustInputThermalSensor));
			clone.RegisterSubChange(true, clone.ExhaustOutputThermalSensor, nameof(ExhaustOutputThermalSensor));
			clone.RegisterSubChange(true, clone.WaterHeaterIcingSensor, nameof(WaterHeaterIcingSensor));
			clone.RegisterSubChange(true, clone.RecuperatorIcingSensor, nameof(RecuperatorIcingSensor));

			// The sets are reset rather than copied, so the clone's getters build fresh instances
			// on first read instead of sharing the original's. This holds even when the original's
			// sets came from FillProperties.
			clone._copSet = null;
			clone._cavSet = null;
			return clone;
		}
		#region Product Management

		/// <summary>
		/// Built on first read: the name is passed through Invariant, and the price list key is set
		/// by Helper.SetPriceListKey. Assigning null makes the next read build a new one, while any
		/// non-null value is returned as given. Components reads this only when the inlet fan's
		/// control type is COP.
		/// </summary>
		protected Product CopSet
		{
			get
			{
				if (_copSet == null)
				{
					_copSet = new Product() { Name = "COP SET".Invariant() };
					Helper.SetPriceListKey(_copSet, "COP SET");
				}

				return _copSet;
			}

			set { _copSet = value; }
		}

		/// <summary>
		/// Works like CopSet with its own name and key. Components reads it only for a CAV inlet
		/// fan, and DoClone resets it to null.
		/// </summary>
		protected Product CavSet
		{
			get
			{
				if (_cavSet == null)
				{
					_cavSet = new Product() { Name = "CAV SET".Invariant() };
					Helper.SetPriceListKey(_cavSet, "CAV SET");
				}

				return _cavSet;
			}

			set { _cavSet = value; }
		}

		#endregion Product Management
	}
}
