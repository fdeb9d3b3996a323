/*
 * Compound regulator specification that adds one user setting, the revolution control type, to the
 * settings inherited from CompoundSpecification. A static constructor builds the property
 * descriptor once and tags its metadata. The property is then appended to SettingsProperties and
 * flagged as needing a set in IsSetRequired.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G9.RSADA
{
    public class Specification : CompoundSpecification
    {
        private Helper.RevolutionControl _revolutionControlType;

        public override string Name => "DigiReg";

        /// <summary>
        /// Assigns through SetValue rather than writing the field directly, so the base class
        /// handles the change for this property.
        /// </summary>
        public Helper.RevolutionControl RevolutionControlType { get => _revolutionControlType; set => SetValue(value, ref _revolutionControlType); }
        /// <summary>
        /// Appends the descriptor after all inherited settings properties; the base sequence is not
        /// modified.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties => base.SettingsProperties.Concat(new IProperty[] { RevolutionControlTypeProperty });
        /// <summary>
        /// Filled by the static constructor before any instance exists, and shared by all
        /// instances.
        /// </summary>
        public static IProperty RevolutionControlTypeProperty;
        static Specification()
        {
            // The name string must match the property above exactly, since the descriptor is
            // looked up by that name.
            IProperty property = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Specification>("RevolutionControlType", true, false, null);
            RevolutionControlTypeProperty = property;
            LorsaRa.Common.Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            LorsaRa.Common.Metadata.Name[property.Metadata] = AlvoNor.Products.Properties.Resources.RevolutionControlType;
            // The three flags are set independently: the value is marked read-only while the
            // property itself is not.
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
        }

        /// <summary>
        /// Returns true for RevolutionControlType changes even when the base class would return
        /// false; every other property keeps the base result.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName) => base.IsSetRequired(args, propertyName) || propertyName == "RevolutionControlType";
    }
}
