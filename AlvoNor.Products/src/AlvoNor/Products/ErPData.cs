/*
 * Holds data-sheet values for a unit with inlet and outlet fans, filters and a recuperator, and
 * exposes them three ways: as typed instance properties, as static property descriptors for
 * display, and as keyed serialization data. The static constructor builds each descriptor once.
 * Some are bound to a member by name; others are delegates that format an instance into one
 * combined string. It also attaches unit, display unit, number format or a localized name.
 * AvailableProperties hands the descriptors out in display order. Serialize writes every member
 * under a string key, the nested Activator reads the same keys back into a new instance, and Clone
 * copies every member into a new instance.
 */
using AlvoNor.Products.Properties;
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;
using static LorsaRa.Common.Qualities.SI.Derived;
using static LorsaRa.Common.Qualities.Units;
using LorsaRa.Common.Qualities;
using System.Collections.Generic;
using LorsaRa.Common.XML;
using PropertyDefinitions = LorsaRa.Common.PropertyDefinitions;
using Collections = LorsaRa.Common.Collections;
using SI = LorsaRa.Common.Qualities.SI;
using Recuperator = LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products
{
    public class ErPData : ISerializable, IHaveAvailableProperties, ICloneable
    {
        /// <summary>
        /// Descriptors shared by all instances and assigned in the static constructor, so they are
        /// set before any instance or static member of ErPData is first used. The delegate-backed
        /// ones compute their value from an instance instead of reading one member.
        /// </summary>
        public static PropertyDefinitions.IProperty ProducerNameProperty;
        public static PropertyDefinitions.IProperty UnitTypeProperty;
        public static PropertyDefinitions.IProperty TypologyProperty;
        public static PropertyDefinitions.IProperty TypeOfDriveProperty;
        public static PropertyDefinitions.IProperty RecuperationTypeProperty;
        public static PropertyDefinitions.IProperty RecuperationEfficiencyProperty;
        public static PropertyDefinitions.IProperty NominalVolumeFlowProperty;
        public static PropertyDefinitions.IProperty InputPowerProperty;
        public static PropertyDefinitions.IProperty SFPProperty;
        public static PropertyDefinitions.IProperty FlowRateProperty;
        public static PropertyDefinitions.IProperty PressureExtProperty;
        public static PropertyDefinitions.IProperty PressureIntProperty;
        public static PropertyDefinitions.IProperty PressureAddProperty;
        public static PropertyDefinitions.IProperty FansEfficienciesProperty;
        public static PropertyDefinitions.IProperty OuterLeakageProperty;
        public static PropertyDefinitions.IProperty InnerLeakageProperty;
        public static PropertyDefinitions.IProperty FilterEnergyConsumptionProperty;
        public static PropertyDefinitions.IProperty AcousticPressureProperty;
        public static PropertyDefinitions.IProperty WebSiteProperty;
        /// <summary>
        /// This descriptor gets no unit, format or name metadata beyond its resource key, because
        /// the static constructor assigns it without the local property variable.
        /// </summary>
        public static PropertyDefinitions.IProperty FilterReplacementWarningMethodProperty;

        /// <summary>
        /// Each step assigns a static field and the local property at once, so the Metadata calls
        /// that follow always configure the descriptor just created. Strings read here from
        /// Properties.Resources are taken in the UI culture active when the type is initialized,
        /// and are not re-read later.
        /// </summary>
        static ErPData()
        {
            // Member-bound descriptors take the member name, which must match a public property of
            // ErPData, plus a resource key for the caption; the meaning of the two boolean flags
            // is defined by Helper.PropertyOf.
            PropertyDefinitions.IProperty property = ProducerNameProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("ProducerName", true, false,
             new Collections.ResourceValue<string>("ERPData_ProducerName"));

            property = UnitTypeProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("UnitType", true, false,
              new Collections.ResourceValue<string>("ERPData_UnitType"));

            property = TypologyProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("Typology", true, false,
             new Collections.ResourceValue<string>("ERPData_Typology"));

            property = TypeOfDriveProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("TypeOfDrive", true, false,
            new Collections.ResourceValue<string>("ERPData_TypeOfDrive"));

            // Maps the enum to localized text on each evaluation, so the current UI culture
            // applies. A value outside the three listed cases yields an empty string, and the
            // tuple's flag is true in every case.
            property = RecuperationTypeProperty = DelegateProperty.Create<ErPData, string>("RecuperationType", data =>
              {
                  string result = string.Empty;
                  switch (data.RecuperationType)
                  {
                      case Recuperator.Type.CrossPlate:
                          result = Properties.Resources.RecuperatorTypeCrossPlate;
                          break;
                      case Recuperator.Type.CounterFlow:
                          result = Properties.Resources.RecuperatorTypeCounterFlow;
                          break;
                      case Recuperator.Type.Rotational:
                          result = Properties.Resources.RecuperatorTypeRotational;
                          break;
                  }
                  return new Tuple<bool, object>(true, result);
              });
            // Delegate descriptors carry no resource key, so the caption is set directly on the
            // metadata as an already-resolved string.
            Metadata.Name[property.Metadata] = Properties.Resources.ERPData_RecuperationType;

            property = RecuperationEfficiencyProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("RecuperationEfficiency", true, false,
            new Collections.ResourceValue<string>("ERPData_RecuperationEfficiency"));
            // Effectivity is the quality used for every efficiency and leakage value here, so all
            // of them share one unit handling.
            Metadata.Quality[property.Metadata] = Effectivity.Instance;

            property = NominalVolumeFlowProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("NominalVolumeFlow", true, false,
            new Collections.ResourceValue<string>("ERPData_NominalVolumeFlow"));
            // The stored and displayed quality are both cubic meters per second, and "F3" is the
            // standard .NET fixed-point format with three decimals, so 0.25 renders as "0.250".
            Metadata.Quality[property.Metadata] = CubicMeterPerSecond.Instance;
            Metadata.DisplayQuality[property.Metadata] = CubicMeterPerSecond.Instance;
            Metadata.NumberFormat[property.Metadata] = "F3";

            property = InputPowerProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("InputPower", true, false,
            new Collections.ResourceValue<string>("ERPData_InputPower"));
            Metadata.Quality[property.Metadata] = Watt.Instance;
            // The stored quality is watts while the display quality is watts with the kilo prefix.
            // Only the display side differs, so callers must keep assigning InputPower in watts.
            Metadata.DisplayQuality[property.Metadata] = Watt.Instance.Multiply(SI.Prefixes.Kilo);
            Metadata.NumberFormat[property.Metadata] = "F3";

            property = SFPProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("SFP", true, false,
            new Collections.ResourceValue<string>("ERPData_SFP"));
            // The quality is built as watt divided by cubic meter per second, which matches a
            // specific fan power figure of power per unit of flow.
            Metadata.Quality[property.Metadata] = Watt.Instance.Divide(CubicMeterPerSecond.Instance);

            property = FlowRateProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("FlowRate", true, false,
            new Collections.ResourceValue<string>("ERPData_FlowRate"));
            Metadata.Quality[property.Metadata] = MeterPerSecond.Instance;

            // Joins the two doubles with a slash using the current culture's default number
            // formatting, so 120 and 150 give "120/150". A Pascal quality is still attached even
            // though the value is this string.
            property = PressureExtProperty = DelegateProperty.Create<ErPData, string>("PressureExt", data => new Tuple<bool, object>(true, $"{data.InletPressureExt}/{data.OutletPressureExt}"));
            Metadata.Quality[property.Metadata] = Pascal.Instance;
            // The caption is the fixed symbol followed by the localized inlet and outlet words in
            // parentheses, resolved once at type initialization.
            Metadata.Name[property.Metadata] = $"Δps,ext ({Properties.Resources.Inlet}/{Properties.Resources.Outlet})";

            property = PressureIntProperty = DelegateProperty.Create<ErPData, string>("PressureInt", data => new Tuple<bool, object>(true, $"{data.InletPressureInt}/{data.OutletPressureInt}"));
            Metadata.Quality[property.Metadata] = Pascal.Instance;
            Metadata.Name[property.Metadata] = $"Δps,int ({Properties.Resources.Inlet}/{Properties.Resources.Outlet})";

            property = PressureAddProperty = DelegateProperty.Create<ErPData, string>("PressureAdd", data => new Tuple<bool, object>(true, $"{data.InletPressureAdd}/{data.OutletPressureAdd}"));
            Metadata.Quality[property.Metadata] = Pascal.Instance;
            Metadata.Name[property.Metadata] = $"Δps,add ({Properties.Resources.Inlet}/{Properties.Resources.Outlet})";

            // Built the same way as the pressure pairs, so 0.62 and 0.6 become "0.62/0.6".
            property = FansEfficienciesProperty = DelegateProperty.Create<ErPData, string>("FansEfficiencies", data => new Tuple<bool, object>(true, $"{data.InletFanEfficiency}/{data.OutletFanEfficiency}"));
            Metadata.Name[property.Metadata] = Properties.Resources.ERPData_FansEfficiencies;
            Metadata.Quality[property.Metadata] = Effectivity.Instance;

            property = OuterLeakageProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("OuterLeakage", true, false,
            new Collections.ResourceValue<string>("ERPData_OuterLeakage"));
            Metadata.Quality[property.Metadata] = Effectivity.Instance;

            property = InnerLeakageProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("InnerLeakage", true, false,
            new Collections.ResourceValue<string>("ERPData_InnerLeakage"));
            Metadata.Quality[property.Metadata] = Effectivity.Instance;

            // Puts both consumptions, their side labels and filtration classes, and a unit suffix
            // into one string. For inlet 300 and outlet 250 the result begins "300(" and contains
            // "/250(", followed by " kWh/" and the lower-cased year name. The unit is part of the
            // text, so no Quality is set for this descriptor.
            property = FilterEnergyConsumptionProperty = DelegateProperty.Create<ErPData, string>("FilterEnergyConsumption", data => new Tuple<bool, object>(true, $"{data.InletFilterEnergyConsumption}({Properties.Resources.Inlet} {data.InletFiltrationClass})/{data.OutletFilterEnergyConsumption}({Properties.Resources.Outlet} {data.OutletFiltrationClass}) kWh/{LorsaRa.Common.Properties.Resources.Year_Name.ToLower()}"));
            Metadata.Name[property.Metadata] = Properties.Resources.ERPData_FilterEnergyConsumption;

            property = AcousticPressureProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("AcousticPressure", true, false,
            new Collections.ResourceValue<string>("ERPData_AcousticPressure"));
            Metadata.Quality[property.Metadata] = DeciBell_A.Instance;

            property = WebSiteProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("WebSite", true, false,
            new Collections.ResourceValue<string>("ERPData_WebSite"));

            FilterReplacementWarningMethodProperty = PropertyDefinitions.Helper.PropertyOf<ErPData>("FilterReplacementWarningMethod", true, false,
             new Collections.ResourceValue<string>("ERPData_FilterReplacementWarningMethod"));

        }

        /// <summary>
        /// Runs for every new instance, including those made by Activator.CreateObject and Clone,
        /// before their own values overwrite ProducerName.
        /// </summary>
        public ErPData()
        {
            // This is a resource-backed value keyed "AlvoNor", not a literal string, so how it is
            // shown depends on resource lookup.
            ProducerName = new LorsaRa.Common.Collections.ResourceValue<string>("AlvoNor");
        }

        public IMultiCulture<string> ProducerName { get; set; }

        /// <summary>
        /// UnitType and SpecificationName are plain strings. ProducerName, Typology, TypeOfDrive,
        /// FilterReplacementWarningMethod and WebSite are IMultiCulture&lt;string&gt; values.
        /// </summary>
        public string UnitType { get; set; }

        public IMultiCulture<string> Typology { get; set; }

        public IMultiCulture<string> TypeOfDrive { get; set; }

        /// <summary>
        /// Has no direct display value; RecuperationTypeProperty turns it into localized text.
        /// </summary>
        public Recuperator.Type RecuperationType { get; set; }

        public double RecuperationEfficiency { get; set; }

        public double NominalVolumeFlow { get; set; }

        public double InputPower { get; set; }

        public double SFP { get; set; }

        public double FlowRate { get; set; }

        /// <summary>
        /// The inlet and outlet pairs have no descriptors of their own. They appear only through
        /// the combined PressureExt, PressureInt, PressureAdd, FansEfficiencies and
        /// FilterEnergyConsumption strings, so renaming one changes only those lambdas and the
        /// serialization keys.
        /// </summary>
        public double InletPressureExt { get; set; }

        public double OutletPressureExt { get; set; }

        public double InletPressureInt { get; set; }

        public double OutletPressureInt { get; set; }

        public double InletPressureAdd { get; set; }

        public double OutletPressureAdd { get; set; }

        public double InletFanEfficiency { get; set; }

        public double OutletFanEfficiency { get; set; }

        public double OuterLeakage { get; set; }

        public double InnerLeakage { get; set; }

        public double InletFilterEnergyConsumption { get; set; }

        public double OutletFilterEnergyConsumption { get; set; }

        /// <summary>
        /// The filtration classes are shown only inside the FilterEnergyConsumption text, next to
        /// their energy figure.
        /// </summary>
        public FiltrationClasses InletFiltrationClass { get; set; }

        public FiltrationClasses OutletFiltrationClass { get; set; }

        public IMultiCulture<string> FilterReplacementWarningMethod { get; set; }

        public double AcousticPressure { get; set; }

        public IMultiCulture<string> WebSite { get; set; }

        /// <summary>
        /// Serialized and cloned but not returned by AvailableProperties, so it never appears among
        /// the displayed values.
        /// </summary>
        public string SpecificationName { get; set; }

        /// <summary>
        /// An iterator that reads the static fields on each enumeration, so the yield order is the
        /// display order. FilterReplacementWarningMethod comes before AcousticPressure here, unlike
        /// in the field declarations.
        /// </summary>
        public IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield return ProducerNameProperty;
                yield return UnitTypeProperty;
                yield return TypologyProperty;
                yield return TypeOfDriveProperty;
                yield return RecuperationTypeProperty;
                yield return RecuperationEfficiencyProperty;
                yield return NominalVolumeFlowProperty;
                yield return InputPowerProperty;
                yield return SFPProperty;
                yield return FlowRateProperty;
                yield return PressureExtProperty;
                yield return PressureIntProperty;
                yield return PressureAddProperty;
                yield return FansEfficienciesProperty;
                yield return OuterLeakageProperty;
                yield return InnerLeakageProperty;
                yield return FilterEnergyConsumptionProperty;
                yield return FilterReplacementWarningMethodProperty;
                yield return AcousticPressureProperty;
                yield return WebSiteProperty;
            }
        }

        /// <summary>
        /// Every key written here must equal the key read in Activator.FillProperties, or that
        /// member is lost on a round trip. The keys use the member names, not the descriptor names,
        /// so the inlet and outlet values are stored separately rather than as combined strings.
        /// </summary>
        public void Serialize(ISerializationData data)
        {
            data.Add(ProducerName, "ProducerName");
            data.Add(UnitType, "UnitType");
            data.Add(Typology, "Typology");
            data.Add(TypeOfDrive, "TypeOfDrive");
            data.Add(RecuperationType, "RecuperationType");
            data.Add(RecuperationEfficiency, "RecuperationEfficiency");
            data.Add(NominalVolumeFlow, "NominalVolumeFlow");
            data.Add(InputPower, "InputPower");
            data.Add(SFP, "SFP");
            data.Add(FlowRate, "FlowRate");
            data.Add(InletPressureExt, "InletPressureExt");
            data.Add(OutletPressureExt, "OutletPressureExt");
            data.Add(InletPressureInt, "InletPressureInt");
            data.Add(OutletPressureInt, "OutletPressureInt");
            data.Add(InletPressureAdd, "InletPressureAdd");
            data.Add(OutletPressureAdd, "OutletPressureAdd");
            data.Add(InletFanEfficiency, "InletFanEfficiency");
            data.Add(OutletFanEfficiency, "OutletFanEfficiency");
            data.Add(OuterLeakage, "OuterLeakage");
            data.Add(InnerLeakage, "InnerLeakage");
            data.Add(InletFilterEnergyConsumption, "InletFilterEnergyConsumption");
            data.Add(OutletFilterEnergyConsumption, "OutletFilterEnergyConsumption");
            data.Add(InletFiltrationClass, "InletFiltrationClass");
            data.Add(OutletFiltrationClass, "OutletFiltrationClass");
            data.Add(FilterReplacementWarningMethod, "FilterReplacementWarningMethod");
            data.Add(AcousticPressure, "AcousticPressure");
            data.Add(WebSite, "WebSite");
            data.Add(SpecificationName, "SpecificationName");
        }

        /// <summary>
        /// Splits restoring into two steps: CreateObject ignores the data and returns a default
        /// instance, and FillProperties then writes each serialized key into it.
        /// </summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties
            {
                get { return true; }
            }

            public object CreateObject(IDeserializationData data)
            {
                return new ErPData();
            }

            /// <summary>
            /// The item must be an ErPData, because each line casts it with as and dereferences the
            /// result. Only UnitType is read through the overload that takes a default of null;
            /// every other key uses the one-argument form.
            /// </summary>
            public void FillProperties(IDeserializationData data, object item)
            {
                (item as ErPData).ProducerName = data.GetPropertyValue<IMultiCulture<string>>("ProducerName");
                (item as ErPData).UnitType = data.GetPropertyValue<string>("UnitType", null);
                (item as ErPData).Typology = data.GetPropertyValue<IMultiCulture<string>>("Typology");
                (item as ErPData).TypeOfDrive = data.GetPropertyValue<IMultiCulture<string>>("TypeOfDrive");
                (item as ErPData).RecuperationType = data.GetPropertyValue<Recuperator.Type>("RecuperationType");
                (item as ErPData).RecuperationEfficiency = data.GetPropertyValue<double>("RecuperationEfficiency");
                (item as ErPData).NominalVolumeFlow = data.GetPropertyValue<double>("NominalVolumeFlow");
                (item as ErPData).InputPower = data.GetPropertyValue<double>("InputPower");
                (item as ErPData).SFP = data.GetPropertyValue<double>("SFP");
                (item as ErPData).FlowRate = data.GetPropertyValue<double>("FlowRate");
                (item as ErPData).InletPressureExt = data.GetPropertyValue<double>("InletPressureExt");
                (item as ErPData).OutletPressureExt = data.GetPropertyValue<double>("OutletPressureExt");
                (item as ErPData).InletPressureInt = data.GetPropertyValue<double>("InletPressureInt");
                (item as ErPData).OutletPressureInt = data.GetPropertyValue<double>("OutletPressureInt");
                (item as ErPData).InletPressureAdd = data.GetPropertyValue<double>("InletPressureAdd");
                (item as ErPData).OutletPressureAdd = data.GetPropertyValue<double>("OutletPressureAdd");
                (item as ErPData).InletFanEfficiency = data.GetPropertyValue<double>("InletFanEfficiency");
                (item as ErPData).OutletFanEfficiency = data.GetPropertyValue<double>("OutletFanEfficiency");
                (item as ErPData).OuterLeakage = data.GetPropertyValue<double>("OuterLeakage");
                (item as ErPData).InnerLeakage = data.GetPropertyValue<double>("InnerLeakage");
                (item as ErPData).InletFilterEnergyConsumption = data.GetPropertyValue<double>("InletFilterEnergyConsumption");
                (item as ErPData).OutletFilterEnergyConsumption = data.GetPropertyValue<double>("OutletFilterEnergyConsumption");
                (item as ErPData).InletFiltrationClass = data.GetPropertyValue<FiltrationClasses>("InletFiltrationClass");
                (item as ErPData).OutletFiltrationClass = data.GetPropertyValue<FiltrationClasses>("OutletFiltrationClass");
                (item as ErPData).FilterReplacementWarningMethod = data.GetPropertyValue<IMultiCulture<string>>("FilterReplacementWarningMethod");
                (item as ErPData).AcousticPressure = data.GetPropertyValue<double>("AcousticPressure");
                (item as ErPData).WebSite = data.GetPropertyValue<IMultiCulture<string>>("WebSite");
                (item as ErPData).SpecificationName = data.GetPropertyValue<string>("SpecificationName");

            }
        }

        /// <summary>
        /// The initializer runs after the constructor, so the default ProducerName is replaced by
        /// this instance's value. Doubles and enums are copied, while the
        /// IMultiCulture&lt;string&gt; and string members are assigned by reference, so the clone
        /// shares those objects with the original.
        /// </summary>
        public object Clone()
        {
            return new ErPData
            {
                ProducerName = ProducerName,
                UnitType = UnitType,
                Typology = Typology,
                TypeOfDrive = TypeOfDrive,
                RecuperationType = RecuperationType,
                RecuperationEfficiency = RecuperationEfficiency,
                NominalVolumeFlow = NominalVolumeFlow,
                InputPower = InputPower,
                SFP = SFP,
                FlowRate = FlowRate,
                InletPressureExt = InletPressureExt,
                OutletPressureExt = OutletPressureExt,
                InletPressureInt = InletPressureInt,
                OutletPressureInt = OutletPressureInt,
                InletPressureAdd = InletPressureAdd,
                OutletPressureAdd = OutletPressureAdd,
                InletFanEfficiency = InletFanEfficiency,
                OutletFanEfficiency = OutletFanEfficiency,
                OuterLeakage = OuterLeakage,
                InnerLeakage = InnerLeakage,
                InletFilterEnergyConsumption = InletFilterEnergyConsumption,
                OutletFilterEnergyConsumption = OutletFilterEnergyConsumption,
                InletFiltrationClass = InletFiltrationClass,
                OutletFiltrationClass = OutletFiltrationClass,
                FilterReplacementWarningMethod = FilterReplacementWarningMethod,
                AcousticPressure = AcousticPressure,
                WebSite = WebSite,
                SpecificationName = SpecificationName
            };
        }
    }
}
