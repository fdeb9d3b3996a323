/*
 * Data for the EHR300 recuperator component. Its size properties all return -1, its exchanger type
 * is always counter-flow, CreateShapeDescription returns null, and the nested Activator creates
 * this type on deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Common.XML;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.EHR300.Recuperator
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
        public override double Depth
        {
            get { return -1; }
        }
        public override double Height
        {
            get { return -1; }
        }
        public override double Width
        {
            get { return -1; }
        }

        public override Type Type
        {
            get
            {
                // The getter has no setter, so this type is the same for every instance.
                return Type.CounterFlow;
            }
        }

        // tohle nic nedela, ciste jen pro ujasneni
        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }
        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
