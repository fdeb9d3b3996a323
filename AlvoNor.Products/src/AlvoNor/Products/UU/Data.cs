/*
 * Component data that reports -1 for Width, Height and Depth instead of a real size. Its nested
 * Activator lets deserialization create an instance without reading any stored values.
 */
using LorsaRa.Common.XML;

namespace AlvoNor.Products.UU
{
    public class Data : LorsaRa.Products.HVAC.Components.Data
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
        public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
        {
            /// <summary>
            /// Returns an empty instance and reads nothing from data, since the reported sizes are
            /// fixed.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
