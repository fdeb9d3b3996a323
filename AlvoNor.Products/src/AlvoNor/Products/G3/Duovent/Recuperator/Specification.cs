/*
 * Specifies the Duovent recuperator, keeping all inherited behavior except that
 * CreateModel3DFactory returns null, so no 3D model factory is supplied. The nested Activator
 * creates a new instance when the deserializer asks for one and reads nothing from the data passed
 * in.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.Duovent.Recuperator
{
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data) => new Specification();
        }
    }
}
