using System.Xml;

namespace LorsaRa.Common.XML
{
    /// <summary>
    /// Reads a document written by an <see cref="IWriter"/> and builds its objects through the
    /// registered activators and parsers. Keys are the type names given by <see cref="Type.ToString"/>.
    /// </summary>
    public interface IReader
    {
        /// <summary>Version of the document being read, as written by the writer.</summary>
        int Version { get; }

        /// <summary>Activators by type name.</summary>
        IDictionary<string, IObjectActivator> Activators { get; }

        /// <summary>Parsers of simple values by type name.</summary>
        IDictionary<string, IXmlParser> XmlParsers { get; }

        /// <summary>
        /// Called with the reader on each <see cref="Read"/>, once the version is known and before
        /// any object is built; they register the activators and parsers for that version.
        /// </summary>
        IList<Action<IReader>> Initializators { get; }

        /// <summary>Loads the document, clears the registrations and runs the initializators.</summary>
        void Read(XmlReader xmlReader);

        /// <summary>Builds the root object of the loaded document.</summary>
        object Deserialize();
    }

    /// <summary>
    /// Writes objects to XML.
    /// </summary>
    public interface IWriter
    {
        /// <summary>Version written to the document.</summary>
        int Version { get; set; }

        /// <summary>Writers of simple values by type.</summary>
        IDictionary<Type, XmlValueWriter> XmlWriters { get; }

        /// <summary>Serializators of types that do not implement <see cref="ISerializable"/>.</summary>
        IDictionary<Type, ISerializator> Serializators { get; }

        /// <summary>Writes <paramref name="root"/> as the document.</summary>
        void Write(XmlWriter xmlWriter, object root);
    }
}
