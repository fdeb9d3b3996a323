/*
 * Compound regulator data that owns two sub-products, an inlet and an outlet fan regulator. The
 * static constructor creates a writable property definition for each. The instance constructor
 * gives each sub-product a fresh fan regulator specification. Components exposes whichever of the
 * two are set. DoClone copies both sub-products into the clone and registers them there.
 */
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.RADB.Regulator
{
    public class Data : CompoundData
    {
        #region Public Fields

        /// <summary>
        /// Created once in the static constructor and listed by AvailableProperties; the name
        /// matches the one passed to SetValue by the InletFanRegulator setter.
        /// </summary>
        public static readonly IProperty InletFanRegulatorProperty;

        public static readonly IProperty OutletFanRegulatorProperty;

        #endregion

        #region Data Members

        /// <summary>
        /// Assigned through the property setters, except in DoClone, which writes the fields
        /// directly.
        /// </summary>
        private Product _inletFanRegulator;
        private Product _outletFanRegulator;

        #endregion

        #region Static Constructor

        static Data()
        {
            // The definition name must equal the property name, since the setter reports changes
            // under the same string.
            InletFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(
                "InletFanRegulator",
                true,
                false,
                null);
            // All three read-only flags on the definition are cleared, so the value, its access
            // and the property are all marked writable.
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[InletFanRegulatorProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[InletFanRegulatorProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[InletFanRegulatorProperty.Metadata] = false;

            // Same setup as the inlet definition, under the OutletFanRegulator name.
            OutletFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(
                "OutletFanRegulator",
                true,
                false,
                null);
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[OutletFanRegulatorProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[OutletFanRegulatorProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[OutletFanRegulatorProperty.Metadata] = false;
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public Data()
        {
            // Assigned through the setter, so SetValue runs. Inside this namespace,
            // Fan.Specification resolves to the RADB fan regulator specification, and each
            // sub-product gets its own instance.
            InletFanRegulator = new Product
            {
                Specification = new Fan.Specification()
            };

            OutletFanRegulator = new Product
            {
                Specification = new Fan.Specification()
            };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The two definitions are appended after the inherited ones.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties => LorsaRa.Common.Collections.Helper.Concat(
            base.AvailableProperties,
            InletFanRegulatorProperty, OutletFanRegulatorProperty);

        /// <summary>
        /// Iterator that yields zero to two products, inlet first, skipping whichever is null.
        /// </summary>
        public override IEnumerable<Product> Components
        {
            get
            {
                if (InletFanRegulator != null)
                {
                    yield return InletFanRegulator;
                }

                if (OutletFanRegulator != null)
                {
                    yield return OutletFanRegulator;
                }
            }
        }

        public Product InletFanRegulator
        {
            get => _inletFanRegulator;

            // The changed flag comes from the != comparison of the new and old product.
            set => SetValue("InletFanRegulator", value != _inletFanRegulator, value, ref _inletFanRegulator, true);
        }

        public Product OutletFanRegulator
        {
            get => _outletFanRegulator;

            set => SetValue("OutletFanRegulator", value != _outletFanRegulator, value, ref _outletFanRegulator, true);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Copies this data through the base clone and then clones each regulator into the copy.
        /// </summary>
        protected override object DoClone(object context)
        {
            var copy = base.DoClone(context) as Data;
            // Assigned to the fields, so the copy's setters are not used for the cloned products.
            copy._inletFanRegulator = LorsaRa.Common.Helper.CloneOrDefault(InletFanRegulator, null);
            copy._outletFanRegulator = LorsaRa.Common.Helper.CloneOrDefault(OutletFanRegulator, null);

            // The setters were bypassed, so sub-change registration for each cloned product is
            // done explicitly on the copy.
            copy.RegisterSubChange(true, copy.InletFanRegulator, nameof(copy.InletFanRegulator));
            copy.RegisterSubChange(true, copy.OutletFanRegulator, nameof(copy.OutletFanRegulator));

            return copy;
        }

        #endregion
    }
}
