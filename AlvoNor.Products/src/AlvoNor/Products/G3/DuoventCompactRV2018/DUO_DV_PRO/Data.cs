/*
 * Describes a damper-based component whose size and port shapes come from a universal shape
 * description keyed by "L", "D", "E" and "D1". The outer dimensions add fixed allowances to these
 * values. UpdatePortRegions gives one air port an ellipse region built from D1 and the other an E
 * by D rectangle, and the InputOutputSwapped flag decides which port gets which. Serialize writes
 * the flag and the nested Activator reads it back, defaulting to false when it is absent.
 */
using System;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.DUO_DV_PRO;

public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
{
    #region Properties

    public new UniversalShapeDescription ShapeDescription
	{
		get
		{
			return base.ShapeDescription as UniversalShapeDescription;
		}
		set
		{
			base.ShapeDescription = value;
		}
	}

	/// <summary>
	/// Depth adds 0.1 to L, so L = 0.25 gives 0.35, the same length CreateNode uses. Height and
	/// Width each add 0.02 to D and E.
	/// </summary>
	public override double Depth => ShapeDescription["L"] + 0.1;
	public override double Height => ShapeDescription["D"] + 0.02;
	public override double Width => ShapeDescription["E"] + 0.02;

	#endregion

	#region Methods

	public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
	{
		var sd = ShapeDescription;
		// If the shape description or either port's data is missing, the method returns early and
		// leaves the existing regions in place.
		if (sd == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
		{
			return;
		}
		var width = sd["E"];
		var height = sd["D"];
		var diameter = sd["D1"];
		// Not swapped: the input is the round D1 port and the output is the E by D rectangle.
		// Swapped: the two are exchanged.
		if(InputOutputSwapped){
			Air.OutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(diameter);
			Air.InputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(width, height);
		} else {
			Air.InputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(diameter);
			Air.OutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(width, height);
		}
	}

	#region LorsaRa.Common.XML.SerializationData.ISerializable

	public override void Serialize(ISerializationData data)
	{
		base.Serialize(data);
		data.AddValueType(InputOutputSwapped, "InputOutputSwapped");
	}

	#endregion

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Data();
		}

		public override void FillProperties(IDeserializationData data, object item)
		{
			base.FillProperties(data, item);
			(item as Data)._inputOutputSwapped = data.GetPropertyValue("InputOutputSwapped", false);
		}
	}

	#endregion

	#endregion

    bool _inputOutputSwapped;
    public bool InputOutputSwapped
    {
        get{return _inputOutputSwapped;}
        // SetValue receives a changed flag (true only when the new value differs), the new value
        // and the field to update.
        set{SetValue("InputOutputSwapped", _inputOutputSwapped != value, value, ref _inputOutputSwapped);}
    }
}
