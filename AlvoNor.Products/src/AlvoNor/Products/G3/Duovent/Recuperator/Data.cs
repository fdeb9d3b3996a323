/*
 * Describes a Duovent recuperator that is always of the cross-plate type, with depth, height and
 * width all -1 and a null shape description. Type is aliased to the recuperator Type enum so that
 * it does not clash with System.Type. The nested Activator returns a new instance on
 * deserialization.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using System.Xml.Serialization;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.Duovent.Recuperator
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
            get { return Type.CrossPlate; }
        }

        public ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Data();
        }
    }
}
