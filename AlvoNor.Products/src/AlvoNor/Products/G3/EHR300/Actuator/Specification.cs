/*
 * Specification for the EHR300 actuator. Data returns the base data cast to this actuator's data
 * type, no 3D model factory is created, and the nested Activator, derived from the contextual
 * specification activator, creates it on deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR300.Actuator
{
    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
    {
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }

        public Specification()
        {
        }
    }
}
