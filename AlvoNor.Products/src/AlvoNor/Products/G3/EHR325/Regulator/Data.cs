/*
 * Regulator data for the EHR325 unit, adding only a type converter and an activator that creates
 * empty instances on deserialization.
 */
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Regulators;
using System.ComponentModel;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.EHR325.Regulator {
    [TypeConverter(typeof(ExpandablePropertyDescriptorConverter))]
    public class Data : LorsaRa.Products.Regulators.Data
    {
        #region De-Serialization

        /// <summary>
        /// Derives from the general specification data activator, not a regulator-specific one.
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion
    }
}
