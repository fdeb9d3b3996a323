/*
 * Declares the fan's air-side pressure data as a PressureData subtype, with an activator that
 * creates empty instances during deserialization.
 */
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Noises.Characteristics;
using LorsaRa.Products.Specifications.Flows;
using System;

namespace LorsaRa.Products.HVAC.Components.Fan
{
    public class AirData : PressureData
    {
        #region Nested types
        public class Activator : PressureData.Activator
        {
            #region ISerializedActivator Members
            /// <summary>
            /// Ignores the data argument and returns a new, empty AirData.
            /// </summary>
            public override Object CreateObject(IDeserializationData data)
            {
                return new AirData();
            }
            #endregion ISerializedActivator Members
        }
        #endregion

    }
}
