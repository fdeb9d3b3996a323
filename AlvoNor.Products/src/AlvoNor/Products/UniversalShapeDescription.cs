/*
 * Keeps a shape's named lengths as a map from name to a value in metres. It exposes the same
 * values three ways: through the indexer, through ICustomTypeDescriptor property descriptors for
 * component-model tools, and through IProperty objects from AvailableProperties. Text input is
 * read as millimetres and scaled by 0.001 on the way in. Serialization writes the name list as an
 * attribute and each value under its own name. The nested Activator creates an empty instance, and
 * its FillProperties then rebuilds the map from that list.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Products;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AlvoNor.Products
{
    public class UniversalShapeDescription : ShapeDescription, ICustomTypeDescriptor
    {
        /// <summary>
        /// Starts every given name at 0.0, and repeated names collapse into one entry.
        /// </summary>
        public UniversalShapeDescription(string[] propertyNames, params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
        {
            _values = new Dictionary<string, double>();
            foreach (string propertyName in propertyNames)
            {
                _values[propertyName] = 0.0;
            }
        }
        /// <summary>
        /// Parses space-separated millimetre values in order, so names {"A","B"} with "1200 600"
        /// give A = 1.2 and B = 0.6. Only a single space separates items: two spaces in a row yield
        /// an empty item, and double.Parse throws on it. Parsing follows the current culture.
        /// </summary>
        public UniversalShapeDescription(string[] propertyNames, string values, params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(propertyNames, "propertyNames");
            ValidationHelper.ValidateNonNullOrEmptyArgument(values, "values");
            _values = new Dictionary<string, double>();
            double[] valueObjects = values.Split(' ').Select<string, double>(delegate(string v)
            {
                return double.Parse(v) * 0.001;
            }).ToArray<double>();
            // The count check runs after parsing, so a bad number fails before any count mismatch
            // is reported.
            if (propertyNames.Length != valueObjects.Length)
            {
                throw new InvalidOperationException("Property names and values have to have the same length.");
            }
            // A name that appears twice keeps the value of its last occurrence.
            for (int i = 0; i < propertyNames.Length; i++)
            {
                _values[propertyNames[i]] = valueObjects[i];
            }
        }
        /// <summary>
        /// Only the Activator uses this constructor, and the map stays null until FillProperties
        /// assigns it.
        /// </summary>
        private UniversalShapeDescription() : base((IEnumerable<ImageAppearance>)null)
        {
        }
        static UniversalShapeDescription()
        {
        }
        /// <summary>
        /// Only the attributes, class name and properties are answered; the other descriptor
        /// queries below throw NotSupportedException.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes(base.GetType());
        }
        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(base.GetType());
        }
        string ICustomTypeDescriptor.GetComponentName()
        {
            throw new NotSupportedException();
        }
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            throw new NotSupportedException();
        }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            throw new NotSupportedException();
        }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            throw new NotSupportedException();
        }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            throw new NotSupportedException();
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Builds one Descriptor per current key on each call, in dictionary order, so names
            // added since the last call show up at once.
            PropertyDescriptor[] descriptors = (from k in _values.Keys
                                                select new UniversalShapeDescription.Descriptor(k)).ToArray<UniversalShapeDescription.Descriptor>();
            return new PropertyDescriptorCollection(descriptors);
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, and all properties are returned.
            return ((ICustomTypeDescriptor)this).GetProperties();
        }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            throw new NotSupportedException();
        }
        public double this[string name]
        {
            get
            {
                // Reading a name that is not in the map throws KeyNotFoundException.
                return _values[name];
            }
            set
            {
                // Writing an unknown name adds it to the map rather than failing.
                _values[name] = value;
            }
        }
        public override IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                // The array is built once from the keys present at first read and then reused, so
                // names added later through Add or the indexer do not appear in it.
                if (_availableProperties == null)
                {
                    _availableProperties = (from name in _values.Keys
                                            select CreateLengthProperty(name)).ToArray<IProperty>();
                }
                return _availableProperties;
            }
        }
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // The name list is written first so the Activator knows which value entries to read
            // back.
            data.AddArray<string>(_values.Keys.ToArray<string>(), "PropertyNames", false, SerializationType.Attribute);
            foreach (KeyValuePair<string, double> pair in _values)
            {
                // Each value is stored under its property name as the key.
                data.AddValueType<double>(pair.Value, pair.Key);
            }
        }
        public void Add(string[] propertyNames, string values)
        {
            // Unlike the constructor, tabs also separate values here, and the values are still
            // millimetres scaled to metres.
            double[] valueObjects = (from v in values.Split(new char[]
            {
                ' ',
                '\t'
            }).ToArray<string>()
                                     select double.Parse(v) * 0.001).ToArray<double>();
            if (propertyNames.Length != valueObjects.Length)
            {
                throw new InvalidOperationException("Property names and values have to have the same length.");
            }
            for (int i = 0; i < propertyNames.Length; i++)
            {
                // Existing names are overwritten and new ones are added, merging into the current
                // map.
                _values[propertyNames[i]] = valueObjects[i];
            }
        }
        public bool Contains(string propertyName)
        {
            return _values.ContainsKey(propertyName);
        }
        protected override object DoClone(object context)
        {
            UniversalShapeDescription clone = base.DoClone(context) as UniversalShapeDescription;
            // The clone gets its own copy of the map, so setting a value on one instance leaves
            // the other unchanged.
            clone._values = new Dictionary<string, double>(_values);
            return clone;
        }
        protected static IProperty CreateLengthProperty(string name)
        {
            // Marks the property writable, stores values in metres and shows them in millimetres
            // through the Milli prefix.
            UniversalShapeDescription.Property property = new UniversalShapeDescription.Property(name);
            LorsaRa.Common.Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnlyValue[property.Metadata] = false;
            LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = false;
            LorsaRa.Common.Metadata.Quality[property.Metadata] = LorsaRa.Common.Qualities.SI.Base.Meter;
            LorsaRa.Common.Metadata.DisplayQuality[property.Metadata] = LorsaRa.Common.Qualities.SI.Base.Meter.Multiply(LorsaRa.Common.Qualities.SI.Prefixes.Milli, null, null, 0.0);
            return property;
        }
        private Dictionary<string, double> _values;
        private IProperty[] _availableProperties;
        /// <summary>
        /// Component-model view of one map entry, whose reads and writes go through the owner's
        /// indexer.
        /// </summary>
        private class Descriptor : PropertyDescriptor
        {
            public Descriptor(string name) : base(name, null)
            {
                _name = name;
            }
            public override Type ComponentType
            {
                get
                {
                    return typeof(UniversalShapeDescription);
                }
            }
            public override bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
            public override Type PropertyType
            {
                get
                {
                    return typeof(double);
                }
            }
            public override bool CanResetValue(object component)
            {
                return false;
            }
            public override object GetValue(object component)
            {
                return (component as UniversalShapeDescription)[this._name];
            }
            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// The value must be a boxed double; unboxing any other type, such as an int, throws
            /// InvalidCastException.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                (component as UniversalShapeDescription)[this._name] = (double)value;
            }
            public override bool ShouldSerializeValue(object component)
            {
                // Reports that no value needs persisting, so designer-based persistence skips
                // these properties.
                return false;
            }
            private string _name;
        }
        /// <summary>
        /// IProperty implementation used by AvailableProperties, reading and writing the owner's
        /// indexer by property name.
        /// </summary>
        public class Property : PropertyBase
        {
            public Property(string propertyName) : base(new MetadataCollection(), propertyName)
            {
            }
            protected override object GetDefaultValue(object owner)
            {
                return 0.0;
            }
            protected override bool GetIsReadOnly(object owner)
            {
                return false;
            }
            protected override Type GetOwnerType()
            {
                return typeof(UniversalShapeDescription);
            }
            protected override bool GetValue(object owner, out object value, bool throwExceptionIfNotFound)
            {
                // Returns true in every case; a name missing from the map surfaces as a
                // KeyNotFoundException from the indexer.
                value = (owner as UniversalShapeDescription)[this.Name];
                return true;
            }
            protected override Type GetValueType(object owner)
            {
                return typeof(double);
            }
            /// <summary>
            /// Has the same boxed-double requirement as Descriptor.SetValue.
            /// </summary>
            protected override void SetValue(object owner, object value)
            {
                (owner as UniversalShapeDescription)[this.Name] = (double)value;
            }
        }
        public class Activator : ShapeDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new UniversalShapeDescription();
            }
            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first, and then the map is replaced with one entry
                // per stored name.
                base.FillProperties(data, item);
                string[] propertyNames = data.GetPropertyValue("PropertyNames") as string[];
                UniversalShapeDescription shapeDescription = item as UniversalShapeDescription;
                shapeDescription._values = new Dictionary<string, double>(propertyNames.Length);
                foreach (string propertyName in propertyNames)
                {
                    // A name with no stored value falls back to 0.0.
                    shapeDescription._values[propertyName] = data.GetPropertyValue<double>(propertyName, 0.0);
                }
            }
        }
    }
}
