/*
 * Roof specification exposing typed Data and building its 3D model through the roof
 * Model3DFactory. It returns no schema symbol factory, and its Activator creates empty instances
 * for deserialization.
 */
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularRV.Roof;

public class Specification : LorsaRa.Products.HVAC.Components.Roof.Specification
{
	public Data Data
	{
		get => base.Data as Data;
		set => base.Data = value;
	}

	protected override IProductAppearanceFactory CreateModel3DFactory()
	{
		return new Model3DFactory( this );
	}
	protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
	{
		return null;
	}
	public class Activator : ContextualSpecification.Activator
	{
		public override object CreateObject( LorsaRa.Common.XML.IDeserializationData data )
		{
			return new Specification();
		}
	}
}
