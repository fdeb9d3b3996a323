/*
 * Models a fixed-size residential recuperation unit whose inlet filter is chosen by the user and
 * whose exhaust filter follows it. Setting InletFilter swaps the inlet component through
 * SetInletFilter, then replaces the exhaust component with value.CloneOrDefault() through
 * SetExhaustFilter. Both steps run inside one SuppressSpecificationSet scope, and the change is
 * raised only after that scope ends. The getters take the first filter component found:
 * InletFilter uses FindComponents' default argument and ExhaustFilter passes false. The setters
 * pass true and false to EnsureEditableComponents in the same way. Port regions are set to one
 * shared ellipse, and the Activator creates empty instances for deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;

using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.HVAC.Components.Recuperator;

using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

using AlvoNor.Products;
using AlvoNor.Products.G3;
using AlvoNor.Products.G3.EHR325.Actuator;
using AlvoNor.Products.G3.EHR325.Fan;
using AlvoNor.Products.G3.EHR325.Filter;

using AlvoNor.Products.Properties;

namespace AlvoNor.Products.G3.EHR300
{
    public class Data : ResidentialUnitSpecificationData
    {             
        /// <summary>
        /// MakeEditable clears the read-only metadata on this property and returns it, so the call
        /// can wrap the whole initializer.
        /// </summary>
        public static readonly IProperty HeaterProperty = 
            MakeEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater", true).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Resources.Heater));

        public static readonly IProperty InletFilterProperty = 
            MakeEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter", true).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Resources.InletFilter));

         /// <summary>
         /// Read-only, unlike the two properties above: ExhaustFilter has no setter and changes
         /// only when InletFilter is set.
         /// </summary>
         public static readonly IProperty ExhaustFilterProperty = 
            LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter", true).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Resources.ExhaustFilter).MakeReadOnly();


        public static readonly IProperty UseRemoteControlerProperty;

        public Product InletFilter
        {
            // Takes the first matching filter component; SetInletFilter inserts a new filter at
            // index 0, at the front of the editable list.
            get { return FindComponents<Filter.Specification>().FirstOrDefault(); }
            set
            {
                // Setting the current filter again returns early, with no change notification and
                // no change to the exhaust filter.
                Product oldInletFilter = InletFilter;
                if (value == oldInletFilter)
                {
                    return;
                }

                // Both component changes run inside one suppression scope, and OnPropertyChanged
                // is called only after the scope is disposed, so listeners see the inlet and
                // exhaust filters already updated together.
                using (Specification.SuppressSpecificationSet())
                {
                    SetInletFilter(value, oldInletFilter);
                    // The exhaust filter is rebuilt from the new inlet value on every change, so
                    // choosing an inlet filter also decides the exhaust one.
                    SetExhaustFilter(value.CloneOrDefault(), ExhaustFilter);
                }
                OnPropertyChanged("InletFilter", value, oldInletFilter);
            }
        }

        /// <summary>
        /// Reads with the false flag, the same flag SetExhaustFilter passes to
        /// EnsureEditableComponents.
        /// </summary>
        public Product ExhaustFilter
        {
            get { return FindComponents<Filter.Specification>(false).FirstOrDefault(); }
        }


        /// <summary>
        /// Returns null when the base specification is of another type, because of the as cast.
        /// </summary>
        public new Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }

        public override double Width
        {
            get { return 0.760; }
        }

        public override double Height
        {
            get { return 0.284; }
        }

        public override double Depth
        {
            get { return 1.304; }
        }
        public override void UpdatePortRegions()
        {
            // All four air ports get the same Ellipse instance, built from 0.150 in Radius mode,
            // so inlet and exhaust ports share one region shape.
            double round = 0.150;
            Ellipse boundaryShape =
                        new Ellipse(round, GeometryWithBorderModes.Radius);

            AirExhaustInputPortData.Region = boundaryShape;
            AirExhaustOutputPortData.Region = boundaryShape;
            AirInletInputPortData.Region = boundaryShape;
            AirInletOutputPortData.Region = boundaryShape;
        }

        /// <summary>
        /// Returns false for every property name, so no property change asks for the port regions
        /// to be rebuilt.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }

        /// <summary>
        /// Clears all three read-only metadata flags (value access, value and the property itself)
        /// and returns the same instance.
        /// </summary>
        private static IProperty MakeEditable(IProperty property)
        {
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
            return property;
        }

        /// <summary>
        /// Works on the editable list chosen by the true flag: a null old value removes nothing and
        /// a null new value inserts nothing, so setting null only takes the old filter out.
        /// </summary>
        private void SetInletFilter(Product newValue, Product oldValue)
        {
            IList<Product>       components     = EnsureEditableComponents(true);

            
            if (oldValue != null)
            {
                components.Remove(oldValue);
            }
            if (newValue != null)
            {
                // Index 0 puts the new filter ahead of any other component already in the list.
                components.Insert(0, newValue);
            }
        }

        /// <summary>
        /// Same steps as SetInletFilter, applied to the list chosen by the false flag.
        /// </summary>
        private void SetExhaustFilter(Product newValue, Product oldValue)
        {
            IList<Product> components = EnsureEditableComponents(false);

            if (oldValue != null)
            {
                components.Remove(oldValue);
            }
            if (newValue != null)
            {
                components.Insert(0, newValue);
            }
        }

        #region De-Serialization

        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            /// <summary>
            /// Returns a bare instance for the deserializer; no data is read here.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion
    }
}
