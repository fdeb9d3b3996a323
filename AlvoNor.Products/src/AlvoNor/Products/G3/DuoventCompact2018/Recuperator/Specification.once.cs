/*
 * Recuperator specification that supplies this namespace's SchemaSymbolFactory and no 3D model
 * factory. Its Activator creates this type when deserializing.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventCompact2018.Recuperator
{
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {

        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        protected override IProductAppearanceFactory CreateSchemaSymbolFactory() => new SchemaSymbolFactory(this);

        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
