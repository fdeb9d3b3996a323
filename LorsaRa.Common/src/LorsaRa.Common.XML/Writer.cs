/*
 * Turns an object graph into one XML document whose root Document element carries Version. Write
 * resets the per-call identity state and hands the root to WriteValue, which writes one element
 * per value and picks its form in a fixed order: a registered XmlValueWriter, simple text, a
 * reference to an object already written, then a registered serializator, ISerializable,
 * dictionary, enumerable or struct properties. Nested values go through SerializationData, whose
 * Add methods call back into WriteValue one level deeper. This keeps the recursion and the shared
 * id state inside a single Write call.
 */
using System.Collections;
using System.Globalization;
using System.Xml;

namespace LorsaRa.Common.XML
{
    /// <summary>
    /// Writes objects to XML: simple values as text, <see cref="ISerializable"/> objects as the
    /// named values they add, collections as items, dictionaries as key/value entries and other
    /// structs as their public settable properties. Each
    /// value carries its type name (<see cref="Type.ToString"/>), which the <see cref="Reader"/>
    /// finds its activator or parser by. An object written twice is written once and referenced
    /// by id afterwards, unless it is added by value.
    /// </summary>
    public class Writer : IWriter
    {
        /// <summary>
        /// Element and attribute names of the written format; changing one changes every document
        /// written from then on.
        /// </summary>
        internal const string DocumentElement = "Document";
        internal const string ValueElement = "v";
        internal const string ItemElement = "i";
        internal const string EntryElement = "e";
        internal const string NameAttribute = "n";
        internal const string TypeAttribute = "t";
        internal const string IdAttribute = "id";
        internal const string RefAttribute = "ref";
        internal const string NullAttribute = "null";
        internal const string VersionAttribute = "version";

        /// <summary>
        /// Ids of the reference-type objects written so far in the current Write, keyed by
        /// reference identity so that an overridden Equals never merges two objects.
        /// </summary>
        private Dictionary<object, int> _written;
        /// <summary>
        /// For types with a registered comparer, the same objects again, as a list per exact type,
        /// so TryFindWritten can scan them with that comparer.
        /// </summary>
        private Dictionary<Type, List<(object Value, int Id)>> _writtenByComparer;
        /// <summary>
        /// Last id handed out; ids are pre-incremented, so the first tracked object gets 1.
        /// </summary>
        private int _nextId;

        public int Version { get; set; }

        public IDictionary<Type, XmlValueWriter> XmlWriters { get; } = new Dictionary<Type, XmlValueWriter>();

        public IDictionary<Type, ISerializator> Serializators { get; } = new Dictionary<Type, ISerializator>();

        /// <summary>
        /// Comparers by type: an object equal to one written before (by the comparer) is written
        /// as a reference to it. Objects of other types are compared by reference.
        /// </summary>
        public IDictionary<Type, Func<object, object, bool>> EqualityComparers { get; } = new Dictionary<Type, Func<object, object, bool>>();

        /// <summary>
        /// Ids and references reach only within one call: each call starts with empty maps and ids
        /// from 1, so an object written by an earlier call is written in full again. The maps are
        /// instance fields, so one Writer must not run two Write calls at the same time.
        /// </summary>
        public void Write(XmlWriter xmlWriter, object root)
        {
            ValidationHelper.ValidateNonNullArgument(xmlWriter, nameof(xmlWriter));
            _written = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            _writtenByComparer = new Dictionary<Type, List<(object, int)>>();
            _nextId = 0;
            try
            {
                xmlWriter.WriteStartElement(DocumentElement);
                xmlWriter.WriteAttributeString(VersionAttribute, Version.ToString(CultureInfo.InvariantCulture));
                // The root is a v element with no name at level 0, so its children start at level
                // 1.
                WriteValue(xmlWriter, ValueElement, null, root, SerializationType.NotDefined, 0);
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
            }
            finally
            {
                // Clearing in finally drops the references to the written objects even when
                // writing throws.
                _written = null;
                _writtenByComparer = null;
            }
        }

        /// <summary>
        /// Opens elementName, adds the optional name attribute, then the runtime type, then the
        /// content. Level is the depth of this element, and its children get level + 1.
        /// </summary>
        internal void WriteValue(XmlWriter xmlWriter, string elementName, string name, object value, SerializationType serializationType, int level)
        {
            xmlWriter.WriteStartElement(elementName);
            if (name != null)
            {
                xmlWriter.WriteAttributeString(NameAttribute, name);
            }
            // A null value gets only the null attribute and no type, so none of the forms below is
            // tried.
            if (value is null)
            {
                xmlWriter.WriteAttributeString(NullAttribute, "true");
                xmlWriter.WriteEndElement();
                return;
            }
            Type type = value.GetType();
            xmlWriter.WriteAttributeString(TypeAttribute, type.ToString());

            // The lookup is by exact runtime type, so a writer registered for a base type or an
            // interface is not used for subclasses. A registered writer wins over every other
            // form, and its values never get an id.
            if (XmlWriters.TryGetValue(type, out XmlValueWriter valueWriter))
            {
                valueWriter(this, xmlWriter, value);
                xmlWriter.WriteEndElement();
                return;
            }
            // Simple values, strings included, are written as text before identity tracking, so
            // they never get an id or ref attribute, even when the same instance appears twice.
            if (TryFormatSimple(value, out string text))
            {
                xmlWriter.WriteString(text);
                xmlWriter.WriteEndElement();
                return;
            }

            // Only reference types are tracked; a struct is written in full at every occurrence.
            if (!type.IsValueType)
            {
                // With the Value flag the object is written in full even if it was seen before,
                // but it still gets a new id below, which later references point to. Example: an
                // Address added twice without the flag is written first with id="1" and its
                // children, then as an empty element with ref="1".
                if (!serializationType.HasFlag(SerializationType.Value) && TryFindWritten(value, type, out int refId))
                {
                    xmlWriter.WriteAttributeString(RefAttribute, refId.ToString(CultureInfo.InvariantCulture));
                    xmlWriter.WriteEndElement();
                    return;
                }
                int id = ++_nextId;
                // The id is recorded before the content is written, so a path from this object's
                // children back to it becomes a ref instead of endless recursion.
                _written[value] = id;
                if (EqualityComparers.ContainsKey(type))
                {
                    if (!_writtenByComparer.TryGetValue(type, out var list))
                    {
                        _writtenByComparer[type] = list = new List<(object, int)>();
                    }
                    list.Add((value, id));
                }
                xmlWriter.WriteAttributeString(IdAttribute, id.ToString(CultureInfo.InvariantCulture));
            }

            // Children are written at level + 1 and see this value's serialization type, which
            // collection items and entries below inherit.
            var data = new SerializationData(this, xmlWriter, level + 1, serializationType);
            // A serializator registered for the exact type takes precedence over the object's own
            // ISerializable.
            if (Serializators.TryGetValue(type, out ISerializator serializator))
            {
                serializator.Serialize(value, data);
            }
            else if (value is ISerializable serializable)
            {
                serializable.Serialize(data);
            }
            else if (value is IDictionary dictionary)
            {
                // Dictionaries are checked before IEnumerable because they are enumerable too.
                // Each entry becomes an e element with Key and Value children, and both use this
                // value's serialization type.
                foreach (DictionaryEntry entry in dictionary)
                {
                    data.AddEntry(entry.Key, entry.Value, serializationType, serializationType);
                }
            }
            else if (value is IEnumerable enumerable)
            {
                // Each item becomes an unnamed i element, in enumeration order.
                foreach (object item in enumerable)
                {
                    data.AddItem(item, serializationType);
                }
            }
            else if (type.IsValueType)
            {
                // A struct with no writer is written by its public properties that can be set back.
                foreach (var property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Where(p => p.GetSetMethod() != null && p.GetGetMethod() != null && p.GetIndexParameters().Length == 0))
                {
                    data.Add(property.GetValue(value), property.Name);
                }
            }
            else
            {
                // Only reference types with no writer, serializator, ISerializable, dictionary or
                // enumerable form reach this point, since every struct takes the branch above.
                throw new NotSupportedException($"Values of {type} cannot be written: the type is not serializable and no serializator or XML writer is registered for it.");
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Looks up the reference map first. If a comparer is registered for the exact runtime
        /// type, it then scans that type's list in write order and returns the first match, calling
        /// the comparer as equals(earlier, current). The scan is linear in the number of objects of
        /// that type written so far.
        /// </summary>
        private bool TryFindWritten(object value, Type type, out int id)
        {
            if (_written.TryGetValue(value, out id))
            {
                return true;
            }
            if (EqualityComparers.TryGetValue(type, out var equals) && _writtenByComparer.TryGetValue(type, out var list))
            {
                foreach (var (written, writtenId) in list)
                {
                    if (equals(written, value))
                    {
                        id = writtenId;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Formats the values the reader parses without registration.</summary>
        internal static bool TryFormatSimple(object value, out string text)
        {
            // Every case gives invariant-culture or culture-free text, so the output does not
            // depend on the machine writing it.
            switch (value)
            {
                case string s:
                    text = s;
                    return true;
                case bool b:
                    // Lower-case, unlike bool.ToString, which gives True and False.
                    text = b ? "true" : "false";
                    return true;
                case double d:
                    // R is the round-trip format, so parsing the text gives back the same double;
                    // 0.1 is written as 0.1.
                    text = d.ToString("R", CultureInfo.InvariantCulture);
                    return true;
                case float f:
                    text = f.ToString("R", CultureInfo.InvariantCulture);
                    return true;
                case DateTime dt:
                    // The o format keeps full tick precision and marks the Kind: Z for UTC, an
                    // offset for local, nothing for unspecified.
                    text = dt.ToString("o", CultureInfo.InvariantCulture);
                    return true;
                case DateTimeOffset dto:
                    text = dto.ToString("o", CultureInfo.InvariantCulture);
                    return true;
                case TimeSpan ts:
                    // The c format is culture-free; one day, two hours, three minutes and four
                    // seconds gives 1.02:03:04.
                    text = ts.ToString("c", CultureInfo.InvariantCulture);
                    return true;
                case Guid g:
                    text = g.ToString();
                    return true;
                case Uri u:
                    // OriginalString keeps the text the Uri was built from rather than its
                    // normalized form.
                    text = u.OriginalString;
                    return true;
                case byte[] bytes:
                    // A byte array becomes one Base64 text; an empty array gives empty text.
                    text = Convert.ToBase64String(bytes);
                    return true;
                case Enum e:
                    // Enums are written by member name. A combination of flags gives
                    // comma-separated names, and a value with no named member gives its number.
                    text = e.ToString();
                    return true;
                case char c:
                    text = c.ToString();
                    return true;
                // Covers the remaining numeric primitives and decimal; the guard keeps out other
                // types that implement IConvertible, which fall through to default.
                case IConvertible convertible when value.GetType().IsPrimitive || value is decimal:
                    text = convertible.ToString(CultureInfo.InvariantCulture);
                    return true;
                default:
                    // Not a simple value, so WriteValue goes on to tracking and the other forms.
                    text = null;
                    return false;
            }
        }
    }

    /// <summary>
    /// The <see cref="ISerializationData"/> of the object being written: each added value is
    /// written at once as a child element.
    /// </summary>
    internal sealed class SerializationData : ISerializationData
    {
        private readonly Writer _writer;
        private readonly XmlWriter _xmlWriter;

        /// <summary>
        /// The writer and XmlWriter are shared with the owning WriteValue call. Every Add writes at
        /// once at the XmlWriter's current position, so children appear in the order they are added
        /// and only while the parent element is open.
        /// </summary>
        public SerializationData(Writer writer, XmlWriter xmlWriter, int level, SerializationType serializationType)
        {
            _writer = writer;
            _xmlWriter = xmlWriter;
            Level = level;
            SerializationType = serializationType;
        }

        public IWriter Writer => _writer;

        /// <summary>
        /// The depth at which children are written; it is passed unchanged to WriteValue, which
        /// gives grandchildren Level + 1.
        /// </summary>
        public int Level { get; }

        /// <summary>How the object itself was added.</summary>
        public SerializationType SerializationType { get; }

        public XmlWriter XmlWriter => _xmlWriter;

        public void Add(object value, string name, SerializationType serializationType = SerializationType.NotDefined)
        {
            // A named value must have a name; a null value is allowed and is written with the null
            // attribute.
            ValidationHelper.ValidateNonNullArgument(name, nameof(name));
            _writer.WriteValue(_xmlWriter, XML.Writer.ValueElement, name, value, serializationType, Level);
        }

        /// <summary>
        /// The type argument does not change the output: WriteValue goes by the runtime type of the
        /// value.
        /// </summary>
        public void AddValueType<T>(T value, string name, SerializationType serializationType = SerializationType.NotDefined)
        {
            Add(value, name, serializationType);
        }

        public void AddReferenceType<T>(T value, string name, SerializationType serializationType = SerializationType.NotDefined)
        {
            Add(value, name, serializationType);
        }

        public void AddArray<T>(IEnumerable<T> values, string name, bool skipIfEmpty = false, SerializationType serializationType = SerializationType.NotDefined)
        {
            AddArray((IEnumerable)values, name, skipIfEmpty, serializationType);
        }

        public void AddArray(IEnumerable values, string name, bool skipIfEmpty = false, SerializationType serializationType = SerializationType.NotDefined)
        {
            // With skipIfEmpty, a null or empty sequence writes nothing. Without it, null is
            // written as a null element and an empty sequence as a typed element with no items.
            if (skipIfEmpty && (values == null || !values.GetEnumerator().MoveNext()))
            {
                return;
            }
            Add(values, name, serializationType);
        }

        public void AddDictionary<TKey, TValue>(IEnumerable<KeyValuePair<TKey, TValue>> dictionary, string name, bool skipIfEmpty = false, SerializationType keySerializationType = SerializationType.NotDefined, SerializationType valueSerializationType = SerializationType.NotDefined)
        {
            ValidationHelper.ValidateNonNullArgument(name, nameof(name));
            if (skipIfEmpty && (dictionary == null || !dictionary.Any()))
            {
                return;
            }
            if (dictionary == null)
            {
                Add(null, name);
                return;
            }
            // Written here rather than through WriteValue: the dictionary element gets no id, so
            // the same dictionary added twice is written in full both times. This also lets keys
            // and values use separate serialization types.
            _xmlWriter.WriteStartElement(XML.Writer.ValueElement);
            _xmlWriter.WriteAttributeString(XML.Writer.NameAttribute, name);
            _xmlWriter.WriteAttributeString(XML.Writer.TypeAttribute, dictionary.GetType().ToString());
            // Entries are nested one level deeper, and the nested data reports the value
            // serialization type as its own.
            var data = new SerializationData(_writer, _xmlWriter, Level + 1, valueSerializationType);
            foreach (var pair in dictionary)
            {
                data.AddEntry(pair.Key, pair.Value, keySerializationType, valueSerializationType);
            }
            _xmlWriter.WriteEndElement();
        }

        public void AddBinary(byte[] value, string name)
        {
            Add(value, name, SerializationType.Value);
        }

        /// <summary>Writes an item of a collection.</summary>
        public void AddItem(object item, SerializationType serializationType = SerializationType.NotDefined)
        {
            // Items are unnamed i elements; their position in the list is their only identity.
            _writer.WriteValue(_xmlWriter, XML.Writer.ItemElement, null, item, serializationType, Level);
        }

        /// <summary>Writes an entry of a dictionary.</summary>
        public void AddEntry(object key, object value, SerializationType keySerializationType, SerializationType valueSerializationType)
        {
            // The e element wraps two v children, Key and Value, at the same level. A key that is
            // a tracked object can therefore be written as a ref like any other value.
            _xmlWriter.WriteStartElement(XML.Writer.EntryElement);
            _writer.WriteValue(_xmlWriter, XML.Writer.ValueElement, "Key", key, keySerializationType, Level);
            _writer.WriteValue(_xmlWriter, XML.Writer.ValueElement, "Value", value, valueSerializationType, Level);
            _xmlWriter.WriteEndElement();
        }
    }
}
