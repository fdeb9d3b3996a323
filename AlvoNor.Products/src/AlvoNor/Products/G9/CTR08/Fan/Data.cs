/*
 * Regulator data for the CTR08 fan regulator with no members of its own; the nested Activator just
 * creates an empty instance when deserializing.
 */
using LorsaRa.Common.XML;
using System;

namespace AlvoNor.Products.G9.CTR08.Fan
{
    public class Data : LorsaRa.Products.Regulators.Data
    {
        #region Handling

        public new class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            public override object CreateObject( LorsaRa.Common.XML.IDeserializationData data )
            {
                return new Data();
            }
        }

        #endregion
    }
}
