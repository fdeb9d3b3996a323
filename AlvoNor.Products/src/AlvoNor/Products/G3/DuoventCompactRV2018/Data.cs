/*
 * Models a recuperator unit whose optional parts (heater, cooler, filters, dampers, fans) are not
 * stored in fields but read from and written to component lists obtained through FindComponents
 * and EnsureEditableComponents. The first bool argument of those calls selects the side: true for
 * the members named inlet, false for those named exhaust. Getters search a list by specification
 * type. Setters compare with the current value, remove the old part and insert the new one at a
 * position relative to a damper, filter or cooler, all inside SuppressSpecificationSet, and then
 * raise OnPropertyChanged. Outer size and the shared port region come from shape-description keys
 * A, B, D and E.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products;
using LorsaRa.Common.PropertyDefinitions;
using AlvoNor.Products.G3.DuoventCompactRV2018.Fan;
using AlvoNor.Products.G3.DuoventCompactRV2018.Damper;
using AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water;
using AlvoNor.Products.G3.DuoventCompactRV2018.Filter;
using AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Water;
using AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Electric;
using AlvoNor.Products.G3.DuoventCompactRV2018.DirectEvaporator;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;
using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventCompactRV2018
{
	/// <summary>
	/// Unit data built on the recuperator base class, adding the component accessors below and
	/// damper sizing by unit size.
	/// </summary>
	public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
    {
        #region Properties

        /// <summary>
        /// Определение свойства <see cref="Heater"/>.
        /// </summary>
        public static readonly IProperty HeaterProperty = SetEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Heater), true, false).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Properties.Resources.Heater));

        /// <summary>
        /// Определение свойства <see cref="InletFilter"/>.
        /// </summary>
        public static readonly IProperty InletFilterProperty = SetEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFilter), true, false).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Properties.Resources.InletFilter));

        /// <summary>
        /// Определение свойства <see cref="ExhaustFilter"/>.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty = SetEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFilter), true, false).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Properties.Resources.ExhaustFilter));

        /// <summary>
        /// Определение свойства <see cref="Cooler"/>.
        /// </summary>
        public static readonly IProperty CoolerProperty = SetEditable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(Cooler), true, false).SetGroup(LorsaRa.Common.Properties.Resources.Group_Settings).SetName(Properties.Resources.Cooler));

        #endregion

        #region Public Overrides

        /// <summary>
        /// Adds a fixed margin to shape key A, so A = 1.0 gives a width of 1.051; a shape
        /// description must be set.
        /// </summary>
        public override double Width => ShapeDescription["A"] + 0.051;

        /// <summary>
        /// Adds a fixed margin to shape key B, so B = 0.6 gives a height of 0.75.
        /// </summary>
        public override double Height => ShapeDescription["B"] + 0.15;

        public override double Depth
        {
            get
            {
                // A missing Specification counts as having no mixer; with one, either air mixing
                // or circulation is enough.
                var hasAnyMixer = Specification is not null && (Helper.HasAirMixing(Specification) || Helper.HasCirculation(Specification));
                // The depth depends on whether a heater and a cooler are both present and on the
                // mixer flag, so changing either part can change the depth.
                return Model3DFactory.GetDepth(ShapeDescription, Heater is not null && Cooler is not null, hasAnyMixer);
            }
        }

        public override void UpdatePortRegions()
        {
            var sd = ShapeDescription;
            // Nothing is changed until the shape and all four port data objects exist.
            if (sd is null || AirExhaustInputPortData is null || AirExhaustOutputPortData is null || AirInletInputPortData is null || AirInletOutputPortData is null)
                return;

            if (Specification is null) return;

            // One rectangle of size D by E, assigned to both inlet ports and both exhaust ports.
            var connectionRegion = new Rectangle(sd["D"], sd["E"]);

            AirInletInputPortData.Region = connectionRegion;
            AirInletOutputPortData.Region = connectionRegion;
            AirExhaustInputPortData.Region = connectionRegion;
            AirExhaustOutputPortData.Region = connectionRegion;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Нагреватель.
        /// </summary>
        public Product? Heater
        {
            // The electric heater is searched first, so if both kinds are present the electric one
            // is returned.
            get => FindComponents<Heater.Electric.Specification>(true).FirstOrDefault() ?? FindComponents<Heater.Water.Specification>(true).FirstOrDefault();
            set
            {
                var oldValue = Heater;
                // Assigning the current value does nothing and raises no change notification.
                if (value == oldValue) return;

                // Specification must be set here, because the null-forgiving operator removes the
                // null check before SuppressSpecificationSet is called.
                using (Specification!.SuppressSpecificationSet(true))
                {
                    SetHeater(value, oldValue);
                }

                OnPropertyChanged(nameof(Heater), value, oldValue);
            }
        }

        /// <summary>
        /// Предварительный приточный фильтр.
        /// </summary>
        public Product? InletPreFilter
        {
            get
            {
                // The first and second inlet filters are told apart only by their position in this
                // result.
                var inletFilters = FindComponents<AlvoNor.Products.G3.DuoventCompactRV2018.Filter.Specification>(true).ToArray();
                // A pre-filter exists only when exactly two inlet filters are present; with one or
                // three filters this getter returns null.
                if (inletFilters.Length == 2) return inletFilters[0];
                return null;
            }
            set
            {
                var oldValue = InletPreFilter;
                if (value == oldValue) return;

                using (Specification!.SuppressSpecificationSet(true))
                {
                    SetInletFilter(value, oldValue);
                }

                OnPropertyChanged(nameof(InletPreFilter), value, oldValue);
            }
        }

        /// <summary>
        /// Основной приточный фильтр.
        /// </summary>
        public Product? InletFilter
        {
            get
            {
                var inletFilters = FindComponents<AlvoNor.Products.G3.DuoventCompactRV2018.Filter.Specification>(true).ToArray();
                // With two filters the main filter is the second one; otherwise the first one is
                // returned, or null when there are none.
                if (inletFilters.Length == 2) return inletFilters[1];
                return inletFilters.FirstOrDefault();
            }
            set
            {
                var oldValue = InletFilter;
                if (value == oldValue) return;

                using (Specification!.SuppressSpecificationSet(true))
                {
                    // The setter of InletFilter uses SetSecondInletFilter, so the main filter goes
                    // after any existing filter.
                    SetSecondInletFilter(value, oldValue);
                }

                OnPropertyChanged(nameof(InletFilter), value, oldValue);
            }
        }

        /// <summary>
        /// Вытяжной фильтр.
        /// </summary>
        public Product? ExhaustFilter
        {
            // Only the first filter on the exhaust side is exposed.
            get => FindComponents<AlvoNor.Products.G3.DuoventCompactRV2018.Filter.Specification>(false).FirstOrDefault();
            set
            {
                var oldValue = ExhaustFilter;
                if (value == oldValue) return;

                using (Specification!.SuppressSpecificationSet(true))
                {
                    SetExhaustFilter(value, oldValue);
                }

                OnPropertyChanged(nameof(ExhaustFilter), value, oldValue);
            }
        }

        /// <summary>
        /// Охладитель.
        /// </summary>
        public Product? Cooler
        {
            // The water cooler is searched first, and the direct evaporator is returned only when
            // there is no water cooler.
            get => FindComponents<AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water.Specification>(true).FirstOrDefault() ?? FindComponents<AlvoNor.Products.G3.DuoventCompactRV2018.DirectEvaporator.Specification>(true).FirstOrDefault();
            set
            {
                var oldValue = Cooler;
                if (value == oldValue) return;

                using (Specification!.SuppressSpecificationSet(true))
                {
                    SetCooler(value, oldValue);
                }

                OnPropertyChanged(nameof(Cooler), value, oldValue);
            }
        }

	    /// <summary>
	    /// Приточный вентилятор.
	    /// </summary>
	    public Product? InletFan => FindComponents<Fan.Specification>(true).FirstOrDefault();

	    /// <summary>
	    /// Вытяжной вентилятор.
	    /// </summary>
	    public Product? ExhaustFan => FindComponents<Fan.Specification>(false).FirstOrDefault();

	    /// <summary>
	    /// Приточная заслонка.
	    /// </summary>
	    public Product? InletDamper => FindComponents<Damper.Specification>(true).FirstOrDefault();

	    /// <summary>
	    /// Вытяжная заслонка.
	    /// </summary>
	    public Product? ExhaustDamper => FindComponents<Damper.Specification>(false).FirstOrDefault();

        /// <summary>
        /// Спецификация.
        /// </summary>
        public new AlvoNor.Products.G3.DuoventCompactRV2018.Specification? Specification
        {
            // Returns null when the base specification is of any other type, so the members that
            // use it with ! fail at run time in that case.
            get => base.Specification as Specification;
            set => base.Specification = value;
        }

        /// <summary>
        /// Описание формы.
        /// </summary>
        public new UniversalShapeDescription? ShapeDescription
        {
            // Returns null when the base shape description is not a UniversalShapeDescription.
            get => base.ShapeDescription as UniversalShapeDescription;
            set => base.ShapeDescription = value;
        }

        #endregion

        #region Public Methods

        public void AddDampers()
        {
            // Without a Specification the size is 0, which GetDamperK rejects as soon as a damper
            // has to be created.
            var unitSize = Specification?.UnitSize ?? 0;

            var inletPorts = EnsureEditableComponents(true, true);
            // A damper is added only if none is present, so calling this twice does not duplicate
            // dampers; a new one goes to the front of the list.
            if (!inletPorts.Any(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification))
                inletPorts.Insert(0, CreateDamper(unitSize));

            var specification = Specification;
            // With circulation the exhaust damper goes into the list selected by (false, false);
            // otherwise it goes into the list selected by (false, true).
            var exhaustPorts = Helper.HasCirculation(specification!) ? EnsureEditableComponents(false, false) : EnsureEditableComponents(false, true);
            if (!exhaustPorts.Any(p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification))
                exhaustPorts.Insert(0, CreateDamper(unitSize));
        }

        public void RemoveDampers()
        {
            // Both exhaust lists are cleared whatever the circulation setting, which undoes either
            // choice made in AddDampers.
            LorsaRa.Common.Collections.Helper.Remove(EnsureEditableComponents(true, true), p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification);
            LorsaRa.Common.Collections.Helper.Remove(EnsureEditableComponents(false, true), p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification);
            LorsaRa.Common.Collections.Helper.Remove(EnsureEditableComponents(false, false), p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification);
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Only D and E are used by UpdatePortRegions, so only changes to those keys need a region
        /// update.
        /// </summary>
        protected override bool NeedToUpdatePortRegions(string propertyName) => propertyName == "D" || propertyName == "E";

        #endregion

        #region Utility Methods

        /// <summary>
        /// Clears the three read-only flags on the metadata and returns the same property, so it
        /// can wrap a definition in a static field initializer.
        /// </summary>
        private static IProperty SetEditable(IProperty property)
        {
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
            return property;
        }

        private void SetCooler(Product? newValue, Product? oldValue)
        {
            // The cooler is inserted at the front of this list, and SetHeater then places the
            // heater right after it.
            var ewComponents = EnsureEditableComponents(true, false);
            if (oldValue is not null) _ = ewComponents.Remove(oldValue);
            if (newValue is not null) ewComponents.Insert(0, newValue);
        }

        private void SetInletFilter(Product? newValue, Product? oldValue)
        {
            var tmpItems = EnsureEditableComponents(true, true);
            if (oldValue is not null) _ = tmpItems.Remove(oldValue);

            if (newValue is null) return;

            // The pre-filter goes right after the damper; when the search returns -1, index + 1 is
            // 0 and the filter goes to the front.
            var index = LorsaRa.Common.Collections.Helper.IndexOf(tmpItems, p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification, true);
            tmpItems.Insert(index + 1, newValue);
        }

        private void SetSecondInletFilter(Product? newValue, Product? oldValue)
        {
            var tmpItems = EnsureEditableComponents(true, true);
            if (oldValue is not null) _ = tmpItems.Remove(oldValue);

            if (newValue is null) return;

            // The main filter is placed after an existing filter; for example, [Damper, PreFilter]
            // gives index 1 and an insert at 2.
            var index = LorsaRa.Common.Collections.Helper.IndexOf(tmpItems, p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Filter.Specification, true);
            // When no filter is present, it falls back to the position right after the damper, or
            // to the front if there is no damper either.
            if (index < 0)
            {
                index = LorsaRa.Common.Collections.Helper.IndexOf(tmpItems, p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification, true);
            }
            tmpItems.Insert(index + 1, newValue);
        }

        private void SetExhaustFilter(Product? newValue, Product? oldValue)
        {
            var tmpItems = EnsureEditableComponents(false, true);
            if (oldValue is not null) _ = tmpItems.Remove(oldValue);

            if (newValue is null) return;

            // The exhaust filter follows the exhaust damper in the list selected by (false, true),
            // or goes to the front when the search returns -1.
            var index = LorsaRa.Common.Collections.Helper.IndexOf(tmpItems, p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Specification, true);
            tmpItems.Insert(index + 1, newValue);
        }

        private void SetHeater(Product? newValue, Product? oldValue)
        {
            var tmpProds = EnsureEditableComponents(true, false);
            if (oldValue != null) _ = tmpProds.Remove(oldValue);

            if (newValue is not null)
            {
                // The heater is placed right after a water cooler or a direct evaporator; when the
                // search returns -1 it goes to position 0.
                var index = LorsaRa.Common.Collections.Helper.IndexOf(tmpProds, p => p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water.Specification || p.Specification is AlvoNor.Products.G3.DuoventCompactRV2018.DirectEvaporator.Specification, true);
                tmpProds.Insert(index + 1, newValue);
            }
        }

        /// <summary>
        /// Builds a damper with empty port data and a KV pressure characteristic sized by unit
        /// size; for example, 1800 gives the type "DUO-RV-IJK-1800" and coefficient 20.
        /// </summary>
        private static Product CreateDamper(int unitSize) => new()
        {
            Specification = new Damper.Specification
            {
                Data = new AlvoNor.Products.G3.DuoventCompactRV2018.Damper.Data { Air = new PressureData { InputPortData = new PortData(), OutputPortData = new PortData(), PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize)) } },
            },
            Type = new InvariantValue<string>($"DUO-RV-IJK-{unitSize}"),
            Name = new ResourceValue<string>(nameof(Damper)),
        };

        /// <summary>
        /// Only the six listed sizes are accepted; any other size, including 0, throws
        /// InvalidOperationException. For example, 3000 gives 7.2.
        /// </summary>
        private static double GetDamperK(int unitSize) => unitSize switch
        {
            800 => 105.8,
            1800 => 20,
            3000 => 7.2,
            4200 => 3.7,
            6000 => 2.1,
            7800 => 1.3,
            _ => throw new System.InvalidOperationException($"Uknown unit size: {unitSize}.")
        };

        #endregion

        #region Activator Class

        /// <summary>
        /// Creates instances of this class during deserialization instead of the base recuperator
        /// data.
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
        {
            #region Public Methods

            /// <summary>
            /// The deserialization data is ignored, and an empty Data is returned for the caller to
            /// fill in.
            /// </summary>
            public override object? CreateObject(IDeserializationData data) => new Data();

            #endregion
        }

        #endregion
    }
}
