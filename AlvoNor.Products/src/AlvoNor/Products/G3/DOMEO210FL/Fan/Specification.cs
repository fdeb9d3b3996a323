/*
 * Fan specification for this product that hides the regulator from its settings, accepts only two
 * regulator specification types and supplies no 3D appearance factory. The nested Activator
 * creates instances with the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.DOMEO210FL.Fan
{
    /// <summary>
    /// Expanded fan specification class.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        #region Public Properties

        /// <inheritdoc />
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                IEnumerable<IProperty> availableProperties = base.SettingsProperties;
                // Starts from the base settings and removes ProductRegulatorProperty, so the
                // remaining settings keep their base order without the regulator entry.
                return availableProperties.Except(ProductRegulatorProperty);
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <inheritdoc />
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Accepts only a DIGIREG or MINIREG fan specification from the G9 namespace; any other
            // specification, and null, fails both is-tests and yields false.
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <inheritdoc />
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null means no 3D model factory is available for this fan.
            return null;
        }

        #endregion Protected Methods

        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Specification" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }

            #endregion Public Methods
        }
    }
}
