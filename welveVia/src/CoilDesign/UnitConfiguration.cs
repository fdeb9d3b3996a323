/*
 * Holds the measurement unit chosen for each quantity in the coil design data. There is one
 * enum-typed property per quantity, plus two presets that fill those properties in one pass. The
 * constructor applies the metric preset, so a new instance stays metric until
 * InitializeImperialUnits or individual setters change it. The imperial preset assigns fewer
 * properties than the metric one, so the power, pressure and humidity properties keep whatever
 * they held before it runs. Each unit enum tags its members with a StringValue label, and Dispose
 * and the finalizer both route through ReleaseResources, which only tracks a flag.
 */
using System;

namespace CoilDesign {

    /// <summary>
    /// Every property is a plain get/set wrapper over its own private field with no checks, so any
    /// value of the enum type can be stored, including an integer cast outside the declared
    /// members.
    /// </summary>
    internal class UnitConfiguration : System.IDisposable {
        /// <summary>
        /// Only ReleaseResources reads or writes this flag, so properties and presets keep working
        /// after disposal.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Applies the metric preset at construction. Without this call every property would hold
        /// its enum's first member (value 0): ActiveLinearMeasure_DM_FL would still be Millimeter,
        /// but ActivePowerMeasure would be Kilowatt rather than Watt.
        /// </summary>
        internal UnitConfiguration() {
            InitializeMetricUnits();
        }

        /// <summary>
        /// Finalizer path passes false. It runs only if Dispose has not already suppressed
        /// finalization for this instance.
        /// </summary>
        ~UnitConfiguration() {
            ReleaseResources(false);
        }

        /// <summary>
        /// Explicit disposal passes true. Repeated calls do nothing further because
        /// ReleaseResources returns early once the flag is set.
        /// </summary>
        public void Dispose() {
            ReleaseResources(true);
            // Tells the runtime not to run the finalizer, so ReleaseResources is not entered a
            // second time after an explicit Dispose.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Assigns the metric unit for every quantity property except ActiveAirDensityDaMaMeasure,
        /// which neither preset touches. Because it also assigns power, pressure and humidity,
        /// calling it after InitializeImperialUnits fully restores the metric state for every
        /// property it covers.
        /// </summary>
        internal void InitializeMetricUnits() {
            this.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Millimeter;
            this.ActiveLinearMeasure_DM_FH_MAX = UnitConfiguration.LinearUnit.Millimeter;
            this.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Millimeter;
            this.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Millimeter;
            this.ActiveAltitudeMeasure = UnitConfiguration.AltitudeUnit.Meter;
            // All eleven ActiveTemperatureMeasure properties are set to Kelvin, not Celsius, so
            // temperature values under this preset carry the Kelvin member's label.
            this.ActiveTemperatureMeasure_TH_EAT_DB = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_EAT_WB = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_EFT = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_LAT_DB_RQ = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_LFT = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_ST_SG = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_ST_HG = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_SUP_HTG = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_TC = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_DT_SUB = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveTemperatureMeasure_TH_DT_SUR = UnitConfiguration.TemperatureUnit.Kelvin;
            this.ActiveWeightMeasure = UnitConfiguration.WeightUnit.Kilogram;
            // Power is assigned only by this preset and by the setter; InitializeImperialUnits
            // leaves it alone, so Watt survives a later switch to imperial.
            this.ActivePowerMeasure = UnitConfiguration.PowerUnit.Watt;
            this.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicMeterPerHour;
            this.ActiveVelocityMeasure = UnitConfiguration.VelocityUnit.MeterPerSecond;
            this.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerSecond;
            this.ActiveAirMassDaFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerSecond;
            this.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.KilogramPerSecond;
            // Pascal likewise stays in place after the imperial preset, which has no pressure
            // assignment.
            this.ActivePressureMeasure = UnitConfiguration.PressureUnit.Pascal;
            // GrainPerKilogram also persists through the imperial preset, which does not assign
            // humidity.
            this.ActiveAirUmidityMeasure = UnitConfiguration.HumidityUnit.GrainPerKilogram;
            this.ActiveAirDensityMaMeasure = UnitConfiguration.AirDensityUnit.KilogramPerCubicMeter;
            this.ActiveAirDensityDaMeasure = UnitConfiguration.AirDensityUnit.KilogramPerCubicMeter;
            this.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.CubicMeterPerHour;
            this.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.KilogramPerSecond;
        }
        
        /// <summary>
        /// Switches the covered properties to inches, feet, Fahrenheit, feet per second and pounds.
        /// It does not assign ActivePowerMeasure, ActivePressureMeasure or ActiveAirUmidityMeasure.
        /// So after construction followed by this call, those three still read Watt, Pascal and
        /// GrainPerKilogram. Every assignment is a constant, so calling it twice has the same
        /// effect as calling it once.
        /// </summary>
        internal void InitializeImperialUnits() {
            this.ActiveLinearMeasure_DM_FL = UnitConfiguration.LinearUnit.Inch;
            this.ActiveLinearMeasure_DM_FH_MAX = UnitConfiguration.LinearUnit.Inch;
            this.ActiveLinearMeasure_PA = UnitConfiguration.LinearUnit.Inch;
            this.ActiveLinearMeasure_DM_LG_CAP = UnitConfiguration.LinearUnit.Inch;
            this.ActiveAltitudeMeasure = UnitConfiguration.AltitudeUnit.Foot;
            this.ActiveTemperatureMeasure_TH_EAT_DB = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_EAT_WB = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_EFT = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_LAT_DB_RQ = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_LFT = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_ST_SG = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_ST_HG = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_SUP_HTG = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_TC = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_DT_SUB = UnitConfiguration.TemperatureUnit.Fahrenheit;
            this.ActiveTemperatureMeasure_TH_DT_SUR = UnitConfiguration.TemperatureUnit.Fahrenheit;
            // The weight property is set to WeightUnit.Liter, the only member that enum declares
            // besides Kilogram.
            this.ActiveWeightMeasure = UnitConfiguration.WeightUnit.Liter;
            // Air volume flow is chosen from VolumeFlowUnit, while fluid flow further down uses
            // the separate FluidFlowUnit enum, even though both pick a cubic-foot-per-second
            // member.
            this.ActiveFlowMeasure = UnitConfiguration.VolumeFlowUnit.CubicFootPerSecond;
            this.ActiveVelocityMeasure = UnitConfiguration.VelocityUnit.FootPerSecond;
            this.ActiveAirMassFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerSecond;
            this.ActiveAirMassDaFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerSecond;
            this.ActiveAirMassMaFlowMeasure = UnitConfiguration.AirMassFlowUnit.PoundPerSecond;
      
            // Both air density properties change to PoundPerCubicFoot; ActiveAirDensityDaMaMeasure
            // is not among them and keeps its previous value.
            this.ActiveAirDensityMaMeasure = UnitConfiguration.AirDensityUnit.PoundPerCubicFoot;
            this.ActiveAirDensityDaMeasure = UnitConfiguration.AirDensityUnit.PoundPerCubicFoot;
            this.ActiveFluidFlowMeasure = UnitConfiguration.FluidFlowUnit.CubicFootPerSecond;
            this.ActiveFluidMassFlowMeasure = UnitConfiguration.FluidMassFlowUnit.PoundPerSecond;
        }
        
        /// <summary>
        /// Backing field for ActiveAirDensityMaMeasure; both presets assign it.
        /// </summary>
        private UnitConfiguration.AirDensityUnit activeAirDensityMaMeasure;
        
        internal UnitConfiguration.AirDensityUnit ActiveAirDensityMaMeasure {
            get {
                return this.activeAirDensityMaMeasure;
            }
            set {
                this.activeAirDensityMaMeasure = value;
            }
        }

        private UnitConfiguration.AirDensityUnit activeAirDensityDaMeasure;
        
        internal UnitConfiguration.AirDensityUnit ActiveAirDensityDaMeasure {
            get {
                return this.activeAirDensityDaMeasure;
            }
            set {
                this.activeAirDensityDaMeasure = value;
            }
        }

        /// <summary>
        /// Neither the constructor nor either preset assigns this field. Unless a caller uses the
        /// setter, it holds AirDensityUnit value 0, KilogramPerCubicMeter.
        /// </summary>
        private UnitConfiguration.AirDensityUnit activeAirDensityDaMaMeasure;
        
        internal UnitConfiguration.AirDensityUnit ActiveAirDensityDaMaMeasure {
            get {
                return this.activeAirDensityDaMaMeasure;
            }
            set {
                this.activeAirDensityDaMaMeasure = value;
            }
        }

        /// <summary>
        /// Member order fixes the underlying integers (KilogramPerCubicMeter = 0, PoundPerCubicFoot
        /// = 1). Reordering changes which unit an unassigned field defaults to and which unit any
        /// stored integer maps to.
        /// </summary>
        internal enum AirDensityUnit {
            
            [ StringValue("kgp/m3") ]
            KilogramPerCubicMeter,
            
            [ StringValue("lbm/ft3") ]
            PoundPerCubicFoot,
        }

        /// <summary>
        /// The four LinearUnit properties, with suffixes DM_FL, DM_FH_MAX, PA and DM_LG_CAP, each
        /// have their own field so they can be switched independently, even though both presets
        /// give them the same unit.
        /// </summary>
        private UnitConfiguration.LinearUnit activeLinearMeasureDmFl;
        
        internal UnitConfiguration.LinearUnit ActiveLinearMeasure_DM_FL {
            get {
                return this.activeLinearMeasureDmFl;
            }
            set {
                this.activeLinearMeasureDmFl = value;
            }
        }

        private UnitConfiguration.LinearUnit activeLinearMeasureDmFhMax;
        
        internal UnitConfiguration.LinearUnit ActiveLinearMeasure_DM_FH_MAX {
            get {
                return this.activeLinearMeasureDmFhMax;
            }
            set {
                this.activeLinearMeasureDmFhMax = value;
            }
        }

        private UnitConfiguration.LinearUnit activeLinearMeasurePa;
        
        internal UnitConfiguration.LinearUnit ActiveLinearMeasure_PA {
            get {
                return this.activeLinearMeasurePa;
            }
            set {
                this.activeLinearMeasurePa = value;
            }
        }

        private UnitConfiguration.LinearUnit activeLinearMeasureDmLgCap;
        
        internal UnitConfiguration.LinearUnit ActiveLinearMeasure_DM_LG_CAP {
            get {
                return this.activeLinearMeasureDmLgCap;
            }
            set {
                this.activeLinearMeasureDmLgCap = value;
            }
        }

        /// <summary>
        /// Each member carries a StringValue attribute with its display text. The same text can
        /// occur in more than one enum ("ft" and "m" appear here and in AltitudeUnit), so a label
        /// alone does not identify its enum. Foot and Meter are declared here but neither preset
        /// selects them.
        /// </summary>
        internal enum LinearUnit {
            
            [ StringValue("mm") ]
            Millimeter,
            
            [ StringValue("ft") ]
            Foot,
            
            [ StringValue("m") ]
            Meter,
            
            [ StringValue("inc") ]
            Inch,
        }

        /// <summary>
        /// Altitude uses its own enum, separate from LinearUnit, so the presets can only pick Meter
        /// or Foot for it, never millimetres or inches.
        /// </summary>
        private UnitConfiguration.AltitudeUnit activeAltitudeMeasure;
        
        internal UnitConfiguration.AltitudeUnit ActiveAltitudeMeasure {
            get {
                return this.activeAltitudeMeasure;
            }
            set {
                this.activeAltitudeMeasure = value;
            }
        }

        internal enum AltitudeUnit {
            
            [ StringValue("ft") ]
            Foot,
            
            [ StringValue("m") ]
            Meter,
        }

        /// <summary>
        /// First of eleven temperature fields. Each TH_ suffix has its own field and property, and
        /// each preset sets all eleven to one unit, Kelvin or Fahrenheit.
        /// </summary>
        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThLatDbRq;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_LAT_DB_RQ {
            get {
                return this.activeTemperatureMeasureThLatDbRq;
            }
            set {
                this.activeTemperatureMeasureThLatDbRq = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThEatDb;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_EAT_DB {
            get {
                return this.activeTemperatureMeasureThEatDb;
            }
            set {
                this.activeTemperatureMeasureThEatDb = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThEatWb;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_EAT_WB {
            get {
                return this.activeTemperatureMeasureThEatWb;
            }
            set {
                this.activeTemperatureMeasureThEatWb = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThEft;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_EFT {
            get {
                return this.activeTemperatureMeasureThEft;
            }
            set {
                this.activeTemperatureMeasureThEft = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThLft;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_LFT {
            get {
                return this.activeTemperatureMeasureThLft;
            }
            set {
                this.activeTemperatureMeasureThLft = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThStSg;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_ST_SG {
            get {
                return this.activeTemperatureMeasureThStSg;
            }
            set {
                this.activeTemperatureMeasureThStSg = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThStHg;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_ST_HG {
            get {
                return this.activeTemperatureMeasureThStHg;
            }
            set {
                this.activeTemperatureMeasureThStHg = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThSupHtg;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_SUP_HTG {
            get {
                return this.activeTemperatureMeasureThSupHtg;
            }
            set {
                this.activeTemperatureMeasureThSupHtg = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThTc;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_TC {
            get {
                return this.activeTemperatureMeasureThTc;
            }
            set {
                this.activeTemperatureMeasureThTc = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThDtSub;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_DT_SUB {
            get {
                return this.activeTemperatureMeasureThDtSub;
            }
            set {
                this.activeTemperatureMeasureThDtSub = value;
            }
        }

        private UnitConfiguration.TemperatureUnit activeTemperatureMeasureThDtSur;
        
        internal UnitConfiguration.TemperatureUnit ActiveTemperatureMeasure_TH_DT_SUR {
            get {
                return this.activeTemperatureMeasureThDtSur;
            }
            set {
                this.activeTemperatureMeasureThDtSur = value;
            }
        }

        /// <summary>
        /// Celsius is member 0, so a temperature field left unassigned would read Celsius. Neither
        /// preset chooses it, so it only appears through a setter.
        /// </summary>
        internal enum TemperatureUnit {
            
            [ StringValue("°C") ]
            Celsius,
            
            [ StringValue("°K") ]
            Kelvin,
            
            [ StringValue("°F") ]
            Fahrenheit,
        }

        /// <summary>
        /// Weight field, moved between Kilogram and Liter by the two presets.
        /// </summary>
        private UnitConfiguration.WeightUnit activeWeightMeasure;
        
        internal UnitConfiguration.WeightUnit ActiveWeightMeasure {
            get {
                return this.activeWeightMeasure;
            }
            set {
                this.activeWeightMeasure = value;
            }
        }

        /// <summary>
        /// Kilogram is 0 and Liter is 1; the imperial preset selects Liter.
        /// </summary>
        internal enum WeightUnit {
            
            [ StringValue("kg") ]
            Kilogram,
            
            [ StringValue("l") ]
            Liter,
        }

        /// <summary>
        /// Holds Watt from the constructor; only the metric preset and the setter change it.
        /// </summary>
        private UnitConfiguration.PowerUnit activePowerMeasure;
        
        internal UnitConfiguration.PowerUnit ActivePowerMeasure {
            get {
                return this.activePowerMeasure;
            }
            set {
                this.activePowerMeasure = value;
            }
        }

        /// <summary>
        /// Kilowatt is member 0, so the metric preset's explicit Watt assignment is what makes a
        /// new instance report Watt rather than Kilowatt.
        /// </summary>
        internal enum PowerUnit {
            
            [ StringValue("kW") ]
            Kilowatt,
            
            [ StringValue("W") ]
            Watt,
            
            [ StringValue("kcal/h") ]
            KilocaloriePerHour,
            
            [ StringValue("BTU/h") ]
            BtuPerHour,
        }

        /// <summary>
        /// Liquid volume flow field, set to cubic metres per hour by the metric preset and cubic
        /// feet per second by the imperial one.
        /// </summary>
        private UnitConfiguration.FluidFlowUnit activeFluidFlowMeasure;
        
        internal UnitConfiguration.FluidFlowUnit ActiveFluidFlowMeasure {
            get {
                return this.activeFluidFlowMeasure;
            }
            set {
                this.activeFluidFlowMeasure = value;
            }
        }

        /// <summary>
        /// Includes litre and gallon members that VolumeFlowUnit lacks. Its "m3/h" and "ft3/m"
        /// labels repeat labels in VolumeFlowUnit, so text alone does not tell the two enums apart.
        /// </summary>
        internal enum FluidFlowUnit {
            
            [ StringValue("m3/h") ]
            CubicMeterPerHour,
            
            [ StringValue("ft3/m") ]
            CubicFootPerMinute,
            
            [ StringValue("ft3/s") ]
            CubicFootPerSecond,
            
            [ StringValue("l/h") ]
            LiterPerHour,
            
            [ StringValue("l/s") ]
            LiterPerSecond,
            
            [ StringValue("GPM") ]
            GallonPerMinute,
        }

        /// <summary>
        /// Air volume flow property, typed by VolumeFlowUnit rather than FluidFlowUnit. The two
        /// enums share some labels but not integers: CubicFootPerSecond is 6 here and 2 in
        /// FluidFlowUnit, so an integer cast between them picks a different unit or, for 6, no
        /// declared member.
        /// </summary>
        private UnitConfiguration.VolumeFlowUnit activeFlowMeasure;
        
        internal UnitConfiguration.VolumeFlowUnit ActiveFlowMeasure {
            get {
                return this.activeFlowMeasure;
            }
            set {
                this.activeFlowMeasure = value;
            }
        }

        /// <summary>
        /// Declares two distinct members for cubic feet per minute: CubicFeetPerMinute labelled
        /// "cfm" (3) and CubicFootPerMinute labelled "ft3/m" (5). A comparison against one will not
        /// match the other.
        /// </summary>
        internal enum VolumeFlowUnit {
            
            [ StringValue("m3/h") ]
            CubicMeterPerHour,
            
            [ StringValue("m3/min") ]
            CubicMeterPerMinute,
            
            [ StringValue("m3/sec") ]
            CubicMeterPerSecond,
            
            [ StringValue("cfm") ]
            CubicFeetPerMinute,
            
            [ StringValue("ft3/h") ]
            CubicFootPerHour,
            
            [ StringValue("ft3/m") ]
            CubicFootPerMinute,
            
            [ StringValue("ft3/s") ]
            CubicFootPerSecond,
        }

        /// <summary>
        /// Velocity field, moved between MeterPerSecond and FootPerSecond by the presets.
        /// </summary>
        private UnitConfiguration.VelocityUnit activeVelocityMeasure;
        
        internal UnitConfiguration.VelocityUnit ActiveVelocityMeasure {
            get {
                return this.activeVelocityMeasure;
            }
            set {
                this.activeVelocityMeasure = value;
            }
        }

        /// <summary>
        /// MeterPerSecond is member 0, matching the metric preset, so an unassigned field and a
        /// metric instance agree.
        /// </summary>
        internal enum VelocityUnit {
            
            [ StringValue("m/s") ]
            MeterPerSecond,
            
            [ StringValue("ft/s") ]
            FootPerSecond,
        }

        /// <summary>
        /// Humidity field. The metric preset's GrainPerKilogram stays through the imperial preset
        /// because that preset does not assign it.
        /// </summary>
        private UnitConfiguration.HumidityUnit activeAirUmidityMeasure;
        
        internal UnitConfiguration.HumidityUnit ActiveAirUmidityMeasure {
            get {
                return this.activeAirUmidityMeasure;
            }
            set {
                this.activeAirUmidityMeasure = value;
            }
        }

        /// <summary>
        /// GrainPerKilogram is member 0 and is also the metric choice, so an unassigned humidity
        /// field and the metric preset give the same value.
        /// </summary>
        internal enum HumidityUnit {
            
            [ StringValue("gr/kg") ]
            GrainPerKilogram,
            
            [ StringValue("kg/kg") ]
            KilogramPerKilogram,
            
            [ StringValue("gr/gr") ]
            GrainPerGrain,
            
            [ StringValue("oz/lb") ]
            OuncePerPound,
            
            [ StringValue("kgv/kg") ]
            KilogramVaporPerKilogram,
        }

        /// <summary>
        /// First of three air mass flow properties (plain, Da and Ma), all typed by
        /// AirMassFlowUnit. The presets always move them together between KilogramPerSecond and
        /// PoundPerSecond.
        /// </summary>
        private UnitConfiguration.AirMassFlowUnit activeAirMassFlowMeasure;
        
        internal UnitConfiguration.AirMassFlowUnit ActiveAirMassFlowMeasure {
            get {
                return this.activeAirMassFlowMeasure;
            }
            set {
                this.activeAirMassFlowMeasure = value;
            }
        }

        private UnitConfiguration.AirMassFlowUnit activeAirMassDaFlowMeasure;
        
        internal UnitConfiguration.AirMassFlowUnit ActiveAirMassDaFlowMeasure {
            get {
                return this.activeAirMassDaFlowMeasure;
            }
            set {
                this.activeAirMassDaFlowMeasure = value;
            }
        }

        private UnitConfiguration.AirMassFlowUnit activeAirMassMaFlowMeasure;
        
        internal UnitConfiguration.AirMassFlowUnit ActiveAirMassMaFlowMeasure {
            get {
                return this.activeAirMassMaFlowMeasure;
            }
            set {
                this.activeAirMassMaFlowMeasure = value;
            }
        }

        /// <summary>
        /// AirMassFlowUnit and FluidMassFlowUnit declare the same six members in the same order
        /// with the same labels, so their integers line up (PoundPerSecond is 3 in both). They are
        /// still different types, and moving a value between them needs an explicit cast.
        /// </summary>
        internal enum AirMassFlowUnit {
            
            [ StringValue("kg/s") ]
            KilogramPerSecond,
            
            [ StringValue("kg/h") ]
            KilogramPerHour,
            
            [ StringValue("kg/min") ]
            KilogramPerMinute,
            
            [ StringValue("lb/s") ]
            PoundPerSecond,
            
            [ StringValue("lb/min") ]
            PoundPerMinute,
            
            [ StringValue("lb/h") ]
            PoundPerHour,
        }

        /// <summary>
        /// Fluid mass flow field, following the same preset pair as air mass flow: kg/s for metric,
        /// lb/s for imperial.
        /// </summary>
        private UnitConfiguration.FluidMassFlowUnit activeFluidMassFlowMeasure;
        
        internal UnitConfiguration.FluidMassFlowUnit ActiveFluidMassFlowMeasure {
            get {
                return this.activeFluidMassFlowMeasure;
            }
            set {
                this.activeFluidMassFlowMeasure = value;
            }
        }

        internal enum FluidMassFlowUnit {
            
            [ StringValue("kg/s") ]
            KilogramPerSecond,
            
            [ StringValue("kg/h") ]
            KilogramPerHour,
            
            [ StringValue("kg/min") ]
            KilogramPerMinute,
            
            [ StringValue("lb/s") ]
            PoundPerSecond,
            
            [ StringValue("lb/min") ]
            PoundPerMinute,
            
            [ StringValue("lb/h") ]
            PoundPerHour,
        }

        /// <summary>
        /// Pressure field. Only the metric preset assigns it (Pascal), so it keeps that value when
        /// the imperial preset runs.
        /// </summary>
        private UnitConfiguration.PressureUnit activePressureMeasure;
        
        internal UnitConfiguration.PressureUnit ActivePressureMeasure {
            get {
                return this.activePressureMeasure;
            }
            set {
                this.activePressureMeasure = value;
            }
        }

        /// <summary>
        /// Pascal is member 0, matching the metric preset. Members are not ordered by magnitude:
        /// Kilopascal is declared after the water-column units and has integer 6.
        /// </summary>
        internal enum PressureUnit {
            
            [ StringValue("Pa") ]
            Pascal,
            
            [ StringValue("mbar") ]
            Millibar,
            
            [ StringValue("bar") ]
            Bar,
            
            [ StringValue("PSI") ]
            PoundPerSquareInch,
            
            [ StringValue("mm H2O") ]
            MillimeterWaterColumn,
            
            [ StringValue("inch H2O") ]
            InchWaterColumn,
            
            [ StringValue("kPa") ]
            Kilopascal,
            
            [ StringValue("m H2O") ]
            MeterWaterColumn,
            
            [ StringValue("ft H2O") ]
            FootWaterColumn,
        }

        /// <summary>
        /// Dispose calls this with true and the finalizer with false. The argument is not read
        /// here, since the class holds nothing beyond enum fields and the flag. Being virtual, it
        /// can be overridden by a derived class, and an override that calls this base version also
        /// sets the flag.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing) {
            // The early return makes any call after the first, such as a second Dispose, do
            // nothing.
            if (this.disposed) {
                return;
            }

            // The flag is set only after the check and never reset, so the guard holds for the
            // rest of the instance's life.
            this.disposed = true;
        }
    }
}
