/*
 * Direct evaporator specification whose name is the base name followed by a space and the
 * DuoventModularDV resource text. It accepts any regulator, since IsValidRegulator returns true
 * for every argument, and CreateModel3DFactory returns null, so no 3D appearance factory is
 * supplied. The Activator builds a fresh instance during deserialization.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using AlvoNor.Products.Properties;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.DirectEvaporator
{
	public class Specification : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification
	{
		public class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}

		public override string Name
		{
			get
			{
				return base.Name + " " + Resources.DuoventModularDV_SpecificationName;
			}
		}

		public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
		{
			return true;
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
	}
}
