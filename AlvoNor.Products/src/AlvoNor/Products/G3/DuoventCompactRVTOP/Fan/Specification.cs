/*
 * Fan specification that narrows which settings are exposed and which regulators may be attached.
 * SettingsProperties removes the regulator property from the base list, IsValidRegulator accepts
 * only three regulator fan specification types, and CreateModel3DFactory returns null so no 3D
 * factory is supplied. The Activator creates this type when data is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using AlvoNor.Products.G3.DuoventCompactRVTOP;
using LorsaRa.Common.Collections;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G9.DIGIREG.Fan;
using AlvoNor.Products.G9.MINIREG.Fan;
using AlvoNor.Products.G9.Universal.Fan;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.Fan
{
    public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
    {
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                // Except drops every occurrence of the regulator property, and because it uses set
                // semantics any duplicate properties in the base list also appear only once.
                return base.SettingsProperties.Except(ProductRegulatorProperty);
            }
        }

        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            // Plain type tests: a null argument or any other specification type gives false.
            return specification is AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is AlvoNor.Products.G9.MINIREG.Fan.Specification
                 || specification is AlvoNor.Products.G9.Universal.Fan.Specification;
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Specification();
            }
        }
    }

}
