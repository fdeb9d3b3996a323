/*
 * Describes the recuperator component's specification, which returns no 3D appearance factory. The
 * Activator creates this type when the specification is deserialized.
 */
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using System;
using System.Diagnostics.CodeAnalysis;

namespace AlvoNor.Products.G3.EHR480.Recuperator
{
	public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
	{
		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
		#region Activator
		public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
		#endregion
	}
}
