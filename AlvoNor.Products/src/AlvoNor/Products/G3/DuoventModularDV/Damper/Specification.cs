/*
 * Damper specification that accepts any actuator, because IsValidActuator returns true whatever it
 * is given. CreateModel3DFactory returns null, so no 3D appearance factory is supplied. Its
 * Activator creates an empty instance when one is deserialized.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.XML;
using AlvoNor.Products.Properties;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.Damper
{
	public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}

		public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator)
		{
			return true;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
	}
}
