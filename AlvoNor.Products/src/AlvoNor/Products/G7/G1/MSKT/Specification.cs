/*
 * Product specification for the damper. It exposes its Data as the local type, supplies the 3D
 * factory and refreshes the type and price-list key whenever it is set to an owner. It also
 * decides which actuator types may attach, based on whether a DIGIREG or MINIREG regulation
 * product shares the container of this damper's owner.
 */
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using ActuatorSpecification = LorsaRa.Products.Electrical.Components.Actuator.Specification;

namespace AlvoNor.Products.G7.G1.MSKT
{
    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification, ISpecification
    {
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }
        public override bool IsValidActuator(ActuatorSpecification actuator)
        {
            var product = actuator.Owner;
            // Rejects an actuator whose product sits in a different container from this damper's
            // owner; an actuator product with no container passes this check.
            if (product.Container != null && product.Container != Owner)
            {
                return false;
            }

            string implementS = product.Type.CurrentOrDefault();


            var unitRegulationSpecification = this.UnitRegulationSpecification;

            if (unitRegulationSpecification == null)
            {
                // With no regulation product found, all ten listed types are accepted, which is
                // exactly the union of the two lists below.
                return implementS == "CM230" || implementS == "CM24" || implementS == "CM24-SR" ||
                       implementS == "LF230" || implementS == "LF24" || implementS == "LF24A-SR" ||
                       implementS == "LM230A" ||  implementS == "LM230A-SR" || implementS == "LM24A-SR" ||
                       implementS == "LM24A";
            }

            // Under DIGIREG, only the six types whose names contain 24 are accepted.
            if (unitRegulationSpecification is AlvoNor.Products.G9.DIGIREG.Specification)
            {
                return implementS == "CM24" || implementS == "CM24-SR" || implementS == "LF24" ||
                       implementS == "LF24A-SR" || implementS == "LM24A-SR" || implementS == "LM24A";
            }
            // Reached when the found specification is not DIGIREG, which given the getter means
            // MINIREG; only the four types whose names contain 230 are accepted.
            return implementS == "CM230" || implementS == "LF230" || implementS == "LM230A" || 
                   implementS == "LM230A-SR";
        }

        /// <summary>
        /// Returns null when there is no owner or no container. Otherwise it returns the first
        /// DIGIREG or MINIREG product found in the container and all its content, so if both are
        /// present, enumeration order decides which one wins.
        /// </summary>
        private ISpecification UnitRegulationSpecification
        {
            get
            {
                var owner = base.Owner;
                if (owner == null)
                {
                    return null;
                }

                var container = owner.Container;
                if (container == null)
                {
                    return null;
                }
                var product = container.ThisAndAllContent().
                    FirstOrDefault(p => p.Specification is AlvoNor.Products.G9.DIGIREG.Specification ||
                                        p.Specification is AlvoNor.Products.G9.MINIREG.Specification);
                return product?.Specification as ISpecification;
            }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // Refreshes the key before the base call, on every assignment to an owner.
            UpdateTypeAndPriceListKey();
            return base.SetToOwner(updateAppearances);
        }

        /// <summary>
        /// Gives deserialization an empty Specification.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data) => new Specification();
        }
    }
}
