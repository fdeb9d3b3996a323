/*
 * Registers modelling types with the XML document reader and writer. AddXMLActivators maps the
 * full type names of two camera node types and a dash style to their activators, and adds parsers
 * for eight modelling enums. AddXMLSerializators adds writers for the same eight enums, so a
 * document can both read and write their values.
 */
using System.Collections.Generic;
using LorsaRa.Common.XML;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D3;

namespace LorsaRa.Modelling
{
    /// <summary>
    /// Registration of the modelling types with the document readers and writers.
    /// </summary>
    public static class Helper
    {
        /// <summary>Registers the activators of cameras and dash styles and the parsers of the modelling enums.</summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            // The key is the namespace-qualified type name from ToString. Assigning through the
            // indexer replaces any activator already stored under that key instead of throwing on
            // a duplicate.
            activators[typeof(PerspectiveCameraNode).ToString()] = new PerspectiveCameraNode.Activator();
            activators[typeof(OrthographicCameraNode).ToString()] = new OrthographicCameraNode.Activator();
            activators[typeof(CurveDashStyle).ToString()] = new CurveDashStyle.Activator();
            parsers.AddEnumParser<FontWeights>();
            parsers.AddEnumParser<FontStyles>();
            parsers.AddEnumParser<FontStretches>();
            parsers.AddEnumParser<TextDecorations>();
            parsers.AddEnumParser<Alignment>();
            parsers.AddEnumParser<SurfaceModes>();
            parsers.AddEnumParser<PointShapes>();
            parsers.AddEnumParser<ContentViewMode>();
        }

        /// <summary>Registers the writers of the modelling enums.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            // These are the same enums, in the same order, as the parsers in AddXMLActivators; an
            // enum added to one list needs adding to the other.
            writer.AddEnumXmlWriter<FontWeights>();
            writer.AddEnumXmlWriter<FontStyles>();
            writer.AddEnumXmlWriter<FontStretches>();
            writer.AddEnumXmlWriter<TextDecorations>();
            writer.AddEnumXmlWriter<Alignment>();
            writer.AddEnumXmlWriter<SurfaceModes>();
            writer.AddEnumXmlWriter<PointShapes>();
            writer.AddEnumXmlWriter<ContentViewMode>();
        }
    }
}
