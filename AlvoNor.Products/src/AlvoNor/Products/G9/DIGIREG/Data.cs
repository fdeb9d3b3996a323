/*
 * Holds one air-handling regulator setup as a set of component products and decides which of them
 * make up the assembly. Each component sits in a private field behind a public property whose
 * setter goes through the base class's SetValue, and four of those properties are also exposed as
 * writable property descriptors. The Components getter filters the stored parts by fan control
 * type, actuator container and a disable flag, and adds a lazily built COP or CAV set. Serialize
 * and the nested Activator write and read the same names, and DoClone deep-copies the parts and
 * re-registers them with the clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.DIGIREG
{
    /// <summary>
    /// The component fields start out null, and a null component is simply left out of Components,
    /// so any subset of parts can be configured.
    /// </summary>
    public class Data : LorsaRa.Products.Regulators.CompoundData
    {

    #region Properties

        /// <summary>
        /// Descriptors for the four regulator properties, built from the property names on this
        /// type; the names must match the public properties below. The true argument's meaning
        /// belongs to the helper and is not decided here.
        /// </summary>
        public static readonly IProperty InletFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFanRegulator", true);
        public static readonly IProperty ExhaustFanRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFanRegulator", true);
        public static readonly IProperty ElectricHeaterRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ElectricHeaterRegulator", true);
        public static readonly IProperty WaterHeaterRegulatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("WaterHeaterRegulator", true);

        /// <summary>
        /// Runs once before the type is first used, so the four descriptors already have their
        /// read-only flags cleared before any instance or AvailableProperties call sees them.
        /// </summary>
        static Data()
        {
            MakeWritable(InletFanRegulatorProperty);
            MakeWritable(ExhaustFanRegulatorProperty);
            MakeWritable(ElectricHeaterRegulatorProperty);
            MakeWritable(WaterHeaterRegulatorProperty);
        }

        /// <summary>
        /// Sets all three read-only metadata flags of the descriptor to false, which covers the
        /// value, its accessor and the property as a whole. Clearing only one would leave the other
        /// two at whatever the descriptor was created with.
        /// </summary>
        private static void MakeWritable(IProperty property)
        {
            Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            Metadata.IsReadOnlyValue[property.Metadata] = false;
            Metadata.IsReadOnly[property.Metadata] = false;
        }

        #endregion Properties

    #region Fields

        private Product _controlUnit;
        private Product _inletFanRegulator;
        private Product _exhaustFanRegulator;
        private Product _electricHeaterRegulator;
        private Product _waterHeaterRegulator;
        private Product _waterCoolerRegulator;
        private Product _directEvaporatorRegulator;
        private Product _inletActuator;
        private Product _exhaustActuator;
        private Product _inletFanPressureSensor;
        private Product _inletFilterPressureSensor;
        private Product _exhaustFilterPressureSensor;
        private Product _externalInletInputThermalSensor;
        private Product _externalInletOutputThermalSensor;
        private Product _inletInputThermalSensor;
        private Product _inletOutputThermalSensor;
        private Product _exhaustInputThermalSensor;
        private Product _exhaustOutputThermalSensor;
        private Product _waterHeaterIcingSensor;
        private Product _recuperatorIcingSensor;
        private Product _copSet;
        private Product _cavSet;

        #endregion Fields

    #region Public Methods

        /// <summary>
        /// Adds the four regulator descriptors after the inherited ones, so callers that list
        /// editable properties see the base set first and then these.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                return LorsaRa.Common.Collections.Helper.Concat(
                    base.AvailableProperties,
                    InletFanRegulatorProperty,
                    ExhaustFanRegulatorProperty,
                    ElectricHeaterRegulatorProperty,
                    WaterHeaterRegulatorProperty
                    );
            }
        }

        #endregion Public Methods

    #region Overrides

        public override IEnumerable<Product> Components
        {
            // Built lazily with yield, so the conditions are checked each time the sequence is
            // enumerated, against the current property values. The order of the yields is the
            // order of the parts in the result.
            get
            {
                if (ControlUnit != null)
                    yield return ControlUnit;

                // A fan regulator counts as a component only when its specification is a fan
                // specification whose control type is not MultiStateMotor. For example, a fan with
                // CAV control is listed, while a multi-state motor fan or a product with some
                // other kind of specification is left out.
                if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification
                    && (InletFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
                    yield return InletFanRegulator;
                if (ExhaustFanRegulator != null && ExhaustFanRegulator.Specification is Fan.Specification
                    && (ExhaustFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
                    yield return ExhaustFanRegulator;

                if (ElectricHeaterRegulator != null)
                    yield return ElectricHeaterRegulator;

                if (WaterHeaterRegulator != null)
                    yield return WaterHeaterRegulator;

                if (WaterCoolerRegulator != null)
                    yield return WaterCoolerRegulator;

                if (DirectEvaporatorRegulator != null)
                    yield return DirectEvaporatorRegulator;

                // An actuator is listed only when it has a container and that container's
                // specification is not a Specification. An actuator with no container, or one held
                // inside such a container, is left out here.
                if (InletActuator != null && InletActuator.Container != null && !(InletActuator.Container.Specification is Specification))
                    yield return InletActuator;

                if (ExhaustActuator != null && ExhaustActuator.Container != null && !(ExhaustActuator.Container.Specification is Specification))
                    yield return ExhaustActuator;

                if (InletFanPressureSensor != null)
                    yield return InletFanPressureSensor;

                if (InletFilterPressureSensor != null)
                    yield return InletFilterPressureSensor;

                if (ExhaustFilterPressureSensor != null)
                    yield return ExhaustFilterPressureSensor;

                if (ExternalInletInputThermalSensor != null)
                    yield return ExternalInletInputThermalSensor;

                // With the disable flag set, the external inlet output sensor stays stored in its
                // field but is dropped from the component list.
                if (ExternalInletOutputThermalSensor != null && !ExternalInletOutputThermalSensorDisabled)
                    yield return ExternalInletOutputThermalSensor;

                if (InletInputThermalSensor != null)
                    yield return InletInputThermalSensor;

                if (InletOutputThermalSensor != null)
                    yield return InletOutputThermalSensor;

                if (ExhaustInputThermalSensor != null)
                    yield return ExhaustInputThermalSensor;

                if (ExhaustOutputThermalSensor != null)
                    yield return ExhaustOutputThermalSensor;

                if (WaterHeaterIcingSensor != null)
                    yield return WaterHeaterIcingSensor;

                if (RecuperatorIcingSensor != null)
                    yield return RecuperatorIcingSensor;

                // The COP or CAV set is chosen from the inlet fan's control type. This check is
                // separate from the one above, so it is made even when a MultiStateMotor inlet fan
                // was not listed, though for that type neither case matches and nothing is added.
                if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification)
                {
                    switch ((InletFanRegulator.Specification as Fan.Specification).RevolutionControlType)
                    {
                        // Reading CopSet creates and caches the set product on first access, so
                        // enumerating Components can allocate it.
                        case Helper.RevolutionControl.COP:
                            yield return CopSet;
                            break;
                        // As with COP, reading CavSet builds and stores the set the first time.
                        case Helper.RevolutionControl.CAV:
                            yield return CavSet;
                            break;
                        // Any other control type, MultiStateMotor included, adds no set.
                        default:
                            break;
                    }

                }
            }
        }
        #endregion

    #region Public Properties

        public Product ControlUnit
        {
            get { return _controlUnit; }
            // The changed argument is computed by reference identity, so assigning the same
            // instance again is passed as unchanged, while a different instance that looks equal
            // is passed as changed. All the component properties below follow this same pattern.
            set { SetValue("ControlUnit", !ReferenceEquals(value, _controlUnit), value, ref _controlUnit, true); }
        }

        public Product InletFanRegulator
        {
            get { return _inletFanRegulator; }
            set { SetValue("InletFanRegulator", !ReferenceEquals(value, _inletFanRegulator), value, ref _inletFanRegulator, true); }
        }

        public Product ExhaustFanRegulator
        {
            get { return _exhaustFanRegulator; }
            set { SetValue("ExhaustFanRegulator", !ReferenceEquals(value, _exhaustFanRegulator), value, ref _exhaustFanRegulator, true); }
        }

        public Product ElectricHeaterRegulator
        {
            get { return _electricHeaterRegulator; }
            set { SetValue("ElectricHeaterRegulator", !ReferenceEquals(value, _electricHeaterRegulator), value, ref _electricHeaterRegulator, true); }
        }

        public Product WaterHeaterRegulator
        {
            get { return _waterHeaterRegulator; }
            set { SetValue("WaterHeaterRegulator", !ReferenceEquals(value, _waterHeaterRegulator), value, ref _waterHeaterRegulator, true); }
        }

        public Product WaterCoolerRegulator
        {
            get { return _waterCoolerRegulator; }
            set { SetValue("WaterCoolerRegulator", !ReferenceEquals(value, _waterCoolerRegulator), value, ref _waterCoolerRegulator, true); }
        }

        public Product DirectEvaporatorRegulator
        {
            get { return _directEvaporatorRegulator; }
            set { SetValue("DirectEvaporatorRegulator", !ReferenceEquals(value, _directEvaporatorRegulator), value, ref _directEvaporatorRegulator, true); }
        }

        public Product InletActuator
        {
            get { return _inletActuator; }
            set { SetValue("InletActuator", !ReferenceEquals(value, _inletActuator), value, ref _inletActuator, true); }
        }

        public Product ExhaustActuator
        {
            get { return _exhaustActuator; }
            set { SetValue("ExhaustActuator", !ReferenceEquals(value, _exhaustActuator), value, ref _exhaustActuator, true); }
        }

        public Product InletFanPressureSensor
        {
            get { return _inletFanPressureSensor; }
            set { SetValue("InletFanPressureSensor", !ReferenceEquals(value, _inletFanPressureSensor), value, ref _inletFanPressureSensor, true); }
        }

        public Product InletFilterPressureSensor
        {
            get { return _inletFilterPressureSensor; }
            set { SetValue("InletFilterPressureSensor", !ReferenceEquals(value, _inletFilterPressureSensor), value, ref _inletFilterPressureSensor, true); }
        }

        public Product ExhaustFilterPressureSensor
        {
            get { return _exhaustFilterPressureSensor; }
            set { SetValue("ExhaustFilterPressureSensor", !ReferenceEquals(value, _exhaustFilterPressureSensor), value, ref _exhaustFilterPressureSensor, true); }
        }

        public Product ExternalInletInputThermalSensor
        {
            get { return _externalInletInputThermalSensor; }
            set { SetValue("ExternalInletInputThermalSensor", !ReferenceEquals(value, _externalInletInputThermalSensor), value, ref _externalInletInputThermalSensor, true); }
        }

        public Product ExternalInletOutputThermalSensor
        {
            get { return _externalInletOutputThermalSensor; }
            set { SetValue("ExternalInletOutputThermalSensor", !ReferenceEquals(value, _externalInletOutputThermalSensor), value, ref _externalInletOutputThermalSensor, true); }
        }

        public Product InletInputThermalSensor
        {
            get { return _inletInputThermalSensor; }
            set { SetValue("InletInputThermalSensor", !ReferenceEquals(value, _inletInputThermalSensor), value, ref _inletInputThermalSensor, true); }
        }

        public Product InletOutputThermalSensor
        {
            get { return _inletOutputThermalSensor; }
            set { SetValue("InletOutputThermalSensor", !ReferenceEquals(value, _inletOutputThermalSensor), value, ref _inletOutputThermalSensor, true); }
        }

        public Product ExhaustInputThermalSensor
        {
            get { return _exhaustInputThermalSensor; }
            set { SetValue("ExhaustInputThermalSensor", !ReferenceEquals(value, _exhaustInputThermalSensor), value, ref _exhaustInputThermalSensor, true); }
        }

        public Product ExhaustOutputThermalSensor
        {
            get { return _exhaustOutputThermalSensor; }
            set { SetValue("ExhaustOutputThermalSensor", !ReferenceEquals(value, _exhaustOutputThermalSensor), value, ref _exhaustOutputThermalSensor, true); }
        }

        public Product WaterHeaterIcingSensor
        {
            get { return _waterHeaterIcingSensor; }
            set { SetValue("WaterHeaterIcingSensor", !ReferenceEquals(value, _waterHeaterIcingSensor), value, ref _waterHeaterIcingSensor, true); }
        }

        public Product RecuperatorIcingSensor
        {
            get { return _recuperatorIcingSensor; }
            set { SetValue("RecuperatorIcingSensor", !ReferenceEquals(value, _recuperatorIcingSensor), value, ref _recuperatorIcingSensor, true); }
        }

        /// <summary>
        /// When true, the external inlet output sensor is kept but excluded from Components.
        /// </summary>
        public bool ExternalInletOutputThermalSensorDisabled
        {
            get { return _externalInletOutputThermalSensorDisabled; }
            // Unlike the product properties, this one compares by value, since it is a bool.
            set { SetValue("ExternalInletOutputThermalSensorDisabled", _externalInletOutputThermalSensorDisabled != value, value, ref _externalInletOutputThermalSensorDisabled, true); }
        }

        bool _externalInletOutputThermalSensorDisabled;

        #endregion

    #region Saving and loading

    /// <summary>
    /// The base state is written first and then each field under the same name that FillProperties
    /// reads back. Renaming one key without the other would make that part come back null after
    /// loading.
    /// </summary>
    public override void Serialize(ISerializationData data)
    {
        base.Serialize(data);

        // Fields are written directly rather than through the properties.
        data.AddReferenceType(this._controlUnit, "ControlUnit");
        data.AddReferenceType(this._inletFanRegulator, "InletFanRegulator");
        data.AddReferenceType(this._exhaustFanRegulator, "ExhaustFanRegulator");
        data.AddReferenceType(this._electricHeaterRegulator, "ElectricHeaterRegulator");
        data.AddReferenceType(this._waterHeaterRegulator, "WaterHeaterRegulator");
        data.AddReferenceType(this._waterCoolerRegulator, "WaterCoolerRegulator");
        data.AddReferenceType(this._directEvaporatorRegulator, "DirectEvaporatorRegulator");
        data.AddReferenceType(this._inletActuator, "InletActuator");
        data.AddReferenceType(this._exhaustActuator, "ExhaustActuator");
        data.AddReferenceType(this._inletFanPressureSensor, "InletFanPressureSensor");
        data.AddReferenceType(this._inletFilterPressureSensor, "InletFilterPressureSensor");
        data.AddReferenceType(this._exhaustFilterPressureSensor, "ExhaustFilterPressureSensor");
        data.AddReferenceType(this._externalInletInputThermalSensor, "ExternalInletInputThermalSensor");
        data.AddReferenceType(this._externalInletOutputThermalSensor, "ExternalInletOutputThermalSensor");
        data.AddReferenceType(this._inletInputThermalSensor, "InletInputThermalSensor");
        data.AddReferenceType(this._inletOutputThermalSensor, "InletOutputThermalSensor");
        data.AddReferenceType(this._exhaustInputThermalSensor, "ExhaustInputThermalSensor");
        data.AddReferenceType(this._exhaustOutputThermalSensor, "ExhaustOutputThermalSensor");
        data.AddReferenceType(this._waterHeaterIcingSensor, "WaterHeaterIcingSensor");
        data.AddReferenceType(this._recuperatorIcingSensor, "RecuperatorIcingSensor");
        // The set fields are written without going through the lazy getters, so a set that was
        // never read is written as the field holds it, and writing does not create one.
        data.AddReferenceType(this._copSet, "CopSet");
        data.AddReferenceType(this._cavSet, "CavSet");
        // The only value-typed entry. FillProperties reads it with false as the default argument.
        data.AddValueType(ExternalInletOutputThermalSensorDisabled, "ExternalInletOutputThermalSensorDisabled");
    }

        /// <summary>
        /// Rebuilds a Data during deserialization in two steps: CreateObject makes an empty
        /// instance, and FillProperties then assigns the stored parts.
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            /// <summary>
            /// Returns a fresh instance with every component null and the disable flag false;
            /// nothing from the data is read at this point.
            /// </summary>
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            /// <summary>
            /// Base properties are filled first, then every component through its public setter, so
            /// each assignment goes through SetValue just like a normal edit. With "as Product", a
            /// stored value that is not a Product turns into null instead of throwing, and three
            /// entries use the generic overload with a null default instead.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Must come first so the inherited state is in place before the component
                // properties are set.
                base.FillProperties(data, item);

                (item as Data).ControlUnit = data.GetPropertyValue("ControlUnit") as Product;
                (item as Data).InletFanRegulator = data.GetPropertyValue("InletFanRegulator") as Product;
                (item as Data).ExhaustFanRegulator = data.GetPropertyValue("ExhaustFanRegulator") as Product;
                (item as Data).ElectricHeaterRegulator = data.GetPropertyValue("ElectricHeaterRegulator") as Product;
                (item as Data).WaterHeaterRegulator = data.GetPropertyValue("WaterHeaterRegulator") as Product;
                (item as Data).WaterCoolerRegulator = data.GetPropertyValue<Product>("WaterCoolerRegulator", null);
                (item as Data).DirectEvaporatorRegulator = data.GetPropertyValue("DirectEvaporatorRegulator") as Product;
                (item as Data).InletActuator = data.GetPropertyValue("InletActuator") as Product;
                (item as Data).ExhaustActuator = data.GetPropertyValue("ExhaustActuator") as Product;
                (item as Data).InletFanPressureSensor = data.GetPropertyValue("InletFanPressureSensor") as Product;
                (item as Data).InletFilterPressureSensor = data.GetPropertyValue("InletFilterPressureSensor") as Product;
                (item as Data).ExhaustFilterPressureSensor = data.GetPropertyValue("ExhaustFilterPressureSensor") as Product;
                (item as Data).ExternalInletInputThermalSensor = data.GetPropertyValue("ExternalInletInputThermalSensor") as Product;
                (item as Data).ExternalInletOutputThermalSensor = data.GetPropertyValue("ExternalInletOutputThermalSensor") as Product;
                (item as Data).InletInputThermalSensor = data.GetPropertyValue("InletInputThermalSensor") as Product;
                (item as Data).InletOutputThermalSensor = data.GetPropertyValue<Product>("InletOutputThermalSensor", null);
                (item as Data).ExhaustInputThermalSensor = data.GetPropertyValue<Product>("ExhaustInputThermalSensor", null);
                (item as Data).ExhaustOutputThermalSensor = data.GetPropertyValue("ExhaustOutputThermalSensor") as Product;
                (item as Data).WaterHeaterIcingSensor = data.GetPropertyValue("WaterHeaterIcingSensor") as Product;
                (item as Data).RecuperatorIcingSensor = data.GetPropertyValue("RecuperatorIcingSensor") as Product;
                (item as Data).ExternalInletOutputThermalSensorDisabled = data.GetPropertyValue("ExternalInletOutputThermalSensorDisabled", false);
                (item as Data).CopSet = data.GetPropertyValue("CopSet") as Product;
                (item as Data).CavSet = data.GetPropertyValue("CavSet") as Product;
            }
        }


        #endregion

    #region Sets

    /// <summary>
    /// Lazily creates the COP set product on first read, names it with the invariant form of the
    /// text and sets its price list key. Later reads return the same cached instance until it is
    /// replaced or cleared.
    /// </summary>
    protected Product CopSet
    {
        get
        {
            if (_copSet == null)
            {
                _copSet = new Product()
                {
                    Name = "COP SET".Invariant()
                };
                // The price list key is set right after the product is created, so the cached set
                // is never returned without it.
                Helper.SetPriceListKey(_copSet, "COP SET");
            }

            return _copSet;
        }
        // Assigns the field directly, without SetValue, so replacing the set does not pass through
        // the change path the component properties use. Assigning null makes the next read build a
        // new default set.
        set
        {
            _copSet = value;
        }
    }

    /// <summary>
    /// Same lazy pattern as CopSet, for the CAV set: it is created on first read with its invariant
    /// name and price list key, then cached.
    /// </summary>
    protected Product CavSet
    {
        get
        {
            if (_cavSet == null)
            {
                // Built only when the field is null, so a set loaded or assigned earlier is kept.
                _cavSet = new Product()
                {
                    Name = "CAV SET".Invariant()
                };
                // Keyed by the same text that names the product.
                Helper.SetPriceListKey(_cavSet, "CAV SET");
            }

            return _cavSet;
        }
        set
        {
            // A direct field write, like the CopSet setter, that bypasses SetValue.
            _cavSet = value;
        }
    }

    /// <summary>
    /// Starts from the base clone and replaces each component field with a copy made in the shared
    /// clone context, so parts that appear more than once are handled by that context. The new
    /// values go straight into the fields, which bypasses SetValue, and the clone's change tracking
    /// is then registered explicitly for the copied parts.
    /// </summary>
    protected override object DoClone(object context)
    {
        var result = base.DoClone(context) as Data;
        // Each component is cloned with the same context object passed in by the caller.
        result._controlUnit = LorsaRa.Common.Helper.CloneWithContext(ControlUnit, context);
        result._inletFanRegulator = LorsaRa.Common.Helper.CloneWithContext(InletFanRegulator, context);
        result._exhaustFanRegulator = LorsaRa.Common.Helper.CloneWithContext(ExhaustFanRegulator, context);
        result._electricHeaterRegulator = LorsaRa.Common.Helper.CloneWithContext(ElectricHeaterRegulator, context);
        result._waterHeaterRegulator = LorsaRa.Common.Helper.CloneWithContext(WaterHeaterRegulator, context);
        result._waterCoolerRegulator = LorsaRa.Common.Helper.CloneWithContext(WaterCoolerRegulator, context);
        result._inletActuator = LorsaRa.Common.Helper.CloneWithContext(InletActuator, context);
        result._exhaustActuator = LorsaRa.Common.Helper.CloneWithContext(ExhaustActuator, context);
        result._directEvaporatorRegulator = LorsaRa.Common.Helper.CloneWithContext(DirectEvaporatorRegulator, context);
        result._inletFanPressureSensor = LorsaRa.Common.Helper.CloneWithContext(_inletFanPressureSensor, context);
        result._inletFilterPressureSensor = LorsaRa.Common.Helper.CloneWithContext(InletFilterPressureSensor, context);
        result._exhaustFilterPressureSensor = LorsaRa.Common.Helper.CloneWithContext(ExhaustFilterPressureSensor, context);
        result._externalInletInputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(ExternalInletInputThermalSensor, context);
        result._externalInletOutputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(ExternalInletOutputThermalSensor, context);
        result._inletInputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(InletInputThermalSensor, context);
        result._inletOutputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(InletOutputThermalSensor, context);
        result._exhaustInputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(ExhaustInputThermalSensor, context);
        result._exhaustOutputThermalSensor = LorsaRa.Common.Helper.CloneWithContext(ExhaustOutputThermalSensor, context);
        result._waterHeaterIcingSensor = LorsaRa.Common.Helper.CloneWithContext(WaterHeaterIcingSensor, context);
        result._recuperatorIcingSensor = LorsaRa.Common.Helper.CloneWithContext(RecuperatorIcingSensor, context);
        // The sets are cleared instead of copied, so the clone builds its own COP or CAV set with
        // a fresh name and price list key the first time it is read.
        result._copSet = null;
        result._cavSet = null;

        // Because the fields were assigned directly above, these calls hook each cloned part into
        // the clone's sub-change tracking. They read back through the clone's properties, so they
        // register the copies and not the original's parts.
        result.RegisterSubChange(true, result.ControlUnit, "ControlUnit");
        result.RegisterSubChange(true, result.InletFanRegulator, "InletFanRegulator");
        result.RegisterSubChange(true, result.ExhaustFanRegulator, "ExhaustFanRegulator");
        result.RegisterSubChange(true, result.ElectricHeaterRegulator, "ElectricHeaterRegulator");
        result.RegisterSubChange(true, result.WaterHeaterRegulator, "WaterHeaterRegulator");
        result.RegisterSubChange(true, result.DirectEvaporatorRegulator, "DirectEvaporatorRegulator");
        result.RegisterSubChange(true, result.InletActuator, "InletActuator");
        result.RegisterSubChange(true, result.ExhaustActuator, "ExhaustActuator");
        result.RegisterSubChange(true, result.InletFanPressureSensor, "InletFanPressureSensor");
        result.RegisterSubChange(true, result.InletFilterPressureSensor, "InletFilterPressureSensor");
        result.RegisterSubChange(true, result.ExhaustFilterPressureSensor, "ExhaustFilterPressureSensor");
        result.RegisterSubChange(true, result.ExternalInletInputThermalSensor, "ExternalInletInputThermalSensor");
        result.RegisterSubChange(true, result.ExternalInletOutputThermalSensor, "ExternalInletOutputThermalSensor");
        result.RegisterSubChange(true, result.InletInputThermalSensor, "InletInputThermalSensor");
        result.RegisterSubChange(true, result.InletOutputThermalSensor, "InletOutputThermalSensor");
        result.RegisterSubChange(true, result.ExhaustInputThermalSensor, "ExhaustInputThermalSensor");
        result.RegisterSubChange(true, result.ExhaustOutputThermalSensor, "ExhaustOutputThermalSensor");
        result.RegisterSubChange(true, result.WaterHeaterIcingSensor, "WaterHeaterIcingSensor");
        result.RegisterSubChange(true, result.RecuperatorIcingSensor, "RecuperatorIcingSensor");

        return result;
    }

    #endregion
}

}
