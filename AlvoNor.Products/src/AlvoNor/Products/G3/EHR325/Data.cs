/*
 * Holds the configuration of a residential ventilation unit and what it adds to a product. The
 * static constructor registers four property descriptors and their settings metadata. Inlet and
 * exhaust filters are not stored in fields: they are read from the filter components that
 * FindComponents returns, and the setters edit the editable component list directly. Each setter
 * makes its list change while specification sets are suppressed and raises the property change
 * afterwards. The controller and horizontal-set products are built lazily and cached, and the
 * cache is cleared on clone and whenever UseRemoteControler changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;


namespace AlvoNor.Products.G3.EHR325
{
	public class Data : ResidentialUnitSpecificationData
	{
		public static readonly IProperty HeaterProperty;
		public static readonly IProperty InletFilterProperty;
		public static readonly IProperty ExhaustFilterProperty;
		public static readonly IProperty SecondInletFilterProperty;

		/// <summary>
		/// Each descriptor is created with PropertyOf, stored in its static field, and then given
		/// its group, display name and read-only flags. The exhaust filter is the only one marked
		/// read-only, which matches its property having no setter.
		/// </summary>
		static Data()
		{
			var heater = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Heater), true, false);
			HeaterProperty = heater;
			Metadata.Group[heater.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[heater.Metadata] = AlvoNor.Products.Properties.Resources.Heater;
			Metadata.IsReadOnlyValueAccess[heater.Metadata] = false;
			Metadata.IsReadOnlyValue[heater.Metadata] = false;
			Metadata.IsReadOnly[heater.Metadata] = false;

			var inletFilter = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFilter), true, false);
			InletFilterProperty = inletFilter;
			Metadata.Group[inletFilter.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[inletFilter.Metadata] = AlvoNor.Products.Properties.Resources.InletFilter;
			Metadata.IsReadOnlyValueAccess[inletFilter.Metadata] = false;
			Metadata.IsReadOnlyValue[inletFilter.Metadata] = false;
			Metadata.IsReadOnly[inletFilter.Metadata] = false;

			var exhaustFilter = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFilter), true, false);
			ExhaustFilterProperty = exhaustFilter;
			Metadata.Group[exhaustFilter.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			Metadata.Name[exhaustFilter.Metadata] = AlvoNor.Products.Properties.Resources.ExhaustFilter;
			Metadata.IsReadOnly[exhaustFilter.Metadata] = true;

			var secondInletFilter = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(SecondInletFilter), true, false);
			SecondInletFilterProperty = secondInletFilter;
			Metadata.Group[secondInletFilter.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
			// No separate resource exists for this name, so it is built from the inlet filter name
			// plus " 2".
			Metadata.Name[secondInletFilter.Metadata] = $"{AlvoNor.Products.Properties.Resources.InletFilter} 2";
			Metadata.IsReadOnlyValueAccess[secondInletFilter.Metadata] = false;
			Metadata.IsReadOnlyValue[secondInletFilter.Metadata] = false;
			Metadata.IsReadOnly[secondInletFilter.Metadata] = false;
		}

		#region Compound Product

		/// <summary>
		/// The getter returns the first filter component found with the argument true, or null when
		/// there is none.
		/// </summary>
		public Product InletFilter
		{
			get { return FindComponents<Filter.Specification>(true).FirstOrDefault(); }
			set
			{
				var oldValue = InletFilter;
				// Assigning the current filter again does nothing: the component list is not
				// touched and no change is raised.
				if (value == oldValue)
					return;

				using (Specification.SuppressSpecificationSet(true))
				{
					// The old filter is removed and the new one inserted while specification sets
					// are suppressed. The suppression scope closes before the notification below,
					// so listeners only see the finished list.
					SetInletFilter(value, oldValue);
				}

				OnPropertyChanged(nameof(InletFilter), value, oldValue);
			}
		}

		public Product ExhaustFilter => FindComponents<Filter.Specification>(false).FirstOrDefault();

		public new Specification Specification
		{
			get => base.Specification as Specification;
			set => base.Specification = value;
		}

		/// <summary>
		/// This is the second element of the same sequence the InletFilter getter reads. For
		/// example, filters [A, B] give B, while [A] or an empty sequence gives null.
		/// </summary>
		public Product SecondInletFilter
		{
			get
			{
				var filters = FindComponents<Filter.Specification>(true);
				if (filters.Count() > 1)
				{
					return filters.ElementAt(1);
				}

				return null;
			}
			set
			{
				var oldValue = SecondInletFilter;
				if (value == oldValue)
					return;

				using (Specification.SuppressSpecificationSet(true))
				{
					SetSecondInletFilter(value, oldValue);
				}

				OnPropertyChanged(nameof(SecondInletFilter), value, oldValue);
			}
		}

		#endregion Compound Product

		/// <summary>
		/// These dimensions are fixed constants and do not depend on the specification.
		/// </summary>
		public override double Width => 0.472;

        public override double Height => 0.848;

        public override double Depth => 0.730;
		
		/// <summary>
		/// Horizontal construction adds the horizontal set after the controller. Any other
		/// construction adds only the controller.
		/// </summary>
		public override IEnumerable<Product> ProductContent
		{
			get
			{
				if(Specification.Construction == Products.Construction.Horizontal)
					return base.ProductContent.Concat(Controler, HorizontalSet);
				else
                    return base.ProductContent.Concat(Controler);
            }
		}

		/// <summary>
		/// The controller is created on first access and then reused. DoClone and a change of
		/// UseRemoteControler reset it to null, so the next read builds a new one.
		/// </summary>
		Product _controler;
		Product Controler
		{
			get
			{
				if (_controler == null)
				{
					_controler = new Product();
					_controler.Specification = new RemoteControler.Specification();
					_controler.Name = new ResourceValue<string>("G3_EHR_RemoteControler_Name");
					_controler.Type = "Boost".Invariant();
                }
				return _controler;
			}
		}

		/// <summary>
		/// The horizontal set is cached the same way as the controller. Its price list key is
		/// assigned once, when it is created.
		/// </summary>
		Product _horizontalSet;
		Product HorizontalSet
		{
			get
			{
				if(_horizontalSet == null)
				{
					_horizontalSet = new Product();
					_horizontalSet.Name = new ResourceValue<string>("G3_EHR_HorizontalSet_Name");
					Helper.SetPriceListKey(_horizontalSet, "EHR 275/325 horizontal set");
                }
				return _horizontalSet;
			}
		}

		/// <summary>
		/// All four air ports are given the same ellipse instance, so they share one region object.
		/// </summary>
		public override void UpdatePortRegions()
		{
			LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse portRegion2 = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse(0.148, GeometryWithBorderModes.Normal);

			AirExhaustInputPortData.Region = portRegion2;
			AirExhaustOutputPortData.Region = portRegion2;
			AirInletInputPortData.Region = portRegion2;
			AirInletOutputPortData.Region = portRegion2;
		}

		/// <summary>
		/// Returning false means no property change asks for the port regions to be rebuilt.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return false;
		}

        protected override object DoClone(object context)
        {
			var result = base.DoClone(context) as Data;
			// Clearing the caches makes the clone create its own controller and horizontal set on
			// first access, instead of keeping what base cloning left in these fields.
			result._controler = null;
			result._horizontalSet = null;
			return result;
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            // Dropping the cached controller makes the next ProductContent read rebuild it after
            // UseRemoteControler changes.
            if (propertyName == nameof(UseRemoteControler))
            {
                _controler = null;
            }
        }

        /// <summary>
        /// The old second filter is removed before the new one is appended to the end of the list.
        /// Either value may be null, which removes without adding or adds without removing.
        /// </summary>
        void SetSecondInletFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true, true);
			if (oldValue != null)
			{
				components.Remove(oldValue);
			}
			if (newValue != null)
			{
				components.Add(newValue);
			}
		}

		void SetInletFilter(Product newValue, Product oldValue)
		{
			var components = EnsureEditableComponents(true, true);
			if (oldValue != null)
			{
				components.Remove(oldValue);
			}
			if (newValue != null)
			{
				// Unlike the second filter, the inlet filter is inserted at index 0. This puts it
				// at the front of the editable component list.
				components.Insert(0, newValue);
			}
		}

		#region Activator
		public new class Activator : ResidentialUnitSpecificationData.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
		#endregion
	}
}
