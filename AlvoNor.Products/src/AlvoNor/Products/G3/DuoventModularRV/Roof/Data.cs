/*
 * Roof data whose width and height are the shape's "A2" and "B2". Its depth depends on the parent
 * unit: Model3DFactory.GetRoofDepth chooses "L1" or "2_L1" using the Specification reference held
 * here. That reference is serialized under "Specification" and restored by the Activator.
 */
using System;

using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Roof;

namespace AlvoNor.Products.G3.DuoventModularRV.Roof;

public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
{
	public UniversalShapeDescription ShapeDescription
	{
		get => base.ShapeDescription as UniversalShapeDescription;
		set => base.ShapeDescription = value;
	}

	public Specification Specification { get; set; }

	public override double		Width	=> ShapeDescription[ "A2" ];
	public override double		Height	=> ShapeDescription[ "B2" ];
	public override	double		Depth	=> Model3DFactory.GetRoofDepth( ShapeDescription, Specification );

	public override void Serialize( ISerializationData data )
	{
		base.Serialize( data );

		data.Add( Specification, "Specification" );
	}

	public class Activator : LorsaRa.Products.HVAC.Components.Roof.Data.Activator
	{
		public override object CreateObject( IDeserializationData data )
		{
			return new Data();
		}
		/// <summary>
		/// The specification reference is assigned after the base properties have been read.
		/// </summary>
		public override	void FillProperties( IDeserializationData data, object item )
		{
			base.FillProperties( data, item );

			( item as Data ).Specification = data.GetPropertyValue<Specification>( "Specification" );
		}
	}
}
