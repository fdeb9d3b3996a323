/*
 * Describes the parts of a universal G9 regulator as a compound data object. It holds one Product
 * slot for the control unit, each regulator, actuator and sensor, plus two set products that are
 * built on demand. Accessors route changes through SetValue, keyed by the NameOf constants.
 * Components filters the filled slots into a parts list, and the fan regulators' revolution
 * control type decides which fan regulators and which set product appear. Serialize writes every
 * slot under the names that the nested Activator reads back through the setters, and DoClone
 * copies the slots and registers sub-change tracking on the copy.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.Universal
{
	/// <summary>
	/// Of all the slots, only the four regulator slots are published as property definitions
	/// through AvailableProperties; the control unit, actuators and sensors are reachable only
	/// through the accessors below.
	/// </summary>
	public class Data : CompoundData
	{
		#region Constructors

		/// <summary>
		/// Runs once before Data is first used, so the four static property fields are set before
		/// AvailableProperties reads them. Each definition gets its three read-only metadata flags
		/// cleared, which leaves those four regulator slots editable through the property system.
		/// </summary>
		static Data()
		{
			InletFanRegulatorProperty =
				LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(NameOf.InletFanRegulator, true, false, null);
			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[InletFanRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[InletFanRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[InletFanRegulatorProperty.Metadata] = false;

			ExhaustFanRegulatorProperty =
				LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(NameOf.ExhaustFanRegulator, true, false, null);
			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[ExhaustFanRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[ExhaustFanRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[ExhaustFanRegulatorProperty.Metadata] = false;

			ElectricHeaterRegulatorProperty =
				LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(NameOf.ElectricHeaterRegulator, true, false, null);
			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[ElectricHeaterRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[ElectricHeaterRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[ElectricHeaterRegulatorProperty.Metadata] = false;

			WaterHeaterRegulatorProperty =
				LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(NameOf.WaterHeaterRegulator, true, false, null);
			LorsaRa.Common.Metadata.IsReadOnlyValueAccess[WaterHeaterRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnlyValue[WaterHeaterRegulatorProperty.Metadata] = false;
			LorsaRa.Common.Metadata.IsReadOnly[WaterHeaterRegulatorProperty.Metadata] = false;
		}

		#endregion //Constructors

		#region Properties

		/// <summary>
		/// Set only in the static constructor; these are the only slots AvailableProperties adds on
		/// top of the base list.
		/// </summary>
		public static readonly IProperty InletFanRegulatorProperty;
		public static readonly IProperty ExhaustFanRegulatorProperty;
		public static readonly IProperty ElectricHeaterRegulatorProperty;
		public static readonly IProperty WaterHeaterRegulatorProperty;

		#endregion //Properties

		#region Overrides

		/// <summary>
		/// Yields the base class's properties first and then the four regulator definitions, in
		/// that fixed order; no duplicates are filtered out.
		/// </summary>
		public override IEnumerable<IProperty> AvailableProperties
		{
			get
			{
				return base.AvailableProperties.Concat
				(
					InletFanRegulatorProperty
					,ExhaustFanRegulatorProperty
					,ElectricHeaterRegulatorProperty
					,WaterHeaterRegulatorProperty
				);
			}
		}

		/// <summary>
		/// Yields parts in a fixed order: control unit, regulators, actuators, sensors, and at most
		/// one set product last. Null slots are skipped.
		/// </summary>
		public override IEnumerable<Product> Components
		{
			get
			{
				if (ControlUnit != null) yield return ControlUnit;
				
				// A fan regulator counts as a part only when its specification is a
				// Fan.Specification whose RevolutionControlType is not MultiStateMotor; a fan with
				// any other specification type, or one with a multi-state motor, is left out.
				if (InletFanRegulator != null
					&& InletFanRegulator.Specification is Fan.Specification
					&& (InletFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
					yield return InletFanRegulator;
				
				if (ExhaustFanRegulator != null
					&& ExhaustFanRegulator.Specification is Fan.Specification
					&& (ExhaustFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
					yield return ExhaustFanRegulator;
				
				if (ElectricHeaterRegulator != null) yield return ElectricHeaterRegulator;
				if (WaterHeaterRegulator != null) yield return WaterHeaterRegulator;
				if (DirectEvaporatorRegulator != null) yield return DirectEvaporatorRegulator;
				
				// An actuator with no container is left out, and so is one whose container's
				// specification is a DIGIREG.Specification.
				if (InletActuator != null
					&& InletActuator.Container != null
					&& !(InletActuator.Container.Specification is DIGIREG.Specification))
					yield return InletActuator;
				
				if (ExhaustActuator != null
					&& ExhaustActuator.Container != null
					&& !(ExhaustActuator.Container.Specification is DIGIREG.Specification))
					yield return ExhaustActuator;
				
				if (InletFanPressureSensor != null) yield return InletFanPressureSensor;
				if (InletFilterPressureSensor != null) yield return InletFilterPressureSensor;
				if (ExhaustFilterPressureSensor != null) yield return ExhaustFilterPressureSensor;
				if (ExternalInletInputThermalSensor != null) yield return ExternalInletInputThermalSensor;
				if (ExternalInletOutputThermalSensor != null) yield return ExternalInletOutputThermalSensor;
				if (InletInputThermalSensor != null) yield return InletInputThermalSensor;
				if (InletOutputThermalSensor != null) yield return InletOutputThermalSensor;
				if (ExhaustInputThermalSensor != null) yield return ExhaustInputThermalSensor;
				if (ExhaustOutputThermalSensor != null) yield return ExhaustOutputThermalSensor;
				if (WaterHeaterIcingSensor != null) yield return WaterHeaterIcingSensor;
				if (RecuperatorIcingSensor != null) yield return RecuperatorIcingSensor;
				
				// Only the inlet fan's control type picks the set product; the exhaust fan's type
				// is never checked. For example, an inlet fan with COP control yields CopSet as
				// the last element, and an inlet fan with CAV control yields CavSet. Any other
				// type, MultiStateMotor included, yields no set. Reading CopSet or CavSet here
				// creates the product if the field is null, so enumerating Components can fill
				// _copSet or _cavSet, which Serialize then writes.
				if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification)
				switch ((InletFanRegulator.Specification as Fan.Specification).RevolutionControlType)
				{
					case Helper.RevolutionControl.COP:
						yield return CopSet;
						break;
						
					case Helper.RevolutionControl.CAV:
						yield return CavSet;
						break;
				}
			}
		}

		#endregion //Overrides

		#region Fields

		/// <summary>
		/// Backing fields for the accessors. Serialize and DoClone read and write these fields
		/// directly, which bypasses SetValue.
		/// </summary>
		private Product _controlUnit;
		private Product _inletFanRegulator;
		private Product _exhaustFanRegulator;
		private Product _electricHeaterRegulator;
		private Product _waterHeaterRegulator;
		private Product _directEvaporatorRegulator;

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
		/// Stay null until the CopSet or CavSet getter builds them, or until FillProperties assigns
		/// a deserialized value.
		/// </summary>
		private Product _copSet;
		private Product _cavSet;

		#endregion //Fields

		#region Accessors

		/// <summary>
		/// Every slot setter has the same form: SetValue gets the NameOf key, a changed flag from
		/// the != comparison, the new value and a ref to the field. Assigning the instance the slot
		/// already holds therefore passes false.
		/// </summary>
		public Product ControlUnit
		{
			get { return _controlUnit; }
			set { SetValue (NameOf.ControlUnit, value != _controlUnit, value, ref _controlUnit); }
		}

		public Product InletFanRegulator
		{
			get { return _inletFanRegulator; }
			set { SetValue (NameOf.InletFanRegulator, value != _inletFanRegulator, value, ref _inletFanRegulator); }
		}

		public Product ExhaustFanRegulator
		{
			get { return _exhaustFanRegulator; }
			set { SetValue (NameOf.ExhaustFanRegulator, value != _exhaustFanRegulator, value, ref _exhaustFanRegulator); }
		}

		public Product ElectricHeaterRegulator
		{
			get { return _electricHeaterRegulator; }
			set { SetValue (NameOf.ElectricHeaterRegulator, value != _electricHeaterRegulator, value, ref _electricHeaterRegulator); }
		}

		public Product WaterHeaterRegulator
		{
			get { return _waterHeaterRegulator; }
			set { SetValue (NameOf.WaterHeaterRegulator, value != _waterHeaterRegulator, value, ref _waterHeaterRegulator); }
		}

		public Product DirectEvaporatorRegulator
		{
			get { return _directEvaporatorRegulator; }
			set { SetValue (NameOf.DirectEvaporatorRegulator, value != _directEvaporatorRegulator, value, ref _directEvaporatorRegulator); }
		}

		public Product InletActuator
		{
			get { return _inletActuator; }
			set { SetValue (NameOf.InletActuator, value != _inletActuator, value, ref _inletActuator); }
		}

		public Product ExhaustActuator
		{
			get { return _exhaustActuator; }
			set { SetValue (NameOf.ExhaustActuator, value != _exhaustActuator, value, ref _exhaustActuator); }
		}

		public Product InletFanPressureSensor
		{
			get { return _inletFanPressureSensor; }
			set { SetValue (NameOf.InletFanPressureSensor, value != _inletFanPressureSensor, value, ref _inletFanPressureSensor); }
		}

		public Product InletFilterPressureSensor
		{
			get { return _inletFilterPressureSensor; }
			set { SetValue (NameOf.InletFilterPressureSensor, value != _inletFilterPressureSensor, value, ref _inletFilterPressureSensor); }
		}

		public Product ExhaustFilterPressureSensor
		{
			get { return _exhaustFilterPressureSensor; }
			set { SetValue (NameOf.ExhaustFilterPressureSensor, value != _exhaustFilterPressureSensor, value, ref _exhaustFilterPressureSensor); }
		}

		public Product ExternalInletInputThermalSensor
		{
			get { return _externalInletInputThermalSensor; }
			set { SetValue (NameOf.ExternalInletInputThermalSensor, value != _externalInletInputThermalSensor, value, ref _externalInletInputThermalSensor); }
		}

		public Product ExternalInletOutputThermalSensor
		{
			get { return _externalInletOutputThermalSensor; }
			set { SetValue (NameOf.ExternalInletOutputThermalSensor, value != _externalInletOutputThermalSensor, value, ref _externalInletOutputThermalSensor); }
		}

		public Product InletInputThermalSensor
		{
			get { return _inletInputThermalSensor; }
			set { SetValue (NameOf.InletInputThermalSensor, value != _inletInputThermalSensor, value, ref _inletInputThermalSensor); }
		}

		public Product InletOutputThermalSensor
		{
			get { return _inletOutputThermalSensor; }
			set { SetValue (NameOf.InletOutputThermalSensor, value != _inletOutputThermalSensor, value, ref _inletOutputThermalSensor); }
		}

		public Product ExhaustInputThermalSensor
		{
			get { return _exhaustInputThermalSensor; }
			set { SetValue (NameOf.ExhaustInputThermalSensor, value != _exhaustInputThermalSensor, value, ref _exhaustInputThermalSensor); }
		}

		public Product ExhaustOutputThermalSensor
		{
			get { return _exhaustOutputThermalSensor; }
			set { SetValue (NameOf.ExhaustOutputThermalSensor, value != _exhaustOutputThermalSensor, value, ref _exhaustOutputThermalSensor); }
		}

		public Product WaterHeaterIcingSensor
		{
			get { return _waterHeaterIcingSensor; }
			set { SetValue(NameOf.WaterHeaterIcingSensor, value != _waterHeaterIcingSensor, value, ref _waterHeaterIcingSensor); }
		}

		public Product RecuperatorIcingSensor
		{
			get { return _recuperatorIcingSensor; }
			set { SetValue(NameOf.RecuperatorIcingSensor, value != _recuperatorIcingSensor, value, ref _recuperatorIcingSensor); }
		}

		#endregion //Accessors

		#region Methods

		#region Overrides

		/// <summary>
		/// Writes the base state first and then each slot under a literal name that equals its
		/// NameOf constant, which is the key FillProperties reads back. Renaming a slot means
		/// changing the literal here and the constant together. The set products are written from
		/// their fields, so a set that was never read is written as it stands, possibly null.
		/// </summary>
		public override void Serialize (ISerializationData data)
		{
			base.Serialize (data);

			data.AddReferenceType<Product>(_controlUnit, "ControlUnit");
			data.AddReferenceType<Product>(_inletFanRegulator, "InletFanRegulator");
			data.AddReferenceType<Product>(_exhaustFanRegulator, "ExhaustFanRegulator");
			data.AddReferenceType<Product>(_electricHeaterRegulator, "ElectricHeaterRegulator");
			data.AddReferenceType<Product>(_waterHeaterRegulator, "WaterHeaterRegulator");
			data.AddReferenceType<Product>(_directEvaporatorRegulator, "DirectEvaporatorRegulator");
			data.AddReferenceType<Product>(_inletActuator, "InletActuator");
			data.AddReferenceType<Product>(_exhaustActuator, "ExhaustActuator");
			data.AddReferenceType<Product>(_inletFanPressureSensor, "InletFanPressureSensor");
			data.AddReferenceType<Product>(_inletFilterPressureSensor, "InletFilterPressureSensor");
			data.AddReferenceType<Product>(_exhaustFilterPressureSensor, "ExhaustFilterPressureSensor");
			data.AddReferenceType<Product>(_externalInletInputThermalSensor, "ExternalInletInputThermalSensor");
			data.AddReferenceType<Product>(_externalInletOutputThermalSensor, "ExternalInletOutputThermalSensor");
			data.AddReferenceType<Product>(_inletInputThermalSensor, "InletInputThermalSensor");
			data.AddReferenceType<Product>(_inletOutputThermalSensor, "InletOutputThermalSensor");
			data.AddReferenceType<Product>(_exhaustInputThermalSensor, "ExhaustInputThermalSensor");
			data.AddReferenceType<Product>(_exhaustOutputThermalSensor, "ExhaustOutputThermalSensor");
			data.AddReferenceType<Product>(_waterHeaterIcingSensor, "WaterHeaterIcingSensor");
			data.AddReferenceType<Product>(_recuperatorIcingSensor, "RecuperatorIcingSensor");
			data.AddReferenceType<Product>(_copSet, "CopSet");
			data.AddReferenceType<Product>(_cavSet, "CavSet");
		}

		#endregion //Overrides

		#region Activator

		/// <summary>
		/// Hides the base Data.Activator. CreateObject returns an empty Data, and FillProperties
		/// then populates it from the deserialized values.
		/// </summary>
		public new class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			#region Overrides

			public override object CreateObject (IDeserializationData data)
			{
				return new Data();
			}

			/// <summary>
			/// The item must be a Data; for any other object the as cast gives null and the first
			/// assignment throws a NullReferenceException. Slot values go through the public
			/// setters, so each one passes through SetValue, and any value that is not a Product
			/// becomes null through the as cast. The two output and input sensors are read with the
			/// generic overload and a null default. CopSet and CavSet store a read value directly,
			/// and a null one leaves the getter to rebuild a default later.
			/// </summary>
			public override void FillProperties (IDeserializationData data, object item)
			{
				// Restores inherited state before the slots are assigned.
				base.FillProperties (data, item);

				(item as Data).ControlUnit = data.GetPropertyValue(NameOf.ControlUnit) as Product;
				(item as Data).InletFanRegulator = data.GetPropertyValue(NameOf.InletFanRegulator) as Product;
				(item as Data).ExhaustFanRegulator = data.GetPropertyValue(NameOf.ExhaustFanRegulator) as Product;
				(item as Data).ElectricHeaterRegulator = data.GetPropertyValue(NameOf.ElectricHeaterRegulator) as Product;
				(item as Data).WaterHeaterRegulator = data.GetPropertyValue(NameOf.WaterHeaterRegulator) as Product;
				(item as Data).DirectEvaporatorRegulator = data.GetPropertyValue(NameOf.DirectEvaporatorRegulator) as Product;
				(item as Data).InletActuator = data.GetPropertyValue(NameOf.InletActuator) as Product;
				(item as Data).ExhaustActuator = data.GetPropertyValue(NameOf.ExhaustActuator) as Product;
				(item as Data).InletFanPressureSensor = data.GetPropertyValue(NameOf.InletFanPressureSensor) as Product;
				(item as Data).InletFilterPressureSensor = data.GetPropertyValue(NameOf.InletFilterPressureSensor) as Product;
				(item as Data).ExhaustFilterPressureSensor = data.GetPropertyValue(NameOf.ExhaustFilterPressureSensor) as Product;
				(item as Data).ExternalInletInputThermalSensor = data.GetPropertyValue(NameOf.ExternalInletInputThermalSensor) as Product;
				(item as Data).ExternalInletOutputThermalSensor = data.GetPropertyValue(NameOf.ExternalInletOutputThermalSensor) as Product;
				(item as Data).InletInputThermalSensor = data.GetPropertyValue(NameOf.InletInputThermalSensor) as Product;
				(item as Data).InletOutputThermalSensor = data.GetPropertyValue<Product>(NameOf.InletOutputThermalSensor, null);
				(item as Data).ExhaustInputThermalSensor = data.GetPropertyValue<Product>(NameOf.ExhaustInputThermalSensor, null);
				(item as Data).ExhaustOutputThermalSensor = data.GetPropertyValue(NameOf.ExhaustOutputThermalSensor) as Product;
				(item as Data).WaterHeaterIcingSensor = data.GetPropertyValue(NameOf.WaterHeaterIcingSensor) as Product;
				(item as Data).RecuperatorIcingSensor = data.GetPropertyValue(NameOf.RecuperatorIcingSensor) as Product;
				(item as Data).CopSet = data.GetPropertyValue(NameOf.CopSet) as Product;
				(item as Data).CavSet = data.GetPropertyValue(NameOf.CavSet) as Product;
			}

			#endregion //Overrides
		}

		#endregion //Activator

		#endregion //Methods

		#region Nested Types

		/// <summary>
		/// Hides the base NameOf. Its constants are the keys shared by the accessors, the property
		/// definitions, deserialization and sub-change registration.
		/// </summary>
		new static class NameOf
		{
			public const string ControlUnit = "ControlUnit";
			public const string InletFanRegulator = "InletFanRegulator";
			public const string ExhaustFanRegulator = "ExhaustFanRegulator";
			public const string ElectricHeaterRegulator = "ElectricHeaterRegulator";
			public const string WaterHeaterRegulator = "WaterHeaterRegulator";
			public const string DirectEvaporatorRegulator = "DirectEvaporatorRegulator";
			public const string InletActuator = "InletActuator";
			public const string ExhaustActuator = "ExhaustActuator";
			public const string InletFanPressureSensor = "InletFanPressureSensor";
			public const string InletFilterPressureSensor = "InletFilterPressureSensor";
			public const string ExhaustFilterPressureSensor = "ExhaustFilterPressureSensor";
			public const string ExternalInletInputThermalSensor = "ExternalInletInputThermalSensor";
			public const string ExternalInletOutputThermalSensor = "ExternalInletOutputThermalSensor";
			public const string InletInputThermalSensor = "InletInputThermalSensor";
			public const string InletOutputThermalSensor = "InletOutputThermalSensor";
			public const string ExhaustInputThermalSensor = "ExhaustInputThermalSensor";
			public const string ExhaustOutputThermalSensor = "ExhaustOutputThermalSensor";
			public const string WaterHeaterIcingSensor = "WaterHeaterIcingSensor";
			public const string RecuperatorIcingSensor = "RecuperatorIcingSensor";
			public const string CopSet = "CopSet";
			public const string CavSet = "CavSet";
		}

		#endregion //Nested Types
		
		#region Other

		/// <summary>
		/// Built on the first read while the field is null: the product gets a name from
		/// Invariant("COP SET") and a price list key set by Helper.SetPriceListKey. The setter
		/// stores any value as given and skips SetValue; storing null makes the next read build a
		/// fresh product.
		/// </summary>
		protected Product CopSet
		{
			get
			{
				if (_copSet == null)
				{
					_copSet = new Product {Name = LorsaRa.Common.Collections.Helper.Invariant("COP SET")};
					Helper.SetPriceListKey(_copSet, "COP SET");
				}

				return _copSet;
			}

			set { _copSet = value; }
		}

		/// <summary>
		/// Works like CopSet, but uses "CAV SET" for the name and the price list key.
		/// </summary>
		protected Product CavSet
		{
			get
			{
				if (_cavSet == null)
				{
					_cavSet = new Product {Name = LorsaRa.Common.Collections.Helper.Invariant("CAV SET")};
					Helper.SetPriceListKey(_cavSet, "CAV SET");
				}

				return _cavSet;
			}

			set { _cavSet = value; }
		}

		#endregion Other
		
		#region Clone

		/// <summary>
		/// Starts from the base clone and replaces every slot with CloneOrDefault of this object's
		/// value, written straight to the clone's fields so that SetValue is not called.
		/// </summary>
		protected override object DoClone(object context)
		{
			var clone = base.DoClone(context) as Data;

			clone._controlUnit = ControlUnit.CloneOrDefault();
			clone._inletFanRegulator = InletFanRegulator.CloneOrDefault();
			clone._exhaustFanRegulator = ExhaustFanRegulator.CloneOrDefault();
			clone._electricHeaterRegulator = ElectricHeaterRegulator.CloneOrDefault();
			clone._waterHeaterRegulator = WaterHeaterRegulator.CloneOrDefault();
			clone._inletActuator = InletActuator.CloneOrDefault();
			clone._exhaustActuator = ExhaustActuator.CloneOrDefault();
			clone._directEvaporatorRegulator = DirectEvaporatorRegulator.CloneOrDefault();
			clone._inletFanPressureSensor = _inletFanPressureSensor.CloneOrDefault();
			clone._inletFilterPressureSensor = InletFilterPressureSensor.CloneOrDefault();
			clone._exhaustFilterPressureSensor = ExhaustFilterPressureSensor.CloneOrDefault();
			clone._externalInletInputThermalSensor = ExternalInletInputThermalSensor.CloneOrDefault();
			clone._externalInletOutputThermalSensor = ExternalInletOutputThermalSensor.CloneOrDefault();
			clone._inletInputThermalSensor = InletInputThermalSensor.CloneOrDefault();
			clone._inletOutputThermalSensor = InletOutputThermalSensor.CloneOrDefault();
			clone._exhaustInputThermalSensor = ExhaustInputThermalSensor.CloneOrDefault();
			clone._exhaustOutputThermalSensor = ExhaustOutputThermalSensor.CloneOrDefault();
			clone._waterHeaterIcingSensor = WaterHeaterIcingSensor.CloneOrDefault();
			clone._recuperatorIcingSensor = RecuperatorIcingSensor.CloneOrDefault();
			// Cleared so that the clone builds its own set products on first read instead of
			// keeping whatever references the base clone carried.
			clone._copSet = null;
			clone._cavSet = null;

			// Runs only after all the fields are assigned, because it reads the clone's accessors.
			// All nineteen component slots are registered; the two set products are not.
			clone.RegisterSubChange(true, clone.ControlUnit, NameOf.ControlUnit);
			clone.RegisterSubChange(true, clone.InletFanRegulator, NameOf.InletFanRegulator);
			clone.RegisterSubChange(true, clone.ExhaustFanRegulator, NameOf.ExhaustFanRegulator);
			clone.RegisterSubChange(true, clone.ElectricHeaterRegulator, NameOf.ElectricHeaterRegulator);
			clone.RegisterSubChange(true, clone.WaterHeaterRegulator, NameOf.WaterHeaterRegulator);
			clone.RegisterSubChange(true, clone.DirectEvaporatorRegulator, NameOf.DirectEvaporatorRegulator);
			clone.RegisterSubChange(true, clone.InletActuator, NameOf.InletActuator);
			clone.RegisterSubChange(true, clone.ExhaustActuator,NameOf.ExhaustActuator);
			clone.RegisterSubChange(true, clone.InletFanPressureSensor, NameOf.InletFanPressureSensor);
			clone.RegisterSubChange(true, clone.InletFilterPressureSensor, NameOf.InletFilterPressureSensor);
			clone.RegisterSubChange(true, clone.ExhaustFilterPressureSensor, NameOf.ExhaustFilterPressureSensor);
			clone.RegisterSubChange(true, clone.ExternalInletInputThermalSensor ,NameOf.ExternalInletInputThermalSensor);
			clone.RegisterSubChange(true, clone.ExternalInletOutputThermalSensor, NameOf.ExternalInletOutputThermalSensor);
			clone.RegisterSubChange(true, clone.InletInputThermalSensor, NameOf.InletInputThermalSensor);
			clone.RegisterSubChange(true, clone.InletOutputThermalSensor, NameOf.InletOutputThermalSensor);
			clone.RegisterSubChange(true, clone.ExhaustInputThermalSensor, NameOf.ExhaustInputThermalSensor);
			clone.RegisterSubChange(true, clone.ExhaustOutputThermalSensor, NameOf.ExhaustOutputThermalSensor);
			clone.RegisterSubChange(true, clone.WaterHeaterIcingSensor, NameOf.WaterHeaterIcingSensor);
			clone.RegisterSubChange(true, clone.RecuperatorIcingSensor, NameOf.RecuperatorIcingSensor);

			return clone;
		}

		#endregion Clone
	}
}
