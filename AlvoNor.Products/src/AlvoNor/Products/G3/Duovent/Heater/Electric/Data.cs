/*
 * Describes a Duovent electric heater whose width, height and depth each read -1 and whose shape
 * description is null. The nested Activator returns a new instance when the deserializer asks for
 * one.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;

namespace AlvoNor.Products.G3.Duovent.Heater.Electric
{
    public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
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

        public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
