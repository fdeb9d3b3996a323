/*
 * Regulator data with no state of its own. The nested Activator only creates an empty instance
 * during deserialization.
 */
using System;

using LorsaRa.Common.XML;

using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.CORRIGO.ECFan
{
	public class Data : LorsaRa.Products.Regulators.Data
	{
		public Data() {}

		public class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
