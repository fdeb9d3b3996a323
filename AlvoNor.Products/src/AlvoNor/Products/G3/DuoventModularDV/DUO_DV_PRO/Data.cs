/*
 * A damper variant whose outer size and port shapes come from a universal shape description, plus
 * a flag that says which side carries the round port. Depth, Height and Width are read from the
 * "L", "D" and "E" entries with fixed allowances added. UpdatePortRegions gives one air port an
 * Ellipse of diameter "D1" and the other a Rectangle of "E" by "D". Serialize writes the flag and
 * the nested Activator reads it back, so the flag survives a save and load.
 */
namespace AlvoNor.Products.G3.DuoventModularDV.DUO_DV_PRO
{
	using LorsaRa.Common.XML;
	using LorsaRa.Math.LinearAlgebra.Geometry.D2;
	using LorsaRa.Products.HVAC.Components.Damper;
	using LorsaRa.Products.Specifications;

	public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
	{
		#region Public Properties

		/// <summary>
		/// Gives a typed view of the base shape description; the `as` cast yields null when the
		/// stored description is of another type.
		/// </summary>
		public new UniversalShapeDescription ShapeDescription
		{
			get { return base.ShapeDescription as UniversalShapeDescription; }
			set { base.ShapeDescription = value; }
		}

		/// <summary>
		/// Adds 0.1 to "L"; for example, L = 0.4 gives a depth of 0.5, the same length
		/// Model3DFactory builds along Z.
		/// </summary>
		public override double Depth => ShapeDescription["L"] + 0.1;

		public override double Height => ShapeDescription["D"] + 0.02;

		public override double Width => ShapeDescription["E"] + 0.02;


		private bool _inputOutputSwapped;
		public bool InputOutputSwapped
		{
			get { return _inputOutputSwapped; }
			set
			{
				// The second argument is true only when the new value differs from the stored one.
				SetValue(nameof(InputOutputSwapped), (_inputOutputSwapped != value), value, ref _inputOutputSwapped);
			}
		}

		#endregion

		public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
		{
			var description = ShapeDescription;
			// Leaves the existing regions untouched if the description or either port is missing.
			if (description == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
			{
				return;
			}

			double width = description["E"];
			double height = description["D"];
			double diameter = description["D1"];

			if (InputOutputSwapped)
			{
				// When swapped, the output port is round and the input port is rectangular;
				// otherwise it is the reverse.
				Air.OutputPortData.Region = new Ellipse(diameter);
				Air.InputPortData.Region = new Rectangle(width, height);
			}
			else
			{
				Air.InputPortData.Region = new Ellipse(diameter);
				Air.OutputPortData.Region = new Rectangle(width, height);
			}
		}

		#region XML

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);
			data.AddValueType(InputOutputSwapped, nameof(InputOutputSwapped));
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);

				var item2 = item as Data;

				// Writes the backing field directly rather than going through the property setter,
				// and passes false for a missing value.
				item2._inputOutputSwapped = data.GetPropertyValue(nameof(InputOutputSwapped), false);
			}
		}
		#endregion
	}
}
