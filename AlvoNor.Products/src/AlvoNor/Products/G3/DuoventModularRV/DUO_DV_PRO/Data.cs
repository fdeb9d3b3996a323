/*
 * Extends the damper data with a shape description whose keys "L", "D", "E" and "D1" set both the
 * outer size and the two air-port outlines. A persisted flag records whether input and output are
 * swapped. UpdatePortRegions gives one port a circle of diameter D1 and the other a centred E by D
 * rectangle; the flag decides which port gets which. Serialize writes the flag after the base
 * data, and the nested Activator reads it back, defaulting to false.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularRV.DUO_DV_PRO;
/// <summary>
/// CUSTOM
/// </summary>
public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
{
	#region Properties

	public new UniversalShapeDescription ShapeDescription
	{
		// The `as` cast yields null when the stored description is of another type, a case
		// UpdatePortRegions checks for.
		get => base.ShapeDescription as UniversalShapeDescription;
		set => base.ShapeDescription = value;
	}

	/// <summary>
	/// The extra 0.1 is the same allowance Model3DFactory adds for the round cuff, so L = 0.4 gives
	/// a depth of 0.5.
	/// </summary>
	public override double Depth => ShapeDescription["L"] + 0.1;

	/// <summary>
	/// Adds 0.02 to the rectangle height, so D = 0.3 gives 0.32.
	/// </summary>
	public override double Height => ShapeDescription["D"] + 2.0 / 100.0;

	/// <summary>
	/// Adds 0.02 to the rectangle width, so E = 0.6 gives 0.62.
	/// </summary>
	public override double Width => ShapeDescription["E"] + 2.0 / 100.0;

	public bool InputOutputSwapped
	{
		get => _inputOutputSwapped;
		// The second argument is true only when the new value differs from the stored one.
		set => SetValue(nameof(InputOutputSwapped), _inputOutputSwapped != value, value, ref _inputOutputSwapped);
	}

	private bool _inputOutputSwapped;
	#endregion

	public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
	{
		var shape = ShapeDescription;

		// Returns without touching the existing regions when the shape or either air port is
		// missing.
		if (shape is null || Air is null || Air.InputPortData is null || Air.OutputPortData is null)
		{
			return;
		}

		var width = shape["E"];
		var height = shape["D"];
		var diameter = shape["D1"];

		// When swapped, the round D1 outline moves to the output port and the E by D rectangle to
		// the input port.
		if (InputOutputSwapped)
		{
			Air.OutputPortData.Region = new Ellipse(diameter, GeometryWithBorderModes.IncludeBounds);
			Air.InputPortData.Region = new Rectangle(width, height, OriginLocation.Center, GeometryWithBorderModes.IncludeBounds);
		}
		else
		{
			Air.InputPortData.Region = new Ellipse(diameter, GeometryWithBorderModes.IncludeBounds);
			Air.OutputPortData.Region = new Rectangle(width, height, OriginLocation.Center, GeometryWithBorderModes.IncludeBounds);
		}
	}

	public override void Serialize(ISerializationData data)
	{
		base.Serialize(data);

		data.AddValueType(InputOutputSwapped, nameof(InputOutputSwapped));
	}

	public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
	{
		public override object CreateObject(IDeserializationData data)
		{
			return new Data();
		}

		/// <summary>
		/// Writes the backing field directly rather than through the property setter, and uses
		/// false when the stored data has no value for the flag.
		/// </summary>
		public override void FillProperties(IDeserializationData data, object item)
		{
			base.FillProperties(data, item);

			(item as Data)._inputOutputSwapped = data.GetPropertyValue(nameof(InputOutputSwapped), false);
		}
	}
}
