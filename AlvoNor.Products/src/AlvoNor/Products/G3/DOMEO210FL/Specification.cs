using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.DOMEO210FL.Actuator;
using System.Collections.Generic;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DOMEO210FL
{
    /// <summary>
    /// The specification of <c>Domeo 210 FL</c>. Can be used to generate a <see cref="Data"/> object. 
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction
    {
        #region properties
        /// <summary>
        /// Provides the type of the product.
        /// </summary>
        public override string Name
        {
            get { return Properties.Resources.G3_DOMEO210FL_SpecificationName; }
        }

        new public Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        /// <summary>
        /// Gets the settings properties in the specification. The settings properties are those that represents 
        /// a setting for the Product.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IProperty> SettingsProperties
        {           
            get
            {
                // Roof and regulator are removed from the settings because this unit rejects every
                // roof and every regulator.
                return base.SettingsProperties.Except(RoofProperty, RegulatorProperty);
            }          
        }
        #endregion

        #region methods
        /// <summary>
        /// Determines whether the specified regulator is valid for this unit. Always returns <c>false</c>.
        /// </summary>
        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
        {
            return false;
        }


    /// <summary>
    /// Determines whether the specified actuator is a valid bypass actuator (type <c>LM24A</c>).
    /// </summary>
    /// <param name="specification"> The specification to check.</param>
    /// <returns>Whether the specified actuator is a valid specification.</returns>
    public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Accepts only actuators whose current or default type equals "LM24A" exactly,
            // comparing case-sensitively.
            return string.Equals(specification.Owner.Type.CurrentOrDefault(), "LM24A");
        }

        /// <summary>
        /// Determines whether the <paramref name="specification"/> can be the roof for this recuperator. Always returns <c>false</c>.
        /// </summary>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            return false;
        }

        /// <summary>
        /// The type and the price-list key both use the same literal, so the catalogue entry and
        /// the displayed type stay together.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Owner.Type = LorsaRa.Common.Collections.Helper.Invariant("DOMEO 210 FL");
            Helper.SetPriceListKey(Owner, "DOMEO 210 FL");
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override bool SetToOwner(bool updateAppearances)
        {
            // The bypass actuator and type are prepared before the base call, so the base applies
            // them to the owner.
            Helper.EnsureBypassAndAirMixingActuator<Actuator.Specification>(this, "Servopohon DOMEO 210");

            UpdateTypeAndPriceListKey();

            return base.SetToOwner(updateAppearances);
        }
        #endregion

         #region construction
        /// <summary>
        /// Vertical is the only construction offered by both Construction and ValidConstructions.
        /// </summary>
        public Construction Construction
        {
            get { return Construction.Vertical; }
        }

        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Vertical;
            }
        }

        public ICondition<Product> PreheaterCondition
        {
            get
            {
                // A preheater qualifies only if it is an MBE_AFP specification with an input power
                // of exactly 400; every other product is rejected.
                return new PredicateCondition<Product>(
                    p => p.Specification is G7.G1.MBE_AFP.Specification
                        ? p.InputPower() == 400
                        : false);
            }
        }
        #endregion

        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }
}
