/*
 * Size and weight of a transport module, fixed at construction, that make a round trip through
 * serialization. Serialize writes the two values under "Size" and "Weight", and the nested
 * Activator reads those same keys back and passes them to the constructor.
 */
using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Common.XML;

namespace AlvoNor.Products
{
    public class TransportModuleData : ISerializable
    {
        public TransportModuleData(Size3 size, double weight)
        {
            Size = size;
            Weight = weight;
        }

        public Size3 Size { get; }

        public double Weight { get; }

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(Size, "Size");
            data.AddValueType(Weight, "Weight");
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            /// <summary>
            /// Renaming a key in Serialize needs the same change here.
            /// </summary>
            public object CreateObject(IDeserializationData data)
            {
                return new TransportModuleData(
                    data.GetPropertyValue<Size3>("Size"),
                    data.GetPropertyValue<double>("Weight")
                );
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                throw new NotImplementedException();
            }
        }
    }
}
