/*
 * Regulator data for the EHR325 remote controller, with no members of its own besides an activator
 * that creates empty instances on deserialization.
 */
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Regulators;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.EHR325.RemoteControler
{
    public class Data : LorsaRa.Products.Regulators.Data
    {
        #region De-Serialization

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
