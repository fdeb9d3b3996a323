/*
 * Describes the actuator component's specification. Data is retyped to this namespace's Data and
 * yields null when the base data is another type. No 3D appearance factory is created. The
 * Activator derives from ContextualSpecification.Activator and creates this type on
 * deserialization.
 */
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using System;
using System.Diagnostics.CodeAnalysis;
using Actuator = LorsaRa.Products.Electrical.Components.Actuator;

namespace AlvoNor.Products.G3.EHR480.Actuator
{
	public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
	{
		public new Data Data
		{
			get { return base.Data as Data; }
			set { base.Data = value; }
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}
		#region Activator
		public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
		#endregion
	}
}
