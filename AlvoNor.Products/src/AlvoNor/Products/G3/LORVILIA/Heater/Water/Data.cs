/*
 * Provides water-heater data whose Width, Height and Depth always return -1, whatever the instance
 * holds. The nested Activator's CreateObject builds this subclass, so deserialized objects come
 * back as this type instead of the base water-heater data.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Heater.Water;

namespace AlvoNor.Products.G3.LORVILIA.Heater.Water
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Water.Data
    {
        public override double Width
        {
            get
            {
                return -1;
            }
        }

        public override double Height
        {
            get
            {
                return -1;
            }
        }

        public override double Depth
        {
            get
            {
                return -1;
            }
        }
                
        /// <summary>
        /// Custom activator of the data.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Data.Activator
        {
            /// <summary>
            /// See base class.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                // The deserialization data is not read here; each call returns a new instance with
                // no values set.
                return new Data();
            }
        }
    }
}
