/*
 * Specifies one compact heat-recovery unit of a fixed size and keeps its construction, design,
 * flange, filter, damper, heater, cooler, roof and fan choices consistent with each other,
 * deriving type, price-list and DIGIREG regulator keys from them. A full set runs SetToOwner,
 * which corrects heater, cooler, design, flange, filter access and roof, calls the base, and may
 * then swap heater and cooler, resize filters and update the weight. Property changes reach
 * DoOnPropertyChanged for side effects and IsSetRequired to decide on a full set. Static tables
 * shared by all instances hold weights, valid component orders, flange lists and a lazily built
 * controller generator, whose rows IsValidRegulator matches against the regulator key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Components.Roof;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G3.DuoventCompact2018.Cooler.Water;
using AlvoNor.Products.G3.DuoventCompact2018.Filter;
using AlvoNor.Products.G3.DuoventCompact2018.Heater.Electric;
using AlvoNor.Products.G3.DuoventCompact2018.Heater.Water;
using AlvoNor.Products.G3.DuoventCompact2018.Roof;
using AlvoNor.Products.G9.DIGIREG;

namespace AlvoNor.Products.G3.DuoventCompact2018
{
    /// <summary>
    /// Specification of one Duovent Compact unit of a fixed size. It keeps the construction,
    /// flange, damper, filter, heater and cooler choices consistent with each other. From them it
    /// builds the type key, the price-list key and a shorter key used to pick a DIGIREG controller.
    /// </summary>
    public class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, ISpecificationWithConstruction, ISpecificationWithConstructionDesign, IVariantGeneratorSource, IProductGeneratorSource, ISpecificationWithCameraViews, ISpecificationWithSiphon, ISpecificationWithValidDirectEvaporatorCircuitCounts
    {
        /// <summary>
        /// Path from a product through its specification to FlangeConfiguration, built once in the
        /// static constructor. SettingsProperties lists it in every state. FlangeConfiguration is
        /// also one of the names that IsSetRequired answers with a full set, which rebuilds the
        /// type key and may replace the chosen flange with the first valid one when a roof limits
        /// the list.
        /// </summary>
        public static readonly IProperty FlangeConfigurationProperty;
        #region Heater / Cooler

        /// <summary>
        /// These static property paths are assigned only in the static constructor and are shared
        /// by every instance. The heater and cooler paths run through the specification's Data, so
        /// editing them replaces the component products held there. SettingsProperties yields them
        /// ahead of the filter paths.
        /// </summary>
        public static readonly IProperty HeaterProperty;
        /// <summary>
        /// Reaches Data's inlet filter. The static constructor groups it under the inlet group and
        /// gives it the shared filter display name, so only its group tells it apart from the
        /// exhaust filter path on the next line.
        /// </summary>
        public static readonly IProperty InletFilterProperty;
        /// <summary>
        /// Reaches Data's exhaust filter and is shown under the outlet group. Which exhaust filters
        /// are acceptable is further limited by ExhaustFilterCondition, which admits only
        /// filtration classes G4 and M5.
        /// </summary>
        public static readonly IProperty ExhaustFilterProperty;
        public static readonly IProperty CoolerProperty;
        public static readonly IProperty HasInletDamperProperty;
        public static readonly IProperty HasOutletDamperProperty;
        /// <summary>
        /// Offered by SettingsProperties only when the unit size is above 1200. The UsePreFilter
        /// value behind it is not stored in a field. It is read from whether Data currently holds
        /// an inlet prefilter, so loading a unit that has a prefilter restores the flag without
        /// extra data.
        /// </summary>
        public static readonly IProperty UsePrefilterProperty;
        /// <summary>
        /// Offered only for size 1800, the one size where the Use400VFanFor1800Unit setter does not
        /// throw. Its Name is one of the names listed in IsSetRequired, so switching the fans leads
        /// to a full set and the DIGIREG voltage check runs against the new fan values.
        /// </summary>
        public static readonly IProperty Use400VFanFor1800UnitProperty;

        #endregion

        #region Fields

        /// <summary>
        /// Cached regulator key from CreateTypeOrPriceListKey(false, true). Null means it has not
        /// been built yet. OnSpecificationSetStarted clears it, UpdateTypeAndPriceListKey rewrites
        /// it together with the product type, and IsValidRegulator builds it on demand whenever it
        /// finds the field null.
        /// </summary>
        private string _regulationConditionType;
        /// <summary>
        /// The backing fields from here down are written directly by Activator.FillProperties on
        /// load. This bypasses the property setters, so loading raises no change notifications and
        /// none of the side effects in DoOnPropertyChanged.
        /// </summary>
        private Construction _construction;
        private TypeOfFlangeConfiguration _flangeConfiguration;
        /// <summary>
        /// Vertical units allow only floor design. SetToOwner turns a vertical ceiling combination
        /// back to floor design, so UpdateWeight always asks the weight table for a combination
        /// that the table holds rows for.
        /// </summary>
        private ConstructionDesign _constructionDesign;
        /// <summary>
        /// Backs HasInletDamper and is stored under the name HasDamper by both Serialize and
        /// FillProperties. The KL part of the type and price-list keys follows this flag.
        /// </summary>
        private bool _hasInletDamper;
        /// <summary>
        /// Fixed at construction and never changed afterwards. The setting list, weight rows, roof
        /// pack weights, DIGIREG rows, filter texts, evaporator circuit counts and bypass actuators
        /// all depend on it. The roof pack weight lookups throw for any size other than 500, 800,
        /// 1200, 1800, 3000, 4200, 5100, 6000, 6900 and 7800.
        /// </summary>
        private readonly int _unitSize;
        /// <summary>
        /// Makes CreateTypeOrPriceListKey append evo right after the size in every key, and stops
        /// size 800 from rewriting filter size texts in SetToOwner.
        /// </summary>
        private bool _isEvo;

        /// <summary>
        /// Fragments of the type key tested with Contains in SetToOwner after the base set. The
        /// small vertical set applies up to size 1200 and the big one above it. A key that holds
        /// none of the fragments for its construction makes SetToOwner swap heater and cooler.
        /// </summary>
        private static HashSet<string> _validVerticalConfigurationSmall;
        private static HashSet<string> _validVerticalConfigurationBig;
        private static HashSet<string> _validHorizontalConfigurations;
        /// <summary>
        /// Created on the first CreateGenerators call with that call's data source, then handed to
        /// every later caller, across all instances.
        /// </summary>
        private static G9.DIGIREG.Generator _digiregGenerator;

        /// <summary>
        /// Both flange lists are read only by EnsureFilterContentValues. The first decides the size
        /// of the inlet filter and prefilter, the second the size of the exhaust filter.
        /// </summary>
        private static TypeOfFlangeConfiguration[] _biggerFilterFlangePositions;
        private static TypeOfFlangeConfiguration[] _biggerFilterFlangePositions2;
        /// <summary>
        /// Weight table filled in the static constructor. UpdateWeight reads it with keys made of
        /// unit size, heater configuration, construction, construction design and false, the same
        /// shape as every row set below.
        /// </summary>
        private static WeightProvider _weightProvider;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Runs once before the type is first used. It builds the property paths and their
        /// metadata, the valid order sets, the two flange lists and the weight table, so every
        /// instance finds these static members ready.
        /// </summary>
        static Specification()
        {
            FlangeConfigurationProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("FlangeConfiguration", true, false, new ResourceValue<string>("FlangeConfiguration"), null));
            Metadata.Group[FlangeConfigurationProperty.Metadata] = AlvoNor.Products.Properties.Resources.Group_Construction;
            Metadata.IsReadOnlyValueAccess[FlangeConfigurationProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[FlangeConfigurationProperty.Metadata] = true;
            Metadata.IsReadOnly[FlangeConfigurationProperty.Metadata] = false;

            // The inlet path nests specification and data first and adds the filter, while the
            // exhaust path nests data and filter first. Both start at the product's specification
            // property and end at a Data filter property.
            InletFilterProperty = Helper.SubProperty(Helper.SubProperty(Product.SpecificationProperty, LorsaRa.Products.Specifications.Specification.DataProperty),
                Data.InletFilterProperty);
            Metadata.IsReadOnlyValueAccess[InletFilterProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[InletFilterProperty.Metadata] = true;
            Metadata.IsReadOnly[InletFilterProperty.Metadata] = false;
            Metadata.Group[InletFilterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
            Metadata.Name[InletFilterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Filter;

            ExhaustFilterProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.ExhaustFilterProperty));
            Metadata.IsReadOnlyValueAccess[ExhaustFilterProperty.Metadata] = false;
            Metadata.IsReadOnlyValue[ExhaustFilterProperty.Metadata] = true;
            Metadata.IsReadOnly[ExhaustFilterProperty.Metadata] = false;
            Metadata.Group[ExhaustFilterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Outlet;
            Metadata.Name[ExhaustFilterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Filter;

            HasOutletDamperProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("HasInletDamper", true, false, new ResourceValue<string>("Damper"), null));
            Metadata.Group[HasOutletDamperProperty.Metadata] = AlvoNor.Products.Properties.Resources.Outlet;
            HasInletDamperProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("HasOutletDamper", true, false, new ResourceValue<string>("Damper"), null));
            Metadata.Group[HasInletDamperProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;

            // The prefilter option is labelled with the G4 prefilter text because turning it on
            // queries a G4 prefilter for the unit's current type in the UsePreFilter setter.
            UsePrefilterProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("UsePreFilter", true, false, new ResourceValue<string>("UsePreFilterG4"), null));
            Metadata.Group[UsePrefilterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;

            // The heater and cooler paths get only a group and keep the display names of the Data
            // properties they wrap, unlike the filter paths, which get an explicit name.
            HeaterProperty = Helper.SubProperty(Product.SpecificationProperty, Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.HeaterProperty));

            CoolerProperty = Helper.SubProperty(Product.SpecificationProperty, Helper.SubProperty(LorsaRa.Products.Specifications.Specification.DataProperty, Data.CoolerProperty));

            Metadata.Group[HeaterProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
            Metadata.Group[CoolerProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
            // Bypass is always part of this unit and cannot be edited; the variant generator sets
            // it to true.
            Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification), null);

            // Fills the three static order sets read by SetToOwner. The static constructor runs it
            // before any instance exists, so the post-set order check always finds them filled.
            InitValidConfigurations();

            // Flange positions where the inlet side gets the bigger filter.
            _biggerFilterFlangePositions = new TypeOfFlangeConfiguration[] { TypeOfFlangeConfiguration.A,  TypeOfFlangeConfiguration.B,  TypeOfFlangeConfiguration.E,  TypeOfFlangeConfiguration.F,  TypeOfFlangeConfiguration.I,  TypeOfFlangeConfiguration.J,  TypeOfFlangeConfiguration.M,  TypeOfFlangeConfiguration.N,  TypeOfFlangeConfiguration.A2, TypeOfFlangeConfiguration.B2, TypeOfFlangeConfiguration.F2, TypeOfFlangeConfiguration.E2, TypeOfFlangeConfiguration.J2, TypeOfFlangeConfiguration.I2, TypeOfFlangeConfiguration.N2, TypeOfFlangeConfiguration.M2 };
            // Flange positions where the exhaust side gets the bigger filter.
            _biggerFilterFlangePositions2 = new TypeOfFlangeConfiguration[] { TypeOfFlangeConfiguration.A, TypeOfFlangeConfiguration.B, TypeOfFlangeConfiguration.C, TypeOfFlangeConfiguration.D, TypeOfFlangeConfiguration.E, TypeOfFlangeConfiguration.F, TypeOfFlangeConfiguration.G, TypeOfFlangeConfiguration.H, TypeOfFlangeConfiguration.A2, TypeOfFlangeConfiguration.B2, TypeOfFlangeConfiguration.C2, TypeOfFlangeConfiguration.D2, TypeOfFlangeConfiguration.G2, TypeOfFlangeConfiguration.H2, TypeOfFlangeConfiguration.E2, TypeOfFlangeConfiguration.F2 };

            // Add Fan 400V to 1800 unit
            Use400VFanFor1800UnitProperty = Helper.SubProperty(Product.SpecificationProperty,
                Helper.PropertyOf<Specification>("Use400VFanFor1800Unit"));
            // The fan voltage option is named through SetValue with a resource key instead of a
            // name passed to PropertyOf, and it is grouped with the inlet settings.
            Metadata.Name.SetValue(Use400VFanFor1800UnitProperty.Metadata, new ResourceValue<string>("FanVoltage"), null, null);
            Metadata.Group[Use400VFanFor1800UnitProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;


            // The weight table only has vertical entries with floor design, matching
            // ValidConstructionDesigns. The fifth WeightKey argument is always false here.
            _weightProvider = new WeightProvider();
            // Each size has three rows per heater configuration: vertical floor, horizontal
            // ceiling and horizontal floor. Example: size 500 with no heater or cooler weighs 104
            // vertical, 107 horizontal ceiling and 103 horizontal floor. UpdateWeight adds the
            // DIGIREG and roof pack weights on top of the row.
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 104);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 107);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 103);

            // At size 500 one heater or cooler adds 1 or 2 to each row, for example 104 to 105 for
            // vertical floor. Both together give 108 for vertical floor.
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 105);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 109);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 104);

            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 108);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 111);
            _weightProvider.SetWeight(new WeightKey(500, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 107);


            // Size 800 follows the same pattern, and here horizontal floor equals vertical floor
            // in every heater configuration: 147, 150 and 154.
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 147);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 149);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 147);

            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 150);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 152);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 150);

            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 154);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 156);
            _weightProvider.SetWeight(new WeightKey(800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 154);

            // From size 1200 the horizontal floor row without components is heavier than the
            // ceiling row, 207 against 203, unlike sizes 500 and 800.
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 201);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 203);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 207);

            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 206);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 206);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 210);

            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 212);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 210);
            _weightProvider.SetWeight(new WeightKey(1200, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 214);

            // At size 1800 the horizontal rows rise well above the vertical one, for example 292
            // vertical against 311 ceiling and 313 floor with no heater or cooler.
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 292);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 311);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 313);

            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 301);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 318);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 319);

            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 308);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 327);
            _weightProvider.SetWeight(new WeightKey(1800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 328);

            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 353);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 370);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 371);

            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 364);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 378);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 379);

            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 372);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 390);
            _weightProvider.SetWeight(new WeightKey(3000, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 391);

            // For sizes 4200, 6000 and 6900 horizontal ceiling and horizontal floor share one
            // value per configuration, for example 429 for both at size 4200 with no heater or
            // cooler.
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 410);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 429);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 429);

            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 425);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 441);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 441);

            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 437);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 457);
            _weightProvider.SetWeight(new WeightKey(4200, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 457);

            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 477);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 495);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 494);

            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 492);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 508);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 509);

            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 511);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 527);
            _weightProvider.SetWeight(new WeightKey(5100, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 528);

            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 525);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 540);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 540);

            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 544);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 562);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 562);

            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 566);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 580);
            _weightProvider.SetWeight(new WeightKey(6000, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 580);

            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 581);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 593);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 593);

            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 603);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 614);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 614);

            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 630);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 641);
            _weightProvider.SetWeight(new WeightKey(6900, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 641);

            // At size 7800 the horizontal floor row is lighter than the ceiling row, for example
            // 655 against 668 with no heater or cooler, and with heater and cooler it equals the
            // vertical row at 714.
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 658);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 668);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.NoHeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 655);

            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 683);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 694);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterOrCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 681);

            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign, false), 714);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.CeilingDesign, false), 727);
            _weightProvider.SetWeight(new WeightKey(7800, HeaterConfig.HeaterAndCooler, Construction.Horizontal, ConstructionDesign.FloorDesign, false), 714);
        }

        /// <summary>
        /// Unit size and the evo flag are constructor arguments because the size field is
        /// read-only. The Activator reads both back from stored data before FillProperties fills
        /// any other field.
        /// </summary>
        public Specification(int unitSize, bool isEvo = false)
        {
            _unitSize = unitSize;
            _isEvo = isEvo;
        }

        #endregion // Constructors

        #region 'ISpecification' implementation

        public override string Name
        {
            get
            {
                return AlvoNor.Products.Properties.Resources.DuoventCompactDV_SpecificationName2018;
            }
        }

        /// <summary>
        /// The list depends on the current state, so callers must read it again after a change. The
        /// prefilter appears only above size 1200, the roof only with exterior design, dismountable
        /// only with the regular unit design, exterior design only with floor design, the
        /// reversible flag only with a direct evaporator, and the fan voltage only at size 1800.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return HeaterProperty;
                yield return CoolerProperty;

                // The prefilter option is offered only for sizes above 1200.
                if (UnitSize > 1200)
                    yield return UsePrefilterProperty;
                
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;

                // The exterior design flag is read once before the loop, so every base property is
                // filtered against the same value even if a yielded property changes it during
                // enumeration.
                var showRoofProperty = Helper.Value<bool>(this, Helper.ExteriorDesignProperty);
                foreach (var property in base.SettingsProperties)
                {
                    // The roof setting is listed only when exterior design is on.
                    if (showRoofProperty || property != RoofProperty)
                    {
                        yield return property;
                    }
                }

                yield return Helper.ConstructionProperty;
                yield return Helper.ConstructionDesignProperty;
                // Helper properties are wrapped under SpecificationProperty so their paths start
                // at the product, in the same way as the static paths defined by this class.
                yield return Helper.SubProperty(Product.SpecificationProperty, Helper.FilterAccessProperty.Property);

                // IsDismountable ausblenden, wenn Unit Design = mounted from fan
                if (Helper.Value<UnitDesign>(this, Helper.UnitDesignProperty) == UnitDesign.RegularDesign)
                    yield return Helper.SubProperty(Product.SpecificationProperty, Helper.IsDismountableProperty.Property);

                yield return Helper.SubProperty(Product.SpecificationProperty, Helper.UnitDesignProperty.Property);
                yield return FlangeConfigurationProperty;
                yield return Helper.SubProperty(Product.SpecificationProperty, Helper.HasAirMixingProperty.Property);
                yield return Helper.SubProperty(Product.SpecificationProperty, Helper.HasCirculationProperty.Property);

                // Exterior design is offered only with floor design, because ceiling design clears
                // it.
                if (ConstructionDesign == ConstructionDesign.FloorDesign)
                    yield return Helper.SubProperty(Product.SpecificationProperty, Helper.ExteriorDesignProperty.Property);

                yield return HasInletDamperProperty;
                yield return HasOutletDamperProperty;

                yield return HasBypassProperty;

                if (Data?.DirectEvaporator != null)
                    yield return DirectEvaporatorIsReversibleProperty.Instance;

                // Each regulator setting is re-rooted under RegulatorProperty so it is edited
                // through this unit. IsSetRequired recognises names built from the regulator
                // property name, a dot and a setting name for the air quality, humidity and
                // hygiene settings.
                if (Regulator?.Specification != null)
                {
                    var regulator = RegulatorProperty;
                    foreach (var p in Regulator.Specification.SettingsProperties)
                    {
                        yield return Helper.SubProperty(regulator, p);
                    }
                }

                if(UnitSize == 1800)
                {
                    // Add Fan 400V to 1800 unit
                    yield return Use400VFanFor1800UnitProperty;
                }
            }
        }

        /// <summary>
        /// Typed view of the base Data. It yields null when the base holds another data type, which
        /// is why several members below check Data for null before using it.
        /// </summary>
        public new Data Data
        {
            get { return base.Data as Data; }
            set { base.Data = value; }
        }

        #endregion

        /// <summary>
        /// Built anew on each read. SetToOwner uses it to decide whether the fitted heater still
        /// suits the current size and construction. The Or group passes when either the electric or
        /// the water heater condition passes.
        /// </summary>
        public IConditionGroup<Product> HeaterCondition
        {
            get
            {
                return new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition)
                {
                    Operation = LogicalMultaryOperators.Or
                };
            }
        }

        /// <summary>
        /// Unlike the water heater condition, this check has no H or V ending test, so an electric
        /// heater is accepted for either construction. SetToOwner then rewrites the heater's type
        /// to name the current construction.
        /// </summary>
        public ICondition<Product> ElectricHeaterCondition
        {
            // Electric heaters match by component type with "-<size> " in the type. Example: "-800
            // ".
            get { return new ComponentTypeCondition(typeof(Heater.Electric.Specification), $"-{this.UnitSize} "); }
        }

        /// <summary>
        /// The predicate captures this specification, so Construction and UnitSize are read each
        /// time the condition is evaluated, not when it is built. A condition kept across a
        /// construction change therefore follows the new construction.
        /// </summary>
        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(
                        p =>
                        {
                            if (!(p.Specification is Heater.Water.Specification)) return false;
                            var type = p.Type?.Current;
                            if (type == null) return false;
                            // Water heaters, direct evaporators and water coolers must end with
                            // the construction letter and contain the size surrounded by spaces.
                            // For example, " 1200 " on a type ending in "H" for horizontal.
                            var suffix = (Construction == Construction.Horizontal) ? "H" : "V";
                            if (!type.EndsWith(suffix)) return false;
                            if (!type.Contains(" " + UnitSize.ToString() + " ")) return false;
                            return true;
                        }
                    );
            }
        }

        /// <summary>
        /// Uses the same size and construction letter rules as the water heater condition, applied
        /// only to direct evaporator products. CoolerCondition, the variant generator and the
        /// cooler replacement in SetToOwner rely on it.
        /// </summary>
        public ICondition<Product> DirectEvaporatorCondition
        {
            get
            {
                return new PredicateCondition<Product>(
                    p =>
                    {
                        if (!(p.Specification is DirectEvaporator.Specification)) return false;
                        var type = p.Type?.Current;
                        if (type == null) return false;
                        var suffix = (Construction == Construction.Horizontal) ? "H" : "V";
                        if (!type.EndsWith(suffix)) return false;
                        if (!type.Contains(" " + UnitSize.ToString() + " ")) return false;
                        return true;
                    }
                );
            }
        }

        /// <summary>
        /// Needs an owner with a type, because the unit type text is read when the condition is
        /// built. The prefilter query in the UsePreFilter setter builds the same kind of condition
        /// from the same text.
        /// </summary>
        public ICondition<Product> InletFilterCondition
        {
            get { return new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current); }
        }

        /// <summary>
        /// Combines the unit-type match with a filtration class check in an And group, so a product
        /// must pass both. A product whose specification is not this family's filter fails the
        /// second part.
        /// </summary>
        public ICondition<Product> ExhaustFilterCondition
        {
            get
            {
                var condition = new ConditionGroup<Product>(LogicalMultaryOperators.And);
                condition.Children.Add(new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current));
                condition.Children.Add(new PredicateCondition<Product>(p =>
                {
                    var filter = p.Specification as Filter.Specification;
                    if (filter.IsNull()) return false;
                    // Exhaust filters are limited to G4 or M5.
                    return (filter.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G4 ||
                           filter.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.M5);
                }));

                return condition;
            }
        }

        /// <summary>
        /// Matches this family's water coolers with the same size and construction letter rules as
        /// water heaters, so a type ending in H is needed for a horizontal unit.
        /// </summary>
        public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(
                        p =>
                        {
                            if (!(p.Specification is AlvoNor.Products.G3.DuoventCompact2018.Cooler.Water.Specification)) return false;
                            var type = p.Type?.Current;
                            if(type == null) return false;
                            var suffix = (Construction == Construction.Horizontal) ? "H" : "V";
                            if (!type.EndsWith(suffix)) return false;
                            if (!type.Contains(" " + UnitSize.ToString() + " ")) return false;
                            return true;
                        }
                    );
            }
        }

        public IConditionGroup<Product> CoolerCondition
        {
            get
            {           
                // The initializer replaces the And passed to the constructor, so the group is
                // satisfied by either a water cooler or a direct evaporator.
                var group = new ConditionGroup<Product>(LogicalMultaryOperators.And) {Operation = LogicalMultaryOperators.Or};
                group.Children.Add(WaterCoolerCondition);
                group.Children.Add(DirectEvaporatorCondition);
                return group;
            }
        }

        #region 'ISpecificationWithConstruction' implementation

        /// <summary>
        /// Listed in IsSetRequired, so a change leads to a full set. There SetToOwner replaces a
        /// heater or cooler built for the other construction and corrects construction design,
        /// flange and filters.
        /// </summary>
        public Construction Construction
        {
            get
            {
                return _construction;
            }
            set
            {
                // Because of this early return, the changed flag passed to SetValue below is
                // always true.
                if (_construction == value)
                    return;

                SetValue(nameof(Construction), value != _construction, value, ref _construction, true);
            }
        }

        public IEnumerable<Construction> ValidConstructions
        {
            get
            {
                yield return Construction.Horizontal;
                yield return Construction.Vertical;
            }
        }

        #endregion

        /// <summary>
        /// Also listed in IsSetRequired. SetToOwner may overwrite a chosen value with the first
        /// valid one when a roof on a vertical unit restricts the list.
        /// </summary>
        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get
            {
                return _flangeConfiguration;
            }
            set
            {
                if (_flangeConfiguration == value)
                    return;

                SetValue(nameof(FlangeConfiguration), value, ref _flangeConfiguration, true);
            }
        }

        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
        {
            get
            {
                if (Construction == Construction.Vertical && Roof != null)
                {
                    // Flange configurations removed from this list are prohibited for vertical units with a roof.
                    var flangeConfigs = Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>().ToList();
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.B);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.C);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.E);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.F);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.G);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.H);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.J);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.K);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.M);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.N);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.O);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.P);

                    flangeConfigs.Remove(TypeOfFlangeConfiguration.B2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.C2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.H2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.G2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.F2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.E2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.K2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.J2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.P2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.O2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.N2);
                    flangeConfigs.Remove(TypeOfFlangeConfiguration.M2);


                    if (((Roof.Specification as Roof.Specification).RoofType == RoofType.B))
                    {
                        flangeConfigs.Remove(TypeOfFlangeConfiguration.D);
                        flangeConfigs.Remove(TypeOfFlangeConfiguration.I);
                        flangeConfigs.Remove(TypeOfFlangeConfiguration.L);

                        flangeConfigs.Remove(TypeOfFlangeConfiguration.D2);
                        flangeConfigs.Remove(TypeOfFlangeConfiguration.I2);
                        flangeConfigs.Remove(TypeOfFlangeConfiguration.L2);
                    }

                    return flangeConfigs;
                }

                // Enum.GetValues sorts members by value, so the first entry, which SetToOwner
                // falls back to, is the lowest-valued flange.
                return Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>();
            }
        }

        public IEnumerable<UnitDesign> AvailableUnitDesigns
        {
            get { return Enum.GetValues(typeof(UnitDesign)).OfType<UnitDesign>(); }
        }

        /// <summary>
        /// Unlike Construction there is no early return here; the changed flag passed to SetValue
        /// carries the comparison instead. A change to ceiling design makes DoOnPropertyChanged
        /// clear exterior design and the roof.
        /// </summary>
        public ConstructionDesign ConstructionDesign
        {
            get { return _constructionDesign; }
            set
            {
                SetValue(nameof(ConstructionDesign), value != _constructionDesign, value, ref _constructionDesign, false);
            }
        }

        /// <summary>
        /// Ceiling design is offered only for horizontal units. This matches the weight table,
        /// which has no vertical ceiling rows, and IsValidRoof, which rejects every roof under
        /// ceiling design.
        /// </summary>
        public IEnumerable<ConstructionDesign> ValidConstructionDesigns
        {
            get
            {
                yield return ConstructionDesign.FloorDesign;

                if (Construction == Construction.Horizontal)
                {
                    yield return ConstructionDesign.CeilingDesign;
                }
            }
        }

        /// <summary>
        /// The KL marker of the type and price-list keys follows this flag, and Serialize stores it
        /// under the name HasDamper.
        /// </summary>
        public bool HasInletDamper
        {
            get { return _hasInletDamper; }
            set
            {
                if (value == _hasInletDamper)
                    return;

                // Suppression avoids a full specification set for this flag alone. Dampers are
                // added or removed in DoOnPropertyChanged.
                using(SuppressSpecificationSet(true))
                    SetValue(nameof(HasInletDamper), value, ref _hasInletDamper, false);
            }
        }

        public bool HasOutletDamper
        {
            get { return _hasInletDamper; }
            set
            {
                if (value == _hasInletDamper)
                    return;

                using (SuppressSpecificationSet(true))
                    SetValue(nameof(HasOutletDamper), value, ref _hasInletDamper, false);
            }
        }

        public bool UsePreFilter
        {
            // A missing Data reads as no prefilter, so the getter never throws.
            get { return Data?.InletPreFilter != null; }
            set
            {
                bool oldValue = UsePreFilter;
                if (oldValue == value)
                    return;

                // Turning the prefilter on queries a G4 prefilter for this unit type. Turning it
                // off removes it; UsePreFilter is derived only from whether one is present.
                SetValue(nameof(UsePreFilter), value, oldValue, usePreFilter =>
                {
                    if(usePreFilter)
                    {
                        // Requires an owner with a type, because the G4 prefilter is searched by
                        // the unit's current type text.
                        Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(Filter.Specification), Owner.Type.Current));
                    }
                    else
                    {
                        Data.InletPreFilter = null;
                    }
                }, true);
            }
        }

        /// <summary>
        /// Fan voltage is read back from the inlet fan type. K3G250 means 400 V; any other type,
        /// including none, reads as false.
        /// </summary>
        public bool Use400VFanFor1800Unit
        {
            get
            {
                // Add Fan 400V to 1800 unit
                string fanType = Data?.InletFan?.Type?.Current;
                if (fanType == "K3G250") return true;
                if (fanType == "RH25C") return false;
                return false;
            }
            set
            {
                // The option exists only for size 1800. On other sizes setting it throws, and when
                // either fan is missing it does nothing.
                if (UnitSize != 1800)
                    throw new InvalidOperationException("This property is supported only for size 1800.");
                if (Data?.InletFan == null || Data?.ExhaustFan == null)
                    return;
                if(Use400VFanFor1800Unit == value)
                    return;

                // Both fans are switched together, with their type, rated voltage and rated
                // current, so the voltage check in IsValidRegulator sees one consistent value.
                if(value)
                {
                    // Inlet and exhaust fans share type and voltage but get different rated
                    // currents: 0.97 and 0.73 at 400 V, 2.9 and 2.2 at 230 V.
                    Data.InletFan.Type = "K3G250".Invariant();
                    Data.InletFan.SetRatedVoltage(400);
                    Data.InletFan.SetRatedCurrent(0.97);

                    Data.ExhaustFan.Type = "K3G250".Invariant();
                    Data.ExhaustFan.SetRatedVoltage(400);
                    Data.ExhaustFan.SetRatedCurrent(0.73);
                }
                else
                {
                    Data.InletFan.Type = "RH25C".Invariant();
                    Data.InletFan.SetRatedVoltage(230);
                    Data.InletFan.SetRatedCurrent(2.9);

                    Data.ExhaustFan.Type = "RH25C".Invariant();
                    Data.ExhaustFan.SetRatedVoltage(230);
                    Data.ExhaustFan.SetRatedCurrent(2.2);
                }

                // The old value is passed as the negation of the new one. This holds because the
                // early return above guarantees that the value really changed.
                OnPropertyChanged(nameof(Use400VFanFor1800Unit), value, !value);
            }
        }

        /// <summary>
        /// Plain assignment without SetValue, so no change is reported. The evo marker reaches the
        /// keys only when UpdateTypeAndPriceListKey next runs.
        /// </summary>
        public bool IsEvo
        {
            get { return _isEvo; }
            set { _isEvo = value; }
        }

        #region 'ICameraViewsProvider' members

        public int UnitSize => _unitSize;
        /// <summary>
        /// Example: size 800 gives { 1 } and size 1800 gives { 1, 2, 3, 4 }. A new array is
        /// returned on each read, so callers may change it freely.
        /// </summary>
        public int[] ValidDirectEvaporatorCircuitCounts
        {
            get
            {
                // Sizes up to 1200 allow one direct evaporator circuit, and larger sizes allow up
                // to four.
                return (UnitSize <= 1200) ? new int[] { 1 } : new int[] { 1, 2, 3, 4 };
            }
        }

        /// <summary>
        /// The four views are fixed: front for delineation, left for elevation and for manipulation
        /// space, and top for the floor plan.
        /// </summary>
        public CameraView DelineationView
        {
            get { return CameraView.FrontView; }
        }

        public CameraView ElevationView
        {
            get { return CameraView.LeftView; }
        }

        public CameraView FloorPlanView
        {
            get { return CameraView.TopView; }
        }

        public CameraView ManipulationSpaceView
        {
            get { return CameraView.LeftView; }
        }


        /// <summary>
        /// Vertical units add the air port description group to the front view. Horizontal units
        /// get that group in the floor plan view instead, as FloorPlanViewDimensionTags shows.
        /// </summary>
        public string[] DelineationViewDimensionTags
        {
            get
            {
                return (Construction == Construction.Horizontal) ? new[] { Helper.BoundingBoxGroup, Helper.WaterExhaustPortsGroup }
                                                                 : new[] { Helper.BoundingBoxGroup, Helper.WaterExhaustPortsGroup, Helper.AirPortsDescriptionGroup };
            }
        }

        public string[] ElevationViewDimensionTags
        {
            get { return new [] { Helper.AirPortsGroup, Helper.AirPortsDescriptionGroup }; }
        }

        public string[] FloorPlanViewDimensionTags
        {
            get
            {
                return (Construction == Construction.Horizontal) ? new[] { Helper.BoundingBoxGroup, Helper.WaterPortsGroup, Helper.AirPortsGroup, Helper.AirPortsDescriptionGroup }
                                                                 : new[] { Helper.BoundingBoxGroup, Helper.WaterPortsGroup, Helper.AirPortsGroup };
            }
        }
        #endregion

        /// <summary>
        /// The DIGIREG generator is static and built once, on the first call, with that call's data
        /// source. Later calls reuse it for all unit instances.
        /// </summary>
        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // Variants are added in size order, with size 800 added twice: once with the plain
            // type base and once with the evo suffix.
            if (_digiregGenerator == null)
            {
                _digiregGenerator = new G9.DIGIREG.Generator(dataSource);
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData500());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData800(false));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData800(true));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData1200());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData1800());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData3000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData4200());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData5100());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData6000());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData6900());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData7800());
            }

            // The same shared generator is added to the caller's list on every call, including
            // when another instance built it.
            generators.Add(_digiregGenerator);
        }

        public System.Tuple<string, int>[] RequiredSiphons
        {
            get
            {
                // Data must be present here. Only whether a cooler exists matters, not its kind,
                // so a direct evaporator also gives three siphons.
                if(Data.Cooler == null)
                {
                    // Units without a cooler need two siphons, and with a cooler three.
                    return new Tuple<string, int>[] { Tuple.Create("SF-P 300", 2) };
                }
                return new Tuple<string, int>[] { Tuple.Create("SF-P 300", 3) };
            }
        }

        /// <summary>
        /// The universal controller is always accepted. A DIGIREG is accepted only when its unit
        /// type equals this unit's regulator key, it was generated for this specification type, and
        /// (except for M3-Vx units) its fan voltage matches. Without an owner or a type, any
        /// DIGIREG is accepted.
        /// </summary>
        public override Boolean IsValidRegulator(ISpecificationBase specification)
        {
            // Checks run from the broadest to the most specific: controller kind, owner, the
            // controller's unit type, regulator key, specification type, control unit and fan, and
            // finally voltage.
            if (specification is G9.Universal.Specification)
                return true;

            if (!(specification is G9.DIGIREG.Specification digireg))
                return false;

            var product = Owner;
            // Without an owner or a type no key can be built, so every DIGIREG is let through
            // rather than rejected.
            if (product == null || product.Type == null)
                return true;

            // The DIGIREG's unit type comes from its owner product. An empty value rejects the
            // controller before any key is built.
            var unitType = Helper.DigiregUnitType(digireg.Owner);
            if(string.IsNullOrEmpty(unitType))
                return false;

            // The regulator key is cached. It is cleared in OnSpecificationSetStarted and
            // refreshed by UpdateTypeAndPriceListKey, so a stale value can last only until the
            // next set starts.
            if (_regulationConditionType == null)
                _regulationConditionType = CreateTypeOrPriceListKey(false, true);


            // A null cache means there is no key, so no DIGIREG can be matched.
            // CreateTypeOrPriceListKey itself returns an empty string when data is missing.
            if (_regulationConditionType == null)
                return false;

            // string.Equals compares ordinally and case-sensitively, so the key must match a row's
            // type text exactly. Example: a horizontal size 500 unit with a roof and only a water
            // cooler gives Duovent Compact DV 500 DCC xP IP55, which is the M3-Vx row.
            if (!string.Equals(_regulationConditionType, unitType))
                return false;

            // Compares with the full name of this specification's runtime type, so a controller
            // made for another unit family fails even if its type text matched.
            if (digireg.UnitSpecificationType != GetType().FullName)
                return false;

            // A controller without a control unit, or a unit without an inlet fan, cannot be
            // compared and is rejected.
            if (digireg.Data?.ControlUnit == null || Data?.InletFan == null)
                return false;

            // Units that need the M3-Vx controller accept it without comparing fan voltages.
            if (UseM3VxInsteadOfM1Vx())
                return true;

            // The comparison is exact double equality. Example: at size 1800 with the 400 V option
            // the fan's rated voltage is 400, so only a controller whose inlet fan voltage reads
            // 400 passes; after switching back the fan reads 230.
            var controlUnitVoltage = Helper.Value<Double>(digireg.Data.ControlUnit, Helper.InletFanVoltageProperty);
            var fanVoltage = Data.InletFan.RatedVoltage();

            // For size 1800 the generator data holds M1 and M3 controllers under the same type
            // key. This voltage comparison is what picks the one matching the fan, which the 400 V
            // fan option switches between 230 and 400.
            return controlUnitVoltage == fanVoltage;
        }

        /// <summary>
        /// True only for sizes up to 1200, in horizontal construction, with a roof, and without an
        /// electric heater. In that case the regulator key gets " xP IP55".
        /// </summary>
        private bool UseM3VxInsteadOfM1Vx()
        {
            // Example: size 800, horizontal, with a roof and a water heater gives true. The same
            // unit with an electric heater, built vertical, or at size 1800 gives false.
            if (UnitSize <= 1200 && Construction == Construction.Horizontal && Roof != null)
            {
                return !(Data?.Heater?.Specification is Heater.Electric.Specification);
            }
            return false;
        }

        /// <summary>
        /// Builds the type key first and the regulator key second, writes the type, and then builds
        /// the price-list key; the three calls differ only in their two flags. Without an owner
        /// nothing is written, and the cached regulator key keeps its value.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            Product product = Owner;

            if (product == null)
                return;

            var type = CreateTypeOrPriceListKey(true, false);
            _regulationConditionType = CreateTypeOrPriceListKey(false, true);
            // The regulator key is refreshed together with the type, so IsValidRegulator compares
            // against the current state.
            product.Type = type.Invariant();

            Helper.SetPriceListKey(product, CreateTypeOrPriceListKey(false, false));
        }


        /// <summary>
        /// Variant generation starts from the owner product, which the Generator clones once for
        /// each variant.
        /// </summary>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            return new Generator(Owner, dataSource);
        }

        /// <summary>
        /// Restores a specification from stored data. CreateObject builds the instance with size
        /// and evo, then FillProperties fills the backing fields and, for older files, updates the
        /// recuperation characteristic.
        /// </summary>
        public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                // UnitSize and IsEvo are read here because the constructor needs them. Serialize
                // writes both under these same names.
                return new Specification(data.GetPropertyValue<int>("UnitSize"), data.GetPropertyValue<bool>("IsEvo"));
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                var spec = item as Specification;
                // Fields are assigned directly, so loading does not go through SetValue, change
                // handling or a specification set.
                spec._construction = (Construction)data.GetPropertyValue("Construction");
                spec._flangeConfiguration = (TypeOfFlangeConfiguration) data.GetPropertyValue("FlangeConfiguration");
                spec._constructionDesign = data.GetPropertyValue<ConstructionDesign>("ConstructionDesign");
                // Stored under "HasDamper", the same key Serialize writes.
                spec._hasInletDamper = data.GetPropertyValue<bool>("HasDamper");


                // Files with reader version 68 or lower get the recuperation characteristic for
                // their size. An unknown size throws NotSupportedException.
                if (data.Reader.Version <= 68) // Ensure the correct variant data
                {
                    var unitSize = spec.UnitSize;
                    // Reaches the recuperator's inlet recuperation characteristic through Data.
                    // Data, the recuperator and its specification must already be present after
                    // base.FillProperties for this chain to succeed.
                    var characteristic = (((spec.Data.Recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).Data.AirInlet.RecuperationCharacteristic) as AlvoNor.Products.ERI.RecuperationCharacteristic);
                    if (unitSize == 500)
                    {
                        characteristic.Update("PCF-3-62-212");
                    }
                    else if (unitSize == 800)
                    {
                        characteristic.Update("PCF-I-3-95-212");
                    }
                    else if (unitSize == 1200)
                    {
                        characteristic.Update("PCF-I-3-95-340");
                    }
                    else if (unitSize == 1800)
                    {
                        characteristic.Update("PCF-I-3-110-308-BR-110-A");
                    }
                    else if (unitSize == 3000)
                    {
                        characteristic.Update("PCF-I-3-110-465-BR-110-A");
                    }
                    else if (unitSize == 4200)
                    {
                        characteristic.Update("PCF-I-3-124-622-BR-110-A");
                    }
                    else if (unitSize == 5100)
                    {
                        characteristic.Update("PCF-I-3-124-757-BR-132-A");
                    }
                    else if (unitSize == 6000)
                    {
                        characteristic.Update("PCF-I-3-124-892-BR-154-A");
                    }
                    else if (unitSize == 6900)
                    {
                        characteristic.Update("PCF-I-3-124-1027-BR-176-A");
                    }
                    else if (unitSize == 7800)
                    {
                        characteristic.Update("PCF-I-3-124-1162-BR-198-A");
                    }
                    else
                    {
                        // Any size not listed above stops the loading of such an older file.
                        throw new NotSupportedException($"Unknown unit size:{unitSize}.");
                    }
                }
            }
        }

        #region Generator

        /// <summary>
        /// Produces the unit's variants. FillAllOptions lists the option combinations, and
        /// CreateVariant turns each combination into a cloned product.
        /// </summary>
        public class Generator : VariantGeneratorBase
        {
            public Generator(Product original, IDataSource dataSource) : base(original, dataSource)
            {
            }

            public override UnitType UnitType => UnitType.Recuperation;

            /// <summary>
            /// Horizontal variants cover every construction design with every cooler and heater.
            /// Vertical variants use floor design only, matching ValidConstructionDesigns. The last
            /// argument is false for every option built here.
            /// </summary>
            protected override void FillAllOptions(HashSet<Options> possibleVariants)
            {
                foreach (var constructionDesign in Options.AllConstructionDesignes)
                foreach (var cooler in Options.AllCollers)
                foreach (var heater in Options.AllHeaters)
                    possibleVariants.Add(new Options(Construction.Horizontal, constructionDesign, heater, cooler, false));

                foreach (var cooler in Options.AllCollers)
                foreach (var heater in Options.AllHeaters)
                    possibleVariants.Add(new Options(Construction.Vertical, ConstructionDesign.FloorDesign, heater, cooler, false));

                // Horizontal floor design with an electric heater and no cooler is not generated
                // as a variant.
                possibleVariants.Remove(new Options(Construction.Horizontal, ConstructionDesign.FloorDesign, Options.HeaterType.ElectricHeater, Options.CoolerType.NoCooler, false));
            }

            /// <summary>
            /// Each variant gets a copy of the original product without its specification and a
            /// specification cloned in the generator's cloning context. The heater and cooler
            /// queries use the conditions of the original specification.
            /// </summary>
            protected override Product CreateVariant(Options options)
            {
                var product = Original.CloneWithoutSpecification();
                var orgSpec = Original.Specification as Specification;
                var specification = Original.Specification.CloneWithContext(CloningContext) as Specification;

                // All edits run inside one suppression scope, and the specification is attached to
                // the product only after that scope has ended.
                using (specification.SuppressSpecificationSet(true))
                {
                    specification.Construction = options.Construction;
                    specification.ConstructionDesign = options.ConstructionDesign;
                    ((specification.Data.Recuperator.Specification as AlvoNor.Products.G3.DuoventCompact2018.Recuperator.Specification)).HasBypass = true;

                    if (options.Heater == Options.HeaterType.NoHeater)
                    {
                        specification.Data.Heater = null;
                    }
                    else if (options.Heater == Options.HeaterType.WaterHeater)
                    {
                        var condition = orgSpec.WaterHeaterCondition;
                        // First throws when the data source has no matching water heater for this
                        // size and construction. The same applies to the cooler queries below.
                        specification.Data.Heater = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }

                    if (options.Cooler == Options.CoolerType.DirectEvaporator)
                    {
                        var condition = orgSpec.DirectEvaporatorCondition;
                        specification.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler == Options.CoolerType.WaterCooler)
                    {
                        var condition = orgSpec.WaterCoolerCondition;
                        specification.Data.Cooler = DataSource.Query<Product>().First(p => condition.IsSatisfied(p)).CloneWithContext(CloningContext);
                    }
                    else if (options.Cooler == Options.CoolerType.NoCooler)
                    {
                        specification.Data.Cooler = null;
                    }
                }

                // The specification is attached last, after all component choices are in place.
                product.Specification = specification;

                return product;
            }
        }

        #endregion

        /// <summary>
        /// Only a DIGIREG regulator allows a bypass actuator. Below 1800 it is CM24-SR, from 1800
        /// below 6900 it is LM24A-SR, and from 6900 up it is NM24A-SR.
        /// </summary>
        public override Boolean IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            // Without a regulator no actuator is valid.
            if (Regulator.IsNull())
                return false;

            if (Regulator.Specification is G9.DIGIREG.Specification)
            {
                // Example: size 1200 needs CM24-SR, 3000 needs LM24A-SR and 7800 needs NM24A-SR.
                // The guarded cases are tested in order, so the first matching range wins.
                switch (UnitSize)
                {
                    case Int32 n when n < 1800:
                        return specification.Owner.Type.CurrentOrDefault() == "CM24-SR";
                    case Int32 n when n < 6900:
                        return specification.Owner.Type.CurrentOrDefault() == "LM24A-SR";
                    default:
                        return specification.Owner.Type.CurrentOrDefault() == "NM24A-SR";
                }
            }

            return false;
        }

        /// <summary>
        /// Names written here must match those read in Activator.CreateObject and FillProperties.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType<Construction>(_construction, "Construction");
            data.AddValueType<TypeOfFlangeConfiguration>(_flangeConfiguration, "FlangeConfiguration");
            data.AddValueType<ConstructionDesign>(_constructionDesign, "ConstructionDesign");
            data.AddValueType<Boolean>(_hasInletDamper, "HasDamper");

            // Unit size and evo are written because the Activator needs them to construct the
            // instance before FillProperties.
            data.AddValueType<int>(UnitSize, "UnitSize");
            data.AddValueType<bool>(_isEvo, "IsEvo");
            
        }

        /// <summary>
        /// A roof is valid only for floor design and when it has the same construction and size as
        /// the unit.
        /// </summary>
        public override Boolean IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            if(this.ConstructionDesign == ConstructionDesign.CeilingDesign)
                return false;

            // A roof specification of another family casts to null and is rejected. Example: a
            // horizontal size 800 unit accepts only a roof built horizontal with unit size 800.
            var roof = specification as Roof.Specification;
            return roof != null && roof.Construction == Construction && roof.UnitSize == UnitSize;
        }

        /// <summary>
        /// Works on the editable component list of Data. The swap runs under suppression, so it
        /// starts no set of its own, and the next type key build picks up the new order.
        /// </summary>
        public void SwapHeaterAndCooler()
        {
            var components = Data.EnsureEditableComponents(true, false);

            // Both searches run from the end, so the last heater and the last cooler are swapped.
            // Nothing changes unless both exist.
            var heatIdx = components.IndexOf(p => p.Specification is Heater.Water.Specification || p.Specification is Heater.Electric.Specification, inverseSearch:true);
            var coolIdx = components.IndexOf(p => p.Specification is Cooler.Water.Specification || p.Specification is DirectEvaporator.Specification, inverseSearch: true);
            if (heatIdx >= 0 && coolIdx >= 0)
            {
                using (SuppressSpecificationSet(true))
                {
                    components.Swap(heatIdx, coolIdx);
                }
            }
        }

        /// <summary>
        /// Creates typekey for flange configuration pictures used in Floor/Ceiling view in settings
        /// </summary>
        /// <param name="construction"></param>
        /// <param name="flangeConfiguration"></param>
        /// <returns></returns>
        public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
        {
            // The full enum name is kept here, unlike in the type key, so B2 on a horizontal unit
            // gives Flange_B2H.PNG and on a vertical unit Flange_B2V.PNG.
            if (construction == Construction.Horizontal)
                return $"Flange_{flangeConfiguration}H.PNG";
            else
                return $"Flange_{flangeConfiguration}V.PNG";
        }

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        /// <summary>
        /// Every connection update rebuilds the type and price-list keys.
        /// </summary>
        protected override void UpdateComponentConnections()
        {
            // The base update runs first so that the new keys are built from the updated
            // connections.
            base.UpdateComponentConnections();

            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// Changes to these properties, including regulator sensor settings and fan voltage,
        /// require a full specification set. That set recomputes the type key and the weight.
        /// </summary>
        protected override Boolean IsSetRequired(EventArgs args, String propertyName)
        {
            // Calculated Weight
            return propertyName == nameof(Construction) || propertyName == nameof(ConstructionDesign) || propertyName == nameof(FlangeConfiguration) || propertyName == "OpenBypass" ||
                   propertyName == Helper.UnitDesignProperty.Property.Name || propertyName == Helper.FilterAccessProperty.Property.Name || propertyName == Helper.IsDismountableProperty.Property.Name ||
                   propertyName == $"{Specification.RegulatorProperty.Name}.{Helper.AirQualitySensorProperty.Property.Name}" || 
                   propertyName == $"{Specification.RegulatorProperty.Name}.{Helper.AirHumiditySensorProperty.Property.Name}" || 
                   propertyName == $"{Specification.RegulatorProperty.Name}.{Helper.HygieneMinimumProperty.Property.Name}" ||
                   propertyName == Helper.ExteriorDesignProperty.Property.Name || propertyName == Use400VFanFor1800UnitProperty.Name ||
                   base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// The corrections run inside a SuppressSpecificationSet(false) scope that ends before
        /// base.SetToOwner. The base then pushes the corrected components, construction design,
        /// flange, filter access and roof in one pass.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            using (SuppressSpecificationSet(false))
            {
                // Update bypass actuator
                Helper.EnsureBypassActuator(this);

                var data = Data;

                if (!data.IsNull())
                {
                    // Update cooler
                    if (data.Cooler != null)
                    {
                        // The cooler is kept when it already suits this size and construction.
                        // Otherwise a catalog product with the same type prefix that passes the
                        // cooler condition replaces it.
                        var condition = CoolerCondition;
                        if (!condition.IsSatisfied (data.Cooler))
                        {
                            var type = data.Cooler.Type.CurrentOrDefault();
                            if (type != null && type.Length > 0)
                            {
                                // Drops the last character, the H or V construction suffix. The
                                // lookup then finds the same component built for the current
                                // construction. For example, a type ending in " 800 V" is searched
                                // by its prefix without "V".
                                type = type.Substring(0, type.Length - 1);
                            }

                            var cooler = Helper.DataSource.Query<Product>().AsEnumerable().FirstOrDefault(p =>
                            {
                                var pType = p.Type.CurrentOrDefault();

                                // Products whose type does not start with the trimmed prefix are
                                // skipped before the condition is evaluated.
                                if (pType == null || !pType.StartsWith(type))
                                    return false;

                                return condition.IsSatisfied(p);
                            });
                            

                            // The replacement is cloned with a new CloningContext, so the catalog
                            // product itself is never placed in the unit.
                            data.Cooler = cooler.CloneWithContext(new CloningContext(false));
                        }
                    }

                    // Update heater
                    if (data.Heater != null)
                    {
                        // Same replacement rule as for the cooler, using the heater condition:
                        // keep a matching heater, otherwise search by the trimmed type prefix.
                        var condition = HeaterCondition;
                        if (!condition.IsSatisfied(data.Heater))
                        {
                            var type = data.Heater.Type.CurrentOrDefault();
                            if (type != null && type.Length > 0)
                            {
                                type = type.Substring(0, type.Length - 1);
                            }

                            var heater = Helper.DataSource.Query<Product>().AsEnumerable().FirstOrDefault(p =>
                            {
                                var pType = p.Type.CurrentOrDefault();

                                if (pType == null || !pType.StartsWith(type))
                                    return false;

                                return condition.IsSatisfied(p);
                            });

                            // The clone is made before the port description is set, so only the
                            // unit's own copy carries the description.
                            heater = heater.CloneWithContext(new CloningContext(false));
                            // Size 7800 water heaters get a port description that depends on
                            // construction: 1 1/4" for vertical and 1 1/2" for horizontal.
                            if (UnitSize == 7800)
                            {
                                if (this.Construction == AlvoNor.Products.Construction.Vertical)
                                {
                                    Helper.SetWaterPortDescription(heater, "1 1/4\"");
                                }
                                else
                                {
                                    Helper.SetWaterPortDescription(heater, "1 1/2\"");
                                }
                            }

                            data.Heater = heater;
                        }
                        else if (data.Heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                        {
                            // An electric heater that already satisfies the condition is renamed
                            // to the current construction. For example, size 800 horizontal
                            // becomes "IBE-DV-800 H".
                            if (this.Construction == AlvoNor.Products.Construction.Horizontal)
                            {
                                data.Heater.Type = $"IBE-DV-{this.UnitSize} H".Invariant();
                            }
                            else
                            {
                                data.Heater.Type = $"IBE-DV-{this.UnitSize} V".Invariant();
                            }
                        }
                    }
                }

                // Update construction design
                if ((ConstructionDesign == ConstructionDesign.CeilingDesign) && (Construction == Construction.Vertical))
                {
                    // Vertical units cannot keep ceiling design. Forcing floor design here keeps
                    // UpdateWeight on a combination that the weight table holds rows for.
                    ConstructionDesign = ConstructionDesign.FloorDesign;
                }

                // Update Flange config
                var configs = ValidFlangeConfigurations;
                // When the current flange is not allowed (for example after adding a roof to a
                // vertical unit), the first allowed flange is chosen.
                if (!configs.Contains(FlangeConfiguration))
                    FlangeConfiguration = configs.First();

                // Update filter access
                var filterAccess = Helper.Value<FilterAccess[]>(Owner, Helper.AvailableFilterAccessProperty); 
                // With a roof, filter access is reduced to a one-element array and set to doors
                // with hinges. Without a roof, both access types are offered again.
                if (Roof != null)
                {
                    if (filterAccess == null || filterAccess.Length > 1)
                        filterAccess = new FilterAccess[1];
                    SetValue(Helper.FilterAccessProperty, FilterAccess.DoorsWithHinges); // Default value for roof
                }
                else
                {
                    // A one-element array, as left by a roofed state, is widened back to both
                    // access types. Longer arrays are kept as they are.
                    if (filterAccess == null || filterAccess.Length == 1)
                        filterAccess = new[] {FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel};
                }
                SetValue(Helper.AvailableFilterAccessProperty, filterAccess);

                // Fixed filter texts for sizes 1800, 6900 and 7800 are written before the base
                // pass.
                EnsureFilterContent();

                // Auto select roof
                if (Roof == null && Helper.Value<bool>(this, Helper.ExteriorDesignProperty))
                {
                    // FirstOrDefault avoids an exception when the catalog has no valid roof.
                    // IsValidRoof limits candidates to floor design and to the unit's construction
                    // and size.
                    this.Roof = Helper.DataSource.Query<Product>().FirstOrDefault(p => this.IsValidRoof(p.Specification as LorsaRa.Products.HVAC.Components.Roof.Specification)).CloneOrDefault();
                }
            }

            // This result is what the method returns; the extra base passes after filter changes
            // do not alter it.
            var result = base.SetToOwner(updateAppearances);

            // Swap heater and cooler when their order does not give a valid configuration
            var unitType = Owner?.Type?.Current;
            // This check runs after base.SetToOwner so it reads the type key built in that pass.
            // Each entry ends with a space or sits at the end of the key, so "DX " does not match
            // inside "DXr".
            if (!string.IsNullOrEmpty(unitType) && Data.Heater != null && Data.Cooler != null)
            {
                var isValidConfiguration = true;
                // Example: a vertical size 1800 unit whose key holds DI DX followed by a space
                // matches nothing in the big set, which has DX DI instead, so heater and cooler
                // are swapped.
                if (Construction == Construction.Vertical)
                {
                    // Small vertical units (up to 1200) allow the heater before DX. Bigger
                    // vertical units require DX before the heater, and both sizes put the heater
                    // before DCC.
                    if (UnitSize <= 1200)
                        isValidConfiguration = _validVerticalConfigurationSmall.Any(conf => unitType.Contains(conf));
                    else
                        isValidConfiguration = _validVerticalConfigurationBig.Any(conf => unitType.Contains(conf));
                }
                else if (Construction == Construction.Horizontal)
                {
                    // Horizontal units accept the same heater-before-DX orders as small vertical
                    // ones, for example DI DX followed by a space.
                    isValidConfiguration = _validHorizontalConfigurations.Any(conf => unitType.Contains(conf));
                }

                // Swapping changes only the component order. The type key reflects the new order
                // on the next set.
                if (!isValidConfiguration)
                    SwapHeaterAndCooler();
            }

            // Sizes 500 and 800 swap filter size text according to the flange position. If any
            // filter was replaced, the base set runs a second time so the new filters are applied.
            if (UnitSize == 500)
            {
                // Size 500 passes the same text as both small and big size, so no text is
                // rewritten. A filter is still cloned and reported as changed when its content is
                // not a single entry holding that text.
                bool filterChanged;
                using (SuppressSpecificationSet(false))
                {
                    filterChanged = EnsureFilterContentValues("x210x", "x210x");
                }

                // The extra base pass runs outside the suppression scope, and its result is not
                // used.
                if (filterChanged)
                    base.SetToOwner(true);
            }
            else if (UnitSize == 800)
            {
                // For size 800 a bigger-filter flange rewrites x295x to x365x in the filter text,
                // and any other flange rewrites x365x back to x295x.
                bool filterChanged = false;
                using (SuppressSpecificationSet(false))
                {
                    // The evo variant of size 800 keeps its filter content unchanged.
                    if (!IsEvo)
                        filterChanged = EnsureFilterContentValues("x295x", "x365x");
                }

                if (filterChanged)
                    base.SetToOwner(true);
            }

            // Weight is computed last, after the roof, heater, cooler and regulator have been
            // settled.
            UpdateWeight();

            return result;
        }

        /// <summary>
        /// Runs the base handling first, then side effects for air mixing, circulation, unit design
        /// and exterior design. A change to mixing or circulation also sets the recuperator again.
        /// </summary>
        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            bool recurentSet = false;

            // Air mixing and circulation exclude each other. Changing either one also re-sets the
            // recuperator.
            if (property == Helper.HasAirMixingProperty)
            {
                recurentSet = true;

                // Only turning one option on clears the other; turning one off leaves the other as
                // it is.
                if (Helper.HasAirMixing(this))
                    Helper.SetHasCirculation(this, false);
            }
            else if (property == Helper.HasCirculationProperty)
            {
                recurentSet = true;

                if (Helper.HasCirculation(this))
                    Helper.SetHasAirMixing(this, false);
            }
            else if(property == Helper.UnitDesignProperty)
            {
                // IsDismountable wird bei Unit Design = Fan mounted auf false gesetzt
                if (Helper.Value<UnitDesign>(this, Helper.UnitDesignProperty) != UnitDesign.RegularDesign)
                    SetValue(Helper.IsDismountableProperty, false);
            }
            // Auto select roof
            else if (property == Helper.ExteriorDesignProperty)
            {
                if(Helper.Value<bool>(this, Helper.ExteriorDesignProperty))
                {
                    // Floor design is set before the roof search because IsValidRoof rejects every
                    // roof under ceiling design.
                    this.ConstructionDesign = ConstructionDesign.FloorDesign;
                    // Here First is used, so turning exterior design on throws
                    // InvalidOperationException when no valid roof exists. The automatic selection
                    // in SetToOwner uses FirstOrDefault instead.
                    this.Roof = Helper.DataSource.Query<Product>().First(p => this.IsValidRoof(p.Specification as LorsaRa.Products.HVAC.Components.Roof.Specification)).CloneOrDefault();
                }
                else
                {
                    this.Roof = null;
                }
            }

            if (recurentSet)
            {
                if (Data != null)
                {
                    // The recuperator is set only when Data, the recuperator and its specification
                    // all exist; otherwise the change is not passed on.
                    if (Data.Recuperator != null && Data.Recuperator.Specification != null)
                    {
                        (Data.Recuperator.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).Set(Data.Recuperator, true);
                    }
                }
            }
        }

        /// <summary>
        /// Handles changes reported by name: the damper flags, a switch to ceiling design, and roof
        /// or regulator changes.
        /// </summary>
        protected override void DoOnPropertyChanged(String propertyName, Object newValue = null, Object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if(propertyName == nameof(HasInletDamper) || propertyName == nameof(HasOutletDamper))
            {             
                if(Data != null)
                {
                    // Dampers follow the stored damper flag: they are added when it is set and
                    // removed otherwise.
                    if(HasInletDamper)
                    {
                        Data.AddDampers();
                    }
                    else
                    {
                        Data.RemoveDampers();
                    }
                }
            }
            // Ceiling mounting excludes exterior design and roof, so both are cleared.
            if (propertyName == nameof(ConstructionDesign) && ConstructionDesign == ConstructionDesign.CeilingDesign)
            {
                // Ceiling mounting is possible only for horizontal units
                SetValue(Helper.ExteriorDesignProperty, false);
                this.Roof = null;
            }
            // Placements are updated whenever the roof or the regulator changes, so a newly chosen
            // DIGIREG also gets the placements that fit the current roof.
            if (propertyName == nameof(Roof) || propertyName == nameof(Regulator) )
            {
                var digiregSpec = Regulator?.Specification as G9.DIGIREG.Specification;
                if (digiregSpec != null)
                {
                    // Without a roof the DIGIREG can be placed at A, C or D. With a roof only A is
                    // allowed and it is set to A.
                    if (this.Roof == null)
                    {
                        digiregSpec.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };
                    }
                    else
                    {
                        digiregSpec.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A };
                        digiregSpec.SetValue(Helper.RegulatorPlacementProperty, RegulatorPlacement.A);
                    }
                }
            }            
        }

        /// <summary>
        /// Clearing the cached regulator key here makes the next regulator check rebuild it from
        /// the new state.
        /// </summary>
        protected override void OnSpecificationSetStarted(Object target)
        {
            // The cache is cleared before the base starts the set, so any regulator check during
            // the set builds the key from the new state.
            _regulationConditionType = null;

            base.OnSpecificationSetStarted(target);
        }

        /// <summary>
        /// Builds one of three keys. type=true gives the product type, with water heater suffixes
        /// in their type form. type=false gives the price-list key. usedForRegulatorSelection=true
        /// gives the short key that must equal a type string in the DIGIREG generator data. When
        /// Data or Owner is null the result is an empty string.
        /// </summary>
        private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
        {
            // All three keys share one start: name, size, evo, then heater and cooler. The
            // regulator key stops after the components. The others go on with mixing, circulation,
            // damper, filters, regulation, flange, construction letter, unit design and exterior
            // design.
            var data = Data;
            var product = Owner;

            if(data.IsNull() || product.IsNull())
                return string.Empty;




            var builder = new StringBuilder();
            builder.Append("Duovent Compact DV");
            // Example start: Duovent Compact DV 1200.
            builder.Append(" " + UnitSize.ToString());
            // "evo" is appended without a space, for example "Duovent Compact DV 800evo". This
            // must stay identical to the typeBase built in CreateDigiregGeneratorData800(true), or
            // no controller matches.
            if (_isEvo)
                builder.Append("evo");

            // The regulator key always lists the heater before the cooler and never uses "DXr", so
            // either component order maps to one controller entry. For example, "Duovent Compact
            // DV 500 DI DX".
            var coblingFirst = Helper.IsCoolerBeforeHeater(data);
            // Only the type and price-list keys follow a cooler-first order. Example: a reversible
            // direct evaporator placed before an electric heater gives DXr DI.
            if (coblingFirst && !usedForRegulatorSelection)
            {
                // Cooler First
                var cooler = data.Cooler;

                if (cooler != null)
                {
                    // Inside this branch usedForRegulatorSelection is always false, so a
                    // reversible evaporator always yields DXr here.
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification des)
                    {
                        if (!usedForRegulatorSelection && des.IsReversible)
                            builder.Append(" DXr");
                        else
                            builder.Append(" DX");
                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        builder.Append(" DCC");
                    }
                }

                var heater = data.Heater;

                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        builder.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        // This helper is the only step that receives the type flag, so the type
                        // key and the price-list key differ only in the water heater suffix.
                        Helper.AddWaterHeaterTypeSufix(builder, heater, type, false);
                    }
                    else if (heater.Specification != null)
                    {
                        // A heater product whose specification is null adds nothing, while any
                        // other unknown heater kind throws.
                        throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }
                
            }
            else
            {
                // Heater First
                var heater = data.Heater;

                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        builder.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        Helper.AddWaterHeaterTypeSufix(builder, heater, type, false);
                    }
                    else if (heater.Specification != null)
                    {
                        throw new NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }

                var cooler = data.Cooler;

                if (cooler != null)
                {
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification des)
                    {
                        // In the regulator key a reversible evaporator still appears as DX, so it
                        // matches the same DIGIREG rows as a plain one.
                        if (!usedForRegulatorSelection && des.IsReversible)
                            builder.Append(" DXr");
                        else
                            builder.Append(" DX");
                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        builder.Append(" DCC");
                    }
                }
            }

            // The regulator key stops here, so mixing, circulation, damper, filters, regulation
            // options, flange and exterior design do not affect controller matching. The only
            // extra part it can get is " xP IP55", which selects the M3-Vx data rows.
            if (usedForRegulatorSelection)
            {
                if (UseM3VxInsteadOfM1Vx())
                {
                    // Example: size 800, horizontal, with a roof and only a direct evaporator,
                    // yields Duovent Compact DV 800 DX xP IP55, which matches an M3-Vx row.
                    builder.Append(" xP IP55");
                }

                return builder.ToString();
            }

            //Append Air-Inlet-Mixer
            if(Helper.HasAirMixing(this))
            {
                // Mixing, circulation and damper markers follow the components in this fixed
                // order, for example DI MX KL.
                builder.Append(" MX");
            }

            //Append Circulation
            if (Helper.HasCirculation(this))
            {
                builder.Append(" C");
            }

            if(HasInletDamper)
            {
                builder.Append(" KL");
            }

            // The filter part is written only when both the main inlet and exhaust filters exist.
            // Examples: " G4/M5" without a prefilter, or " G4+M7/M5" with one.
            if (!data.InletFilter.IsNull() && !data.ExhaustFilter.IsNull())
            {
                // Both filter specifications are cast to this family's filter type so that their
                // classes can be read.
                var inletSpec = data.InletFilter.Specification as AlvoNor.Products.G3.DuoventCompact2018.Filter.Specification;
                var exhaustSpec = data.ExhaustFilter.Specification as AlvoNor.Products.G3.DuoventCompact2018.Filter.Specification;

                if(data.InletPreFilter.IsNull())
                {
                    builder.Append($" {inletSpec.FiltrationClass}/{exhaustSpec.FiltrationClass}");
                }
                else
                {
                    var preSpec = data.InletPreFilter.Specification as AlvoNor.Products.G3.DuoventCompact2018.Filter.Specification;
                    builder.Append($" {preSpec.FiltrationClass}+{inletSpec.FiltrationClass}/{exhaustSpec.FiltrationClass}");
                }

            }

            //Append S16 regulation + Humidity + Hygiene (only with regulation configurations)
            var regulatorString = Helper.GetRegulationString(this.Regulator);
            // A null regulation string adds nothing.
            if (regulatorString != null)
                builder.Append(regulatorString);

            // This space separates the earlier parts from the flange code, so every type key has a
            // space right after its component part. The order check in SetToOwner relies on that
            // space.
            builder.Append(" ");

            // Enum values after P are the doubled-connection variants such as A2 or B2. The key
            // keeps only their first letter and appends "2" after the construction letter. For
            // example, B2 on a horizontal floor unit gives "BP2" and B on the same unit gives
            // "BP". This only works while every base flange name is a single letter.
            var double_connections = FlangeConfiguration > TypeOfFlangeConfiguration.P;
            if (double_connections)
            {
                // Substring takes the first character of the name, for example B from B2.
                builder.Append(FlangeConfiguration.ToString().Substring(0, 1)); //Substitute _2 position by 2 on the end
            }
            else
            {
                builder.Append(FlangeConfiguration.ToString());
            }

            // For horizontal units the letter is "H" for ceiling design and "P" for floor design.
            // Vertical units always get "V", because ceiling design is never valid for them.
            if (Construction == Construction.Horizontal)
            {
                // Example: flange B2 on a horizontal ceiling unit gives BH2, and on a vertical
                // unit BV2.
                if (this.ConstructionDesign == ConstructionDesign.CeilingDesign)
                    builder.Append("H");
                else
                    builder.Append("P");
            }
            else
            {
                builder.Append("V");
            }

            if (double_connections)
            {
                builder.Append("2");
            }

            // The unit design code follows the flange part, and IP55 comes last when exterior
            // design is on.
            Helper.AddUnitDesignCode(this, builder);

            if (Helper.Value<bool>(this, Helper.ExteriorDesignProperty))
            {
                builder.Append(" IP55");
            }

            // Example: size 500, electric heater, G4/M5 filters, no regulation string, flange A,
            // horizontal floor gives Duovent Compact DV 500 DI G4/M5 AP, followed by the unit
            // design code.
            return builder.ToString();
        }

        /// <summary>
        /// Changes values (in string example: 210x210 => 295x295) in filters and prefilters.
        /// </summary>
        /// <param name="smallFilterText">String to search and replace in bigger filters.</param>
        /// <param name="bigFilterText">String that replaces the smaller filter size text in smaller filters.</param>
        /// <returns></returns>
        private bool EnsureFilterContentValues(string smallFilterText, string bigFilterText)
        {
            // Adjusts the inlet filter, the prefilter and the exhaust filter according to the
            // flange position. Returns whether any of them was replaced with a resized clone.
            var data = Data;

            if (data == null)
                return false;

            // Passed by reference to every helper call and only ever set to true, so one replaced
            // filter is enough to report a change.
            var filterChanged = false;

            if (Construction == Construction.Vertical 
                || ConstructionDesign == ConstructionDesign.FloorDesign
                )
            {

                // Flange positions in this list get the bigger inlet filter, and all other
                // positions get the smaller one.
                if (_biggerFilterFlangePositions.Contains(this.FlangeConfiguration))
                {
                    //Unit has bigger filters -> check prefilter and filter and change size if needed
                    data.InletFilter = ChangeFilterToBiggerSize(data.InletFilter, ref filterChanged, smallFilterText, bigFilterText);
                    // A missing prefilter stays null and does not count as a change.
                    data.InletPreFilter = ChangeFilterToBiggerSize(data.InletPreFilter, ref filterChanged, smallFilterText, bigFilterText);
                }
                else
                {
                    //Unit has smaller filters -> check prefilter and filter and change size if needed
                    data.InletFilter = ChangeFilterToSmallerSize(data.InletFilter, ref filterChanged, smallFilterText, bigFilterText);
                    data.InletPreFilter = ChangeFilterToSmallerSize(data.InletPreFilter, ref filterChanged, smallFilterText, bigFilterText);
                }
            }
            else
            {
                if (_biggerFilterFlangePositions.Contains(this.FlangeConfiguration))
                {
                    //Unit has bigger filters -> check prefilter and filter and change size if needed
                    data.InletFilter = ChangeFilterToBiggerSize(data.InletFilter, ref filterChanged, smallFilterText, bigFilterText);
                    data.InletPreFilter = ChangeFilterToBiggerSize(data.InletPreFilter, ref filterChanged, smallFilterText, bigFilterText);
                }
                else
                {
                    //Unit has smaller filters -> check prefilter and filter and change size if needed
                    data.InletFilter = ChangeFilterToSmallerSize(data.InletFilter, ref filterChanged, smallFilterText, bigFilterText);
                    data.InletPreFilter = ChangeFilterToSmallerSize(data.InletPreFilter, ref filterChanged, smallFilterText, bigFilterText);
                }
            }

            // The exhaust side uses its own list of flange positions for the bigger filter.
            if (_biggerFilterFlangePositions2.Contains(this.FlangeConfiguration))
            {
                data.ExhaustFilter = ChangeFilterToBiggerSize(data.ExhaustFilter, ref filterChanged, smallFilterText, bigFilterText);
            }
            else
            {
                data.ExhaustFilter = ChangeFilterToSmallerSize(data.ExhaustFilter, ref filterChanged, smallFilterText, bigFilterText);
            }

            return filterChanged;
        }

        /// <summary>
        /// Returns the same instance when its single content entry already holds the small text.
        /// Otherwise it clones, replaces the big text with the small text, and sets filterChanged.
        /// A null filter stays null and is not counted as a change.
        /// </summary>
        private static Product ChangeFilterToSmallerSize(Product filter, ref bool filterChanged, string smallSizeText, string bigSizeText)
        {
            if (filter == null)
                return null;

            var content = Helper.Value<List<string>>(filter, Helper.FilterContentProperty);
            // The filter is kept only when its content has exactly one entry and that entry
            // already holds the wanted text. Empty or multi-entry content leads to a clone.
            if (content != null && content.Count == 1 && content[0].Contains(smallSizeText))
            {
                return filter;
            }

            // The clone keeps other users of the original filter product unaffected by the content
            // change.
            filter = filter.Clone();

            content = Helper.Value<List<string>>(filter, Helper.FilterContentProperty);
            if (content != null && content.Count == 1)
            {
                // Example with size 800 texts: an entry holding x365x becomes x295x. With more
                // than one entry no text changes, yet the clone is still returned and counted as a
                // change.
                content[0] = content[0].Replace(bigSizeText, smallSizeText);
            }
            filterChanged = true;

            return filter;
        }

        /// <summary>
        /// Mirror of ChangeFilterToSmallerSize. A filter already containing the big text is
        /// returned unchanged.
        /// </summary>
        private static Product ChangeFilterToBiggerSize(Product filter, ref bool filterChanged, string smallSizeText, string bigSizeText)
        {
            if(filter == null)
                return null;

            var content = Helper.Value<List<string>>(filter, Helper.FilterContentProperty);
            if (content != null && content.Count == 1 && content[0].Contains(bigSizeText))
            {
                return filter;
            }

            filter = filter.Clone();
            content = Helper.Value<List<string>>(filter, Helper.FilterContentProperty);
            if (content != null && content.Count == 1)
            {
                // Example with size 800 texts: an entry holding x295x becomes x365x.
                content[0] = content[0].Replace(smallSizeText, bigSizeText);
            }
            filterChanged = true;

            return filter;
        }

        /// <summary>
        /// The small vertical set and the horizontal set accept a heater before DX, while the big
        /// vertical set requires DX before the heater. All three accept DXr before a heater and a
        /// heater before DCC.
        /// </summary>
        private static void InitValidConfigurations()
        {
            _validVerticalConfigurationSmall = new HashSet<string>();
            _validVerticalConfigurationSmall.Add("DCA DX ");
            _validVerticalConfigurationSmall.Add("DCB DX ");
            _validVerticalConfigurationSmall.Add("DI DX ");
            _validVerticalConfigurationSmall.Add("DXr DCA ");
            _validVerticalConfigurationSmall.Add("DXr DCB ");
            _validVerticalConfigurationSmall.Add("DXr DI ");
            _validVerticalConfigurationSmall.Add("DCA DCC ");
            _validVerticalConfigurationSmall.Add("DCB DCC ");
            _validVerticalConfigurationSmall.Add("DI DCC");

            _validVerticalConfigurationBig = new HashSet<string>();
            _validVerticalConfigurationBig.Add("DX DCA ");
            _validVerticalConfigurationBig.Add("DX DCB ");
            _validVerticalConfigurationBig.Add("DX DI ");
            _validVerticalConfigurationBig.Add("DXr DCA ");
            _validVerticalConfigurationBig.Add("DXr DCB ");
            _validVerticalConfigurationBig.Add("DXr DI ");
            _validVerticalConfigurationBig.Add("DCA DCC ");
            _validVerticalConfigurationBig.Add("DCB DCC ");
            _validVerticalConfigurationBig.Add("DI DCC");

            _validHorizontalConfigurations = new HashSet<string>();
            _validHorizontalConfigurations.Add("DCA DX ");
            _validHorizontalConfigurations.Add("DCA DCC ");
            _validHorizontalConfigurations.Add("DCB DX ");
            _validHorizontalConfigurations.Add("DCB DCC ");
            _validHorizontalConfigurations.Add("DI DX ");
            _validHorizontalConfigurations.Add("DI DCC ");
            _validHorizontalConfigurations.Add("DXr DCA ");
            _validHorizontalConfigurations.Add("DXr DCB ");
            _validHorizontalConfigurations.Add("DXr DI ");
        }

        #region Digireg generator data

        /// <summary>
        /// Each row's first argument is the unit type the controller is for. It must match the key
        /// from CreateTypeOrPriceListKey(false, true) exactly. Only size 500 restricts placements
        /// (A, C, D).
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData500()
        {
            // Only size 500 passes a placements array; all other sizes pass null as the last
            // argument.
            var placements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };

            // Rows come in pairs with and without xP IP55: the plain key with an M1 controller and
            // the xP IP55 key with M3-Vx. DI rows have no xP IP55 twin, because
            // UseM3VxInsteadOfM1Vx is false whenever an electric heater is fitted.
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DI", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DI DCC", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DI DX", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DC DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 500 DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", "ESU C40-V0.6 B", Helper.RevolutionControl.VAV, placements);
        }

        /// <summary>
        /// The evo flag only changes the type prefix. The rows are otherwise the same for both
        /// variants.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData800(bool evo)
        {
            // Called twice by CreateGenerators, once for each evo value, so the same row list
            // appears under both type bases.
            var typeBase = "Duovent Compact DV 800";
            if (evo)
                typeBase += "evo";

            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase, "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DI", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DI DCC", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DI DX", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>(typeBase + " DC DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
        }

        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData1200()
        {
            // Same pairing as sizes 500 and 800, without a placements restriction.
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DI", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DI DCC", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DI DX", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DCC xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "TF24", "CM24", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1200 DC DX xP IP55", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "TF24", "CM24", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
        }

        /// <summary>
        /// Each type key appears twice here, with M3 and M1 controllers. IsValidRegulator tells
        /// them apart by comparing the controller's fan voltage with the fan's rated voltage.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData1800()
        {
            // Here M3 and M1 rows share a type key. Each DI key appears three times, with M3-E8-2,
            // M1-E8-2 and M3-E15. No xP IP55 rows exist from this size up, because
            // UseM3VxInsteadOfM1Vx is false above size 1200.
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DX", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DCC", "M3-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DX", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DX", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DCC", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DI DCC", "M1-E8-2", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DCC", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.6 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 1800 DC DX", "M1-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.6 B", Helper.RevolutionControl.VAV, null);
        }

        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData3000()
        {
            // From size 3000 up each key has exactly one row, and all rows use M3 controllers.
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DI", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DI DCC", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DI DX", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.0 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 3000 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V1.6 B", Helper.RevolutionControl.VAV, null);
        }

        /// <summary>
        /// The heater controller rows here use M3-E15 like size 3000. Sizes 5100 and 6000 switch to
        /// M3-E24, and sizes 6900 and 7800 to M3-E36.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData4200()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DI", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DI DCC", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DI DX", "M3-E15", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 4200 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V2.5 B", Helper.RevolutionControl.VAV, null);
        }

        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData5100()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DI", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DI DCC", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DI DX", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 5100 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
        }

        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData6000()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DI", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DI DCC", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DI DX", "M3-E24", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6000 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
        }

        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData6900()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DI", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DI DCC", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DI DX", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 6900 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
        }

        /// <summary>
        /// Same nine keys as sizes 3000 to 6900, with DC DCC listed last.
        /// </summary>
        private static IEnumerable<G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData7800()
        {
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DI", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DI DCC", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DI DX", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "LF24", "LM24A", null, Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
            yield return G9.DIGIREG.Generator.CreateData<Specification>("Duovent Compact DV 7800 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "LF24", "LM24A", "ESU C40-V6.3 B", Helper.RevolutionControl.VAV, null);
        }

        #endregion

        #region Weight provider
        /// <summary>
        /// Roof pack weights are added to the unit weight. Sizes outside the ten known ones throw
        /// ArgumentException.
        /// </summary>
        private static double GetRoofPackAVerticalWeight(int unitSize)
        {
            // Vertical type A roof pack weights grow with every size, from 26 at 500 to 110 at
            // 7800.
            switch (unitSize)
            {
                case 500:
                    return 26;
                case 800:
                    return 32;
                case 1200:
                    return 42;
                case 1800:
                    return 61;
                case 3000:
                    return 69;
                case 4200:
                    return 77;
                case 5100:
                    return 85;
                case 6000:
                    return 93;
                case 6900:
                    return 102;
                case 7800:
                    return 110;
                default:
                    throw new ArgumentException($"Unknown unit size: {unitSize}");
            }

        }

        /// <summary>
        /// From size 4200 up, the horizontal roof pack A weight stays at 86.
        /// </summary>
        private static double GetRoofPackAHorizontalWeight(int unitSize)
        {
            switch (unitSize)
            {
                case 500:
                    return 23;
                case 800:
                    return 35;
                case 1200:
                    return 45;
                case 1800:
                    return 72;
                case 3000:
                    return 72;
                case 4200:
                    return 86;
                case 5100:
                    return 86;
                case 6000:
                    return 86;
                case 6900:
                    return 86;
                case 7800:
                    return 86;
                default:
                    throw new ArgumentException($"Unknown unit size: {unitSize}");
            }
        }

        /// <summary>
        /// Example: a vertical size 1200 unit with a type B roof adds 102 to the unit weight.
        /// </summary>
        private static double GetRoofPackBVerticalWeight(int unitSize)
        {
            switch (unitSize)
            {
                case 500:
                    return 61;
                case 800:
                    return 73;
                case 1200:
                    return 102;
                case 1800:
                    return 141;
                case 3000:
                    return 153;
                case 4200:
                    return 167;
                case 5100:
                    return 182;
                case 6000:
                    return 194;
                case 6900:
                    return 207;
                case 7800:
                    return 219;
                default:
                    throw new ArgumentException($"Unknown unit size: {unitSize}");
            }
        }

        /// <summary>
        /// From size 4200 up, the horizontal roof pack B weight stays at 204.
        /// </summary>
        private static double GetRoofPackBHorizontalWeight(int unitSize)
        {
            switch (unitSize)
            {
                case 500:
                    return 77;
                case 800:
                    return 107;
                case 1200:
                    return 117;
                case 1800:
                    return 187;
                case 3000:
                    return 187;
                case 4200:
                    return 204;
                case 5100:
                    return 204;
                case 6000:
                    return 204;
                case 6900:
                    return 204;
                case 7800:
                    return 204;
                default:
                    throw new ArgumentException($"Unknown unit size: {unitSize}");
            }
        }

        /// <summary>
        /// Weight is the table value plus the DIGIREG weight plus the roof pack. Example: size 800,
        /// heater or cooler, vertical, floor design gives 150. A type A roof adds 32, for 182 plus
        /// the controller weight.
        /// </summary>
        private void UpdateWeight()
        {
            // The provider derives the heater configuration from this specification, so the key
            // has the same shape as the table rows, with false as the fifth part just as in every
            // row.
            var key = new WeightKey(UnitSize, _weightProvider.GetHeaterConfig(this), Construction, ConstructionDesign, false);
            var weight = _weightProvider.GetWeight(key) + _weightProvider.GetDigiregWeight(this);

            // A roof of another specification family adds nothing.
            var roof = this.Roof?.Specification as Roof.Specification;
            if(roof != null)
            {
                if(Construction == Construction.Horizontal)
                {
                    // Example: size 3000 horizontal with a type B roof adds 187; the vertical
                    // build would add 153.
                    if(roof.RoofType == RoofType.A)
                    {
                        weight += GetRoofPackAHorizontalWeight(UnitSize);
                    }
                    else
                    {
                        weight += GetRoofPackBHorizontalWeight(UnitSize);
                    }
                }
                else
                {
                    if (roof.RoofType == RoofType.A)
                    {
                        weight += GetRoofPackAVerticalWeight(UnitSize);
                    }
                    else
                    {
                        weight += GetRoofPackBVerticalWeight(UnitSize);
                    }
                }
            }

            // Requires an owner product to receive the weight.
            Owner.SetWeight(weight);
        }

        #endregion

        #region Filter content

        /// <summary>
        /// Sets fixed filter content for sizes 1800, 6900 and 7800. With a prefilter, sizes 1800
        /// and 7800 use 48-depth inlet filters and 96-depth exhaust filters. Other sizes keep their
        /// content.
        /// </summary>
        private void EnsureFilterContent()
        {
            // Only sizes 1800, 6900 and 7800 are changed, and only filter components found in
            // Data's component lists. Each filter gets its own class inside the fixed text.
            if (this.Data == null)
                return;

            //Change filter and prefilter according to selected unit size
            if(UnitSize == 1800)
            {
                // With a prefilter, filters among the inlet components get the 48-deep text and
                // filters among the exhaust components get the 96-deep one.
                if(UsePreFilter)
                {
                    foreach(var inletFilter in Data.AirInletComponents.Where(c=>c.Specification is Filter.Specification))
                    {
                        var spec = inletFilter.Specification as Filter.Specification;
                        var content = new List<string>(1);
                        // With a prefilter at size 1800, the inlet filter is 48 deep. Example:
                        // "AFR DV1800 48 G4 - 420x650x48".
                        content.Add($"AFR DV{UnitSize} 48 {spec.FiltrationClass} - 420x650x48");
                        inletFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                    foreach (var exhaustFilter in Data.AirExhaustComponents.Where(c => c.Specification is Filter.Specification))
                    {
                        var spec = exhaustFilter.Specification as Filter.Specification;
                        var content = new List<string>(1);
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 420x650x96");
                        exhaustFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                }
                else
                {
                    //Same size as usual when there is only main filter
                    foreach (var mainFilter in Data.ProductContent.Where(c => c.Specification is Filter.Specification))
                    {
                        // Without a prefilter every filter in the product content gets the 96-deep
                        // text, for example AFR DV1800 96 M5 - 420x650x96 for an M5 filter.
                        var spec = mainFilter.Specification as Filter.Specification;
                        var content = new List<string>(1);
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 420x650x96");
                        mainFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                }
            }
            else if (UnitSize == 6900)
            {
                // Size 6900 splits the main filter into three panels, one 577 wide and two 314
                // wide. This only happens without a prefilter.
                if(!UsePreFilter)
                {
                    foreach (var mainFilter in Data.ProductContent.Where(c => c.Specification is Filter.Specification))
                    {
                        var spec = mainFilter.Specification as Filter.Specification;
                        var content = new List<string>(3);
                        // Example for a G4 filter: AFR DV6900 96 G4 - 577x650x48, followed by two
                        // 314x650x48 entries.
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 577x650x48");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 314x650x48");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 314x650x48");
                        mainFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                }
            }
            else if (UnitSize == 7800)
            {
                // Size 7800 writes three entries per filter, two 471 wide and one 420 wide. With a
                // prefilter the inlet side gets the 48-deep entries, and all other filters the
                // 96-deep ones.
                if (UsePreFilter)
                {
                    foreach (var inletFilter in Data.AirInletComponents.Where(c => c.Specification is Filter.Specification))
                    {
                        var spec = inletFilter.Specification as Filter.Specification;
                        var content = new List<string>(2); //Three separated filters
                        content.Add($"AFR DV{UnitSize} 48 {spec.FiltrationClass} - 471x650x48");
                        content.Add($"AFR DV{UnitSize} 48 {spec.FiltrationClass} - 471x650x48");
                        content.Add($"AFR DV{UnitSize} 48 {spec.FiltrationClass} - 420x650x48");
                        inletFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                    foreach (var exhaustFilter in Data.AirExhaustComponents.Where(c => c.Specification is Filter.Specification))
                    {
                        var spec = exhaustFilter.Specification as Filter.Specification;
                        var content = new List<string>(3); //Three separated filters
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 471x650x96");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 471x650x96");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 420x650x96");
                        exhaustFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                }
                else
                {
                    foreach (var mainFilter in Data.ProductContent.Where(c => c.Specification is Filter.Specification))
                    {
                        var spec = mainFilter.Specification as Filter.Specification;
                        var content = new List<string>(3); //Thre separated filters
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 471x650x96");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 471x650x96");
                        content.Add($"AFR DV{UnitSize} 96 {spec.FiltrationClass} - 420x650x96");
                        mainFilter.SetValueFast(Helper.FilterContentProperty, content);
                    }
                }
            }
        }

        #endregion

    }
}
