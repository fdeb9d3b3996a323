/*
 * Registers the math types with the document readers and writers, and adds a difference marker
 * property and two power helpers on double. Readers get, per stored type name, a parser for inline
 * values and an activator for stored objects; writers get a write method per type for vectors,
 * sizes and matrices. The version passed to AddXMLActivators picks between two parser families for
 * vectors and sizes, while matrices and activators do not depend on it. Each registration goes
 * through a dictionary indexer, so it replaces any entry already stored under the same key.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using D2 = LorsaRa.Math.LinearAlgebra.Geometry.D2;
using D3 = LorsaRa.Math.LinearAlgebra.Geometry.D3;

namespace LorsaRa.Math
{
    /// <summary>
    /// Registration of the math types with the document readers and writers.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Marks a property whose values are differences (e.g. of temperatures), which convert
        /// between units without the offset of the scale.
        /// </summary>
        public static readonly DynamicProperty IsDifferenceProperty = DynamicProperty.Register("IsDifference", false);

        /// <summary>The square root of <paramref name="value"/>.</summary>
        public static double Sqrt(this double value) => System.Math.Sqrt(value);

        /// <summary><paramref name="value"/> raised to <paramref name="power"/>.</summary>
        public static double Power(this double value, double power) => System.Math.Pow(value, power);

        /// <summary>
        /// Registers the parsers of vectors, sizes and matrices (text before document version 4,
        /// binary from then on) and the activators of the stored math types.
        /// </summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            // Documents below version 4 read vectors and sizes with the XmlParser classes, and
            // version 4 and up, such as 4 or 5, use the Binnary-named parsers. Both families go
            // under the same keys, so only one of them is active after a call.
            if (version < 4)
            {
                parsers[typeof(Vector2).ToString()] = new Vector2.XmlParser();
                parsers[typeof(Vector3).ToString()] = new Vector3.XmlParser();
                parsers[typeof(Vector4).ToString()] = new Vector4.XmlParser();
                parsers[typeof(Size2).ToString()] = new Size2.XmlParser();
                parsers[typeof(Size3).ToString()] = new Size3.XmlParser();
            }
            else
            {
                parsers[typeof(Vector2).ToString()] = new Vector2.BinnaryXmlParser();
                parsers[typeof(Vector3).ToString()] = new Vector3.BinnaryXmlParser();
                parsers[typeof(Vector4).ToString()] = new Vector4.BinnaryXmlParser();
                parsers[typeof(Size2).ToString()] = new Size2.XmlBinnaryParser();
                parsers[typeof(Size3).ToString()] = new Size3.XmlBinnaryParser();
            }
            // The matrix parsers are the same for every version.
            parsers[typeof(MatrixD2).ToString()] = new MatrixD2.XmlParser();
            parsers[typeof(MatrixD3).ToString()] = new MatrixD3.XmlParser();

            // Activators are keyed by the type's full name as given by ToString, the same form as
            // the parser keys. D2 and D3 are different namespaces, so their Rectangle and Ellipse
            // keys do not collide.
            activators[typeof(D2.Rectangle).ToString()] = new D2.Rectangle.Activator();
            activators[typeof(D2.Ellipse).ToString()] = new D2.Ellipse.Activator();
            activators[typeof(D3.Rectangle).ToString()] = new D3.Rectangle.Activator();
            activators[typeof(D3.Ellipse).ToString()] = new D3.Ellipse.Activator();
            activators[typeof(LinearSplineInterpolation).ToString()] = new LinearSplineInterpolation.Activator();
            activators[typeof(QuadraticSplineInterpolation).ToString()] = new QuadraticSplineInterpolation.Activator();
            activators[typeof(CubicSplineInterpolation).ToString()] = new CubicSplineInterpolation.Activator();
            activators[typeof(SplineSetItem).ToString()] = new SplineSetItem.Activator();
            activators[typeof(SplineSetInterpolation).ToString()] = new SplineSetInterpolation.Activator();
            activators[typeof(SplineSetsWithAxes).ToString()] = new SplineSetsWithAxes.Activator();
            activators[typeof(PlacedSplineSetsWithAxes).ToString()] = new PlacedSplineSetsWithAxes.Activator();
            activators[typeof(SplineSetsWithAxesPage).ToString()] = new SplineSetsWithAxesPage.Activator();
            // Axis.Activator builds an axis with no range or function and then fills its stored
            // values into it.
            activators[typeof(Axis).ToString()] = new Axis.Activator();
        }

        /// <summary>Registers the writers of vectors, sizes and matrices.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            // Writers are keyed by Type itself rather than by its name, and there is no version
            // switch here. The shapes, splines and axis registered as activators above get no
            // writer in this method.
            writer.XmlWriters[typeof(Vector2)] = Vector2.XmlWrite;
            writer.XmlWriters[typeof(Vector3)] = Vector3.XmlWrite;
            writer.XmlWriters[typeof(Vector4)] = Vector4.XmlWrite;
            writer.XmlWriters[typeof(Size2)] = Size2.XmlWrite;
            writer.XmlWriters[typeof(Size3)] = Size3.XmlWrite;
            writer.XmlWriters[typeof(MatrixD2)] = MatrixD2.XmlWrite;
            writer.XmlWriters[typeof(MatrixD3)] = MatrixD3.XmlWrite;
        }
    }
}
