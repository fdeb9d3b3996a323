/*
 * Extends the recuperator unit data for this product with heater, inlet filter and exhaust filter
 * properties, all held in the unit's component list. The getters find components by specification
 * type through FindComponents. The Heater and InletFilter setters swap the entry in the list
 * returned by EnsureEditableComponents inside a Specification.SuppressSpecificationSet scope, then
 * raise PropertyChanged. Dimensions and port regions come from the nested Shape's HorizontalShape,
 * so ShapeDescription must hold a Shape with a HorizontalShape before Width, Height or Depth are
 * read. The static constructor registers the property definitions that AvailableProperties lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.CADB_S
{
    public partial class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        #region Public Fields

        /// <summary>
        /// Definitions created and described in the static constructor; this one and
        /// InletFilterProperty are appended to AvailableProperties after the base properties.
        /// </summary>
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        /// <summary>
        /// Marked read-only in the static constructor and not yielded by AvailableProperties; the
        /// matching ExhaustFilter property has only a getter.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty;

        #endregion

        #region Static Methods

        /// <summary>
        /// Looks up each property definition by name on Data and writes its display metadata.
        /// Heater and InletFilter go into the settings group with localized names and all three
        /// read-only flags cleared. ExhaustFilter gets the same group and a name, but only
        /// IsReadOnly is written, set to true.
        /// </summary>
        static Data()
        {
            var temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
            var propertyDefinition = temp;
            HeaterProperty = temp;
            Metadata.Group[propertyDefinition.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[propertyDefinition.Metadata] = Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[propertyDefinition.Metadata] = false;
            Metadata.IsReadOnlyValue[propertyDefinition.Metadata] = false;
            Metadata.IsReadOnly[propertyDefinition.Metadata] = false;

            temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
            propertyDefinition = temp;
            InletFilterProperty = temp;
            Metadata.Group[propertyDefinition.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[propertyDefinition.Metadata] = Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[propertyDefinition.Metadata] = false;
            Metadata.IsReadOnlyValue[propertyDefinition.Metadata] = false;
            Metadata.IsReadOnly[propertyDefinition.Metadata] = false;

            temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
            propertyDefinition = temp;
            ExhaustFilterProperty = temp;
            Metadata.Group[propertyDefinition.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[propertyDefinition.Metadata] = Properties.Resources.ExhaustFilter;
            // The value-related read-only flags are not written for ExhaustFilter, unlike the two
            // entries above.
            Metadata.IsReadOnly[propertyDefinition.Metadata] = true;
        }

        #endregion Static Methods

        #region Constructors

        /// <summary>
        /// Initial constructor of instances of <see cref="Data" />.
        /// </summary>
        public Data(Specification specification)
        {
            // Goes through the new Specification property, which forwards to the base; the
            // Activator passes null here.
            Specification = specification;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// All available properties
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // Base properties come first, then the two settable component properties are
                // appended in this order.
                foreach (var property in base.AvailableProperties)
                {
                    yield return property;
                }

                yield return HeaterProperty;
                yield return InletFilterProperty;
            }
        }

        /// <summary>
        /// The shape of the <see cref="Data" />.
        /// </summary>
        public new Shape ShapeDescription
        {
            // The as-cast yields null when the base holds another kind of ShapeDescription. Width,
            // Height and Depth dereference the result without a check and throw
            // NullReferenceException in that case, while UpdatePortRegions returns early.
            get { return base.ShapeDescription as Shape; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// The specification of the <see cref="Data" />.
        /// </summary>
        public new Specification Specification
        {
            // Null when the base specification is not this product's Specification type; the
            // Heater and InletFilter setters call SuppressSpecificationSet on it without a null
            // check.
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        /// <summary>
        /// The width of the <see cref="Product" />.
        /// </summary>
        public override double Width
        {
            // Outer dimensions map from HorizontalShape as Width = B, Height = C and Depth = A.
            // For example, A = 600, B = 1200, C = 300 reports Width 1200, Height 300 and Depth
            // 600.
            get { return ShapeDescription.HorizontalShape.B; }
        }
        /// <summary>
        /// The height of the <see cref="Product" />.
        /// </summary>
        public override double Height
        {
            get { return ShapeDescription.HorizontalShape.C; }
        }
        /// <summary>
        /// The depth of the <see cref="Product" />.
        /// </summary>
        public override double Depth
        {
            get { return ShapeDescription.HorizontalShape.A; }
        }

        /// <summary>
        /// Gets or sets the heater.
        /// </summary>
        /// <value>
        /// The heater.<see cref="Product"/>.
        /// </value>
        public Product Heater
        {
            get
            {
                // Electric heaters take precedence: the water heater is searched only when no
                // electric heater component exists, so with both present the electric one is
                // returned. Null means neither is present.
                Product electricHeater = FindComponents<CADB_S.Heater.Electric.Specification>().FirstOrDefault();
                if (electricHeater == null)
                {
                    electricHeater = FindComponents<CADB_S.Heater.Water.Specification>().FirstOrDefault();
                }
                return electricHeater;
            }
            set
            {
                // Reads the current heater through the getter, so the equality test and the
                // removal in SetHeater use the same component instance.
                Product heater = Heater;
                // Assigning the current heater again, or null when there is none, returns before
                // the component list is touched and raises no PropertyChanged.
                if (value == heater)
                {
                    return;
                }
                // The swap runs inside the disposable scope returned by SuppressSpecificationSet;
                // PropertyChanged is raised only after that scope is disposed.
                using (Specification.SuppressSpecificationSet())
                {
                    SetHeater(value, heater);
                }
                OnPropertyChanged(nameof(Heater));
            }
        }

        /// <summary>
        /// The inlet filter of the <see cref="Product" />.
        /// </summary>
        public Product InletFilter
        {
            get
            {
                // Takes the first filter component that FindComponents returns with its default
                // arguments; ExhaustFilter queries the same specification type but passes false.
                return FindComponents<CADB_S.Filter.Specification>().FirstOrDefault();
            }
            set
            {
                Product inletFilter = InletFilter;
                if (value == inletFilter)
                {
                    return;
                }
                // Unlike the Heater setter, this passes true to SuppressSpecificationSet, and
                // SetInletFilter passes a second true to EnsureEditableComponents.
                using (Specification.SuppressSpecificationSet(true))
                {
                    SetInletFilter(value, inletFilter);
                }
                OnPropertyChanged(nameof(InletFilter));
            }
        }

        /// <summary>
        /// The exhaust filter of the <see cref="Product" />.
        /// </summary>
        public Product ExhaustFilter
        {
            get
            {
                // Getter only, matching the IsReadOnly flag set on ExhaustFilterProperty.
                return FindComponents<CADB_S.Filter.Specification>(false).FirstOrDefault();
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="IUnit" /> has a bypass.
        /// </summary>
        public bool HasBypass
        {
            get
            {
                // Returns false both when there is no recuperator component and when its
                // specification is not the component recuperator Specification; only past both
                // checks is that specification's own HasBypass returned.
                if (Recuperator == null)
                {
                    return false;
                }
                var hasBypass = Recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification;
                if (hasBypass == null)
                {
                    return false;
                }
                return hasBypass.HasBypass;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Only the path HorizontalShape.PortDiameter triggers UpdatePortRegions; changes to A
        /// through D of the shape leave the port regions as they are.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return 
                propertyName == "HorizontalShape.PortDiameter"
                ;
        }

        public override void UpdatePortRegions()
        {
            var shape = ShapeDescription;
            // A missing shape, any missing port data or a null Specification makes the method
            // return without changing any region.
            if (shape == null || AirExhaustInputPortData == null ||
                AirExhaustOutputPortData == null || AirInletInputPortData == null || AirInletOutputPortData == null
                || Specification == null)
            {
                return;
            }

            // All four air ports share this one diameter, and each region is replaced by a new
            // Ellipse built from it and 0. With PortDiameter 160, all four regions become
            // Ellipse(160, 0).
            double portsDiameter = shape.HorizontalShape.PortDiameter;

            // Porthöhen anpassen
            AirExhaustInputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(portsDiameter, 0);

            AirExhaustOutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(portsDiameter, 0);

            AirInletInputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(portsDiameter, 0);

            AirInletOutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(portsDiameter, 0);
        }

        #endregion Protected Methods

        #region Private Methods

        private void SetInletFilter(Product newValue, Product oldValue)
        {
            // Gets the editable component list with both flags true, removes the old filter, then
            // inserts the new one at index 0. A null newValue only removes, and a null oldValue
            // only inserts.
            IList<Product> editableProducts = EnsureEditableComponents(true, true);
            if (oldValue != null)
            {
                editableProducts.Remove(oldValue);
            }
            if (newValue != null)
            {
                editableProducts.Insert(0, newValue);
            }
        }

        private void SetHeater(Product newValue, Product oldValue)
        {
            // Same remove-then-insert-at-front sequence as SetInletFilter, but only the first flag
            // is passed to EnsureEditableComponents.
            IList<Product> editableProducts = EnsureEditableComponents(true);
            if (oldValue != null)
            {
                editableProducts.Remove(oldValue);
            }
            if (newValue != null)
            {
                editableProducts.Insert(0, newValue);
            }
        }
        #endregion Private Methods

        /// <summary>
        /// Defines an activator used to create and deserialize instances of <see cref="Data" />.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            #region Public Methods

            /// <inheritdoc />
            public override object CreateObject(IDeserializationData data)
            {
                // Creates the instance without a specification. Until one is assigned,
                // UpdatePortRegions returns early and the Heater and InletFilter setters cannot
                // reach SuppressSpecificationSet.
                return new Data(null);
            }

            #endregion Public Methods
        }

    }
}
