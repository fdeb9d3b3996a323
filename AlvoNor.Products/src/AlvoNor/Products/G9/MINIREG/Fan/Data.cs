/*
 * Declares a regulator data type for the MINIREG fan, with a nested activator that returns a new
 * instance of it whenever the data is deserialized.
 */
using LorsaRa.Common.XML;
using LorsaRa.Common.Collections;
using LorsaRa.Products.Specifications;
using LorsaRa.Common;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.MINIREG.Fan
{
	public class Data : LorsaRa.Products.Regulators.Data
	{
		public new class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
