/*
 * EASY220 actuator specification. Its activator builds a new instance, it exposes the stored data
 * as the EASY220 actuator Data, and it creates no 3D appearance factory.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.EASY220.Actuator
{
	public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
	{
		public class Activator : ContextualSpecification.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Specification();
		    }
		}

		public new Data Data
		{
			// The as cast gives null when the stored data is a different Data type.
			get => base.Data as Data;
			set => base.Data = value;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory() => null;
	}
}
