/*
 * Describes a damper-derived mount whose size comes from named entries of a universal shape
 * description. Only one side of its air path gets a port region, and the InputOutputSwapped flag
 * picks which side. The flag is written by Serialize and read back by the nested Activator.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventModularRV.Mount;

public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
{
	public UniversalShapeDescription	ShapeDescription
	{
		get => base.ShapeDescription as UniversalShapeDescription;
		set => base.ShapeDescription = value;
	}

	/// <summary>
	/// Depth is the shape's "H". Height and width add 0.02 to "D" and "E", so the reported box is
	/// 0.02 larger in each direction than the port rectangle built from the same two entries.
	/// </summary>
	public override double Depth	=> ShapeDescription[ "H" ];
	public override double Height	=> ShapeDescription[ "D" ] + 0.02;
	public override double Width	=> ShapeDescription[ "E" ] + 0.02;

	public bool InputOutputSwapped
	{
		get => _inputOutputSwapped;
		set => SetValue( nameof( InputOutputSwapped ), _inputOutputSwapped != value, value, ref _inputOutputSwapped, false );
	}

	bool _inputOutputSwapped;
	/// <summary>
	/// If the shape, Air or either port data is missing, both regions are left as they were.
	/// Otherwise one port gets an E by D rectangle and the other gets null.
	/// </summary>
	public override void UpdatePortRegions( LorsaRa.Products.HVAC.Components.Specification specification )
	{
		var shape = ShapeDescription;
		if( shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null )
			return;

		var w = shape[ "E" ];
		var h = shape[ "D" ];
		if( InputOutputSwapped )
		{
			Air.OutputPortData.Region = null;
			Air.InputPortData.Region = new Rectangle( w, h );
			return;
		}

		// Without the swap, the output port carries the rectangle and the input port has none.
		Air.InputPortData.Region = null;
		Air.OutputPortData.Region = new Rectangle( w, h );
	}

	public override void Serialize( ISerializationData data )
	{
		base.Serialize( data );

		data.AddValueType( InputOutputSwapped, "InputOutputSwapped" );
	}
	public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
	{
		public override object CreateObject( IDeserializationData data )
		{
			return new Data();
		}
		/// <summary>
		/// The field is set directly rather than through the property, so loading a stored value
		/// does not go through SetValue.
		/// </summary>
		public override void FillProperties( IDeserializationData data, object item )
		{
			base.FillProperties( data, item );

			( item as Data )._inputOutputSwapped = data.GetPropertyValue<bool>( "InputOutputSwapped" );
		}
	}
}
