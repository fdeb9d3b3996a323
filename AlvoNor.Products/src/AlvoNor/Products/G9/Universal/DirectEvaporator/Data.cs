/*
 * Gives the direct evaporator regulator its own data type, which adds no members to the base
 * regulator data but can be built during XML deserialization.
 */
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Universal.DirectEvaporator
{
	/// <summary>
	/// Plain regulator data for the direct evaporator regulator.
	/// </summary>
	public class Data : LorsaRa.Products.Regulators.Data
	{
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            /// <summary>
            /// The deserialization data is not read; every call returns a new instance with base
            /// defaults.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
