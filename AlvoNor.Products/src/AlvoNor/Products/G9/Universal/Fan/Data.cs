/*
 * Defines the fan regulator's data type, which adds no members to the base regulator data and is
 * created on XML deserialization by its activator.
 */
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G9.Universal.Fan
{
    /// <summary>
    /// Plain regulator data for the fan regulator.
    /// </summary>
    public class Data : LorsaRa.Products.Regulators.Data
    {
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            /// <summary>
            /// The deserialization data is not consulted; a new default Data is returned each time.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
