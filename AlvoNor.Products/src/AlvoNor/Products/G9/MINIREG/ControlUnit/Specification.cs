using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.MINIREG.ControlUnit
{
    /// <summary>
    /// Defines the specification of a control unit
    /// </summary>
    public class Specification : LorsaRa.Products.Specifications.Specification, ISpecification
    {
        /// <summary>
        /// See <see cref="LorsaRa.Common.Specifications.Specification.Name"/> for documentation.
        /// </summary>
        public override string Name
        {
            get { return Properties.Resources.ControlUnit_Name; }
        }

        /// <summary>
        /// See <see cref="ISpecification.UpdateTypeAndPriceListKey"/> for documentation.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            // The price list key is derived from the type and must be refreshed whenever the type
            // may have changed.
            Helper.SetPriceListKeyFromType(this);
        }

        /// <summary>
        /// See <see cref="Specification.AppearanceFactories"/> for documentation.
        /// </summary>
        protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
        {
            get { yield break; }
        }

        /// <summary>
        /// Specifies an activator for <see cref="Specification">AlvoNor.Products.G9.MINIREG.ControlUnit.Specification</see> instances
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.Specification.Activator
        {
            /// <summary>
            /// See <see cref="LorsaRa.Common.ObjectActivator.CreateObject"/> for documentation.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // Creates an empty instance; any stored values are applied afterwards by the base
                // activator.
                return new Specification();
            }
        }
    }
}
