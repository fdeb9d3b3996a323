/*
 * Specification for the EHR325 actuator: it narrows Data to the actuator Data type, supplies no 3D
 * appearance factory and registers an activator for deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.EHR325.RemoteControler;

namespace AlvoNor.Products.G3.EHR325.Actuator
{
    public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
    {
        /// <summary>
        /// Returns null when the base data is of another type, because of the as cast.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        /// <summary>
        /// Derives from the contextual specification activator rather than the actuator one.
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
