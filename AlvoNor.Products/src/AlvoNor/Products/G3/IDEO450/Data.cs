using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Components.Heater;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;

namespace AlvoNor.Products.G3.IDEO450
{
    /// <summary>
    /// A class giving specification of the IDEO product.
    /// </summary>
    public class Data : ResidentialUnitSpecificationData
    {
        #region Constructors
        /// <summary>
        /// Represents the static (Shared in VB.NET) constructor of the <see cref="Data"></see> class. 
        /// </summary>
        static Data()
        {
            // Each property is registered once, in the static constructor. Heater and InletFilter
            // can be edited fully.
            PropertyWithDescriptor p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater", true, false, null);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = false;
            Metadata.IsReadOnly[p.Metadata] = false;
            HeaterProperty = p;

            // This is the same metadata pattern as Heater, so the inlet filter can be edited in
            // the settings group.
            p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter", true, false, null);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = false;
            Metadata.IsReadOnly[p.Metadata] = false;
            InletFilterProperty = p;

            // The exhaust filter is marked read-only and has no setter, which matches the
            // ExhaustFilter property having only a getter.
            p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter", true, false, null);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = Properties.Resources.ExhaustFilter;
            Metadata.IsReadOnly[p.Metadata] = true;
            ExhaustFilterProperty = p;

            // The property itself is editable, but its value is flagged read-only, so the
            // displayed value cannot be changed directly.
            p = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("UseRemoteControler", true, false, null);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = Properties.Resources.G3_EHR_RemoteControler_Name;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = true;
            Metadata.IsReadOnly[p.Metadata] = false;
            UseRemoteControlerProperty = p;
        }
        #endregion


        /// <summary>
        /// A property that gives heater.
        /// </summary>
        public static readonly IProperty HeaterProperty;

        /// <summary>
        /// A property that gives inlet filter.
        /// </summary>
        public static readonly IProperty InletFilterProperty;

        /// <summary>
        /// A property that gives exhaust filter.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty;

        /// <summary>
        /// A property that gives a value indicating wether remoete or local controler is used.
        /// </summary>
        public static readonly IProperty UseRemoteControlerProperty;

        #region Properties
        /// <summary>
        /// Gets or sets the inlet filter.
        /// </summary>
        /// <value>
        /// The inlet filter.
        /// </value>
        public Product InletFilter
        {
            get
            {
                // The true and false arguments select the inlet filter and the exhaust filter
                // among the filter components. The first match wins, and this returns null when
                // there is none.
                return this.FindComponents<Filter.Specification>(true).FirstOrDefault();
            }
            set
            {
                // Re-assigning the current filter returns early, so no component edit happens and
                // no change event is raised.
                Product old = InletFilter;
                if (value == old)
                    return;
                // The component edit runs with specification updates suppressed. The change
                // notification is raised only after the suppression scope ends.
                using (Specification.SuppressSpecificationSet(true))
                {
                    SetInletFilter(value, old);
                }
                // This passes the requested value, not one read back through the getter.
                OnPropertyChanged("InletFilter", value, old);
            }
        }

        /// <summary>
        /// Gets the exhaust filter filter.
        /// </summary>
        /// <value>
        /// The exhaust filter.
        /// </value>
        public Product ExhaustFilter
        {
            get
            {
                // This returns the first filter found with the false flag, or null when there is
                // none.
                return this.FindComponents<Filter.Specification>(false).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets or sets the specification this instance reflects.
        /// </summary>
        /// <value>
        /// The specification this instance reflects.
        /// </value>
        public new Specification Specification
        {
            get
            {
                // This is an "as" cast, so it returns null when the base specification is of
                // another type.
                return base.Specification as Specification;
            }
            set
            {
                base.Specification = value;
            }
        }
        #endregion

        #region General properties
        /// <summary>
        /// Gets the width of the unit.
        /// </summary>
        /// <value>
        /// The width of the unit.
        /// </value>
        public override double Width
        {
            // The unit dimensions are fixed constants: 0.321 wide, 0.838 high and 0.600 deep. They
            // do not depend on the data.
            get { return 0.321; }
        }

        /// <summary>
        /// Gets the height of the unit.
        /// </summary>
        /// <value>
        /// The height of the unit.
        /// </value>
        public override double Height
        {
            get { return 0.838; }
        }

        /// <summary>
        /// Gets the depth of the unit.
        /// </summary>
        /// <value>
        /// The depth of the unit.
        /// </value>
        public override double Depth
        {
            get { return 0.600; }
        }
        #endregion

        #region Port regions
        /// <summary>
        /// Updates the port regions.
        /// </summary>
        public override void UpdatePortRegions()
        {
            // All four ports share a single ellipse instance with a 0.16 X-axis radius, so
            // changing it through one port changes it for all of them.
            var ellipse = new Ellipse(.16); // x axis radius             
            AirExhaustInputPortData.Region = ellipse;
            AirExhaustOutputPortData.Region = ellipse;
            AirInletInputPortData.Region = ellipse;
            AirInletOutputPortData.Region = ellipse;
        }
        #endregion

        /// <summary>
        /// Handler for port regions updates. to be overriden by products whose port regions depend on other port regions.
        /// </summary>
        /// <overloads>
        /// Determines whether port regions need to be updated depending on the changes of other port regions.
        /// </overloads>
        /// <param name="propertyName">Name of the region properties that changed.</param>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            // Returning false means a change to one port region never triggers an update of the
            // others, because all four regions are fixed.
            return false;
        }

        #region Cloning
        /// <summary>
        /// Actually does the cloning of the instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>A clone (copy) of this object.</returns>
        protected override object DoClone(object context)
        {
            // No state is added here, so the clone is whatever the base class produces.
            return base.DoClone(context);
        }
        #endregion

        #region Setters
        /// <summary>
        /// Sets the inlet filter.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        private void SetInletFilter(Product newValue, Product oldValue)
        {
            // The old filter is removed before the new one is inserted, and the new one goes at
            // index 0. The getter depends on finding the first match in this list.
            IList<Product> components = EnsureEditableComponents(true, true);            
            if (oldValue != null) // unuse older filter
                components.Remove(oldValue);
            // Passing null only removes the old filter, which leaves the unit with no inlet
            // filter.
            if (newValue != null) // set new filter
                components.Insert(0, newValue);
        }
        #endregion

        #region Activator
        /// <summary>
        /// An activator for deserialization of <see cref="Data"/> instances.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            /// <summary>
            /// Creates a new object that is initialized from the <paramref name="data"/>.
            /// </summary>
            /// <param name="data">The data that are used for initialization of the instance.</param>
            /// <returns>
            /// A new <see cref="Data" /> instance.
            /// </returns>
            public override object CreateObject(IDeserializationData data)
            {
                // The deserialization data is ignored here, and the new instance is populated by
                // the deserializer.
                return new Data();
            }
        }
        #endregion        
    }
}
