/*
 * Turns an XML document into an object graph in two calls. Read loads the document, checks its
 * root element and version, indexes every element that carries an id, and lets the initializators
 * register activators and parsers; Deserialize then builds the first value under the root.
 * ReadValue is the recursive step, shared with DeserializationData, which builds an object's named
 * values, items and entries on demand. Built objects are remembered by id so that repeated
 * references yield the same instance, and ids still being built are tracked to catch references
 * back to an unfinished object. After the whole graph exists, every activated IDeserializable gets
 * OnActivated in activation order.
 */
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace LorsaRa.Common.XML
{
    /// <summary>
    /// Reads a document written by <see cref="Writer"/> and builds its objects: simple values by
    /// the registered parsers or the built-in ones, other objects by the activator registered
    /// under their type name, else by the Activator class the type declares; enums, arrays, lists,
    /// dictionaries and structs with no activator registered are built from their type.
    /// </summary>
    public class Reader : IReader
    {
        private XElement _root;
        private Dictionary<string, XElement> _elementsById;
        /// <summary>
        /// Maps each id to its finished or partly filled object during one Deserialize call.
        /// </summary>
        private Dictionary<string, object> _objectsById;
        /// <summary>
        /// Holds the ids whose elements are being built; a reference to one of them with no
        /// registered object is treated as a self-reference.
        /// </summary>
        private HashSet<string> _building;
        /// <summary>
        /// Objects awaiting OnActivated; the field is null outside Deserialize, and then Activate
        /// queues nothing.
        /// </summary>
        private List<IDeserializable> _activated;

        public int Version { get; private set; }

        public IDictionary<string, IObjectActivator> Activators { get; } = new Dictionary<string, IObjectActivator>();

        public IDictionary<string, IXmlParser> XmlParsers { get; } = new Dictionary<string, IXmlParser>();

        public IList<Action<IReader>> Initializators { get; } = new List<Action<IReader>>();

        public void Read(XmlReader xmlReader)
        {
            ValidationHelper.ValidateNonNullArgument(xmlReader, nameof(xmlReader));
            var document = XDocument.Load(xmlReader);
            _root = document.Root ?? throw new FormatException("The document is empty.");
            if (_root.Name.LocalName != Writer.DocumentElement)
            {
                throw new FormatException($"The document element is {_root.Name.LocalName}, not {Writer.DocumentElement}.");
            }
            // A missing or non-integer version attribute reads as 0.
            Version = int.TryParse((string)_root.Attribute(Writer.VersionAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out int version) ? version : 0;
            _elementsById = new Dictionary<string, XElement>();
            // Descendants covers elements at any depth, so references can point anywhere in the
            // document; if two elements share an id, the later one in document order wins.
            foreach (var element in _root.Descendants())
            {
                string id = (string)element.Attribute(Writer.IdAttribute);
                if (id != null)
                {
                    _elementsById[id] = element;
                }
            }
            // Each read starts from the registrations the initializators make for the document's
            // version, so registrations of an earlier read (of another version) do not remain.
            Activators.Clear();
            XmlParsers.Clear();
            // The list is copied, so an initializator can add or remove initializators without
            // breaking the loop.
            foreach (var initializator in Initializators.ToArray())
            {
                initializator(this);
            }
        }

        public object Deserialize()
        {
            if (_root == null)
            {
                throw new InvalidOperationException("No document is read.");
            }
            // Every call starts with empty maps, so objects are never shared between two
            // Deserialize calls on the same document.
            _objectsById = new Dictionary<string, object>();
            _building = new HashSet<string>();
            _activated = new List<IDeserializable>();
            var rootValue = _root.Elements(Writer.ValueElement).FirstOrDefault();
            // A document with no value element under the root yields null.
            object result = rootValue == null ? null : ReadValue(rootValue);
            // OnActivated runs only after the whole graph is built, so each object sees its
            // referenced objects already filled.
            foreach (var deserializable in _activated)
            {
                deserializable.OnActivated(this);
            }
            _activated = null;
            return result;
        }

        /// <summary>Builds the value an element holds.</summary>
        internal object ReadValue(XElement element)
        {
            // The null marker takes precedence over every other attribute.
            if ((string)element.Attribute(Writer.NullAttribute) == "true")
            {
                return null;
            }
            string refId = (string)element.Attribute(Writer.RefAttribute);
            if (refId != null)
            {
                return ResolveReference(refId);
            }
            string id = (string)element.Attribute(Writer.IdAttribute);
            // An element that has already been built, for instance when reached earlier through a
            // reference, returns the same instance rather than a second copy.
            if (id != null && _objectsById.TryGetValue(id, out object built))
            {
                return built;
            }
            // Every element that is neither null nor a reference must name its type.
            string typeName = (string)element.Attribute(Writer.TypeAttribute)
                ?? throw new FormatException($"The element {element.Name} holds no type name.");
            // The id is marked as in progress for the duration of Build and unmarked in finally,
            // even when building throws, so a failed build is not mistaken for a self-reference
            // later.
            if (id != null)
            {
                _building.Add(id);
            }
            try
            {
                return Build(element, typeName, id);
            }
            finally
            {
                if (id != null)
                {
                    _building.Remove(id);
                }
            }
        }

        private object ResolveReference(string refId)
        {
            if (_objectsById.TryGetValue(refId, out object value))
            {
                return value;
            }
            // This case means the target has started but is not yet registered, which happens when
            // its own activator's CreateObject reads the reference. Activate registers the object
            // right after CreateObject, so references read during FillProperties resolve to the
            // partly filled object.
            if (_building.Contains(refId))
            {
                throw new InvalidOperationException($"The object {refId} refers to itself while it is created; its activator must read that value in FillProperties.");
            }
            if (!_elementsById.TryGetValue(refId, out XElement target))
            {
                throw new FormatException($"The document holds no object with id {refId}.");
            }
            // The target is built from its own element. Values that Build does not register, such
            // as simple values, enums and structs, are rebuilt on each reference.
            return ReadValue(target);
        }

        private object Build(XElement element, string typeName, string id)
        {
            // The lookup order is: registered parsers, built-in simple types, registered
            // activators, the type's own activator, then enums, arrays, structs and
            // default-constructible collections. A registered parser therefore overrides even the
            // built-in simple types.
            if (XmlParsers.TryGetValue(typeName, out IXmlParser parser))
            {
                // The parser receives a reader positioned on the element itself.
                using var xmlReader = element.CreateReader();
                xmlReader.MoveToContent();
                return Register(id, parser.Parse(this, xmlReader));
            }
            if (TryParseSimple(typeName, element.Value, out object simple))
            {
                return simple;
            }
            var data = new DeserializationData(this, element);
            if (Activators.TryGetValue(typeName, out IObjectActivator activator))
            {
                return Activate(activator, data, id);
            }
            Type type = Helper.ResolveType(typeName)
                ?? throw new InvalidOperationException($"No activator is registered for {typeName} and the type cannot be found.");
            // A nested activator that is found is cached under the type name, so later elements of
            // this type skip the reflection; the cache lasts until the next Read clears it.
            activator = CreateNestedActivator(type);
            if (activator != null)
            {
                Activators[typeName] = activator;
                return Activate(activator, data, id);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, element.Value);
            }
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                object[] items = data.Items().ToArray();
                // The array is registered only after all its items are read, so an item that
                // refers back to the array hits the self-reference error.
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Helper.ConvertValue(items[i], elementType), i);
                }
                return Register(id, array);
            }
            if (type.IsValueType)
            {
                // A struct written by its properties is set up from its default value.
                object instance = System.Activator.CreateInstance(type);
                // Each named value sets the public property of that name, and a name with no
                // matching property is passed over; the struct is not registered by id.
                foreach (var value in element.Elements(Writer.ValueElement))
                {
                    PropertyInfo property = type.GetProperty((string)value.Attribute(Writer.NameAttribute));
                    property?.SetValue(instance, Helper.ConvertValue(ReadValue(value), property.PropertyType));
                }
                return instance;
            }
            if (!type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object instance = System.Activator.CreateInstance(type);
                // The collection is registered before its contents are read, so items or entries
                // can refer back to the collection itself.
                Register(id, instance);
                if (instance is IDictionary dictionary)
                {
                    foreach (var (key, value) in data.Entries())
                    {
                        dictionary[key] = value;
                    }
                    return instance;
                }
                if (instance is IList list)
                {
                    foreach (object item in data.Items())
                    {
                        list.Add(item);
                    }
                    return instance;
                }
                // Other collections use the first public one-parameter Add that reflection
                // returns, with each item converted to that parameter's type.
                var add = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
                if (add != null)
                {
                    Type itemType = add.GetParameters()[0].ParameterType;
                    foreach (object item in data.Items())
                    {
                        add.Invoke(instance, new[] { Helper.ConvertValue(item, itemType) });
                    }
                    return instance;
                }
            }
            // A default-constructible type that is not a dictionary or list and has no
            // one-parameter Add also ends here.
            throw new InvalidOperationException($"No activator is registered for {typeName}.");
        }

        /// <summary>
        /// The activator the type declares itself: its public nested class marked
        /// <see cref="ActivatorAttribute"/>, else its nested class Activator (of the same type
        /// arguments), or null when it declares none.
        /// </summary>
        private static IObjectActivator CreateNestedActivator(Type type)
        {
            // A nested class marked ActivatorAttribute takes precedence over one named Activator;
            // GetNestedTypes and GetNestedType see only public nested types.
            Type nested = type.GetNestedTypes().FirstOrDefault(t => t.IsDefined(typeof(ActivatorAttribute), false)) ?? type.GetNestedType("Activator");
            if (nested == null)
            {
                return null;
            }
            // A class nested in a generic type is an open generic that carries the outer type's
            // parameters, so it is closed with the outer type's arguments; if the counts differ,
            // no activator is used.
            if (nested.IsGenericTypeDefinition)
            {
                if (!type.IsGenericType || nested.GetGenericArguments().Length != type.GetGenericArguments().Length)
                {
                    return null;
                }
                nested = nested.MakeGenericType(type.GetGenericArguments());
            }
            // The activator must be concrete, implement IObjectActivator and have a public
            // parameterless constructor; otherwise the type falls through to the built-in
            // handling.
            if (nested.IsAbstract || !typeof(IObjectActivator).IsAssignableFrom(nested) || nested.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            return (IObjectActivator)System.Activator.CreateInstance(nested);
        }

        private object Activate(IObjectActivator activator, DeserializationData data, string id)
        {
            object item = activator.CreateObject(data);
            Register(id, item);
            if (activator.CanFillProperties)
            {
                activator.FillProperties(data, item);
            }
            // The Contains check keeps an object that is activated twice from getting OnActivated
            // twice; _activated is null once Deserialize has finished.
            if (item is IDeserializable deserializable && _activated != null && !_activated.Contains(deserializable))
            {
                _activated.Add(deserializable);
            }
            return item;
        }

        private object Register(string id, object value)
        {
            if (id != null)
            {
                _objectsById[id] = value;
            }
            return value;
        }

        /// <summary>Parses the values the writer formats without registration.</summary>
        internal static bool TryParseSimple(string typeName, string text, out object value)
        {
            // All numbers and dates use the invariant culture, so the result does not depend on
            // the machine's locale; malformed text makes the Parse call throw.
            var c = CultureInfo.InvariantCulture;
            switch (typeName)
            {
                case "System.String": value = text; return true;
                case "System.Boolean": value = bool.Parse(text); return true;
                case "System.Double": value = double.Parse(text, NumberStyles.Float, c); return true;
                case "System.Single": value = float.Parse(text, NumberStyles.Float, c); return true;
                case "System.Decimal": value = decimal.Parse(text, NumberStyles.Number, c); return true;
                case "System.Int32": value = int.Parse(text, c); return true;
                case "System.Int64": value = long.Parse(text, c); return true;
                case "System.Int16": value = short.Parse(text, c); return true;
                case "System.Byte": value = byte.Parse(text, c); return true;
                case "System.SByte": value = sbyte.Parse(text, c); return true;
                case "System.UInt16": value = ushort.Parse(text, c); return true;
                case "System.UInt32": value = uint.Parse(text, c); return true;
                case "System.UInt64": value = ulong.Parse(text, c); return true;
                // An empty text gives the character '\0'.
                case "System.Char": value = text.Length > 0 ? text[0] : '\0'; return true;
                case "System.DateTime": value = DateTime.Parse(text, c, DateTimeStyles.RoundtripKind); return true;
                case "System.DateTimeOffset": value = DateTimeOffset.Parse(text, c, DateTimeStyles.RoundtripKind); return true;
                // TimeSpan uses the constant format "c", in which 1.02:03:04 means one day, two
                // hours, three minutes and four seconds.
                case "System.TimeSpan": value = TimeSpan.ParseExact(text, "c", c); return true;
                case "System.Guid": value = Guid.Parse(text); return true;
                case "System.Uri": value = new Uri(text, UriKind.RelativeOrAbsolute); return true;
                // Byte arrays are read as Base64 text.
                case "System.Byte[]": value = Convert.FromBase64String(text); return true;
                default: value = null; return false;
            }
        }
    }

    /// <summary>
    /// The <see cref="IDeserializationData"/> of a stored object: its named values are built when
    /// first asked for.
    /// </summary>
    internal sealed class DeserializationData : IDeserializationData
    {
        private readonly Reader _reader;
        private readonly XElement _element;
        /// <summary>
        /// Caches the values already built, by name, so asking for a value twice builds it only
        /// once.
        /// </summary>
        private readonly Dictionary<string, object> _values = new();

        public DeserializationData(Reader reader, XElement element)
        {
            _reader = reader;
            _element = element;
        }

        public IReader Reader => _reader;

        /// <summary>The text content of the element.</summary>
        public string Text => _element.Value;

        private XElement Find(string name)
        {
            // Only direct value children are searched, and the first one with the given name is
            // used.
            return _element.Elements(Writer.ValueElement).FirstOrDefault(e => (string)e.Attribute(Writer.NameAttribute) == name);
        }

        public bool Contains(string name) => Find(name) != null;

        public object GetPropertyValue(string name)
        {
            if (_values.TryGetValue(name, out object value))
            {
                return value;
            }
            // Without a default, a missing name throws KeyNotFoundException.
            XElement element = Find(name) ?? throw new KeyNotFoundException($"No value {name} is stored.");
            value = _reader.ReadValue(element);
            _values[name] = value;
            return value;
        }

        public object GetPropertyValue(string name, object defaultValue)
        {
            // The default applies only when the name is absent; a stored null is returned as null.
            return Contains(name) ? GetPropertyValue(name) : defaultValue;
        }

        public T GetPropertyValue<T>(string name)
        {
            return (T)Helper.ConvertValue(GetPropertyValue(name), typeof(T));
        }

        public T GetPropertyValue<T>(string name, T defaultValue)
        {
            return Contains(name) ? GetPropertyValue<T>(name) : defaultValue;
        }

        /// <summary>The items of a stored collection.</summary>
        public IEnumerable<object> Items()
        {
            // Items are read as the caller enumerates, in document order, and are not cached, so a
            // second enumeration reads them again; elements with an id still come back as the same
            // instance.
            foreach (var item in _element.Elements(Writer.ItemElement).ToArray())
            {
                yield return _reader.ReadValue(item);
            }
        }

        /// <summary>The entries of a stored dictionary.</summary>
        public IEnumerable<(object Key, object Value)> Entries()
        {
            foreach (var entry in _element.Elements(Writer.EntryElement).ToArray())
            {
                var values = entry.Elements(Writer.ValueElement).ToArray();
                // An entry that lacks its Key or Value makes First throw
                // InvalidOperationException.
                object key = _reader.ReadValue(values.First(v => (string)v.Attribute(Writer.NameAttribute) == "Key"));
                object value = _reader.ReadValue(values.First(v => (string)v.Attribute(Writer.NameAttribute) == "Value"));
                yield return (key, value);
            }
        }
    }
}
