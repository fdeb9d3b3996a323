/*
 * Models a modular recuperator unit as inlet and exhaust chains of component products, with typed
 * properties that look up the heater, filters, cooler, fans and dampers in those chains. The
 * heater, filter and cooler setters share one pattern: they read the current value, stop if it is
 * unchanged, edit the chain inside a SuppressSpecificationSet scope, and raise the change only
 * after that scope ends. Each Set helper removes the old product and inserts the new one next to a
 * neighbour, so the chain order stays the same. Unit dimensions and port regions come from keyed
 * shape values. Dampers are built with a flow coefficient chosen by unit size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using Rectangle = LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle;
using PortData = LorsaRa.Products.Specifications.PortData;

namespace AlvoNor.Products.G3.DuoventModularRV;

public class Data : LorsaRa.Products.HVAC.Units.Recuperator.Data
{
    #region Constants

    /// <summary>
    /// Descriptors for the editable component slots, filled once by the static constructor;
    /// InletPreFilter has no descriptor of its own here.
    /// </summary>
    public static readonly IProperty HeaterProperty;
    public static readonly IProperty InletFilterProperty;
    public static readonly IProperty ExhaustFilterProperty;

    public static readonly IProperty CoolerProperty;

    #endregion

    #region Constructor & Destructor

    static Data()
    {
        IProperty    property;
        // Each block follows the same steps: look up the descriptor by property name, keep it in
        // its static field, put it in the Settings group, give it a localized name and clear all
        // three read-only flags so the slot can be edited.
        PropertyWithDescriptor result = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Heater");
        property = result;
        HeaterProperty = result;
        Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        Metadata.Name[property.Metadata] = Properties.Resources.Heater;

        Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        PropertyWithDescriptor result2 = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFilter");
        property = result2;
        InletFilterProperty = result2;
        Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        Metadata.Name[property.Metadata] = Properties.Resources.InletFilter;

        Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        PropertyWithDescriptor result3 = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFilter");
        property = result3;
        ExhaustFilterProperty = result3;
        Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        Metadata.Name[property.Metadata] = Properties.Resources.ExhaustFilter;

        Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;

        PropertyWithDescriptor result4 = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("Cooler");
        property = result4;
        CoolerProperty = result4;
        Metadata.Group[property.Metadata] = LorsaRa.Common.Properties.Resources.Group_Settings;
        Metadata.Name[property.Metadata] = Properties.Resources.Cooler;

        Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
        Metadata.IsReadOnlyValue[property.Metadata] = false;
        Metadata.IsReadOnly[property.Metadata] = false;
    }

    #endregion

    #region Properties

    public LorsaRa.Products.Product Heater
    {
        // An electric heater takes precedence over a water heater; the result is null when neither
        // is in the chain.
        get => FindComponents<Heater.Electric.Specification>().FirstOrDefault() ?? FindComponents<Heater.Water.Specification>().FirstOrDefault();
        set
        {
            var oldValue = Heater;
            // Returning early when nothing changes avoids editing the chain and raising a change
            // event for nothing.
            if (value == oldValue)
                return;

            // The using block closes the suppression scope before OnPropertyChanged runs, so
            // listeners see the chain already edited.
            using (Specification.SuppressSpecificationSet())
                SetHeater(value, oldValue);

            OnPropertyChanged("Heater", value, oldValue);
        }
    }

    public LorsaRa.Products.Product InletPreFilter
    {
        get
        {
            var products = FindComponents<Filter.Specification>().ToArray();
            // The inlet filters are told apart only by count: with exactly two, the first is the
            // pre-filter and the second the main filter. With one filter, or three or more, there
            // is no pre-filter.
            return products.Length == 2 ? products[0] : null;
        }
        set
        {
            var oldValue = InletPreFilter;
            if (value == oldValue)
                return;

            // SetInletFilter inserts right after the damper, ahead of any existing filter, so the
            // new product becomes the first filter and reads back as the pre-filter once a second
            // filter exists.
            using (Specification.SuppressSpecificationSet())
                SetInletFilter(value, oldValue);

            OnPropertyChanged("InletPreFilter", value, oldValue);
        }
    }

    public LorsaRa.Products.Product InletFilter
    {
        get
        {
            var products = FindComponents<Filter.Specification>().ToArray();
            // With one filter, that filter is the main filter; with none the result is null; with
            // three or more it is the first one.
            return products.Length == 2 ? products[1] : products.FirstOrDefault();
        }
        set
        {
            var oldValue = InletFilter;
            if (value == oldValue)
                return;

            // SetSecondInletFilter first removes the old main filter. It then places the new one
            // after the filter that is left, or after the damper when no filter remains.
            using (Specification.SuppressSpecificationSet())
                SetSecondInletFilter(value, oldValue);

            OnPropertyChanged("InletFilter", value, oldValue);
        }
    }

    public LorsaRa.Products.Product ExhaustFilter
    {
        // Passing false is how every exhaust-side getter here queries the exhaust chain.
        get => FindComponents<Filter.Specification>(false).FirstOrDefault();
        set
        {
            var oldValue = ExhaustFilter;
            if (value == oldValue)
                return;

            using (Specification.SuppressSpecificationSet())
                SetExhaustFilter(value, oldValue);

            OnPropertyChanged("ExhaustFilter", value, oldValue);
        }
    }

    public LorsaRa.Products.Product Cooler
    {
        // A water cooler takes precedence over a direct evaporator.
        get => FindComponents<Cooler.Water.Specification>().FirstOrDefault() ?? FindComponents<DirectEvaporator.Specification>().FirstOrDefault();
        set
        {
            var oldValue = Cooler;
            if (value == oldValue)
                return;

            using (Specification.SuppressSpecificationSet())
                SetCooler(value, oldValue);

            OnPropertyChanged("Cooler", value, oldValue);
        }
    }

    public LorsaRa.Products.Product InletFan => FindComponents<Fan.Specification>().FirstOrDefault();
    public LorsaRa.Products.Product ExhaustFan => FindComponents<Fan.Specification>(false).FirstOrDefault();

    public LorsaRa.Products.Product InletDamper => FindComponents<Damper.Specification>().FirstOrDefault();
    public LorsaRa.Products.Product ExhaustDamper => FindComponents<Damper.Specification>(false).FirstOrDefault();

    public new Specification Specification
    {
        // The as casts return null when the base holds some other type, which is why
        // UpdatePortRegions checks for null before it uses these values.
        get => base.Specification as Specification;
        set => base.Specification = value;
    }

    public new UniversalShapeDescription ShapeDescription
    {
        get => base.ShapeDescription as UniversalShapeDescription;
        set => base.ShapeDescription = value;
    }

    public override double Width => ShapeDescription["A"];

    public override double Height => ShapeDescription["B"];

    /// <summary>
    /// Depth uses the "L" dimension when the specification has air mixing, and "2_L" otherwise.
    /// </summary>
    public override double Depth => Model3DFactory.HasAirMixing(Specification) ? ShapeDescription["L"] : ShapeDescription["2_L"];

    #endregion

    #region Methods

    /// <summary>
    /// All four ports share a single rectangle sized from shape values D and E. The method does
    /// nothing while the shape, any port or the specification is missing. It reruns when D or E
    /// changes (see NeedToUpdatePortRegions).
    /// </summary>
    public override void UpdatePortRegions()
    {
        var shapeDescription = ShapeDescription;
        if (shapeDescription == null || AirExhaustInputPortData == null || AirExhaustOutputPortData == null || AirInletInputPortData == null || AirInletOutputPortData == null)
            return;

        var specification = Specification;
        if (specification == null)
            return;

        Rectangle region = new Rectangle(shapeDescription["D"], shapeDescription["E"]);
        AirInletInputPortData.Region = region;
        AirInletOutputPortData.Region = region;

        AirExhaustInputPortData.Region = region;
        AirExhaustOutputPortData.Region = region;
    }

    public void AddDampers()
    {
        var spec = Specification;
        // Without a specification the unit size stays 0. GetDamperK rejects that, so creating a
        // damper then throws.
        int unitSize = 0;
        if (spec != null)
            unitSize = spec.UnitSize;

        var inletProducts = EnsureEditableComponents();
        // A damper is added at the front only if the chain has none, so calling this again adds no
        // duplicate.
        if (!inletProducts.Any(p => p.Specification is Damper.Specification))
            inletProducts.Insert(0, CreateDamper(unitSize));

        // Units with circulation get their exhaust-side damper in the chain reached with (false,
        // false); other units use the chain reached with (false).
        if (Helper.HasCirculation(spec))
            inletProducts = EnsureEditableComponents(false, false);
        else
            inletProducts = EnsureEditableComponents(false);

        if (!inletProducts.Any(p => p.Specification is Damper.Specification))
            inletProducts.Insert(0, CreateDamper(unitSize));
    }

    public void RemoveDampers()
    {
        // Removal clears dampers from all three chains, whatever the circulation setting, so it
        // also undoes either branch of AddDampers.
        EnsureEditableComponents().Remove(p => p.Specification is Damper.Specification);
        EnsureEditableComponents(false).Remove(p => p.Specification is Damper.Specification);

        EnsureEditableComponents(false, false).Remove(p => p.Specification is Damper.Specification);
    }

    protected override bool NeedToUpdatePortRegions(string propertyName) => propertyName == "D" || propertyName == "E";

    #endregion

    #region Helpers

    #region Product settings

    /// <summary>
    /// The cooler always goes at index 0 of the chain reached with (true, false). The heater, which
    /// shares that chain, is positioned relative to the cooler.
    /// </summary>
    private void SetCooler(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
    {
        var products = EnsureEditableComponents(true, false);
        if (oldValue != null)
            products.Remove(oldValue);

        if (newValue != null)
            products.Insert(0, newValue);
    }

    private void SetInletFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
    {
        var products = EnsureEditableComponents();
        if (oldValue != null)
            products.Remove(oldValue);

        if (newValue != null)
        {
            // When the lookup finds no damper it yields -1, so index + 1 is 0 and the filter goes
            // to the front.
            var index = products.IndexOf(p => p.Specification is Damper.Specification, true);
            products.Insert(index + 1, newValue);
        }
    }

    private void SetSecondInletFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
    {
        var products = EnsureEditableComponents();
        if (oldValue != null)
            products.Remove(oldValue);

        if (newValue != null)
        {
            var index = products.IndexOf(p => p.Specification is Filter.Specification, true);
            // Falls back to the damper when no filter remains. If there is no damper either, the
            // -1 result puts the filter at the front.
            if (index < 0)
                index = products.IndexOf(p => p.Specification is Damper.Specification, true);

            products.Insert(index + 1, newValue);
        }
    }

    private void SetExhaustFilter(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
    {
        var products = EnsureEditableComponents(false);
        if (oldValue != null)
            products.Remove(oldValue);

        if (newValue != null)
        {
            // The exhaust filter goes directly after the exhaust damper, or first in the chain
            // when there is no damper.
            var index = products.IndexOf(p => p.Specification is Damper.Specification, true);
            products.Insert(index + 1, newValue);
        }
    }

    private void SetHeater(LorsaRa.Products.Product newValue, LorsaRa.Products.Product oldValue)
    {
        var products = EnsureEditableComponents(true, false);
        if (oldValue != null)
            products.Remove(oldValue);

        if (newValue != null)
        {
            // The heater goes right after the water cooler or direct evaporator, or at the front
            // when there is no cooler. The order is therefore cooler, then heater.
            var index = products.IndexOf(p => p.Specification is AlvoNor.Products.G3.DuoventModularRV.Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification, true);
            products.Insert(index + 1, newValue);
        }
    }

    /// <summary>
    /// The type code appends the unit size, so 8500 gives "DUO-RV-IJK-8500" with K 1.1. Each damper
    /// gets new input and output port data.
    /// </summary>
    private static LorsaRa.Products.Product CreateDamper(int unitSize) => new LorsaRa.Products.Product
    {
        Name = new ResourceValue<string>("Damper"),
        Type = new InvariantValue<string>("DUO-RV-IJK-" + unitSize),
        Specification = new Damper.Specification
        {
            Data = new Damper.Data
            {
                Air = new PressureData
                {
                    InputPortData = new PortData(),
                    OutputPortData = new PortData(),
                    PressureCharacteristic = new KVPressureCharacteristic(GetDamperK(unitSize))
                }
            }
        }
    };

    /// <summary>
    /// Only the four listed unit sizes are supported, each with its own flow coefficient, for
    /// example 12000 gives 0.5. Any other value, 0 included, throws InvalidOperationException.
    /// </summary>
    private static double GetDamperK(int unitSize)
    {
        switch (unitSize)
        {
            case 8500:
                return 1.1;

            case 10100:
                return 0.7;

            case 12000:
                return 0.5;

            case 14500:
                return 0.4;
            default:
                throw new InvalidOperationException($"Uknown unit size: {unitSize}.");
        }
    }

    #endregion

    #endregion

    #region Nested Types

    public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Data.Activator
    {
        /// <summary>
        /// Deserialization starts from an empty instance; the components and specification are
        /// filled in afterwards.
        /// </summary>
        public override object CreateObject(IDeserializationData data) => new Data();
    }

    #endregion
}
