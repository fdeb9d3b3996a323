/*
 * Describes the Domeo 210 FL unit: its fixed outer size, its air ports and its inlet and exhaust
 * filters. The static constructor registers four property descriptors once per type and tags each
 * with the settings group, a display name and read-only flags. The inlet and exhaust filters are
 * not stored in fields; they are looked up among the unit's filter components each time they are
 * read. Changing the inlet filter edits the component list in a scope that suppresses
 * specification setting, then raises one change notification. All four air ports share one
 * elliptical region, which is applied only when UpdatePortRegions is called.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DOMEO210FL
{

    /// <summary>
    /// The data of <c>Domeo 210 FL</c>. Can be used to serialize a <c>Specification</c> object. 
    /// </summary>
    public class Data : ResidentialUnitSpecificationData
    {
        #region static
        /// <summary>
        /// The built-in <c>IProperty</c> object constant for the <see cref="AlvoNor.Products.G3.DOMEO210FL.Data.Heater"/> property.
        /// </summary>
        public static readonly IProperty HeaterProperty;
        /// <summary>
        /// The built-in <c>IProperty</c> object constant for the <see cref="AlvoNor.Products.G3.DOMEO210FL.Data.InletFilter"/> property.
        /// </summary>
        public static readonly IProperty InletFilterProperty;
        /// <summary>
        /// The built-in <c>IProperty</c> object constant for the <see cref="AlvoNor.Products.G3.DOMEO210FL.Data.ExhaustFilter"/> property.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty;
        /// <summary>
        /// The built-in <c>IProperty</c> object constant for the <c>UseRemoteControler</c> property.
        /// </summary>
        public static readonly IProperty UseRemoteControlerProperty;
        
        static Data()
        {
            IProperty p;
            // `p` holds the descriptor just created, so the metadata lines that follow apply to
            // it.
            p = HeaterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Heater), true);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.Heater;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = false;
            Metadata.IsReadOnly[p.Metadata] = false;
   

            p = InletFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFilter), true);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.InletFilter;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = false;
            Metadata.IsReadOnly[p.Metadata] = false;

            p = ExhaustFilterProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFilter), true);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.ExhaustFilter;
            // The exhaust filter has no setter and is marked read-only; unlike the other three
            // properties, its value-access flags are not assigned here.
            Metadata.IsReadOnly[p.Metadata] = true;
            
            // The name is a string literal rather than nameof, so renaming the property this
            // string refers to means editing the literal too; here the value is read-only while
            // the property itself is not.
            p = UseRemoteControlerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("UseRemoteControler", true);
            Metadata.Group[p.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
            Metadata.Name[p.Metadata] = AlvoNor.Products.Properties.Resources.G3_EHR_RemoteControler_Name;
            Metadata.IsReadOnlyValueAccess[p.Metadata] = false;
            Metadata.IsReadOnlyValue[p.Metadata] = true;
            Metadata.IsReadOnly[p.Metadata] = false;
        }
              #endregion

        #region properties
        /// <summary>
        /// Gets or sets the specification to create air filters. 
        /// Use <see cref="AlvoNor.Products.G3.DOMEO210FL.Filter.Specification"/> type object.
        /// </summary>
        public Product InletFilter
        {
            // The inlet filter is the first filter component found with the `true` flag; the
            // exhaust filter uses `false`, so this flag decides which side is searched. If no
            // filter is found, the result is null.
            get { return this.FindComponents<Filter.Specification>(true).FirstOrDefault(); }
            set
            {
                var oldValue = InletFilter;

                // Assigning the current filter again returns here, so neither the component list
                // nor the change notification is touched.
                if (value == oldValue)
                {
                    return;
                }

                // The using block ends the suppression scope even if the swap throws, and the
                // notification below is raised only after the scope has closed.
                using (Specification.SuppressSpecificationSet(true))
                {
                    SetInletFilter(value, oldValue);
                }

                OnPropertyChanged(nameof(InletFilter), value, oldValue);
            }
        }

        public Product ExhaustFilter
        {
            get { return this.FindComponents<Filter.Specification>(false).FirstOrDefault(); }
        }

        new public Specification Specification
        {
            get { return base.Specification as Specification; }
            set { base.Specification = value; }
        }
        public override double Width
        {
            get
            {
                return 0.321d;
            }
        }

        public override double Height
        {
            get
            {
                // Total height is 0.838 m: the 0.808 m body drawn in Model3DFactory plus 0.03 m.
                return 0.808d + 0.03;
            }
        }    

        public override double Depth
        {
            get
            {
                return 0.6d;
            }
        }
        #endregion

        #region base methods
        public override void UpdatePortRegions()
        {
            // One ellipse instance is assigned to all four ports, so they always share the same
            // region.
            Ellipse r = new Ellipse(0.125d);
            AirExhaustInputPortData.Region = r;
            AirExhaustOutputPortData.Region = r;
            AirInletInputPortData.Region = r;
            AirInletOutputPortData.Region = r;
            
        }
        /// <summary>
        /// Returns false for every property name, so property changes never trigger a region
        /// update; Model3DFactory.CreateNode calls UpdatePortRegions itself before building the
        /// model.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }
        #endregion

        #region private methods
        /// <summary>
        /// The old filter is removed before the new one is inserted at index 0, which puts the new
        /// filter at the front of the list. A null old value only inserts, and a null new value
        /// only removes.
        /// </summary>
        private void SetInletFilter(Product newValue, Product oldValue)
        {
            var editableComponents = EnsureEditableComponents(true, true);

            if (oldValue != null)
            {
                editableComponents.Remove(oldValue);
            }
            if (newValue != null)
            {
                editableComponents.Insert(0, newValue);
            }
        }
        #endregion

        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            /// <summary>
            /// The deserialization data is ignored; a fresh Data with default state is returned.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
