/*
 * Data for the EHR300 fan component, reporting -1 for width, height and depth.
 * CreateShapeDescription returns null, and the nested Activator creates this type on
 * deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.EHR300.Fan
{
    public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
    {
        public override double Width { get { return -1; } }
        public override double Height { get { return -1; } }
        public override double Depth { get { return -1; } }

        // tohle nic nedela, ciste jen pro ujasneni
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }
        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
