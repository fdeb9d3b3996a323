/*
 * Holds the data of a recuperator unit: a heat-exchanger product, bypass and air-mixing actuators,
 * four product lists for the input and output sides of the inlet and exhaust air paths, four
 * air-path port data objects, a roof mount port data and a cabinet pressure characteristic.
 * Setters route through the base SetValue, and AvailableProperties adds ten of the static
 * IProperty descriptors to the base list. Serialize writes members under their member names, and
 * the nested Activator reads them back under the same names. Both cloning and deserialization
 * assign fields directly and then call RegisterEventHandlers on the resulting object. Query
 * helpers combine or search the lists by component specification type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Specifications.Flows;
using CommonHelper=LorsaRa.Common.Helper;
using PropertyHelper=LorsaRa.Common.PropertyDefinitions.Helper;
using CommonMetadata=LorsaRa.Common.Metadata;
using ComponentSpecification=LorsaRa.Products.HVAC.Components.Specification;
using DirectEvaporatorSpecification=LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification;

namespace LorsaRa.Products.HVAC.Units.Recuperator {
    public abstract class Data : Units.Data {
        public static readonly IProperty DirectEvaporatorProperty = PropertyHelper.PropertyOf<Data>(nameof(DirectEvaporator), false, true, new ResourceValue<string>(nameof(DirectEvaporator)));

        /// <summary>
        /// Unlike the neighbouring descriptors, the resource key passed here differs from the
        /// member name.
        /// </summary>
        public static readonly IProperty RecuperatorProperty = PropertyHelper.PropertyOf<Data>(nameof(Recuperator), false, false, new ResourceValue<string>("HeaterExchanger"));

        public static readonly IProperty BypassActuatorProperty = PropertyHelper.PropertyOf<Data>(nameof(BypassActuator), true, false);

        public static readonly IProperty AirExhaustInputComponentsProperty = PropertyHelper.PropertyOf<Data>(nameof(AirExhaustInputComponents), false, false, new ResourceValue<string>(nameof(AirExhaustInputComponents)));

        public static readonly IProperty AirExhaustOutputComponentsProperty = PropertyHelper.PropertyOf<Data>(nameof(AirExhaustOutputComponents), false, false, new ResourceValue<string>(nameof(AirExhaustOutputComponents)));

        public static readonly IProperty AirInletInputComponentsProperty = PropertyHelper.PropertyOf<Data>(nameof(AirInletInputComponents), false, false, new ResourceValue<string>(nameof(AirInletInputComponents)));

        public static readonly IProperty AirInletOutputComponentsProperty = PropertyHelper.PropertyOf<Data>(nameof(AirInletOutputComponents), false, false, new ResourceValue<string>(nameof(AirInletOutputComponents)));

        public static readonly IProperty AirExhaustInputPortDataProperty = PropertyHelper.PropertyOf<Data>(nameof(AirExhaustInputPortData), false, false, new ResourceValue<string>(nameof(AirExhaustInputPortData)));

        public static readonly IProperty AirExhaustOutputPortDataProperty = PropertyHelper.PropertyOf<Data>(nameof(AirExhaustOutputPortData), false, false, new ResourceValue<string>(nameof(AirExhaustOutputPortData)));

        public static readonly IProperty AirInletInputPortDataProperty = PropertyHelper.PropertyOf<Data>(nameof(AirInletInputPortData), false, false, new ResourceValue<string>(nameof(AirInletInputPortData)));

        public static readonly IProperty? AirInletOutputPortDataProperty = PropertyHelper.PropertyOf<Data>(nameof(AirInletOutputPortData), false, false, new ResourceValue<string>(nameof(AirInletOutputPortData)));

        /// <summary>
        /// This descriptor takes an InvariantValue instead of a ResourceValue, as the only one in
        /// the class.
        /// </summary>
        public static readonly IProperty CabinetPressureCharacteristicProperty = PropertyHelper.PropertyOf<Data>(nameof(CabinetPressureCharacteristic), false, false, new InvariantValue<string>(nameof(CabinetPressureCharacteristic)));

        /// <summary>
        /// Runs once before the type is first used, and clears the three read-only flags kept in
        /// CommonMetadata for the bypass actuator descriptor's metadata.
        /// </summary>
        static Data() {
            CommonMetadata.IsReadOnlyValueAccess[BypassActuatorProperty.Metadata] = false;
            CommonMetadata.IsReadOnlyValue[BypassActuatorProperty.Metadata] = false;
            CommonMetadata.IsReadOnly[BypassActuatorProperty.Metadata] = false;
        }

        private Product _recuperator;

        private Product _bypassActuator;

        private Product _airMixingActuator;

        private NotifyChangeList<Product> _airExhaustInputComponents;

        private NotifyChangeList<Product> _airExhaustOutputComponents;

        private NotifyChangeList<Product> _airInletInputComponents;

        private NotifyChangeList<Product> _airInletOutputComponents;

        private PortData _airExhaustInputPortData;

        private PortData _airExhaustOutputPortData;

        private PortData _airInletInputPortData;

        private PortData _airInletOutputPortData;

        private LorsaRa.Products.Specifications.PortData _roofMountPointPortData;

        private ICharacteristic _cabinetPressureCharacteristic;

        public Product? Recuperator {
            set => SetValue(nameof(Recuperator), value != _recuperator, value, ref _recuperator, true);
            get => _recuperator;
        }

        /// <summary>
        /// Returns the first inlet-path product, input side before output side, whose specification
        /// is a direct evaporator specification. It needs at least one inlet list: with both lists
        /// null, AirInletComponents is null and FirstOrDefault receives a null source and throws.
        /// </summary>
        public Product? DirectEvaporator => AirInletComponents.FirstOrDefault(p => { return p.Specification is DirectEvaporatorSpecification; });

        public NotifyChangeList<Product>? AirExhaustInputComponents {
            set => SetValue(nameof(AirExhaustInputComponents), value != _airExhaustInputComponents, value, ref _airExhaustInputComponents, true);
            get => _airExhaustInputComponents;
        }

        public NotifyChangeList<Product>? AirExhaustOutputComponents {
            set => SetValue(nameof(AirExhaustOutputComponents), value != _airExhaustOutputComponents, value, ref _airExhaustOutputComponents, true);
            get => _airExhaustOutputComponents;
        }

        public NotifyChangeList<Product>? AirInletInputComponents {
            set => SetValue(nameof(AirInletInputComponents), value != _airInletInputComponents, value, ref _airInletInputComponents, true);
            get => _airInletInputComponents;
        }

        public NotifyChangeList<Product>? AirInletOutputComponents {
            set => SetValue(nameof(AirInletOutputComponents), value != _airInletOutputComponents, value, ref _airInletOutputComponents, true);
            get => _airInletOutputComponents;
        }

        public Product? BypassActuator {
            set => SetValue(nameof(BypassActuator), value != _bypassActuator, value, ref _bypassActuator, true);
            get => _bypassActuator;
        }

        public Product? AirMixingActuator {
            set => SetValue(nameof(AirMixingActuator), value != _airMixingActuator, value, ref _airMixingActuator, true);
            get => _airMixingActuator;
        }

        /// <summary>
        /// Combines the two inlet lists without copying. Concat is deferred, so later edits to
        /// either list show up in an enumeration started afterwards. With only one list set, that
        /// list itself is returned. With neither set, the result is null, not empty.
        /// </summary>
        public IEnumerable<Product>? AirInletComponents {
            get {
                if(AirInletInputComponents != null) {
                    if(AirInletOutputComponents != null) {
                        return AirInletInputComponents.Concat(AirInletOutputComponents);
                    }
                    return AirInletInputComponents;
                }
                if(AirInletOutputComponents != null) {
                    return AirInletOutputComponents;
                }
                return null;
            }
        }

        /// <summary>
        /// Same rule as AirInletComponents, applied to the exhaust input and output lists.
        /// </summary>
        public IEnumerable<Product>? AirExhaustComponents {
            get {
                if(AirExhaustInputComponents != null) {
                    if(AirExhaustOutputComponents != null) {
                        return AirExhaustInputComponents.Concat(AirExhaustOutputComponents);
                    }
                    return AirExhaustInputComponents;
                }
                if(AirExhaustOutputComponents != null) {
                    return AirExhaustOutputComponents;
                }
                return null;
            }
        }

        public PortData? AirExhaustInputPortData {
            set => SetValue(nameof(AirExhaustInputPortData), value != _airExhaustInputPortData, value, ref _airExhaustInputPortData, true);
            get => _airExhaustInputPortData;
        }

        public PortData? AirExhaustOutputPortData {
            set => SetValue(nameof(AirExhaustOutputPortData), value != _airExhaustOutputPortData, value, ref _airExhaustOutputPortData, true);
            get => _airExhaustOutputPortData;
        }

        public PortData? AirInletInputPortData {
            set => SetValue(nameof(AirInletInputPortData), value != _airInletInputPortData, value, ref _airInletInputPortData, true);
            get => _airInletInputPortData;
        }

        public PortData? AirInletOutputPortData {
            set => SetValue(nameof(AirInletOutputPortData), value != _airInletOutputPortData, value, ref _airInletOutputPortData, true);
            get => _airInletOutputPortData;
        }

        public LorsaRa.Products.Specifications.PortData RoofMountPointPortData {
            set => SetValue(nameof(RoofMountPointPortData), value != _roofMountPointPortData, value, ref _roofMountPointPortData, true);
            // Created on first read, so this getter never returns null. Serialize reads the field
            // directly and so sees null until something has read this property. DoClone and
            // RegisterEventHandlers go through the getter and create the instance.
            get => _roofMountPointPortData ??= new LorsaRa.Products.Specifications.PortData();
        }

        public ICharacteristic CabinetPressureCharacteristic {
            set => SetValue(nameof(CabinetPressureCharacteristic), value != _cabinetPressureCharacteristic, value, ref _cabinetPressureCharacteristic, false);
            get => _cabinetPressureCharacteristic;
        }

        /// <summary>
        /// Yields every part in a fixed order: recuperator, exhaust input, exhaust output, inlet
        /// input, inlet output, bypass actuator, air-mixing actuator. Null single parts and null
        /// lists are skipped. Null entries inside a list are still yielded, because the loops do
        /// not filter them. For example, a unit with only a recuperator R and inlet input [E, F]
        /// yields R, E, F.
        /// </summary>
        public override IEnumerable<Product>? ProductContent {
            get {
                if(Recuperator is {} recuperator) {
                    yield return recuperator;
                }
                if(AirExhaustInputComponents != null) {
                    foreach(Product product in AirExhaustInputComponents) {
                        yield return product;
                    }
                }
                if(AirExhaustOutputComponents != null) {
                    foreach(Product product in AirExhaustOutputComponents) {
                        yield return product;
                    }
                }
                if(AirInletInputComponents != null) {
                    foreach(Product product in AirInletInputComponents) {
                        yield return product;
                    }
                }
                if(AirInletOutputComponents != null) {
                    foreach(Product product in AirInletOutputComponents) {
                        yield return product;
                    }
                }
                if(BypassActuator is {} bypassActuator) {
                    yield return bypassActuator;
                }
                if(AirMixingActuator is {} airMixingActuator) {
                    yield return airMixingActuator;
                }
            }
        }

        /// <summary>
        /// Base properties come first, followed by the recuperator, the four component lists, the
        /// four port data objects in inlet-then-exhaust order, and the cabinet pressure
        /// characteristic.
        /// </summary>
        public override IEnumerable<IProperty> AvailableProperties {
            get {
                foreach(IProperty property in base.AvailableProperties) {
                    yield return property;
                }
                yield return RecuperatorProperty;
                yield return AirExhaustInputComponentsProperty;
                yield return AirExhaustOutputComponentsProperty;
                yield return AirInletInputComponentsProperty;
                yield return AirInletOutputComponentsProperty;
                yield return AirInletInputPortDataProperty;
                yield return AirInletOutputPortDataProperty;
                yield return AirExhaustInputPortDataProperty;
                yield return AirExhaustOutputPortDataProperty;
                yield return CabinetPressureCharacteristicProperty;
            }
        }

        /// <summary>
        /// The names used as keys here must match the names read back in Activator.FillProperties,
        /// or the values are lost on load.
        /// </summary>
        public override void Serialize(ISerializationData data) {
            base.Serialize(data);
            data.AddReferenceType(_recuperator, nameof(Recuperator));
            data.AddReferenceType(BypassActuator, nameof(BypassActuator));
            data.AddReferenceType(AirMixingActuator, nameof(AirMixingActuator));
            data.AddReferenceType(_airExhaustInputPortData, nameof(AirExhaustInputPortData));
            data.AddReferenceType(_airExhaustOutputPortData, nameof(AirExhaustOutputPortData));
            data.AddReferenceType(_airInletInputPortData, nameof(AirInletInputPortData));
            data.AddReferenceType(_airInletOutputPortData, nameof(AirInletOutputPortData));
            data.AddReferenceType(_roofMountPointPortData, nameof(RoofMountPointPortData));
            data.AddReferenceType(CabinetPressureCharacteristic, nameof(CabinetPressureCharacteristic));
            // Component lists are written as arrays with SerializationType.StaticType.
            // FillProperties therefore accepts either a NotifyChangeList or any IEnumerable of
            // Product when reading them.
            data.AddArray(_airExhaustInputComponents, nameof(AirExhaustInputComponents), false, SerializationType.StaticType);
            data.AddArray(_airExhaustOutputComponents, nameof(AirExhaustOutputComponents), false, SerializationType.StaticType);
            data.AddArray(_airInletInputComponents, nameof(AirInletInputComponents), false, SerializationType.StaticType);
            data.AddArray(_airInletOutputComponents, nameof(AirInletOutputComponents), false, SerializationType.StaticType);
        }

        /// <summary>
        /// air selects the inlet (default) or exhaust path. Throws if the chosen path has neither list,
        /// because AirInletComponents and AirExhaustComponents are null then.
        /// </summary>
        public IEnumerable<Product> FindComponents<T>(bool air = true) where T : ComponentSpecification {
            if(air) {
                // The `is T` test matches T and any subclass of it. Where is deferred, so the
                // filter runs only when the caller enumerates it.
                return AirInletComponents.Where(p => { return p.Specification is T; });
            }
            return AirExhaustComponents.Where(p => { return p.Specification is T; });
        }

        /// <summary>
        /// Searches the input list of the chosen path first, and the output list only when nothing
        /// matches there. The returned index is relative to whichever list matched, so it does not
        /// say which list that was. For example, inlet input [A, B] with no match and inlet output
        /// [C, D] where D matches gives 1. A missing list counts as not found, and -1 means no
        /// match in either list.
        /// </summary>
        public int IndexOfComponent<T>(bool inlet) where T : ComponentSpecification {
            int result = -1;
            if(inlet) {
                result = AirInletInputComponents?.IndexOf(p => { return p.Specification is T; }, true) ?? -1;
                if(result < 0) {
                    result = AirInletOutputComponents?.IndexOf(p => { return p.Specification is T; }, true) ?? -1;
                }
            } else {
                result = AirExhaustInputComponents?.IndexOf(p => { return p.Specification is T; }, true) ?? -1;
                if(result < 0) {
                    result = AirExhaustOutputComponents?.IndexOf(p => { return p.Specification is T; }, true) ?? -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Selects one live list: airInlet chooses inlet or exhaust, and air chooses input or
        /// output. For example, (false, true) gives AirExhaustInputComponents. The list itself is
        /// returned, not a copy, so edits by the caller change this unit directly. The result is
        /// null when the chosen list has never been set.
        /// </summary>
        public IList<Product> EnsureEditableComponents(bool airInlet = true, bool air = true) {
            if(airInlet) {
                if(air) {
                    return AirInletInputComponents;
                }
                return AirInletOutputComponents;
            }
            if(air) {
                return AirExhaustInputComponents;
            }
            return AirExhaustOutputComponents;
        }

        /// <summary>
        /// Clones the base part first, then replaces each field with a clone made under the same
        /// context object. Single parts and port data use CommonHelper.CloneWithContext, while
        /// component lists use the private list overload below, so the clone shares none of these
        /// objects with the source.
        /// </summary>
        protected override object DoClone(object context) {
            Data? clone = base.DoClone(context) as Data;
            clone._recuperator = CommonHelper.CloneWithContext(_recuperator, context);
            clone._bypassActuator = CommonHelper.CloneWithContext(_bypassActuator, context);
            clone._airMixingActuator = CommonHelper.CloneWithContext(_airMixingActuator, context);
            clone._airExhaustInputComponents = CloneWithContext(AirExhaustInputComponents, context);
            clone._airExhaustOutputComponents = CloneWithContext(AirExhaustOutputComponents, context);
            clone._airInletInputComponents = CloneWithContext(AirInletInputComponents, context);
            clone._airInletOutputComponents = CloneWithContext(AirInletOutputComponents, context);
            clone._airExhaustInputPortData = CommonHelper.CloneWithContext(AirExhaustInputPortData, context);
            clone._airExhaustOutputPortData = CommonHelper.CloneWithContext(AirExhaustOutputPortData, context);
            clone._airInletInputPortData = CommonHelper.CloneWithContext(AirInletInputPortData, context);
            clone._airInletOutputPortData = CommonHelper.CloneWithContext(AirInletOutputPortData, context);
            clone._roofMountPointPortData = CommonHelper.CloneWithContext(RoofMountPointPortData, context);
            clone._cabinetPressureCharacteristic = CommonHelper.CloneWithContext(_cabinetPressureCharacteristic, context);
            // The fields were assigned directly, bypassing the setters, so the clone's parts are
            // wired for change reporting here before it is returned.
            RegisterEventHandlers(clone);
            return clone;
        }

        /// <summary>
        /// Registers each list, actuator, port data and the cabinet characteristic as a sub-change
        /// source under its member name. Both DoClone and FillProperties rely on this after filling
        /// fields directly.
        /// </summary>
        private static void RegisterEventHandlers(Data data) {
            data.RegisterSubChange(true, data.AirExhaustInputComponents, nameof(AirExhaustInputComponents));
            data.RegisterSubChange(true, data.AirExhaustOutputComponents, nameof(AirExhaustOutputComponents));
            data.RegisterSubChange(true, data.AirInletInputComponents, nameof(AirInletInputComponents));
            data.RegisterSubChange(true, data.AirInletOutputComponents, nameof(AirInletOutputComponents));
            data.RegisterSubChange(true, data.BypassActuator, nameof(BypassActuator));
            data.RegisterSubChange(true, data.AirMixingActuator, nameof(AirMixingActuator));
            data.RegisterSubChange(true, data.AirExhaustInputPortData, nameof(AirExhaustInputPortData));
            data.RegisterSubChange(true, data.AirExhaustOutputPortData, nameof(AirExhaustOutputPortData));
            data.RegisterSubChange(true, data.AirInletInputPortData, nameof(AirInletInputPortData));
            data.RegisterSubChange(true, data.AirInletOutputPortData, nameof(AirInletOutputPortData));
            data.RegisterSubChange(true, data.RoofMountPointPortData, nameof(RoofMountPointPortData));
            data.RegisterSubChange(true, data.CabinetPressureCharacteristic, nameof(CabinetPressureCharacteristic));
        }

        /// <summary>
        /// Clones each entry with the shared context and keeps null entries at their positions, so
        /// [A, null, B] becomes [A', null, B']. A null list gives null. An entry whose clone is not
        /// a Product is stored as null by the `as` cast.
        /// </summary>
        private static NotifyChangeList<Product>? CloneWithContext(NotifyChangeList<Product>? items, object context) {
            if(items is null) {
                return null;
            }
            List<Product> itemsClone = new List<Product>(items.Count);
            for(int i = 0; i < items.Count; i++) {
                if(items[i] == null) {
                    itemsClone.Add(null);
                } else {
                    itemsClone.Add(items[i].Clone(context) as Product);
                }
            }
            // The notification flag of the new list is derived from the source list's
            // DontNotifyItemsSubchanges value.
            return new NotifyChangeList<Product>(itemsClone, !items.DontNotifyItemsSubchanges);
        }

        /// <summary>
        /// Fills a deserialized recuperator data object after the base activator has filled the
        /// inherited members.
        /// </summary>
        public abstract class Activator : Units.Data.Activator {
            public override void FillProperties(IDeserializationData data, object item) {
                base.FillProperties(data, item);
                Data result = item as Data;
                result._recuperator = data.GetPropertyValue(nameof(Recuperator)) as Product;
                result._bypassActuator = data.GetPropertyValue(nameof(BypassActuator)) as Product;
                result._airMixingActuator = data.GetPropertyValue(nameof(AirMixingActuator)) as Product;
                result._roofMountPointPortData = data.GetPropertyValue(nameof(RoofMountPointPortData)) as LorsaRa.Products.Specifications.PortData;
                result._airExhaustInputPortData = data.GetPropertyValue(nameof(AirExhaustInputPortData)) as PortData;
                result._airExhaustOutputPortData = data.GetPropertyValue(nameof(AirExhaustOutputPortData)) as PortData;
                result._airInletInputPortData = data.GetPropertyValue(nameof(AirInletInputPortData)) as PortData;
                result._airInletOutputPortData = data.GetPropertyValue(nameof(AirInletOutputPortData)) as PortData;
                // A list value is kept here only when it was stored as a NotifyChangeList. Any
                // other type leaves the field null, and the field is handled by the fallback
                // below.
                result._airExhaustInputComponents = data.GetPropertyValue(nameof(AirExhaustInputComponents)) as NotifyChangeList<Product>;
                result._airExhaustOutputComponents = data.GetPropertyValue(nameof(AirExhaustOutputComponents)) as NotifyChangeList<Product>;
                result._airInletInputComponents = data.GetPropertyValue(nameof(AirInletInputComponents)) as NotifyChangeList<Product>;
                result._airInletOutputComponents = data.GetPropertyValue(nameof(AirInletOutputComponents)) as NotifyChangeList<Product>;
                result._cabinetPressureCharacteristic = data.GetPropertyValue(nameof(CabinetPressureCharacteristic)) as ICharacteristic;
                // Fallback for list values read as a plain IEnumerable of Product, such as an
                // array. The value is looked up a second time and wrapped in a new
                // NotifyChangeList with the flag set to true.
                if(result._airExhaustInputComponents is null
                    && data.GetPropertyValue(nameof(AirExhaustInputComponents)) is IEnumerable<Product> airExhaustInputComponentsSerialized) {
                    result._airExhaustInputComponents = new NotifyChangeList<Product>(airExhaustInputComponentsSerialized, true);
                }
                if(result._airExhaustOutputComponents is null
                    && data.GetPropertyValue(nameof(AirExhaustOutputComponents)) is IEnumerable<Product> airExhaustOutputComponentsSerialized) {
                    result._airExhaustOutputComponents = new NotifyChangeList<Product>(airExhaustOutputComponentsSerialized, true);
                }
                if(result._airInletInputComponents is null
                    && data.GetPropertyValue(nameof(AirInletInputComponents)) is IEnumerable<Product> airInletInputComponentsSerialized) {
                    result._airInletInputComponents = new NotifyChangeList<Product>(airInletInputComponentsSerialized, true);
                }
                if(result._airInletOutputComponents is null
                    && data.GetPropertyValue(nameof(AirInletOutputComponents)) is IEnumerable<Product> airInletOutputComponentsSerialized) {
                    result._airInletOutputComponents = new NotifyChangeList<Product>(airInletOutputComponentsSerialized, true);
                }
                // Runs last, after every field including the wrapped lists is set, so the
                // registrations see the final objects.
                RegisterEventHandlers(result);
            }
        }
    }
}
