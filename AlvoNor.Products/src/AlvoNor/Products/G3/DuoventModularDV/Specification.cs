/*
 * Describes a vertical recuperator unit built in four sizes (8500, 10100, 12000 and 14500) and
 * keeps its dependent state consistent. The static constructor creates the property descriptors
 * and fills shared per-size tables: accepted heater/cooler orders, transport module sizes and
 * weights, and unit weights. Condition properties filter candidate heaters, coolers, filters and
 * roofs by unit type, and property-change handlers add or remove dampers, pre-filters, roofs and
 * regulator placements. SetToOwner normalizes the configuration. The type and price-list keys,
 * transport modules and total weight are then derived from the size and the heater/cooler codes
 * that AddHeaterTypePart builds.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Products;
using LorsaRa.Products.Conditions;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.ERI;
using AlvoNor.Service.Common;
using Filter = LorsaRa.Products.HVAC.Components.Filter;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;
using LorsaRa.Products.Specifications;
using static LorsaRa.Common.PropertyDefinitions.Helper;

#endregion

namespace AlvoNor.Products.G3.DuoventModularDV
{
    public partial class Specification : LorsaRa.Products.HVAC.Units.Recuperator.Specification, IVariantGeneratorSource, IProductGeneratorSource, ISpecificationWithConstruction, ISpecificationWithCameraViews, ISpecificationWithSiphon
    {
        #region Attributes and constants

        /// <summary>
        /// Descriptors are built once in the static constructor and yielded by SettingsProperties.
        /// Most wrap a Data property or a member of this class with group and display-name
        /// resources.
        /// </summary>
        public static readonly IProperty FlangeConfigurationProperty;
        public static readonly IProperty HeaterProperty;
        public static readonly IProperty InletFilterProperty;
        public static readonly IProperty ExhaustFilterProperty;
        public static readonly IProperty CoolerProperty;
        public static readonly IProperty HasInletDamperProperty;
        public static readonly IProperty HasOutletDamperProperty;
        public static readonly IProperty UsePrefilterProperty;

        /// <summary>
        /// Key used to match DIGIREG regulators. It is the output of
        /// CreateTypeOrPriceListKey(false, true), which stops after the size and heater/cooler
        /// codes and always puts the heater first. Example: size 10100 with an electric heater and
        /// a direct evaporator gives the name literal plus ' 10100 DI DX', whether the evaporator
        /// is reversible or not. IsValidRegulator fills it lazily and UpdateTypeAndPriceListKey
        /// refreshes it.
        /// </summary>
        private string _regulationConditionType;

        /// <summary>
        /// Backing field for FlangeConfiguration. The Activator writes it directly, and Serialize
        /// stores it under 'FlangeConfiguration'.
        /// </summary>
        private TypeOfFlangeConfiguration _flangeConfiguration;

        /// <summary>
        /// Single flag behind both HasInletDamper and HasOutletDamper, so setting either one
        /// changes both; it is stored as 'HasDamper'.
        /// </summary>
        private bool _hasDamper;

        /// <summary>
        /// Set only by the constructor. Every per-size table, condition and key in this class is
        /// looked up with it.
        /// </summary>
        private int _unitSize;

        /// <summary>
        /// Heater/cooler code sequences that SetToOwner accepts in the owner's type string; each
        /// entry ends with a space so it cannot match the start of a longer code.
        /// </summary>
        private static HashSet<string> _validVerticalConfiguration;

        #region Static

        /// <summary>
        /// Runs once, before the type is first used, and fills every table that SetToOwner,
        /// UpdateTransportModules and UpdateWeight read. Adding a unit size means adding entries in
        /// InitTransportModules, the weight list below, GetRoofWeight, ElectricHeaterCondition and
        /// the generator lists in CreateGenerators.
        /// </summary>
        static Specification()
        {
            IProperty property;

            FlangeConfigurationProperty = property =
                PropertyOf<Specification>(nameof(FlangeConfiguration)).Group(AlvoNor.Products.Properties.Resources.Group_Construction).SpecificationProperty();
            // The flange and both filter descriptors get the same three flags: the value is marked
            // read-only while the descriptor itself and its value access are not.
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;

            InletFilterProperty = property = Data.InletFilterProperty.SpecificationProperty().Group(AlvoNor.Products.Properties.Resources.Inlet).Name(AlvoNor.Products.Properties.Resources.Filter);
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;

            ExhaustFilterProperty = property = Data.ExhaustFilterProperty.SpecificationProperty().Group(AlvoNor.Products.Properties.Resources.Outlet).Name(AlvoNor.Products.Properties.Resources.Filter);
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = true;
            Metadata.IsReadOnly[property.Metadata] = false;

            HasOutletDamperProperty = property = PropertyOf<Specification>(nameof(HasInletDamper)).SpecificationProperty().Name(Properties.Resources.Damper).Group(AlvoNor.Products.Properties.Resources.Outlet);
            HasInletDamperProperty = property = PropertyOf<Specification>(nameof(HasOutletDamper)).SpecificationProperty().Name(Properties.Resources.Damper).Group(AlvoNor.Products.Properties.Resources.Inlet);
            HeaterProperty = Data.HeaterProperty.SpecificationProperty().Group(Properties.Resources.Inlet);
            CoolerProperty = Data.CoolerProperty.SpecificationProperty().Group(Properties.Resources.Inlet);
            // Marks the inherited HasBypassProperty read-only, passing typeof(Specification) to
            // SetValue; SettingsProperties still yields it.
            Metadata.IsReadOnly.SetValue(HasBypassProperty.Metadata, true, typeof(Specification), null);
            UsePrefilterProperty = PropertyOf<Specification>(nameof(UsePreFilter)).SpecificationProperty().Name(Properties.Resources.UsePreFilterG4).Group(Properties.Resources.Inlet);

            InitValidConfigurations();
            InitTransportModules();

            // Weights exist only for vertical floor-design keys, which is the only combination
            // UpdateWeight asks for because Construction is fixed to Vertical. Three heater
            // configurations per size give twelve entries; for example, size 12000 with
            // HeaterOrCooler maps to 1212.
            _weightProvider = new WeightProvider();

            _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 928);
            _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 963);
            _weightProvider.SetWeight(new WeightKey(8500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1047);
            
            _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1031);
            _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1052);
            _weightProvider.SetWeight(new WeightKey(10100, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1110);
            
            _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1184);
            _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1212);
            _weightProvider.SetWeight(new WeightKey(12000, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1281);
            
            _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.NoHeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1446);
            _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterOrCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1507);
            _weightProvider.SetWeight(new WeightKey(14500, HeaterConfig.HeaterAndCooler, Construction.Vertical, ConstructionDesign.FloorDesign), 1611);
        }

        /// <summary>
        /// Builds the nine accepted sequences, which SetToOwner matches by substring. Example: an
        /// electric heater followed by a reversible direct evaporator puts ' DI DXr ' in the type.
        /// 'DI DX ' does not match it because of the trailing space, and no other entry does
        /// either, so SetToOwner swaps the two components; 'DXr DI ' is the accepted order.
        /// </summary>
        private static void InitValidConfigurations()
        {
            _validVerticalConfiguration = new HashSet<string>();
            _validVerticalConfiguration.Add("DI DX ");
            _validVerticalConfiguration.Add("DCA DX ");
            _validVerticalConfiguration.Add("DCB DX ");
            _validVerticalConfiguration.Add("DXr DI ");
            _validVerticalConfiguration.Add("DXr DCA ");
            _validVerticalConfiguration.Add("DXr DCB ");
            _validVerticalConfiguration.Add("DI DCC ");
            _validVerticalConfiguration.Add("DCA DCC ");
            _validVerticalConfiguration.Add("DCB DCC ");
        }

        #region DIGIREG Generator

        /// <summary>
        /// Nine fixed variants for size 8500. They mirror CreateDigiregGeneratorData except that
        /// the sixteenth and seventeenth arguments differ, and the DI variants pass a different
        /// second argument.
        /// </summary>
        private static IEnumerable<AlvoNor.Products.G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData8500()
        {
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);
            // Variants with an electric heater (DI) also fill the fifth argument, which the others
            // leave null.
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DI", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DI DCC", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DI DX", "M3-E36", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);

            // Variants with DC in the name also fill the fifteenth and eighteenth arguments, which
            // are null in the rest.
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "NF24A", "NM24A", null,
                    Helper.RevolutionControl.VAV, null);

            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>("Duovent Modular DV 8500 DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "NF24A", "NM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
        }

        /// <summary>
        /// Same nine variants for any other size, with the size interpolated into each name. The
        /// iterator is lazy: nothing is built until the generator enumerates the sequence.
        /// </summary>
        private static IEnumerable<AlvoNor.Products.G9.DIGIREG.Generator.Data> CreateDigiregGeneratorData(int unitSize)
        {
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize}", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DI", "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DI DCC", "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DI DX", "M3-E72", "EC Motor", "EC Motor", "DTS PSA 100/1500", "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);

            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", null, "SF24A", "SM24A", null,
                    Helper.RevolutionControl.VAV, null);

            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DC DX", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
            yield return AlvoNor.Products.G9.DIGIREG.Generator.CreateData<Specification>($"Duovent Modular DV {unitSize} DC DCC", "M3-Vx", "EC Motor", "EC Motor", null, "DTS PSA 100/1500", "DTS PSA 30/300", "DTS PSA 30/300", "TGCU 3", "LCD Panel",
                    "TGCU M3", "TGCU M3", "TGCU M3", "TGCU M3", "TGCU MP3", "SF24A", "SM24A", "ESU C40-V6.3 B",
                    Helper.RevolutionControl.VAV, null);
        }

        #endregion

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Only the size is taken here. Flange, damper and inherited state are filled afterwards by
        /// the Activator or by the property setters.
        /// </summary>
        public Specification(int unitSize)
        {
            _unitSize = unitSize;
        }

        #endregion

        #region Public properties

        public override string Name => Properties.Resources.DuoventModularDV_SpecificationName;

        /// <summary>
        /// Yields descriptors in a fixed order. Several appear only conditionally, so the list can
        /// change after ExteriorDesign, UnitDesign, the cooler or the regulator changes.
        /// </summary>
        public override IEnumerable<IProperty> SettingsProperties
        {
            get
            {
                yield return HeaterProperty;
                yield return CoolerProperty;
                // This is true for all four sizes used elsewhere, so the pre-filter option is
                // listed for each of them.
                if (UnitSize > 800)
                    yield return UsePrefilterProperty;
                
                yield return InletFilterProperty;
                yield return ExhaustFilterProperty;
                
                // Read once before the loop. The inherited roof descriptor passes through only for
                // exterior units; every other inherited descriptor passes through unchanged.
                var isExterior = this.Value<bool>(Helper.ExteriorDesignProperty);

                foreach (var p in base.SettingsProperties)
                {
                    if (isExterior || p != RoofProperty)
                        yield return p;
                }
                
                yield return HasBypassProperty;
                yield return FlangeConfigurationProperty;
                yield return Helper.FilterAccessProperty.Property.SpecificationProperty();

                // IsDismountable is offered only for the standard design. Switching UnitDesign
                // away from it also clears the value in the DynamicProperty handler.
                var unitDesign = this.Value<UnitDesign>(Helper.UnitDesignProperty);
                if (unitDesign == UnitDesign.StandardDesign)
                    yield return Helper.IsDismountableProperty.Property.SpecificationProperty();

                yield return Helper.HasAirMixingProperty.Property.SpecificationProperty();
                yield return Helper.HasCirculationProperty.Property.SpecificationProperty();
                yield return Helper.UnitDesignProperty.Property.SpecificationProperty();
                yield return Helper.ExteriorDesignProperty.Property.SpecificationProperty();
                yield return HasInletDamperProperty;
                yield return HasOutletDamperProperty;

                // The reversible option is listed only while a direct evaporator is fitted.
                if (Data?.DirectEvaporator != null)
                {
                    yield return DirectEvaporatorIsReversibleProperty.Instance;
                }

                // The regulator's own settings are appended, each wrapped with RegulatorProperty
                // so that the value is addressed through this specification's Regulator.
                if (Regulator?.Specification != null)
                {
                    var regulatorProperty = RegulatorProperty;
                    foreach (IProperty p in Regulator.Specification.SettingsProperties)
                        yield return p.SpecificationProperty(regulatorProperty);
                }
            }
        }

        /// <summary>
        /// Hides the base Data with the typed unit data; the getter yields null when the base holds
        /// a different data type.
        /// </summary>
        public new Data Data
        {
            get => base.Data as Data;
            set => base.Data = value;
        }

        #region SWITCH 
        
        /// <summary>
        /// Either heater kind qualifies: the group ORs the electric and water conditions, and both
        /// are built fresh on each read.
        /// </summary>
        public IConditionGroup<Product> HeaterCondition =>
            new ConditionGroup<Product>(ElectricHeaterCondition, WaterHeaterCondition) { Operation = LogicalMultaryOperators.Or };
        
        /// <summary>
        /// AND of two checks: the product must be this family's electric heater, and its input
        /// power must equal the fixed total for this size. Example: UnitSize 14500 requires 60000.
        /// A size outside the switch leaves 0, so then only a heater reporting zero power passes.
        /// </summary>
        public IConditionGroup<Product> ElectricHeaterCondition
        {
            get
            {
                var ret = new ConditionGroup<Product>() { Operation = LogicalMultaryOperators.And };
                
                double totalPower = 0;
                switch (UnitSize)
                {
                    case 8500:
                        totalPower = 30000;
                        break;
                    case 10100:
                        totalPower = 45000;
                        break;
                    case 12000:
                        totalPower = 45000;
                        break;
                    case 14500:
                        totalPower = 60000;
                        break;
                }

                ret.Children.Add(new ProductSpecificationCondition(typeof(G3.DuoventModularDV.Heater.Electric.Specification)));

                // The power is read from Data.Heater in the context of Owner and must be contained
                // in the one-element set holding totalPower.
                ret.Children.Add(new PropertyCondition<double>(LorsaRa.Products.Helper.InputPowerProperty.Property, Data.Heater, Owner, new ContainmentCondition<double>(new EnumerableContainment<double>(totalPower))));

                return ret;
            }
        } 

        /// <summary>
        /// Accepts this family's water heater only when its unit type string equals the size
        /// exactly; for example, '10100' matches UnitSize 10100, while an empty or missing type is
        /// rejected.
        /// </summary>
        public ICondition<Product> WaterHeaterCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (p.Specification is not G3.DuoventModularDV.Heater.Water.Specification)
                        return false;

                    var size = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(size))
                        return false;

                    if (!UnitSize.ToString().Equals(size))
                        return false;
                    
                    return true;
                });
            }
        }
        
        /// <summary>
        /// Unlike the water heater and cooler checks, the size is matched as a prefix, so a unit
        /// type made of the size followed by further characters is accepted. The owner must also
        /// already have a type.
        /// </summary>
        public ICondition<Product> DirectEvaporatorCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (p.Specification is not G3.DuoventModularDV.DirectEvaporator.Specification)
                        return false;

                    var size = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(size))
                        return false;

                    if (string.IsNullOrEmpty(Owner.Type.CurrentOrDefault()))
                        return false;

                    if (!size.StartsWith(UnitSize.ToString()))
                        return false;

                    return true;
                });
            }
        }

        /// <summary>
        /// Delegates to ComponentUnitTypeCondition with the owner's current type, so Owner must be
        /// set when this is read.
        /// </summary>
        public ICondition<Product> InletFilterCondition
        {
            get
            {
                return new ComponentUnitTypeCondition(typeof(G3.DuoventModularDV.Filter.Specification), Owner.Type.Current);
            }
        }
        
        /// <summary>
        /// Two children: the same unit-type condition used for the inlet, plus a predicate that
        /// demands an exact size match and a filtration class of M5 or G4. The group's operation is
        /// left at its default.
        /// </summary>
        public ICondition<Product> ExhaustFilterCondition
        {
            get
            {
                var group = new ConditionGroup<Product>();
                group.Children.Add(new ComponentUnitTypeCondition(typeof(G3.DuoventModularDV.Filter.Specification), Owner.Type.Current));
                group.Children.Add(new PredicateCondition<Product>(p =>
                {
                    var spec = p.Specification as G3.DuoventModularDV.Filter.Specification;
                    // A product whose specification is not this family's filter fails here, before
                    // the size is compared.
                    if (TypeHelper.IsNull(spec))
                        return false;

                    var size = Helper.UnitType(p);
                    if (UnitSize.ToString() != size)
                        return false;

                    return spec.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.M5 || spec.FiltrationClass == LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G4;
                })); 
                return group;
            }
        }
        
        public ICondition<Product> WaterCoolerCondition
        {
            get
            {
                return new PredicateCondition<Product>(p =>
                {
                    if (p.Specification is not G3.DuoventModularDV.Cooler.Water.Specification)
                        return false;

                    var size = Helper.UnitType(p);
                    if (string.IsNullOrEmpty(size))
                        return false;

                    if (!UnitSize.ToString().Equals(size))
                        return false;

                    return true;
                });
            }
        }
        
        /// <summary>
        /// ORs the water cooler and direct evaporator conditions, so either cooling component kind
        /// is offered.
        /// </summary>
        public IConditionGroup<Product> CoolerCondition
        {
            get
            {
                var ret = new ConditionGroup<Product>() { Operation = LogicalMultaryOperators.Or };
                ret.Children.Add(WaterCoolerCondition);
                ret.Children.Add(DirectEvaporatorCondition);
                return ret;
            }
        }

        #endregion END SWITCH 

        #region ISpecificationWithFlangeConfiguration members

        /// <summary>
        /// The equality check returns early, so an unchanged value never reaches SetValue and its
        /// change handling.
        /// </summary>
        public TypeOfFlangeConfiguration FlangeConfiguration
        {
            get => _flangeConfiguration;
            set
            {
                if (_flangeConfiguration == value)
                    return;

                SetValue(nameof(FlangeConfiguration), value, ref _flangeConfiguration);
            }
        }

        /// <summary>
        /// Every enum member is valid, so SetToOwner's fallback to First only replaces a value
        /// outside the defined members.
        /// </summary>
        public IEnumerable<TypeOfFlangeConfiguration> ValidFlangeConfigurations
        {
            get { return Enum.GetValues(typeof(TypeOfFlangeConfiguration)).OfType<TypeOfFlangeConfiguration>(); }
        }

        public int UnitSize => _unitSize;
            

        #endregion

        #region ISpecificationWithUnitConfiguration members

        /// <summary>
        /// The value is stored inside SuppressSpecificationSet(true). The damper components
        /// themselves are added or removed by DoOnPropertyChanged, which either damper property
        /// name triggers.
        /// </summary>
        public bool HasInletDamper
        {
            get { return _hasDamper; }
            set
            {
                if (value == _hasDamper)
                    return;

                using (SuppressSpecificationSet(true))
                    SetValue(nameof(HasInletDamper), value, ref _hasDamper);
            }
        }

        /// <summary>
        /// Writes the same field as HasInletDamper, so the early return also fires when the inlet
        /// setter already stored this value.
        /// </summary>
        public bool HasOutletDamper
        {
            get => _hasDamper;
            set
            {
                if (value == _hasDamper)
                    return;

                using var _ = SuppressSpecificationSet(true);
                
                SetValue(nameof(HasOutletDamper), value, ref _hasDamper);
            }
        }

        #endregion

        #region ISpecificationWithConstruction Members
        
        /// <summary>
        /// Fixed to Vertical and the only entry of ValidConstructions; the weight lookup and the
        /// flange image key rely on this.
        /// </summary>
        public Construction Construction => Construction.Vertical;

        public IEnumerable<Construction> ValidConstructions
        {
            get { yield return Construction.Vertical; }
        }
        
        #endregion

        /// <summary>
        /// Not stored. The getter reports whether Data currently holds an inlet pre-filter, and it
        /// is false when Data is null. The setter hands the old value and ApplyUsePreFilter to
        /// SetValue, which is where the pre-filter is added or cleared.
        /// </summary>
        public bool UsePreFilter
        {
            get => Data?.InletPreFilter is not null;
            set
            {
                var usePreFilter = UsePreFilter;

                if (usePreFilter == value) return;

                SetValue(nameof(UsePreFilter), value, usePreFilter, b => this.ApplyUsePreFilter(b));
            }
        }
        
        /// <summary>
        /// Two designs are offered, and any design other than StandardDesign forces IsDismountable
        /// off.
        /// </summary>
        public IEnumerable<UnitDesign> AvailableUnitDesigns
        {
            get
            {
                yield return UnitDesign.StandardDesign;
                yield return UnitDesign.LacqueredDesign;
            }
        }

        #region ISpecificationWithCameraViews Members
        
        public CameraView DelineationView => CameraView.FrontView;

        public CameraView ElevationView => CameraView.LeftView;

        public CameraView FloorPlanView => CameraView.TopView;
        
        public CameraView ManipulationSpaceView => CameraView.LeftView;


        /// <summary>
        /// Each view's dimension tags come back as a new array on every read.
        /// </summary>
        public string[] DelineationViewDimensionTags => new string[] {
            Helper.BoundingBoxGroup,
            Helper.WaterExhaustPortsGroup,
            Helper.WaterPortsGroup,
            Helper.TransportModulesGroup,
            Helper.AirPortsDescriptionGroup
        };

        public string[] ElevationViewDimensionTags => new string[] {
            Helper.AirPortsGroup,
            Helper.WaterExhaustPortsGroup,
            Helper.AirPortsDescriptionGroup
        };

        public string[] FloorPlanViewDimensionTags => new string[]
        {
            Helper.BoundingBoxGroup,
            Helper.WaterPortsGroup,
            Helper.TransportModulesGroup
        };
        
        #endregion

        #region ISpecificationWithSiphon

        /// <summary>
        /// One siphon entry is always returned with quantity 1; a fitted cooler adds a second entry
        /// listed before it. Data must be set, because Data.Cooler is read directly.
        /// </summary>
        public Tuple<string, int>[] RequiredSiphons
        {
            get
            {
                if (Data.Cooler == null)
                {
                    return new[]
                    {
                        new Tuple<string, int>("SF-P 400 PR", 1),
                    };
                }
                return new[]
                {
                    new Tuple<string, int>("SF-P 300", 1),
                    new Tuple<string, int>("SF-P 400 PR", 1)
                };
            }
        }

        #endregion

        #endregion

        #region Public methods
        
        /// <summary>
        /// Checks run in order. A universal regulator is always accepted, any other non-DIGIREG
        /// type is rejected, and a DIGIREG is accepted while this unit has no owner or owner type
        /// yet. Otherwise the regulator owner's unit type must equal _regulationConditionType
        /// exactly, which is computed on first use. Example: a 10100 unit with an electric heater
        /// and a direct evaporator accepts only a DIGIREG whose unit type is the name literal plus
        /// ' 10100 DI DX'.
        /// </summary>
        public override bool IsValidRegulator(ISpecificationBase specification)
        {
            if (specification is G9.Universal.Specification)
            {
                return true;
            }

            if (!(specification is G9.DIGIREG.Specification digireg))
                return false;

            var owner = Owner;
            if (owner == null || owner.Type == null)
                return true;

            var unitType = Helper.DigiregUnitType(digireg.Owner);
            if (string.IsNullOrEmpty(unitType))
                return false;

            if (_regulationConditionType == null)
                _regulationConditionType = CreateTypeOrPriceListKey(false, true);

            if(_regulationConditionType == null)
                return false;
            
            return string.Equals(_regulationConditionType, unitType);
        }

        /// <summary>
        /// Derives three strings from the same builder: the regulator-matching key, the owner's
        /// type (which includes water heater details and is passed through Invariant), and the
        /// price-list key. With no owner nothing changes. UpdateComponentConnections calls it after
        /// every connection update.
        /// </summary>
        public void UpdateTypeAndPriceListKey()
        {
            var owner = Owner;

            if (owner == null)
                return;

            _regulationConditionType = CreateTypeOrPriceListKey(false, true);
            owner.Type = CreateTypeOrPriceListKey(true, false).Invariant();
            Helper.SetPriceListKey(owner, CreateTypeOrPriceListKey(false, false));
        }        
        
        /// <summary>
        /// Each call builds a new Generator bound to the current owner and the given data source.
        /// </summary>
        public IVariantGenerator CreateGenerator(IDataSource dataSource)
        {
            return new Generator(Owner, dataSource);
        }

        /// <summary>
        /// Shared by all instances. It is built on the first CreateGenerators call with that call's
        /// data source, and later calls reuse it.
        /// </summary>
        private static G9.DIGIREG.Generator _digiregGenerator;

        void IProductGeneratorSource.CreateGenerators(IDataSource dataSource, List<IProductGenerator> generators)
        {
            // Thirty-six variants in total: nine for each of the four sizes, with 8500 taking its
            // own list.
            if (_digiregGenerator == null)
            {
                _digiregGenerator = new G9.DIGIREG.Generator(dataSource);
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData8500());
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(10100));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(12000));
                _digiregGenerator.Variants.Add(CreateDigiregGeneratorData(14500));
            }

            // The cached generator is appended on every call.
            generators.Add(_digiregGenerator);
        }

        public override void OnActivated(IReader reader)
        {
            base.OnActivated(reader);

            // Port regions are recomputed once base.OnActivated has run.
            Data.UpdatePortRegions();
        }

        /// <summary>
        /// Allowed only with a DIGIREG regulator, and then only for an actuator whose owner's
        /// current type equals one fixed string. With no regulator, no actuator qualifies.
        /// </summary>
        public override bool IsValidAirMixingActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            if (TypeHelper.IsNull(Regulator))
                return false;

            return Regulator.Specification is G9.DIGIREG.Specification
                   && string.Equals("NM24A-SR", specification.Owner.Type.CurrentOrDefault());
        }

        public override bool IsValidBypassActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification specification)
        {
            if (TypeHelper.IsNull(Regulator))
                return false;

            if (Regulator.Specification is G9.DIGIREG.Specification)
            {
                // Size 8500 takes a different actuator type string from the three larger sizes.
                // Non-DIGIREG regulators allow no bypass actuator.
                if (UnitSize == 8500)
                    return string.Equals("SM24A-SR", specification.Owner.Type.CurrentOrDefault());

                return string.Equals("GM24A-SR", specification.Owner.Type.CurrentOrDefault());
            }
              
            return false;
        }

        /// <summary>
        /// Writes the three keys the Activator reads back. UnitSize must be present because
        /// CreateObject needs it to construct the object.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(_flangeConfiguration, "FlangeConfiguration");
            data.AddValueType(_hasDamper, "HasDamper");
            data.AddValueType(UnitSize, "UnitSize");
        }

        /// <summary>
        /// Accepts only this family's roof whose unit type parses as an integer equal to the size.
        /// For example, '12000' passes for UnitSize 12000, while '12000 A' fails TryParse. The
        /// ExteriorDesign handler uses this check to pick a roof.
        /// </summary>
        public override bool IsValidRoof(LorsaRa.Products.HVAC.Components.Roof.Specification specification)
        {
            var product = specification?.Owner;
            if (product is null || specification is not G3.DuoventModularDV.Roof.Specification)
                return false;

            var size = Helper.UnitType(product);
            
            if (size is null)
                return false;
            
            return int.TryParse(size, out int value) && value == UnitSize;
        }
        
        #endregion

        #region Internal methods
        
        /// <summary>
        /// Swaps the first heater and the first cooler found in the editable component list; if
        /// either one is missing, the order stays. SetToOwner calls it when the current type shows
        /// an unaccepted order.
        /// </summary>
        public void SwapHeaterAndCooler()
        {
            var components = Data.EnsureEditableComponents();

            int heaterIndex = components.IndexOf(p => p.Specification is G3.DuoventModularDV.Heater.Water.Specification or G3.DuoventModularDV.Heater.Electric.Specification);
            int coolerIndex = components.IndexOf(p => p.Specification is G3.DuoventModularDV.Cooler.Water.Specification or G3.DuoventModularDV.DirectEvaporator.Specification);

            if (heaterIndex >= 0 && coolerIndex >= 0)
            {
                // The swap runs with specification setting suppressed until the using scope ends.
                using var _ = SuppressSpecificationSet(true);
                
                components.Swap(heaterIndex, coolerIndex);
            }
        }
        
        #endregion

        #region Static Helper Methods

        /// <summary>
        /// Builds an image key from the flange value's enum name. Horizontal gives an 'H' suffix
        /// and every other construction gives 'V'; for example, Vertical with a member named X
        /// gives 'Flange_XV.PNG'.
        /// </summary>
        public static string CreateFlangeConfigurationInfoKey(Construction construction, TypeOfFlangeConfiguration flangeConfiguration)
        {
            switch (construction)
            {
                case Construction.Horizontal:
                    return $"Flange_{flangeConfiguration}H.PNG";
                default:
                    return $"Flange_{flangeConfiguration}V.PNG";
            }
        }

        #endregion

        #region Overridden members

        protected override IProductAppearanceFactory CreateModel3DFactory()
        {
            return new Model3DFactory(this);
        }

        protected override void UpdateComponentConnections()
        {
            base.UpdateComponentConnections();
            // The keys are rebuilt after the base has updated connections, so they reflect the
            // components now present.
            UpdateTypeAndPriceListKey();
        }

        /// <summary>
        /// A change to any of these properties requires a set, including three regulator
        /// sub-properties written as 'Regulator.&lt;name&gt;'. Anything else falls back to the base
        /// rule.
        /// </summary>
        protected override bool IsSetRequired(EventArgs args, string propertyName)
        {
            return propertyName == nameof(Construction) || propertyName == nameof(ConstructionDesign)
                   || propertyName == nameof(UnitDesign) || propertyName == nameof(FlangeConfiguration)
                   || propertyName == nameof(FilterAccess)|| propertyName == "IsDismountable"
                   || propertyName == (nameof(Regulator) + '.' + "AirQualitySensor")
                   || propertyName == (nameof(Regulator) + '.' + "AirHumiditySensor")
                   || propertyName == (nameof(Regulator) + '.' + "HygieneMinimum")
                   || propertyName == "ExteriorDesign"
                || base.IsSetRequired(args, propertyName);
        }

        /// <summary>
        /// Normalizes the unit in stages. Flange and filter access are corrected before the base
        /// runs. Fan quantities, heater/cooler order and filter depths are then adjusted on the
        /// base result. Transport modules and weight come last, because they read that final state.
        /// Returns true at the end.
        /// </summary>
        protected override bool SetToOwner(bool updateAppearances)
        {
            // These corrections run inside SuppressSpecificationSet(false) and finish before
            // base.SetToOwner.
            using (SuppressSpecificationSet(false))
            {
                Helper.EnsureBypassActuator(this);
                
                // A flange value outside the enum's members is replaced by the first member.
                var validFlangeConfigurations = ValidFlangeConfigurations;
                if (!validFlangeConfigurations.Contains(FlangeConfiguration))
                    FlangeConfiguration = validFlangeConfigurations.First();

                var filterAccess = Owner.Value<FilterAccess[]>(Helper.AvailableFilterAccessProperty);
                // With a roof, only hinged doors are offered and selected. The one-element array
                // holds DoorsWithHinges. Without a roof, a
                // single-entry or missing list is widened back to both access types.
                if (Roof is not null)
                {
                    if (filterAccess == null || filterAccess.Length > 1)
                        filterAccess = new FilterAccess[] { FilterAccess.DoorsWithHinges };
                    SetValue(Helper.FilterAccessProperty, FilterAccess.DoorsWithHinges);
                }
                else if (filterAccess == null || filterAccess.Length == 1)
                {
                    filterAccess = new FilterAccess[] { FilterAccess.DoorsWithHinges, FilterAccess.RemovablePanel };
                }
                // The available-access list is written in every case, including when it was
                // already suitable.
                SetValue(Helper.AvailableFilterAccessProperty, filterAccess);
            }

            base.SetToOwner(updateAppearances);

            // Runs after base.SetToOwner has filled Owner.Content. Every entry whose item is this
            // family's fan is replaced by an entry with quantity 2.
            for (int i = 0; i < Owner.Content.Count; ++i)
            {
                var item = Owner.Content[i];
                if (item.Item.Specification is G3.DuoventModularDV.Fan.Specification)
                {
                    Owner.Content[i] = new ItemQuantity<Product>(item.Item, 2);
                }
            }

            // Applies only when the owner already has a type and both a heater and a cooler are
            // present. If the type contains none of the accepted sequences, the two components are
            // swapped. The type checked is the one that existed before this call.
            var unitType = Owner?.Type?.Current;
            if (!string.IsNullOrEmpty(unitType))
            {
                var heater = Data.Heater;
                var cooler = Data.Cooler;

                if (heater != null && cooler != null)
                {
                    if (!_validVerticalConfiguration.Any(conf => unitType.Contains(conf)))
                    {
                        SwapHeaterAndCooler();
                    }
                }
            }

            // Filter depth strings are rewritten in place. With a pre-filter, inlet filters go
            // from '96' to '48' and exhaust filters from '48' to '96'. Without one, every filter
            // in the product content goes from '48' to '96'.
            if (Data != null)
            {
                if (UsePreFilter)
                {
                    foreach (var filter in Data.AirInletComponents.Where(c => { return c.Specification is G3.DuoventModularDV.Filter.Specification; }))
                    {
                        SetFilterDepth(filter, "96", "48");
                    }

                    foreach (var filter in Data.AirExhaustComponents.Where(c => { return c.Specification is G3.DuoventModularDV.Filter.Specification; }))
                    {
                        SetFilterDepth(filter, "48", "96");
                    }
                }
                else
                {
                    foreach (var filter in Data.ProductContent.Where(c => { return c.Specification is G3.DuoventModularDV.Filter.Specification; }))
                    {
                        SetFilterDepth(filter, "48", "96");
                    }
                }
            }

            // Transport modules come first, then weight; both read the size and the heater/cooler
            // state settled above.
            UpdateTransportModules();
            UpdateWeight();

            return true;
        }


        /// <summary>
        /// Only the first content entry decides. If it contains oldDepth, every entry has oldDepth
        /// replaced by newDepth; for example, with ('48', '96') an entry 'F48' becomes 'F96'. A
        /// null list or null first entry leaves nothing to replace.
        /// </summary>
        private static void SetFilterDepth(Product item, string oldDepth, string newDepth)
        {
            var filterContent = item.Value<List<string>>(Helper.FilterContentProperty);
            var currentfilterContent = filterContent?.FirstOrDefault();
            if (currentfilterContent == null)
                currentfilterContent = string.Empty;

            if (currentfilterContent.Contains(oldDepth))
            {
                for (int i = 0; i < filterContent.Count; ++i)
                {
                    filterContent[i] = filterContent[i].Replace(oldDepth, newDepth);
                }
            }
        }

        /// <summary>
        /// Handles string-named changes. The damper names sync the damper components, UsePreFilter
        /// adds or clears the inlet pre-filter, and Roof or Regulator updates where a DIGIREG may
        /// sit.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(HasInletDamper) || propertyName == nameof(HasOutletDamper))
            {
                if (Data != null)
                {
                    // Both damper names share one flag, so HasInletDamper is read for either;
                    // nothing happens while Data is null.
                    if (HasInletDamper)
                        Data.AddDampers();
                    else
                        Data.RemoveDampers();
                }
            }
            else if(propertyName == nameof(UsePreFilter))
            {
                // Same query as ApplyUsePreFilter: a G4 pre-filter matched to the owner's current
                // type.
                if (UsePreFilter)
                    Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(G3.DuoventModularDV.Filter.Specification), Owner.Type.Current));
                else
                    Data.InletPreFilter = null;
            }
            else if (propertyName == nameof(Roof) || propertyName == nameof(Regulator))
            {
                // Only a DIGIREG regulator gets placement limits; other regulators are left as
                // they are.
                if (Regulator is not null && Regulator.TypeIs(default(G9.DIGIREG.Specification), out LorsaRa.Products.Regulators.ISpecification spec))
                {
                    this.UpdateRegulatorPlacement(spec);
                }
            }
        }

        /// <summary>
        /// A DIGIREG without a roof may sit at A, C or D; with a roof it is limited to a single
        /// entry and set to A (as on the other Duovent units).
        /// </summary>
        private void UpdateRegulatorPlacement(LorsaRa.Products.Regulators.ISpecification spec)
        {
            var digireg = (G9.DIGIREG.Specification)spec;
            // Without a roof, three placements are allowed and the current placement value is not
            // touched.
            if (Roof == null)
            {
                digireg.AllowedRegulatorPlacements = new[] { RegulatorPlacement.A, RegulatorPlacement.C, RegulatorPlacement.D };
                return;
            }

            digireg.AllowedRegulatorPlacements = new RegulatorPlacement[1];
            digireg.SetValue(Helper.RegulatorPlacementProperty, RegulatorPlacement.A);
        }

        #endregion

        #region Dependant properties

        /// <summary>
        /// Handles DynamicProperty changes. Air mixing and circulation exclude each other, exterior
        /// design adds or removes the roof, and a non-standard design clears IsDismountable.
        /// </summary>
        protected override void DoOnPropertyChanged(DynamicProperty property, object newValue, object oldValue)
        {
            base.DoOnPropertyChanged(property, newValue, oldValue);

            var updateMixingOrCirculation = false;

            if (property == Helper.HasAirMixingProperty)
            {
                updateMixingOrCirculation = true;

                // Turning mixing on turns circulation off, and the branch below does the reverse;
                // turning either one off changes nothing else.
                if (Helper.HasAirMixing(this))
                    Helper.SetHasCirculation(this, false);
            }
            else if (property == Helper.HasCirculationProperty)
            {
                updateMixingOrCirculation = true;

                if (Helper.HasCirculation(this))
                    Helper.SetHasAirMixing(this, false);
            }
            else if(property == Helper.ExteriorDesignProperty)
            {
                // Leaving exterior design drops the roof. Entering it takes a clone of the first
                // data-source product that IsValidRoof accepts, and First throws
                // InvalidOperationException when none exists.
                if(!this.Value<bool>(Helper.ExteriorDesignProperty))
                {
                    Roof = null;
                }
                else
                {
                    Roof = Helper.DataSource.Query<LorsaRa.Products.Product>().First(p => IsValidRoof(p.Specification as LorsaRa.Products.HVAC.Components.Roof.Specification)).CloneOrDefault();
                }
            }
            else if(property == Helper.UnitDesignProperty)
            {
                if(this.Value<UnitDesign>(Helper.UnitDesignProperty) != UnitDesign.StandardDesign)
                {
                    SetValue(Helper.IsDismountableProperty, false);
                }
            }

            if (updateMixingOrCirculation && Data != null && Data.Recuperator != null && Data.Recuperator.Specification != null)
            {
                // SPECIAL HANDLING FOR MIXING IN CASE OF DUOVENT MODULAR DV
                // DUOVENT MODULAR DV CAN EITHER HAVE TIPPVENTIL OR MIXINGVENTIL, NEVER BOTH
                // GENERAL UPDATE WILL SET MIXING AND CIRCULATION TO TRUE; HAVE TO CUSTOMIZE  UNITHASMIXING OUTCOME HERE:

                (Data?.Recuperator?.Specification as LorsaRa.Products.HVAC.Components.Recuperator.Specification).UnitHasMixingOrCirculation = Helper.HasAirMixing(this) || Helper.HasCirculation(this);

                // Runs only after a mixing or circulation change, and only while the recuperator
                // and its specification exist; Set then applies the updated specification to the
                // recuperator product.
                Data.Recuperator.Specification.Set(Data.Recuperator);
            }
        }
        
        /// <summary>
        /// Builds the type, price-list or regulator key. Regulator keys stop after the
        /// heater/cooler codes. The other keys append ' MX' for mixing, ' C' for circulation, ' KL'
        /// for the damper, the filter classes, the regulation text, the flange value, the unit
        /// design code and ' IP55' for exterior units. Example: size 8500 with only an electric
        /// heater, mixing, damper, and inlet M5 with exhaust G4 and no pre-filter gives the name
        /// literal plus ' 8500 DI MX KL M5/G4', then the regulation text and flange. With no data
        /// or owner it returns an empty string.
        /// </summary>
        private string CreateTypeOrPriceListKey(bool type, bool usedForRegulatorSelection)
        {
            var data = Data;
            var owner = Owner;
            if (TypeHelper.IsNull(data) || TypeHelper.IsNull(owner))
                return string.Empty;

            var sb = new StringBuilder();

            sb.Append("Duovent Modular DV");
            sb.Append(" " + UnitSize.ToString());

            AddHeaterTypePart(type, usedForRegulatorSelection, data, sb);

            if (usedForRegulatorSelection)
                return sb.ToString();

            if (Helper.HasAirMixing(this))
                sb.Append(" MX");

            if (Helper.HasCirculation(this))
                sb.Append(" C");

            if (HasInletDamper)
                sb.Append(" KL");

            // Append Air Inlet Filter / Air Exhaust Filter

            if (!TypeHelper.IsNull(data.InletFilter) && !TypeHelper.IsNull(data.ExhaustFilter))
            {
                // Filter classes appear only when both filters exist. A pre-filter adds its class
                // in front with '+', as in ' G4+M5/G4'.
                var inletFilterSpec = data.InletFilter.Specification as G3.DuoventModularDV.Filter.Specification;
                var exhaustFilterSpec = data.ExhaustFilter.Specification as G3.DuoventModularDV.Filter.Specification;
                if (TypeHelper.IsNull(data.InletPreFilter))
                {
                    sb.Append($" {inletFilterSpec.FiltrationClass}/{exhaustFilterSpec.FiltrationClass}");
                }
                else
                {
                    var preFilterSpec = data.InletPreFilter.Specification as G3.DuoventModularDV.Filter.Specification;
                    sb.Append($" {preFilterSpec.FiltrationClass}+{inletFilterSpec.FiltrationClass}/{exhaustFilterSpec.FiltrationClass}");
                }
            }

            var regStr = Helper.GetRegulationString(Regulator);
            if (regStr != null)
                sb.Append(regStr);

            // Append Flange Configuration (TCP)

            sb.Append(" ");
            // The flange value's enum name follows a space, and Helper.AddUnitDesignCode appends
            // after it.
            sb.Append(FlangeConfiguration.ToString());

            Helper.AddUnitDesignCode(this, sb);

            if (this.Value<bool>(Helper.ExteriorDesignProperty))
                sb.Append(" IP55");

            return sb.ToString();
        }
        
        /// <summary>
        /// Module 1's weight depends on the heater/cooler code sequence. That sequence is built
        /// with its leading space trimmed, and a unit with neither heater nor cooler uses 'D'.
        /// Example: size 8500 with only an electric heater gives 'DI' and weight 408. A sequence
        /// missing from the table, such as a water cooler before an electric heater ('DCC DI'),
        /// throws KeyNotFoundException, and so does an unknown size.
        /// </summary>
        private void UpdateTransportModules()
        {
            var module1Size = _m1ModuleSizes[UnitSize];

            var typeString = new StringBuilder();
            AddHeaterTypePart(true, false, Data, typeString);
            var type = typeString.ToString().Trim();
            if (string.IsNullOrEmpty(type))
                type = "D";

            var module1Weight = _m1ModuleWeights[UnitSize][type];

            var module1_per_unit = new TransportModuleData(module1Size, module1Weight);

            // Modules 2 and 3 come ready-made per size; only module 1 is assembled from its size
            // and the looked-up weight.
            var module2_per_unit = _m2ModuleSizes[UnitSize];

            var module3_per_unit = _m3ModuleSizes[UnitSize];

            Owner.SetValue(Helper.TransportModulesProperty, new[] {
                module1_per_unit,
                module2_per_unit,
                module3_per_unit
            });
        }

        /// <summary>
        /// Total weight is the table weight for the size and heater configuration, plus the DIGIREG
        /// weight, plus the roof weight when this family's roof is fitted. Example: for size 14500
        /// with a roof, if GetHeaterConfig yields HeaterAndCooler, the result is 1611 + 94 plus the
        /// regulator share.
        /// </summary>
        private void UpdateWeight()
        {
            var weightKey = new WeightKey(UnitSize, _weightProvider.GetHeaterConfig(this), Construction, ConstructionDesign.FloorDesign);
            var weight = _weightProvider.GetWeight(weightKey) + _weightProvider.GetDigiregWeight(this);
            if (Roof?.Specification is G3.DuoventModularDV.Roof.Specification)
            {
                weight += GetRoofWeight(UnitSize);
            }
            Owner.SetWeight(weight);
        }

        /// <summary>
        /// Returns the roof weight for each size; any other size throws ArgumentException.
        /// </summary>
        private static double GetRoofWeight(int unitSize)
        {
            switch (unitSize)
            {
                case 8500: return 61;
                case 10100: return 71;
                case 12000: return 79;
                case 14500: return 94;
            }
            throw new ArgumentException($"Unknown unit size: {unitSize}");
        }

        #region Transport Modules
        /// <summary>
        /// Filled once by InitTransportModules and keyed by unit size; module 1 weights are further
        /// keyed by heater/cooler code sequence.
        /// </summary>
        private static Dictionary<int, TransportModuleData> _m2ModuleSizes;
        private static Dictionary<int, TransportModuleData> _m3ModuleSizes;
        private static Dictionary<int, Size3> _m1ModuleSizes;
        private static Dictionary<int, Dictionary<string, double>> _m1ModuleWeights;


        /// <summary>
        /// Modules 2 and 3 are built per size from a size string and a number. AddM1Modules parses
        /// module 1 sizes and weights from one tab-separated row per size.
        /// </summary>
        private static void InitTransportModules()
        {
            _m2ModuleSizes = new Dictionary<int, TransportModuleData>();
            _m3ModuleSizes = new Dictionary<int, TransportModuleData>();
            _m1ModuleSizes = new Dictionary<int, Size3>();
            _m1ModuleWeights = new Dictionary<int, Dictionary<string, double>>();

            _m2ModuleSizes[8500] = Helper.CreateModuleData("1770x1620x1698", 410);
            _m2ModuleSizes[10100] = Helper.CreateModuleData("1927x1777x1934", 453);
            _m2ModuleSizes[12000] = Helper.CreateModuleData("2084x1934x1934", 496);
            _m2ModuleSizes[14500] = Helper.CreateModuleData("2241x2091x2248", 618);

            _m3ModuleSizes[8500] = Helper.CreateModuleData("1770x1620x442", 174);
            _m3ModuleSizes[10100] = Helper.CreateModuleData("1927x1777x442", 194);
            _m3ModuleSizes[12000] = Helper.CreateModuleData("2084x1934x442", 217);
            _m3ModuleSizes[14500] = Helper.CreateModuleData("2241x2091x442", 238);

            AddM1Modules(8500, "1770x1620x1149\t394\t408\t412\t419\t441\t441\t439\t459\t466\t459\t466\t457\t464\t455\t455\t454");
            AddM1Modules(10100, "1927x1777x1149\t396\t413\t417\t427\t457\t457\t455\t478\t488\t478\t488\t476\t486\t473\t473\t471");
            AddM1Modules(12000, "2084x1934x1228\t490\t512\t517\t528\t561\t561\t559\t589\t599\t589\t599\t586\t597\t583\t583\t581");
            AddM1Modules(14500, "2241x2091x1306\t630\t656\t662\t674\t713\t713\t710\t744\t757\t744\t757\t742\t754\t738\t738\t735");
        }

        /// <summary>
        /// Tabs become spaces, then the row splits into one size token and sixteen weights taken in
        /// the fixed key order below, so the row's column order must match it. Example for 8500:
        /// 'D' = 394, 'DI' = 408, 'DI DX' = 455. A row with fewer tokens throws
        /// IndexOutOfRangeException, and extra tokens are ignored.
        /// </summary>
        private static void AddM1Modules(int unitSize, string values)
        {
            values = values.Replace("\t", " ");

            string[] vals = values.Split(' ');
            int i = 0;
            _m1ModuleSizes[unitSize] = Helper.ParseTransportModuleSize(vals[i++]);
            Dictionary<string, double> weights = new Dictionary<string, double>();
            weights["D"] = double.Parse(vals[i++]);
            weights["DI"] = double.Parse(vals[i++]);
            weights["DCA"] = double.Parse(vals[i++]);
            weights["DCB"] = double.Parse(vals[i++]);
            weights["DX"] = double.Parse(vals[i++]);
            weights["DXr"] = double.Parse(vals[i++]);
            weights["DCC"] = double.Parse(vals[i++]);
            weights["DCA DX"] = double.Parse(vals[i++]);
            weights["DCB DX"] = double.Parse(vals[i++]);
            weights["DXr DCA"] = double.Parse(vals[i++]);
            weights["DXr DCB"] = double.Parse(vals[i++]);
            weights["DCA DCC"] = double.Parse(vals[i++]);
            weights["DCB DCC"] = double.Parse(vals[i++]);
            weights["DI DX"] = double.Parse(vals[i++]);
            weights["DXr DI"] = double.Parse(vals[i++]);
            weights["DI DCC"] = double.Parse(vals[i++]);
            _m1ModuleWeights[unitSize] = weights;
        }


        #endregion

        #region Weight Provider
        /// <summary>
        /// Shared weight table filled in the static constructor. UpdateWeight also asks it for the
        /// heater configuration and the DIGIREG weight.
        /// </summary>
        private static WeightProvider _weightProvider;
        #endregion

        #endregion

        #region Unit Type

        /// <summary>
        /// Appends the heater and cooler codes: ' DI' for an electric heater, a helper-built suffix
        /// for a water heater, ' DX' or ' DXr' for a direct evaporator, and ' DCC' for a water
        /// cooler. The cooler comes first only when Helper.IsCoolerBeforeHeater says so and the key
        /// is not for regulator selection. Regulator keys never mark reversibility. Unknown heater
        /// types throw NotSupportedException, unknown cooler types add nothing, and null data adds
        /// nothing.
        /// </summary>
        private static void AddHeaterTypePart(bool type, bool usedForRegulatorSelection, Data data, StringBuilder sb)
        {
            if (data == null)
                return;

            // Example: a water cooler placed before an electric heater gives ' DCC DI' here, but '
            // DI DCC' when the key is for regulator selection.
            if (Helper.IsCoolerBeforeHeater(data) && !usedForRegulatorSelection)
            {
                var cooler = data.Cooler;
                if (cooler != null)
                {
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                    {
                        if (!usedForRegulatorSelection && (cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
                            sb.Append(" DXr");
                        else
                            sb.Append(" DX");
                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        sb.Append(" DCC");
                    }
                }

                var heater = data.Heater;
                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        sb.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        Helper.AddWaterHeaterTypeSufix(sb, heater, type, false);
                    }
                    else if (heater.Specification != null)
                    {
                        throw new System.NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }
            }
            else
            {
                // in all other cases as well as empty ones heater is handled first

                var heater = data.Heater;
                if (heater != null)
                {
                    if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification)
                    {
                        sb.Append(" DI");
                    }
                    else if (heater.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                    {
                        Helper.AddWaterHeaterTypeSufix(sb, heater, type, false);
                    }
                    else if (heater.Specification != null)
                    {
                        throw new System.NotSupportedException("Unit type can not be recognized. Unsupported type of heater");
                    }
                }

                var cooler = data.Cooler;
                if (cooler != null)
                {
                    if (cooler.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification)
                    {
                        if (!usedForRegulatorSelection && (cooler.Specification as LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification).IsReversible)
                            sb.Append(" DXr");
                        else
                            sb.Append(" DX");
                    }
                    else if (cooler.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification)
                    {
                        sb.Append(" DCC");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Callback that UsePreFilter passes to SetValue. It fetches a G4 pre-filter matching the
        /// owner's current type, or clears it, so Data and Owner must be set.
        /// </summary>
        void ApplyUsePreFilter(bool usePreFilter)
        {
            if (usePreFilter)
                Data.InletPreFilter = Helper.QueryPrefilterG4(new ComponentUnitTypeCondition(typeof(G3.DuoventModularDV.Filter.Specification), Owner.Type.Current));
            else
                Data.InletPreFilter = null;
        }
    }
}
