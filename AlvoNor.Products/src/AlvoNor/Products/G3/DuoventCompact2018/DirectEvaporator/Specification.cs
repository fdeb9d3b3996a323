/*
 * Specification of the direct evaporator in the 2018 DuoVent Compact range. It extends the library
 * evaporator with a suffixed name, accepts any regulator, adds a circuit-count setting, and has no
 * 3D model.
 */
using System;
using System.Collections.Generic;

using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.HVAC;

namespace AlvoNor.Products.G3.DuoventCompact2018.DirectEvaporator
{
    /// <summary>
    /// Specification for component Direct Evaporator
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification
    {
        /// <summary>
        /// The 2018 DuoVent Compact name resource is appended to the base name after a space.
        /// </summary>
        public override string Name => base.Name + " " + AlvoNor.Products.Properties.Resources.DuoventCompactDV_SpecificationName2018;

        /// <summary>
        /// Class of activator for specification
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.Activator
        {
            /// <summary>
            /// Create object for auto-generated of specification
            /// </summary>
            /// <param name="data"></param>
            /// <returns></returns>
            public override object CreateObject(IDeserializationData data) => new Specification();
        }

        /// <summary>
        /// Any regulator specification is accepted.
        /// </summary>
        public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification) => true;

        /// <summary>
        /// The number-of-circuits property is appended after the base settings.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Concat(Helper.NumberOfCircuitsProperty.Property);

        /// <summary>
        /// Returning null gives this evaporator no 3D appearance factory.
        /// </summary>
        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;
    }
}
