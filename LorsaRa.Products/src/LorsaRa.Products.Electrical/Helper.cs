using LorsaRa.Common.XML;

namespace LorsaRa.Products.Electrical
{
    /// <summary>
    /// Registrations of the electrical products (actuators).
    /// </summary>
    public static class Helper
    {
        /// <summary>Runs the registration of the dynamic properties of the actuators.</summary>
        public static void InitProperties()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Components.Actuator.Specification).TypeHandle);
        }

        /// <summary>
        /// Registers the readers of this namespace's types with a reader: the actuator classes are
        /// found by their nested activators, so only their dynamic properties must be registered.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            InitProperties();
        }

        /// <summary>Registers the writers of this namespace's types with a writer; none are needed.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
        }
    }
}
