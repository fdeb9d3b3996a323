namespace LorsaRa.Common.XML
{
    /// <summary>
    /// An object that stores itself through <see cref="ISerializationData"/>; an
    /// <see cref="IObjectActivator"/> registered under its type name builds it back.
    /// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// Adds the values that describe this object to <paramref name="data"/>.
        /// </summary>
        void Serialize(ISerializationData data);
    }

    /// <summary>
    /// An object that wants to know when the whole document it belongs to has been read.
    /// </summary>
    public interface IDeserializable
    {
        /// <summary>
        /// Called by the reader once every object of the document has been built.
        /// </summary>
        void OnActivated(IReader reader);
    }

    /// <summary>
    /// Builds an object back from the values its <see cref="ISerializable.Serialize"/> stored.
    /// </summary>
    public interface IObjectActivator
    {
        /// <summary>
        /// True when <see cref="FillProperties"/> must be called after <see cref="CreateObject"/>.
        /// </summary>
        bool CanFillProperties { get; }

        /// <summary>
        /// Creates the object.
        /// </summary>
        object CreateObject(IDeserializationData data);

        /// <summary>
        /// Sets the stored values on an object created by <see cref="CreateObject"/>.
        /// </summary>
        void FillProperties(IDeserializationData data, object item);
    }

    /// <summary>
    /// Marks the nested <see cref="IObjectActivator"/> class that the <see cref="Reader"/> uses to
    /// build the declaring type back (before a nested class named Activator).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivatorAttribute : Attribute
    {
    }

    /// <summary>
    /// Reads a value of one type from the XML element that holds it. The reader is positioned on
    /// the element's start.
    /// </summary>
    public interface IXmlParser
    {
        object Parse(IReader reader, System.Xml.XmlReader xmlReader);
    }

    /// <summary>
    /// Writes the content of the element that holds a value of one type.
    /// </summary>
    public delegate void XmlValueWriter(IWriter writer, System.Xml.XmlWriter xmlWriter, object value);

    /// <summary>
    /// Stores a value of a type that does not implement <see cref="ISerializable"/>.
    /// </summary>
    public interface ISerializator
    {
        void Serialize(object value, ISerializationData data);
    }
}
