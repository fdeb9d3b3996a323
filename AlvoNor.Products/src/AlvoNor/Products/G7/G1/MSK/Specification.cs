/*
 * Specification for the MSK damper. It keeps the type-derived price-list key current whenever the
 * product is set to its owner, and creates the MSK 3D factory. It also decides which actuator
 * types fit. That choice depends on whether the container holding this damper also holds a DIGIREG
 * or MINIREG regulation product.
 */
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Electrical.Components.Actuator;

namespace AlvoNor.Products.G7.G1.MSK
{
    public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification, ISpecification
    {
        #region Properties

        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #endregion

        public void UpdateTypeAndPriceListKey()
        {
            Helper.SetPriceListKeyFromType(this);
        }

        public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator)
        {
            var actuatorProduct = actuator.Owner;
            // Actuators already placed in another container are rejected; an actuator with no
            // container is accepted for the type check.
            if (actuatorProduct.Container != null && actuatorProduct.Container != Owner)
                return false;
            var type = actuatorProduct.Type.CurrentOrDefault();

            // With no regulation product, all ten listed types are allowed. Under DIGIREG only the
            // six 24 types are allowed. Otherwise (MINIREG) only the four 230 types are allowed.
            var unitRegulation = UnitRegulationSpecification;
            if (unitRegulation == null)
            {
                return type == "CM230" || type == "CM24" || type == "CM24-SR" || type == "LF230" || type == "LF24" || type == "LF24A-SR" || type == "LM230A" || type == "LM230A-SR" || type == "LM24A-SR" || type == "LM24A";
            }
            else if (unitRegulation is G9.DIGIREG.Specification)
            {
                return type == "CM24" || type == "CM24-SR" || type == "LF24" || type == "LF24A-SR" || type == "LM24A-SR" || type == "LM24A";
            }
            else
            {
                return type == "CM230" || type == "LF230" || type == "LM230A" || type == "LM230A-SR";
            }
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The key is refreshed before base.SetToOwner runs.
            UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }

        private ISpecification UnitRegulationSpecification
        {
            get
            {
                // Walks Owner, then its Container, then that container and all its content, and
                // takes the first DIGIREG or MINIREG product. It returns null when either link is
                // missing or none is found.
                var msk = Owner;
                if (msk == null) return null;
                var svj = msk.Container;
                if (svj == null) return null;
                var regulationProduct = Helper.ThisAndAllContent(svj).FirstOrDefault(p => p.Specification is G9.DIGIREG.Specification || p.Specification is G9.MINIREG.Specification);
                return regulationProduct != null ? regulationProduct.Specification as ISpecification : null;
            }
        }

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
