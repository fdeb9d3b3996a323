/*
 * Describes a Duovent fan whose width, height and depth all read -1 and whose shape description is
 * null. The nested Activator gives the deserializer a new instance and reads nothing from the data
 * passed in.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components.Fan;
using System.Xml.Serialization;

namespace AlvoNor.Products.G3.Duovent.Fan
{
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        public override double Width
        {
            get { return -1; }
        }

        public override double Height
        {
            get { return -1; }
        }

        public override double Depth
        {
            get { return -1; }
        }

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
