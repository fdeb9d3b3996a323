/*
 * Specification for the EHR325 heat exchanger: ByPassOnInlet is always false and no 3D appearance
 * factory is supplied.
 */
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.EHR325.Actuator;
using AlvoNor.Products.G3.EHR325.Filter;
using AlvoNor.Products.G9.MINIREG.Fan;
using AlvoNor.Products.G9.DIGIREG.Fan;

namespace AlvoNor.Products.G3.EHR325.Recuperator
{
    public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
    {
        /// <summary>
        /// Fixed at false; nothing in this class changes it.
        /// </summary>
        public override bool ByPassOnInlet
        {
            get { return false; }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
