/*
 * Resolves type names written in the form of Type.ToString back to types, caching each success,
 * and fills the tables of activators, parsers, writers and serializators that reading and writing
 * look up by type name or by Type. ResolveType reads "[]" as an array suffix and "Name`n[A,B]" as
 * a generic type whose arguments are resolved recursively, then searches the loaded assemblies.
 * ConvertValue reshapes a read value into a target type; the nested activators call it for every
 * item, key and value they store. The writers and activators come in pairs: base64 written by
 * WriteBinaryDoubles is decoded by BinaryDoubleListActivator. SerializeToString and
 * DeserializeFromString run a writer or reader over a string.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Xml;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.XML
{
    /// <summary>
    /// Registrations of activators, parsers, writers and serializators, and the type name lookup
    /// the reader uses.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Keyed by the name exactly as passed to ResolveType, untrimmed; only successful lookups
        /// are stored, so a name that fails is searched again on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> _types = new();

        #region Types and values

        /// <summary>
        /// The type whose <see cref="Type.ToString"/> is <paramref name="typeName"/>, looked up in
        /// the loaded assemblies; null when none is found.
        /// </summary>
        public static Type ResolveType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            if (_types.TryGetValue(typeName, out Type cached))
            {
                return cached;
            }
            Type type = DoResolveType(typeName.Trim());
            if (type != null)
            {
                _types[typeName] = type;
            }
            return type;
        }

        private static Type DoResolveType(string name)
        {
            // Array names are peeled from the end, so "System.Int32[][]" resolves "System.Int32[]"
            // and then "System.Int32" before the array types are built back up.
            if (name.EndsWith("[]", StringComparison.Ordinal))
            {
                return DoResolveType(name.Substring(0, name.Length - 2))?.MakeArrayType();
            }
            // For "System.Collections.Generic.Dictionary`2[System.String,System.Int32]" the
            // definition is "System.Collections.Generic.Dictionary`2" and the text between the
            // outer brackets gives the two arguments; open > 0 rejects a name that starts with
            // '['.
            int open = name.IndexOf('[');
            if (open > 0 && name.EndsWith("]", StringComparison.Ordinal))
            {
                Type definition = FindType(name.Substring(0, open));
                if (definition == null || !definition.IsGenericTypeDefinition)
                {
                    return null;
                }
                var arguments = SplitArguments(name.Substring(open + 1, name.Length - open - 2)).Select(ResolveType).ToArray();
                // An unresolved argument or a wrong argument count yields null instead of letting
                // MakeGenericType throw.
                if (arguments.Any(a => a == null) || arguments.Length != definition.GetGenericArguments().Length)
                {
                    return null;
                }
                return definition.MakeGenericType(arguments);
            }
            return FindType(name);
        }

        /// <summary>
        /// Commas split arguments only at bracket depth 0, so
        /// "System.String,System.Collections.Generic.List`1[System.Int32]" yields "System.String"
        /// and the whole list type. An empty string yields one empty part, which ResolveType turns
        /// into null.
        /// </summary>
        private static IEnumerable<string> SplitArguments(string arguments)
        {
            int depth = 0;
            int start = 0;
            for (int i = 0; i < arguments.Length; i++)
            {
                switch (arguments[i])
                {
                    case '[': depth++; break;
                    case ']': depth--; break;
                    case ',' when depth == 0:
                        yield return arguments.Substring(start, i - start);
                        start = i + 1;
                        break;
                }
            }
            yield return arguments.Substring(start);
        }

        private static Type FindType(string name)
        {
            // Type.GetType with a name that is not assembly-qualified looks only in the calling
            // assembly and the core library; otherwise each loaded assembly is asked in turn and
            // the first match wins. Assemblies not yet loaded are not searched.
            Type type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// <paramref name="value"/> as a value of <paramref name="type"/>: collections are
        /// converted item by item into arrays, other values by <see cref="TypeHelper.ConvertTo(object, Type)"/>.
        /// </summary>
        public static object ConvertValue(object value, Type type)
        {
            // A missing value for a value type becomes its default, e.g. 0 for int, so the
            // callers' casts such as (T) do not fail on null.
            if (value is null)
            {
                return type.IsValueType ? System.Activator.CreateInstance(type) : null;
            }
            // A value already of the target type is returned as it is.
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            // Strings are excluded because they enumerate as characters. A target that is neither
            // an array nor one of the interfaces in EnumerableElementType, e.g. List<T>, has no
            // element type here and goes on to the fallback conversion.
            if (value is IEnumerable items && !(value is string))
            {
                Type elementType = type.IsArray ? type.GetElementType() : EnumerableElementType(type);
                if (elementType != null)
                {
                    var list = items.Cast<object>().Select(i => ConvertValue(i, elementType)).ToArray();
                    // ToArray gives an object[]; Array.Copy into an array of the element type
                    // unboxes each item, e.g. object[] {1, 2} into int[] {1, 2}.
                    Array array = Array.CreateInstance(elementType, list.Length);
                    Array.Copy(list, array, list.Length);
                    // T[] is an instance of IEnumerable<T>, IList<T> and the other listed
                    // interfaces, so the built array satisfies any of them.
                    if (type.IsInstanceOfType(array))
                    {
                        return array;
                    }
                }
            }
            // The invariant culture makes stored numbers read the same under any user culture.
            return TypeHelper.ConvertTo(value, type, null, null, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only the five listed generic interfaces give an element type; classes and other
        /// interfaces give null.
        /// </summary>
        private static Type EnumerableElementType(Type type)
        {
            if (type.IsInterface && type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(IEnumerable<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>)
                    || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            return null;
        }

        #endregion

        #region Activators

        /// <summary>Registers the activator of <typeparamref name="T"/>[].</summary>
        public static void AddArrayActivator<T>(this IDictionary<string, IObjectActivator> activators)
        {
            // Keys are the Type.ToString text, the same form ResolveType parses; registering again
            // under a key replaces the earlier activator.
            activators[typeof(T[]).ToString()] = new ArrayActivator<T>();
        }

        /// <summary>Registers the activator of <see cref="List{T}"/>.</summary>
        public static void AddListActivator<T>(this IDictionary<string, IObjectActivator> activators)
        {
            activators[typeof(List<T>).ToString()] = new CollectionActivator<List<T>, T>();
        }

        /// <summary>Registers the activator of <see cref="NotifyChangeList{T}"/>.</summary>
        public static void AddNotifyChangeListActivator<T>(this IDictionary<string, IObjectActivator> activators)
        {
            activators[typeof(NotifyChangeList<T>).ToString()] = new NotifyChangeList<T>.Activator();
        }

        /// <summary>Registers the activator of <see cref="NotifyChangeListWithCurrent{T}"/>.</summary>
        public static void AddNotifyChangeListWithCurrentActivator<T>(this IDictionary<string, IObjectActivator> activators)
        {
            activators[typeof(NotifyChangeListWithCurrent<T>).ToString()] = new NotifyChangeListWithCurrent<T>.Activator();
        }

        /// <summary>Registers the activator of <see cref="Dictionary{TKey, TValue}"/>.</summary>
        public static void AddDictionaryActivator<TKey, TValue>(this IDictionary<string, IObjectActivator> activators)
        {
            activators[typeof(Dictionary<TKey, TValue>).ToString()] = CreateDictionaryActivator<TKey, TValue>();
        }

        /// <summary>An activator that builds a <see cref="Dictionary{TKey, TValue}"/> from stored entries.</summary>
        public static IObjectActivator CreateDictionaryActivator<TKey, TValue>()
        {
            return new DictionaryActivator<TKey, TValue>();
        }

        /// <summary>Registers activators of <c>double[]</c> and <c>List&lt;double&gt;</c> stored as binary.</summary>
        public static void AddBinaryDoubleListActivator(IDictionary<string, IObjectActivator> activators)
        {
            // These keys replace any activators registered for double[] or List<double> earlier,
            // and are replaced by later ones, so the order of registration decides which form is
            // read.
            activators[typeof(double[]).ToString()] = new BinaryDoubleListActivator(false);
            activators[typeof(List<double>).ToString()] = new BinaryDoubleListActivator(true);
        }

        /// <summary>Registers the array and list activators of <paramref name="elementType"/>.</summary>
        internal static void AddBasicCollectionActivators(Type elementType, IDictionary<string, IObjectActivator> activators)
        {
            // The element type is known only at run time, so the generic extension methods are
            // bound by reflection; as they are static, the target is null and the dictionary is
            // their first argument.
            typeof(Helper).GetMethod(nameof(AddArrayActivator)).MakeGenericMethod(elementType).Invoke(null, new object[] { activators });
            typeof(Helper).GetMethod(nameof(AddListActivator)).MakeGenericMethod(elementType).Invoke(null, new object[] { activators });
        }

        /// <summary>Registers a parser that reads the enum <typeparamref name="T"/> from its name or number.</summary>
        public static void AddEnumParser<T>(this IDictionary<string, IXmlParser> parsers)
            where T : struct, Enum
        {
            // Enum.Parse<T> accepts a member name or a number, compares case-sensitively and
            // throws on text that matches neither; Trim drops white space around the element
            // content.
            parsers[typeof(T).ToString()] = new DelegateXmlParser((reader, xmlReader) => Enum.Parse<T>(xmlReader.ReadElementContentAsString().Trim()));
        }

        #endregion

        #region Writers

        /// <summary>Writes the value's <see cref="object.ToString"/>.</summary>
        public static void ToStringWriter(IWriter writer, XmlWriter xmlWriter, object value)
        {
            // With the invariant culture 1.5 is written "1.5" under every user culture; a null
            // value is written as an empty string.
            xmlWriter.WriteString(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Registers a writer that writes values of <typeparamref name="T"/> (an enum) by their
        /// <see cref="object.ToString"/>. A type that writes itself (<see cref="ISerializable"/>,
        /// e.g. a contact) keeps doing so, as its activator reads it back from its values.
        /// </summary>
        public static void AddEnumXmlWriter<T>(this IWriter writer)
        {
            if (!typeof(ISerializable).IsAssignableFrom(typeof(T)))
            {
                writer.XmlWriters[typeof(T)] = ToStringWriter;
            }
        }

        /// <summary>Registers the serializator of <see cref="List{T}"/>.</summary>
        public static void AddListSerializator<T>(this IWriter writer)
        {
            writer.Serializators[typeof(List<T>)] = new ArraySerializator();
        }

        /// <summary>Registers the serializator of <see cref="NotifyChangeList{T}"/>.</summary>
        public static void AddNotifyChangeListSerializator<T>(this IWriter writer)
        {
            // These lists write themselves, so what their Serialize writes must match what their
            // nested Activator, registered above, reads.
            writer.Serializators[typeof(NotifyChangeList<T>)] = SelfSerializator.Instance;
        }

        /// <summary>Registers the serializator of <see cref="NotifyChangeListWithCurrent{T}"/>.</summary>
        public static void AddNotifyChangeListWithCurrentSerializator<T>(this IWriter writer)
        {
            writer.Serializators[typeof(NotifyChangeListWithCurrent<T>)] = SelfSerializator.Instance;
        }

        /// <summary>Registers writers of <c>double[]</c> and <c>List&lt;double&gt;</c> as binary (base64 of the doubles).</summary>
        public static void AddBinaryDoubleListSerializator(IWriter writer)
        {
            writer.XmlWriters[typeof(double[])] = WriteBinaryDoubles;
            writer.XmlWriters[typeof(List<double>)] = WriteBinaryDoubles;
        }

        private static void WriteBinaryDoubles(IWriter writer, XmlWriter xmlWriter, object value)
        {
            // The doubles are copied as raw bytes in the machine's byte order; two doubles give 16
            // bytes and a 24-character base64 string.
            var doubles = ((IEnumerable<double>)value).ToArray();
            var bytes = new byte[doubles.Length * sizeof(double)];
            Buffer.BlockCopy(doubles, 0, bytes, 0, bytes.Length);
            xmlWriter.WriteString(Convert.ToBase64String(bytes));
        }

        /// <summary>Registers the array and list serializators of <paramref name="elementType"/>.</summary>
        internal static void AddBasicCollectionSerializators(Type elementType, IWriter writer)
        {
            // Builds the same keys as the generic AddListSerializator does, for an element type
            // known only at run time.
            writer.Serializators[elementType.MakeArrayType()] = new ArraySerializator();
            writer.Serializators[typeof(List<>).MakeGenericType(elementType)] = new ArraySerializator();
        }

        /// <summary>
        /// Makes the writer store a value of <typeparamref name="T"/> that equals (by
        /// <see cref="object.Equals(object)"/>) one written before as a reference to it.
        /// </summary>
        public static void UseEqualsForResourceComparison<T>(Writer writer)
        {
            ValidationHelper.ValidateNonNullArgument(writer, nameof(writer));
            // The static object.Equals treats two nulls as equal and otherwise calls a.Equals(b).
            writer.EqualityComparers[typeof(T)] = (a, b) => Equals(a, b);
        }

        /// <summary>The document <paramref name="writer"/> writes for <paramref name="value"/>.</summary>
        public static string SerializeToString(object value, IWriter writer)
        {
            ValidationHelper.ValidateNonNullArgument(writer, nameof(writer));
            var builder = new System.Text.StringBuilder();
            // Disposing the XmlWriter flushes it into the builder, so the builder is read only
            // after the using block; without the declaration the string starts with the root
            // element.
            using (var xmlWriter = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.Write(xmlWriter, value);
            }
            return builder.ToString();
        }

        /// <summary>Reads back a document written by <see cref="SerializeToString"/>.</summary>
        public static object DeserializeFromString(string xml, IReader reader)
        {
            ValidationHelper.ValidateNonNullArgument(reader, nameof(reader));
            // A document containing a DTD throws instead of being processed, and no external
            // resource is fetched; Read must run before Deserialize.
            using var xmlReader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            reader.Read(xmlReader);
            return reader.Deserialize();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The whole array is built in CreateObject, so FillProperties is never needed and throws;
        /// data must be a DeserializationData or the cast throws.
        /// </summary>
        private sealed class ArrayActivator<T> : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                return ((DeserializationData)data).Items().Select(i => (T)ConvertValue(i, typeof(T))).ToArray();
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }

        /// <summary>
        /// Two steps: CreateObject returns an empty collection and FillProperties adds the
        /// converted items to it.
        /// </summary>
        private sealed class CollectionActivator<TCollection, T> : IObjectActivator
            where TCollection : ICollection<T>, new()
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new TCollection();

            public void FillProperties(IDeserializationData data, object item)
            {
                var collection = (TCollection)item;
                foreach (object element in ((DeserializationData)data).Items())
                {
                    collection.Add((T)ConvertValue(element, typeof(T)));
                }
            }
        }

        private sealed class DictionaryActivator<TKey, TValue> : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new Dictionary<TKey, TValue>();

            public void FillProperties(IDeserializationData data, object item)
            {
                var dictionary = (Dictionary<TKey, TValue>)item;
                // The indexer is used instead of Add, so a key stored twice keeps its last value
                // instead of throwing.
                foreach (var (key, value) in ((DeserializationData)data).Entries())
                {
                    dictionary[(TKey)ConvertValue(key, typeof(TKey))] = (TValue)ConvertValue(value, typeof(TValue));
                }
            }
        }

        private sealed class BinaryDoubleListActivator : IObjectActivator
        {
            private readonly bool _asList;

            public BinaryDoubleListActivator(bool asList)
            {
                _asList = asList;
            }

            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                var d = (DeserializationData)data;
                // Two stored forms are read: item elements, or base64 text as written by
                // WriteBinaryDoubles. The text is decoded only when no items are present; with
                // neither, the result is empty.
                double[] doubles = d.Items().Select(i => Convert.ToDouble(i, CultureInfo.InvariantCulture)).ToArray();
                string text = d.Text.Trim();
                if (doubles.Length == 0 && text.Length > 0)
                {
                    byte[] bytes = Convert.FromBase64String(text);
                    // Integer division drops a partial double, e.g. 20 bytes give 2 doubles and
                    // the last 4 bytes are ignored.
                    doubles = new double[bytes.Length / sizeof(double)];
                    Buffer.BlockCopy(bytes, 0, doubles, 0, doubles.Length * sizeof(double));
                }
                // One decoder serves both keys; _asList only chooses whether the doubles are
                // wrapped in a List<double>.
                return _asList ? new List<double>(doubles) : doubles;
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }

        /// <summary>Writes an <see cref="ISerializable"/> through its own Serialize.</summary>
        private sealed class SelfSerializator : ISerializator
        {
            public static readonly SelfSerializator Instance = new SelfSerializator();

            /// <summary>
            /// The value must implement ISerializable or the cast throws.
            /// </summary>
            public void Serialize(object value, ISerializationData data) => ((ISerializable)value).Serialize(data);
        }

        #endregion
    }

    /// <summary>
    /// Writes a collection as its items.
    /// </summary>
    public class ArraySerializator : ISerializator
    {
        public void Serialize(object value, ISerializationData data)
        {
            var serializationData = (SerializationData)data;
            // Each item is added with the data's own SerializationType, so items of arrays and
            // lists are written alike.
            foreach (object item in (IEnumerable)value)
            {
                serializationData.AddItem(item, serializationData.SerializationType);
            }
        }
    }

    /// <summary>
    /// A parser that calls a delegate.
    /// </summary>
    public class DelegateXmlParser : IXmlParser
    {
        private readonly Func<IReader, XmlReader, object> _parse;

        public DelegateXmlParser(Func<IReader, XmlReader, object> parse)
        {
            ValidationHelper.ValidateNonNullArgument(parse, nameof(parse));
            _parse = parse;
        }

        /// <summary>
        /// The delegate receives both readers and its result is returned unchanged.
        /// </summary>
        public object Parse(IReader reader, XmlReader xmlReader) => _parse(reader, xmlReader);
    }
}
