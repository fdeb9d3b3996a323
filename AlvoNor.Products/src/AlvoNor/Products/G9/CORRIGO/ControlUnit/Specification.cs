/*
 * Specification for a control unit that supplies only a localized name, a price-list key update
 * and no appearance factories. Its Activator recreates it empty from deserialized data.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;

using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.CORRIGO.ControlUnit
{
	public class Specification : LorsaRa.Products.Specifications.Specification, ISpecification
	{
		public Specification()
		{
		}

		public override string Name
		{
			get { return AlvoNor.Products.Properties.Resources.ControlUnit_Name; }
		}

		/// <summary>
		/// Hands this specification to Helper.SetPriceListKeyFromType. Unlike the LCD panel and
		/// CORRIGO specifications, this class does not call it from SetToOwner.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}
		
		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			// yield break makes the sequence empty, so no appearance is produced for this product.
			get { yield break; }
		}

		public class Activator : LorsaRa.Products.Specifications.Specification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
