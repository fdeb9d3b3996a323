using System.Collections;

namespace LorsaRa.Common.XML
{
    /// <summary>
    /// Collects the named values of one object while it is written.
    /// </summary>
    public interface ISerializationData
    {
        /// <summary>The writer that writes the document.</summary>
        IWriter Writer { get; }

        /// <summary>Depth of the object in the document; the root object is at level 0.</summary>
        int Level { get; }

        /// <summary>Adds a value of any type.</summary>
        void Add(object value, string name, SerializationType serializationType = SerializationType.NotDefined);

        /// <summary>Adds a value type (number, enum, struct).</summary>
        void AddValueType<T>(T value, string name, SerializationType serializationType = SerializationType.NotDefined);

        /// <summary>Adds an object; an object written before is stored as a reference to it.</summary>
        void AddReferenceType<T>(T value, string name, SerializationType serializationType = SerializationType.NotDefined);

        /// <summary>
        /// Adds a collection with its runtime type; each item is stored as <paramref name="serializationType"/>
        /// says. When <paramref name="skipIfEmpty"/> is set, a null or empty collection is not stored.
        /// </summary>
        void AddArray<T>(IEnumerable<T> values, string name, bool skipIfEmpty = false, SerializationType serializationType = SerializationType.NotDefined);

        /// <summary>Adds a non-generic collection.</summary>
        void AddArray(IEnumerable values, string name, bool skipIfEmpty = false, SerializationType serializationType = SerializationType.NotDefined);

        /// <summary>
        /// Adds a dictionary with its runtime type; keys and values are stored as the two types say.
        /// </summary>
        void AddDictionary<TKey, TValue>(IEnumerable<KeyValuePair<TKey, TValue>> dictionary, string name, bool skipIfEmpty = false, SerializationType keySerializationType = SerializationType.NotDefined, SerializationType valueSerializationType = SerializationType.NotDefined);

        /// <summary>Adds bytes, stored as base64 text.</summary>
        void AddBinary(byte[] value, string name);
    }

    /// <summary>
    /// Gives the named values of one stored object back while it is built.
    /// </summary>
    public interface IDeserializationData
    {
        /// <summary>The reader that reads the document.</summary>
        IReader Reader { get; }

        /// <summary>True when a value of that name was stored.</summary>
        bool Contains(string name);

        /// <summary>The stored value; throws when no value of that name was stored.</summary>
        object GetPropertyValue(string name);

        /// <summary>The stored value, or <paramref name="defaultValue"/> when none was stored.</summary>
        object GetPropertyValue(string name, object defaultValue);

        /// <summary>The stored value converted to <typeparamref name="T"/>; throws when none was stored.</summary>
        T GetPropertyValue<T>(string name);

        /// <summary>The stored value converted to <typeparamref name="T"/>, or <paramref name="defaultValue"/>.</summary>
        T GetPropertyValue<T>(string name, T defaultValue);
    }
}
