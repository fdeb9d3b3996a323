/*
 * Holds a compound selection of products: a control unit, fan, heater and cooler regulators,
 * actuators, pressure, thermal and icing sensors, plus two generated items named CAV SET and COP
 * SET. Each selection sits in a backing field behind a setter that routes changes through
 * SetValue, and Components turns the current selection into an ordered product list, filtering by
 * fan control type, actuator container and the external sensor flag. Serialize writes every
 * selection under its property name, and the nested Activator reads them back under the same
 * names, so the two lists must stay in step. DoClone copies each selection with one shared
 * context, drops the generated sets so the copy rebuilds them, and registers the copies for change
 * tracking.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G9.MINIREG
{
    public class Data : CompoundData
    {

        /// <summary>
        /// Appends four writable properties to the base list: the inlet fan, exhaust fan, electric
        /// heater and water heater regulators. The other selections, such as WaterCoolerRegulator
        /// or the sensors, are not added here.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties => 
            base.AvailableProperties.Concat(InletFanRegulatorProperty, ExhaustFanRegulatorProperty, ElectricHeaterRegulatorProperty, WaterHeaterRegulatorProperty);

        /// <summary>
        /// Yields the selected products in a fixed order: control unit, fan regulators, heater and
        /// cooler regulators, actuators, pressure sensors, thermal sensors, icing sensors, and last
        /// the CAV or COP set. Null selections are skipped, so an empty Data yields nothing.
        /// Because this is an iterator, the checks run again on each enumeration against the
        /// current field values.
        /// </summary>
        public override IEnumerable<Product> Components { get {
                if (ControlUnit != null)
                    yield return ControlUnit;

                // A fan regulator is listed only when its specification is a Fan.Specification
                // whose control type is not MultiStateMotor. A regulator with any other
                // specification type is left out.
                if (InletFanRegulator != null && InletFanRegulator.Specification is Fan.Specification spe && spe.RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
                {
                    yield return InletFanRegulator;
                }

                if (ExhaustFanRegulator != null && ExhaustFanRegulator.Specification is Fan.Specification spec && spec.RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)
                {
                    yield return ExhaustFanRegulator;
                }

                if (ElectricHeaterRegulator != null)
                    yield return ElectricHeaterRegulator;
                if (WaterHeaterRegulator != null)
                    yield return WaterHeaterRegulator;
                if (WaterCoolerRegulator != null)
                    yield return WaterCoolerRegulator;
                if ((DirectEvaporatorRegulator != null))
                    yield return DirectEvaporatorRegulator;

                // An actuator is listed only when it has a container and that container's
                // specification is not the Specification type this code refers to. An actuator
                // with no container is never listed.
                if (InletActuator != null && InletActuator.Container != null && !(InletActuator.Container.Specification is Specification))
                {
                    yield return InletActuator;
                }

                if (ExhaustActuator != null && ExhaustActuator.Container != null && !(ExhaustActuator.Container.Specification is Specification))
                {
                    yield return ExhaustActuator;
                }

                if (InletFanPressureSensor != null)
                    yield return InletFanPressureSensor;
                if (InletFilterPressureSensor != null)
                    yield return InletFilterPressureSensor;
                if (ExhaustFilterPressureSensor != null)
                    yield return ExhaustFilterPressureSensor;

                // The external sensor is listed only while
                // ExternalInletOutputThermalSensorDisabled is false. Setting the flag hides the
                // sensor from the list but keeps it selected, so it is still serialized and
                // cloned.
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

                // Only the inlet fan regulator decides which generated set is added, and the
                // exhaust regulator plays no part. For example, an inlet regulator with control
                // type CAV yields CavSet at the end, and COP yields CopSet. Any other type,
                // MultiStateMotor included, adds neither.
                if (InletFanRegulator != null)
                {
                    switch((InletFanRegulator.Specification as AlvoNor.Products.G9.FanRegulator.Specification).RevolutionControlType)
                    {
                        // Reading CavSet or CopSet goes through the lazy getter, so enumerating
                        // Components creates the set the first time it is needed.
                        case Helper.RevolutionControl.CAV: yield return CavSet; break;
                        case Helper.RevolutionControl.COP: yield return CopSet; break;
                    }
                }                
            } 
        }

        /// <summary>
        /// Each descriptor is built once, when the class is initialized, from the property's name
        /// and then made writable. These four are the properties that AvailableProperties adds.
        /// </summary>
        public static readonly IProperty InletFanRegulatorProperty =
             MakeWritable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(InletFanRegulator), true, false, null));

        public static readonly IProperty ExhaustFanRegulatorProperty =
             MakeWritable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ExhaustFanRegulator), true, false, null));

        public static readonly IProperty ElectricHeaterRegulatorProperty =
             MakeWritable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(ElectricHeaterRegulator), true, false, null));

        public static readonly IProperty WaterHeaterRegulatorProperty =
             MakeWritable(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>(nameof(WaterHeaterRegulator), true, false, null));

        /// <summary>
        /// Clears the three read-only metadata flags on the descriptor, then returns the same
        /// instance so the call can sit directly in a static field initializer.
        /// </summary>
        private static IProperty MakeWritable(IProperty property)
        {
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
            return property;
        }

        /// <summary>
        /// Backing fields for the selections. Each is written through SetValue by its public
        /// setter, read directly by Serialize, and replaced with a clone by DoClone.
        /// </summary>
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
        private Product _externalInletOutputThermalSensor;
        private Product _inletInputThermalSensor;
        private Product _inletOutputThermalSensor;
        private Product _exhaustInputThermalSensor;
        private Product _exhaustOutputThermalSensor;
        private Product _waterHeaterIcingSensor;
        private Product _recuperatorIcingSensor;
        /// <summary>
        /// The generated sets stay null until their getters first run or FillProperties assigns
        /// them.
        /// </summary>
        private Product _copSet;
        private Product _cavSet;

        /// <summary>
        /// Backing field for the flag that hides the external thermal sensor from Components.
        /// </summary>
        private bool _externalInletOutputThermalSensorDisabled;

        /// <summary>
        /// Every selection setter passes SetValue the property name, a changed flag from the !=
        /// comparison with the current field, the new value and a ref to the backing field.
        /// Assigning the same instance again therefore passes false as the changed flag.
        /// </summary>
        public Product ControlUnit { get => _controlUnit; set => SetValue(nameof(ControlUnit), value != _controlUnit, value, ref _controlUnit, true); }
        public Product InletFanRegulator { get => _inletFanRegulator; set => SetValue(nameof(InletFanRegulator), value != _inletFanRegulator, value, ref _inletFanRegulator, true); }
        public Product ExhaustFanRegulator { get => _exhaustFanRegulator; set => SetValue(nameof(ExhaustFanRegulator), value != _exhaustFanRegulator, value, ref _exhaustFanRegulator, true); }
        public Product ElectricHeaterRegulator { get => _electricHeaterRegulator; set => SetValue(nameof(ElectricHeaterRegulator), value != _electricHeaterRegulator, value, ref _electricHeaterRegulator, true); }
        public Product WaterHeaterRegulator { get => _waterHeaterRegulator; set => SetValue(nameof(WaterHeaterRegulator), value != _waterHeaterRegulator, value, ref _waterHeaterRegulator, true); }
        public Product WaterCoolerRegulator { get => _waterCoolerRegulator; set => SetValue(nameof(WaterCoolerRegulator), value != _waterCoolerRegulator, value, ref _waterCoolerRegulator, true); }
        public Product DirectEvaporatorRegulator { get => _directEvaporatorRegulator; set => SetValue(nameof(DirectEvaporatorRegulator), value != _directEvaporatorRegulator, value, ref _directEvaporatorRegulator, true); }
        public Product InletActuator { get => _inletActuator; set => SetValue(nameof(InletActuator), value != _inletActuator, value, ref _inletActuator, true); }
        public Product ExhaustActuator { get => _exhaustActuator; set => SetValue(nameof(ExhaustActuator), value != _exhaustActuator, value, ref _exhaustActuator, true); }
        public Product InletFanPressureSensor { get => _inletFanPressureSensor; set => SetValue(nameof(InletFanPressureSensor), value != _inletFanPressureSensor, value, ref _inletFanPressureSensor, true); }
        public Product InletFilterPressureSensor { get => _inletFilterPressureSensor; set => SetValue(nameof(InletFilterPressureSensor), value != _inletFilterPressureSensor, value, ref _inletFilterPressureSensor, true); }
        public Product ExhaustFilterPressureSensor { get => _exhaustFilterPressureSensor; set => SetValue(nameof(ExhaustFilterPressureSensor), value != _exhaustFilterPressureSensor, value, ref _exhaustFilterPressureSensor, true); }
        public Product ExternalInletOutputThermalSensor { get => _externalInletOutputThermalSensor; set => SetValue(nameof(ExternalInletOutputThermalSensor), value != _externalInletOutputThermalSensor, value, ref _externalInletOutputThermalSensor, true); }
        public Product InletInputThermalSensor { get => _inletInputThermalSensor; set => SetValue(nameof(InletInputThermalSensor), value != _inletInputThermalSensor, value, ref _inletInputThermalSensor, true); }
        public Product InletOutputThermalSensor { get => _inletOutputThermalSensor; set => SetValue(nameof(InletOutputThermalSensor), value != _inletOutputThermalSensor, value, ref _inletOutputThermalSensor, true); }
        public Product ExhaustInputThermalSensor { get => _exhaustInputThermalSensor; set => SetValue(nameof(ExhaustInputThermalSensor), value != _exhaustInputThermalSensor, value, ref _exhaustInputThermalSensor, true); }
        public Product ExhaustOutputThermalSensor { get => _exhaustOutputThermalSensor; set => SetValue(nameof(ExhaustOutputThermalSensor), value != _exhaustOutputThermalSensor, value, ref _exhaustOutputThermalSensor, true); }
        public Product WaterHeaterIcingSensor { get => _waterHeaterIcingSensor; set => SetValue(nameof(WaterHeaterIcingSensor), value != _waterHeaterIcingSensor, value, ref _waterHeaterIcingSensor, true); }
        public Product RecuperatorIcingSensor { get => _recuperatorIcingSensor; set => SetValue(nameof(RecuperatorIcingSensor), value != _recuperatorIcingSensor, value, ref _recuperatorIcingSensor, true); }

        /// <summary>
        /// Unlike the Product setters, this flag compares the stored value with the new one in that
        /// order, which gives the same result for a bool.
        /// </summary>
        public bool ExternalInletOutputThermalSensorDisabled { get => _externalInletOutputThermalSensorDisabled; set => SetValue(nameof(ExternalInletOutputThermalSensorDisabled), _externalInletOutputThermalSensorDisabled != value, value, ref _externalInletOutputThermalSensorDisabled, true); }

        /// <summary>
        /// The base data is written first, then each selection under its property name. These names
        /// are the keys FillProperties looks up, so renaming a property changes its saved key.
        /// </summary>
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddReferenceType(_controlUnit, nameof(ControlUnit));
            data.AddReferenceType(_inletFanRegulator, nameof(InletFanRegulator));
            data.AddReferenceType(_exhaustFanRegulator, nameof(ExhaustFanRegulator));
            data.AddReferenceType(_electricHeaterRegulator, nameof(ElectricHeaterRegulator));
            data.AddReferenceType(_waterHeaterRegulator, nameof(WaterHeaterRegulator));
            // Unlike the neighbouring lines, this one reads through the property rather than the
            // field. That makes no difference because the getter only returns the field.
            data.AddReferenceType(WaterCoolerRegulator, nameof(WaterCoolerRegulator));
            data.AddReferenceType(_directEvaporatorRegulator, nameof(DirectEvaporatorRegulator));
            data.AddReferenceType(_inletActuator, nameof(InletActuator));
            data.AddReferenceType(_exhaustActuator, nameof(ExhaustActuator));
            data.AddReferenceType(_inletFanPressureSensor, nameof(InletFanPressureSensor));
            data.AddReferenceType(_inletFilterPressureSensor, nameof(InletFilterPressureSensor));
            data.AddReferenceType(_exhaustFilterPressureSensor, nameof(ExhaustFilterPressureSensor));
            data.AddReferenceType(_externalInletOutputThermalSensor, nameof(ExternalInletOutputThermalSensor));
            data.AddReferenceType(_inletInputThermalSensor, nameof(InletInputThermalSensor));
            data.AddReferenceType(_inletOutputThermalSensor, nameof(InletOutputThermalSensor));
            data.AddReferenceType(_exhaustInputThermalSensor, nameof(ExhaustInputThermalSensor));
            data.AddReferenceType(_exhaustOutputThermalSensor, nameof(ExhaustOutputThermalSensor));
            data.AddReferenceType(_waterHeaterIcingSensor, nameof(WaterHeaterIcingSensor));
            data.AddReferenceType(_recuperatorIcingSensor, nameof(RecuperatorIcingSensor));
            // The generated sets are written from their fields, not their getters, so saving never
            // creates them. A set that was never read is saved as null.
            data.AddReferenceType(_copSet, nameof(CopSet));
            data.AddReferenceType(_cavSet, nameof(CavSet));

            // The disabled flag is written as a value type. FillProperties reads it back with
            // false as the default.
            data.AddValueType(ExternalInletOutputThermalSensorDisabled, nameof(ExternalInletOutputThermalSensorDisabled));
        }

        /// <summary>
        /// Builds the set on first read, naming it through Invariant and giving it the price list
        /// key COP SET. The setter stores whatever it is given, null included, so a null assigned
        /// here is rebuilt with the defaults on the next read.
        /// </summary>
        protected Product CopSet { get {
                if (_copSet == null)
                {
                    _copSet = new Product();
                    _copSet.Name = LorsaRa.Common.Collections.Helper.Invariant("COP SET");
                    Helper.SetPriceListKey(_copSet, "COP SET");
                }
                return _copSet; }
            set => _copSet = value; }
        /// <summary>
        /// Works the same way as CopSet, but builds a product named CAV SET with that price list
        /// key.
        /// </summary>
        protected Product CavSet { get {
                if (_cavSet == null)
                {
                    _cavSet = new Product();
                    _cavSet.Name = LorsaRa.Common.Collections.Helper.Invariant("CAV SET");
                    Helper.SetPriceListKey(_cavSet, "CAV SET");
                }
                return _cavSet; }
            set => _cavSet = value; }


        /// <summary>
        /// The base clone comes first and is cast to Data, then each selection is cloned with the
        /// same context. Keeping one context is what lets the clone framework match shared
        /// references across the copied graph.
        /// </summary>
        protected override object DoClone(object context)
        {
            var i = base.DoClone(context) as Data;
            
            i._controlUnit = this.ControlUnit.CloneWithContext(context);
            i._inletFanRegulator = InletFanRegulator.CloneWithContext(context);
            i._exhaustFanRegulator = ExhaustFanRegulator.CloneWithContext(context);
            i._electricHeaterRegulator = ElectricHeaterRegulator.CloneWithContext(context);
            i._waterHeaterRegulator = WaterHeaterRegulator.CloneWithContext(context);
            i._waterCoolerRegulator = WaterCoolerRegulator.CloneWithContext(context);
            i._directEvaporatorRegulator = DirectEvaporatorRegulator.CloneWithContext(context);
            i._inletActuator = InletActuator.CloneWithContext(context);
            i._exhaustActuator = ExhaustActuator.CloneWithContext(context);
            // This line clones the field directly while the others clone through the getters. Both
            // read the same stored value.
            i._inletFanPressureSensor = _inletFanPressureSensor.CloneWithContext(context);
            i._inletFilterPressureSensor = InletFilterPressureSensor.CloneWithContext(context);
            i._exhaustFilterPressureSensor = ExhaustFilterPressureSensor.CloneWithContext(context);
            i._externalInletOutputThermalSensor = ExternalInletOutputThermalSensor.CloneWithContext(context);
            i._inletInputThermalSensor = InletInputThermalSensor.CloneWithContext(context);
            i._inletOutputThermalSensor = InletOutputThermalSensor.CloneWithContext(context);
            i._exhaustInputThermalSensor = ExhaustInputThermalSensor.CloneWithContext(context);
            i._exhaustOutputThermalSensor = ExhaustOutputThermalSensor.CloneWithContext(context);
            i._waterHeaterIcingSensor = WaterHeaterIcingSensor.CloneWithContext(context);
            i._recuperatorIcingSensor = RecuperatorIcingSensor.CloneWithContext(context);

            // The generated sets are cleared rather than cloned, so the copy builds fresh ones
            // with the default name and price key on first access. Any change made to the source's
            // sets is therefore not carried over.
            i._cavSet = null;
            i._copSet = null;

            // Registration must come after all the fields are assigned, because each call passes
            // the copy's own component. Only the nineteen selections are registered, and the
            // generated sets are left out.
            i.RegisterSubChange(true, i.ControlUnit, nameof(ControlUnit));
            i.RegisterSubChange(true, i.InletFanRegulator, nameof(InletFanRegulator));
            i.RegisterSubChange(true, i.ExhaustFanRegulator, nameof(ExhaustFanRegulator));
            i.RegisterSubChange(true, i.ElectricHeaterRegulator, nameof(ElectricHeaterRegulator));
            i.RegisterSubChange(true, i.WaterHeaterRegulator, nameof(WaterHeaterRegulator));
            i.RegisterSubChange(true, i.WaterCoolerRegulator, nameof(WaterCoolerRegulator));
            i.RegisterSubChange(true, i.DirectEvaporatorRegulator, nameof(DirectEvaporatorRegulator));
            i.RegisterSubChange(true, i.InletActuator, nameof(InletActuator));
            i.RegisterSubChange(true, i.ExhaustActuator, nameof(ExhaustActuator));
            i.RegisterSubChange(true, i.InletFanPressureSensor, nameof(InletFanPressureSensor));
            i.RegisterSubChange(true, i.InletFilterPressureSensor, nameof(InletFilterPressureSensor));
            i.RegisterSubChange(true, i.ExhaustFilterPressureSensor, nameof(ExhaustFilterPressureSensor));
            i.RegisterSubChange(true, i.ExternalInletOutputThermalSensor, nameof(ExternalInletOutputThermalSensor));
            i.RegisterSubChange(true, i.InletInputThermalSensor, nameof(InletInputThermalSensor));
            i.RegisterSubChange(true, i.InletOutputThermalSensor, nameof(InletOutputThermalSensor));
            i.RegisterSubChange(true, i.ExhaustInputThermalSensor, nameof(ExhaustInputThermalSensor));
            i.RegisterSubChange(true, i.ExhaustOutputThermalSensor, nameof(ExhaustOutputThermalSensor));
            i.RegisterSubChange(true, i.WaterHeaterIcingSensor, nameof(WaterHeaterIcingSensor));
            i.RegisterSubChange(true, i.RecuperatorIcingSensor, nameof(RecuperatorIcingSensor));

            return i;
        }

        /// <summary>
        /// Deserialization happens in two steps: CreateObject makes an empty Data, and
        /// FillProperties then fills it from the saved values.
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            /// <summary>
            /// Values are assigned through the public setters, so each assignment goes through
            /// SetValue just as a user edit would. A missing or non-Product entry becomes null,
            /// either through the as cast or through the null default of the generic overload. The
            /// disabled flag defaults to false. CopSet and CavSet are assigned through their plain
            /// setters, and a null there is replaced with a default set on the next read.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                // The base properties are filled before this class's own properties.
                base.FillProperties(data, item);
                (item as AlvoNor.Products.G9.MINIREG.Data).ControlUnit = data.GetPropertyValue(nameof(ControlUnit)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletFanRegulator = data.GetPropertyValue(nameof(InletFanRegulator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ExhaustFanRegulator = data.GetPropertyValue(nameof(ExhaustFanRegulator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ElectricHeaterRegulator = data.GetPropertyValue(nameof(ElectricHeaterRegulator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).WaterHeaterRegulator = data.GetPropertyValue(nameof(WaterHeaterRegulator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).WaterCoolerRegulator = data.GetPropertyValue<Product>(nameof(WaterCoolerRegulator), null);
                (item as AlvoNor.Products.G9.MINIREG.Data).DirectEvaporatorRegulator = data.GetPropertyValue(nameof(DirectEvaporatorRegulator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletActuator = data.GetPropertyValue(nameof(InletActuator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ExhaustActuator = data.GetPropertyValue(nameof(ExhaustActuator)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletFanPressureSensor = data.GetPropertyValue(nameof(InletFanPressureSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletFilterPressureSensor = data.GetPropertyValue(nameof(InletFilterPressureSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ExhaustFilterPressureSensor = data.GetPropertyValue(nameof(ExhaustFilterPressureSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ExternalInletOutputThermalSensor = data.GetPropertyValue(nameof(ExternalInletOutputThermalSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletInputThermalSensor = data.GetPropertyValue(nameof(InletInputThermalSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).InletOutputThermalSensor = data.GetPropertyValue<Product>(nameof(InletOutputThermalSensor), null);
                (item as AlvoNor.Products.G9.MINIREG.Data).ExhaustInputThermalSensor = data.GetPropertyValue<Product>(nameof(ExhaustInputThermalSensor), null);
                (item as AlvoNor.Products.G9.MINIREG.Data).ExhaustOutputThermalSensor = data.GetPropertyValue(nameof(ExhaustOutputThermalSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).WaterHeaterIcingSensor = data.GetPropertyValue(nameof(WaterHeaterIcingSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).RecuperatorIcingSensor = data.GetPropertyValue(nameof(RecuperatorIcingSensor)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).ExternalInletOutputThermalSensorDisabled = data.GetPropertyValue(nameof(ExternalInletOutputThermalSensorDisabled), false);
                (item as AlvoNor.Products.G9.MINIREG.Data).CopSet = data.GetPropertyValue(nameof(CopSet)) as Product;
                (item as AlvoNor.Products.G9.MINIREG.Data).CavSet = data.GetPropertyValue(nameof(CavSet)) as Product;
            }

        }

    }
}
