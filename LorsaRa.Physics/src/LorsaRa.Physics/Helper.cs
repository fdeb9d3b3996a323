/*
 * Fills a reader's activator table with the nested Activator of each serializable type of this
 * assembly, keyed by the type's full name from typeof(...).ToString(). It also gives a writer the
 * XML writers of two enumerations. The indexer assignments replace any entry already under a key,
 * so running the registration again leaves the same table.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Noises;

#endregion

namespace LorsaRa.Physics
{
    /// <summary>
    /// Registers the XML readers and writers of this assembly's types.
    /// </summary>
    public static class Helper
    {
        #region Methods

        /// <summary>
        /// Registers the activators of this assembly's serializable types with a reader.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            activators[typeof(Flow).ToString()] = new Flow.Activator();
            activators[typeof(Noise).ToString()] = new Noise.Activator();
            activators[typeof(AcousticData).ToString()] = new AcousticData.Activator();
            activators[typeof(Noises.Characteristics.Characteristic).ToString()] = new Noises.Characteristics.Characteristic.Activator();
            // The key and activator of this entry, for a dictionary with double keys and Noise
            // values, are chosen by the common helper instead of by a typeof line like the others.
            Common.XML.Helper.AddDictionaryActivator<double, Noise>(activators);
            activators[typeof(Flows.Intervals.FlowInterval).ToString()] = new Flows.Intervals.FlowInterval.Activator();
            activators[typeof(Materials.Intervals.MaterialInterval).ToString()] = new Materials.Intervals.MaterialInterval.Activator();
            // Full namespaces keep apart the classes that share a short name. The
            // GraphCharacteristic types of the flow, recuperation and electric heating namespaces
            // each get their own key.
            activators[typeof(GraphCharacteristic).ToString()] = new GraphCharacteristic.Activator();
            activators[typeof(Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic).ToString()] = new Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic.Activator();
            activators[typeof(Flows.Characteristics.Recuperation.GraphCharacteristic).ToString()] = new Flows.Characteristics.Recuperation.GraphCharacteristic.Activator();
            activators[typeof(Flows.Characteristics.Heating.Electric.GraphCharacteristic).ToString()] = new Flows.Characteristics.Heating.Electric.GraphCharacteristic.Activator();
            activators[typeof(Flows.Characteristics.Heating.Electric.FormulaCharacteristic).ToString()] = new Flows.Characteristics.Heating.Electric.FormulaCharacteristic.Activator();
            activators[typeof(Flows.Characteristics.HxDiagram.GraphHxDiagram).ToString()] = new Flows.Characteristics.HxDiagram.GraphHxDiagram.Activator();
        }

        /// <summary>
        /// Registers the writers of this assembly's enumerations with a writer.
        /// </summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            // Each call builds an XML writer for one enumeration type through the common helper
            // and registers it with the writer.
            Common.XML.Helper.AddEnumXmlWriter<WeightFilter>(writer);
            Common.XML.Helper.AddEnumXmlWriter<DirectionalFactor>(writer);
        }

        #endregion
    }
}
