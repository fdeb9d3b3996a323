using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Regulators;
using LorsaRa.Common.XML;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using AlvoNor.Products.G9.CTR08.Fan;

namespace AlvoNor.Products.G9.CTR08
{
	/// <summary>
	/// Class declaration of Data.
	/// </summary>
	public class Data : LorsaRa.Products.Regulators.CompoundData
	{
		#region Properties

		#region InletFanRegulator

		/// <summary>
		/// This is a reference to another product and is cloned and serialized together with this
		/// data.
		/// </summary>
		private LorsaRa.Products.Product _inletFanRegulator;

		/// <summary>
		/// The definition of a property <see cref="InletFanRegulator"/>.
		/// </summary>
		public static readonly IProperty InletFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFanRegulator), true);

		/// <summary>
		/// A product that is controlling an inlet fan.
		/// </summary>
		public LorsaRa.Products.Product InletFanRegulator
		{
			get { return _inletFanRegulator; }
			set { SetValue(nameof(InletFanRegulator), value != _inletFanRegulator, value, ref _inletFanRegulator, true); }
		}

		#endregion

		#region ExhaustFanRegulator

		/// <summary>
		/// The field name differs from the ExhaustFanRegulator property; serialization uses the
		/// property name as the key.
		/// </summary>
		LorsaRa.Products.Product _extractFanRegulator;

		/// <summary>
		/// The definition of a property <see cref="ExhaustFanRegulator"/>.
		/// </summary>
		public static readonly IProperty ExhaustFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFanRegulator), true);

		/// <summary>
		/// A product that is regulating an exhaust fan.
		/// </summary>
		public LorsaRa.Products.Product ExhaustFanRegulator
		{
			get { return _extractFanRegulator; }
			set { SetValue(nameof(ExhaustFanRegulator), value != _extractFanRegulator, value, ref _extractFanRegulator, true); }
		}

		#endregion

		#region ControlUnit

		private LorsaRa.Products.Product _controlUnit;

		/// <summary>
		/// Gets available predefined propertires.
		/// </summary>
		public override IEnumerable<IProperty> AvailableProperties
		{
			get
			{
				// ControlUnit has no IProperty and is not listed here.
				return base.AvailableProperties.Concat(InletFanRegulatorProperty, ExhaustFanRegulatorProperty);
			}
		}


		public override IEnumerable<LorsaRa.Products.Product> Components
		{
			get
			{
				// A fan regulator counts as a component only when its specification is a CTR08
				// Fan.Specification that is not in multi-state motor mode. Regulators of any other
				// type are left out.
				if (ControlUnit != null) yield return ControlUnit;
				if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification aSpec1 && aSpec1.RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
					yield return InletFanRegulator;
				if (ExhaustFanRegulator != null && ExhaustFanRegulator.Specification is Fan.Specification aSpec2 && aSpec2.RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
					yield return ExhaustFanRegulator;
			}
		}

		public LorsaRa.Products.Product ControlUnit
		{
			get { return _controlUnit; }
			set { SetValue(nameof(ControlUnit), value != _controlUnit, value, ref _controlUnit, true); }
		}

		#endregion

		#endregion

		/// <inheritdoc />
		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			// The keys must match those read in Activator.FillProperties.
			data.AddReferenceType(_controlUnit, nameof(ControlUnit));
			data.AddReferenceType(_inletFanRegulator, nameof(InletFanRegulator));
			data.AddReferenceType(_extractFanRegulator, nameof(ExhaustFanRegulator));
		}

		#region Protected methods

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <param name="context">Additional data required for cloning (always provide your type of context, if you want to use it).</param>
		/// <returns>The new instance of cloned object.</returns>
		protected override object DoClone(object context)
		{
			// Children are cloned deeply and written to the fields directly, so SetValue does not
			// fire during the clone.
			Data data = base.DoClone(context) as Data;

			data._controlUnit = ControlUnit.CloneOrDefault();
			data._inletFanRegulator = InletFanRegulator.CloneOrDefault();
			data._extractFanRegulator = ExhaustFanRegulator.CloneOrDefault();

			// Sub-change tracking is registered by hand for the cloned children, because the
			// direct field writes bypass SetValue.
			data.RegisterSubChange(true, data.ControlUnit, nameof(ControlUnit));
			data.RegisterSubChange(true, data.InletFanRegulator, nameof(InletFanRegulator));
			data.RegisterSubChange(true, data.ExhaustFanRegulator, nameof(ExhaustFanRegulator));

			return data;
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Static Constructor, makes the regulator properties writable.
		/// </summary>
		static Data()
		{
			// Runs once per type and clears the read-only flags of the regulator property metadata
			// so these properties can be edited.
			foreach (IProperty aProperty in new[] { InletFanRegulatorProperty, ExhaustFanRegulatorProperty })
			{
				LorsaRa.Common.Metadata.IsReadOnlyValueAccess[aProperty.Metadata] = false;
				LorsaRa.Common.Metadata.IsReadOnlyValue[aProperty.Metadata] = false;
				LorsaRa.Common.Metadata.IsReadOnly[aProperty.Metadata] = false;
			}
		}

		/// <summary>
		/// Default Constructor
		/// </summary>
		public Data()
		{
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Class that handles saving and loading of the data.
		/// </summary>
		public new class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			#region Methods

			/// <summary>
			/// Creates the Data from the data.
			/// </summary>
			/// <param name="data">Additional data.</param>
			/// <returns>The new Data.</returns>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			/// <summary>
			/// Fills properties for an item object.
			/// </summary>
			/// <param name="data">Provide additional data, if necessary.</param>
			/// <param name="item">The item to fill the data in.</param>
			public override void FillProperties(IDeserializationData data, object item)
			{
				// Missing or non-Product values become null.
				base.FillProperties(data, item);
				(item as Data).ControlUnit = data.GetPropertyValue("ControlUnit") as LorsaRa.Products.Product;
				(item as Data).InletFanRegulator = data.GetPropertyValue("InletFanRegulator") as LorsaRa.Products.Product;
				(item as Data).ExhaustFanRegulator = data.GetPropertyValue("ExhaustFanRegulator") as LorsaRa.Products.Product;
			}
			#endregion
		}
		#endregion
	}
}
