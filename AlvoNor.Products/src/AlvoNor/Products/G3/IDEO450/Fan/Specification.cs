/*
 * Specifies the IDEO 450 fan: it hides the product regulator setting, accepts only DIGIREG or
 * MINIREG fan regulators and provides no 3D appearance factory, while a nested activator creates
 * instances during deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using AlvoNor.Products.G9.DIGIREG.Fan;
using AlvoNor.Products.G9.MINIREG.Fan;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.IDEO450.Fan
{
    /// <summary>
    /// Represents a specification for the fan.
    /// </summary>
    public class Specification
        : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        /// <summary>
        /// Takes the inherited settings and drops ProductRegulatorProperty from them, so that
        /// setting is not offered for this fan.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => LorsaRa.Common.Collections.Helper.Except(
            base.SettingsProperties, ProductRegulatorProperty);

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Uses type tests, so a null specification or any other regulator type yields false.
            return specification is Products.G9.DIGIREG.Fan.Specification || specification is Products.G9.MINIREG.Fan.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            // Null means no 3D model factory exists for this component.
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            #region Overriden methods

            /// <summary>
            /// Returns a new default specification without reading the data.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
            #endregion
        }
    }
}
