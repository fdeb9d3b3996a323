/*
 * Reuses the DIGIREG fan regulator specification unchanged under its own type; the activator
 * recreates this subtype on deserialization, and the EHR325 fan still accepts it as a regulator.
 */
using AlvoNor.Products.G9.DIGIREG.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.EHR325.Regulator {
    public class Specification : AlvoNor.Products.G9.DIGIREG.Fan.Specification
    {
        public class Activator : AlvoNor.Products.G9.DIGIREG.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
