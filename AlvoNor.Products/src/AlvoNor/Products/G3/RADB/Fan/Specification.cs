/*
 * Fan specification that hides the product regulator setting, accepts only two regulator
 * specification types and supplies no 3D model factory.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.RADB.Fan
{
    /// <summary>
    /// Represents the specification (catalog entry data) of a fan
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        #region Public Properties

        /// <summary>
        /// Except drops ProductRegulatorProperty from the inherited settings list.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Except(
            base.SettingsProperties, ProductRegulatorProperty);

        #endregion

        #region Public Methods

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Only a type test: a DIGIREG fan specification or a RADB fan regulator specification
            // passes; null or any other type returns false.
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is AlvoNor.Products.G3.RADB.Regulator.Fan.Specification;
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Returning null means no 3D model factory is created for this fan.
        /// </summary>
        protected override IProductAppearanceFactory CreateModel3DFactory() => null;

        #endregion
    }
}
