/*
 * Turns WPF text and geometry into the modelling library's 2D point lists and meshes. CreateText
 * builds a text Geometry with the size clamped to a usable range and reports the scale left over
 * as ratio. ConvertGeometry flattens it into metre coordinates with the Y axis flipped, one
 * inclusive Indices range per figure. CreateTriangleMesh and CreatePolylineMesh then build meshes
 * from those ranges. Enum conversions, a cached lookup of system font families, validation rules
 * for editor sizes and XML enum registration for Orientation complete the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.WPF;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.WPF.Scene;
using Geometry  = System.Windows.Media.Geometry;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using SWPoint3D = LorsaRa.Math.LinearAlgebra.Vector2;
using FontWeights = LorsaRa.Modelling.Materials.FontWeights;
using FontStyles = LorsaRa.Modelling.Materials.FontStyles;

namespace LorsaRa.Modelling.WPF
{
    public static class Helper
    {
        /// <summary>
        /// Lowercased font source name to family; filled on the first GetFontFamily call with a
        /// real name.
        /// </summary>
        private static Dictionary<string, FontFamily> _fontFamilies;

        /// <summary>
        /// Registers one shared non-negative range rule for the distance, width, height and depth
        /// editor metadata of both vector types. It runs before any member of Helper is first used.
        /// </summary>
        static Helper()
        {
            RangeValidationRule<double> validator = new RangeValidationRule<double>(0, double.PositiveInfinity);
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector2>.DistanceProperty.Metadata] = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector2>.DistanceProperty.Metadata] = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector2>.WidthProperty.Metadata]    = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector2>.HeightProperty.Metadata]   = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector2>.DepthProperty.Metadata]    = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector3>.DistanceProperty.Metadata] = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector3>.DistanceProperty.Metadata] = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector3>.WidthProperty.Metadata]    = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector3>.HeightProperty.Metadata]   = validator;
            LorsaRa.Common.WPF.Metadata.ValidationRule[EditorData<Vector3>.DepthProperty.Metadata]    = validator;
        }


        #region Conversions

        /// <summary>
        /// Converts a font weight to a WPF <see cref="System.Windows.FontWeight"/>.
        ///
        /// </summary>
        /// <param name="weight">The font weight to convert.</param>
        /// <returns>A font weight object with the same description.</returns>
        public static System.Windows.FontWeight Convert(this FontWeights weight)
        {
            // Black and ExtraBlack both map to the WPF Black weight; any value not listed throws
            // NotSupportedException.
            switch (weight)
            {
                case FontWeights.Thin:
                    return System.Windows.FontWeights.Thin;
                case FontWeights.ExtraLight:
                    return System.Windows.FontWeights.ExtraLight;
                case FontWeights.Light:
                    return System.Windows.FontWeights.Light;
                case FontWeights.Normal:
                    return System.Windows.FontWeights.Normal;
                case FontWeights.Medium:
                    return System.Windows.FontWeights.Medium;
                case FontWeights.SemiBold:
                    return System.Windows.FontWeights.SemiBold;
                case FontWeights.Bold:
                    return System.Windows.FontWeights.Bold;
                case FontWeights.ExtraBold:
                    return System.Windows.FontWeights.ExtraBold;
                case FontWeights.Black:
                case FontWeights.ExtraBlack:
                    return System.Windows.FontWeights.Black;
                default:
                    throw new NotSupportedException();
            }
        }

        public static System.Windows.FontStyle Convert(this FontStyles style)
        {
            // Only Italic, Normal and Oblique are mapped; any other value throws.
            switch (style)
            {
                case FontStyles.Italic:
                    return System.Windows.FontStyles.Italic;
                case FontStyles.Normal:
                    return System.Windows.FontStyles.Normal;
                case FontStyles.Oblique:
                    return System.Windows.FontStyles.Oblique;
                default:
                    throw new NotSupportedException();
            }
        }

        public static System.Windows.TextAlignment Convert(this Alignment alignment)
        {
            // BEGIN and END map to Left and Right; any value other than the three listed falls
            // back to Left.
            switch (alignment)
            {
                case Alignment.BEGIN:
                    return System.Windows.TextAlignment.Left;
                case Alignment.END:
                    return System.Windows.TextAlignment.Right;
                case Alignment.CENTER:
                    return System.Windows.TextAlignment.Center;
                default: return System.Windows.TextAlignment.Left; //Justify is not managed...
            }
        }
        public static Alignment Convert(this System.Windows.TextAlignment textAlignment)
        {
            // Center, Justify and any other value all come back as CENTER, so Justify does not
            // round-trip through these two conversions.
            switch (textAlignment)
            {
                case System.Windows.TextAlignment.Left:
                    return Alignment.BEGIN;
                case System.Windows.TextAlignment.Right:
                    return Alignment.END;
                default:
                    return Alignment.CENTER;
            }
        }

        /// <summary>
        /// Creates the text.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="text">The text.</param>
        /// <param name="size">The size.</param>
        /// <param name="fontWeight">The font weight to apply.</param>
        /// <param name="fontStyle">The font style to apply.</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="ratio">Returns the possible ratio that must be applied to the item to stay in the authorized value of emSize.</param>
        /// <param name="maxWidth">The possible max width of the text in meters. If set to 0, ignored.</param>
        /// <param name="maxHeight">The possible max height of the text in meter. If set to 0, ignored.</param>
        public static Geometry CreateText(
            System.Windows.Media.FontFamily font,
            string text,
            double size,
            System.Windows.FontWeight fontWeight,
            System.Windows.FontStyle fontStyle,
            System.Windows.TextAlignment alignment,
            out double ratio,
            double maxWidth = 0.0,
            double maxHeight = 0.0)
        {
            // The size is clamped to 1 to 19000 and ratio is the factor the caller applies
            // afterwards. For example, 0.5 gives ratio 0.5 with size 1, and 38000 gives ratio 2
            // with size 19000.
            ratio = 1;
            if (size < 1.0)
            {
                ratio    = size / 1.0;
                size     = 1.0;
            }
            else if (size > 19000.0)
            {
                ratio    = size / 19000.0;
                size     = 19000.0;
            }

            double emSize = ComputeEmSize(size);
            // At the clamped maximum of 19000, ComputeEmSize gives about 33778, so this cap
            // matters only if the factor changes.
            if (emSize > 35791.0)
            {
                emSize    = 35791.0;
                ApplicationLog.Instance.AddEntry($"Em size is too big:{emSize}.");
            }

            Typeface typeface = new Typeface(font, fontStyle, fontWeight, System.Windows.FontStretches.Normal);
            // See documentation at https://docs.microsoft.com/en-us/dotnet/api/system.windows.media.formattedtext.constructor?view=netframework-4.8
            FormattedText ft = new FormattedText(text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, emSize, System.Windows.Media.Brushes.Black, 1);
            ft.TextAlignment   = alignment;
            if (maxWidth > 0.0)
            {
                // Limits are given in metres for the final text, so they are divided by ratio to
                // match the clamped size and then turned into WPF points. For example, 2 m with
                // ratio 2 becomes a 1 m limit before conversion.
                ft.MaxTextWidth = maxWidth / ratio * LorsaRa.Common.Helper.MeterToWPFPoint;
            }
            if (maxHeight > 0.0)
            {
                ft.MaxTextHeight  = maxHeight / ratio * LorsaRa.Common.Helper.MeterToWPFPoint;
            }
            return ft.BuildGeometry(new Point(0, 0));
        }

        /// <summary>
        /// Groups are walked recursively into the same lists. Path and stream geometries are
        /// flattened with a relative tolerance, and each figure adds its points plus one inclusive
        /// Indices range. Other geometry types add nothing.
        /// </summary>
        public static void ConvertGeometry(Geometry geometry, List<SWPoint3D> points, List<Indices> indices, double interpolationTolerance = 0.15)
        {
            if (geometry is GeometryGroup group)
            {
                foreach (Geometry child in group.Children)
                {
                    ConvertGeometry(child, points, indices, interpolationTolerance);
                }
                return;
            }

            if (geometry is PathGeometry || geometry is StreamGeometry)
            {
                var pathGeometry = geometry.GetFlattenedPathGeometry(interpolationTolerance, ToleranceType.Relative);
                indices.EnsureCapacity(pathGeometry.Figures.Count);
                foreach (PathFigure figure in pathGeometry.Figures)
                {
                    SWPoint3D startPoint    = ConvertPoint(figure.StartPoint);
                    int       startPointIndex = points.Count;
                    points.Add(startPoint);
                    foreach (PathSegment segment in figure.Segments)
                    {
                        ConvertSegment(segment, points);
                    }
                    // A figure whose segments added no points is dropped again, so every stored
                    // range covers at least two points.
                    if (points.Count - startPointIndex == 1)
                    {
                        points.RemoveAt(points.Count - 1);
                        continue;
                    }
                    indices.Add(new Indices(startPointIndex, points.Count - 1));
                }
                return;
            }
        }

        /// <summary>
        /// Builds a fan around one hub vertex placed in slot 0, so every input index is shifted by
        /// one. Each range From..To yields To - From + 1 triangles: one per neighbouring pair, plus
        /// one closing the loop from To back to From. For example, range (0,3) gives triangles
        /// (1,0,2), (2,0,3), (3,0,4) and (4,0,1). Empty input returns null arrays.
        /// </summary>
        public static void CreateTriangleMesh(List<Vector2> inputPoints, List<Indices> indices, out SWPoint3D[] points, out IndexTriangle[] triangles)
        {
            if (inputPoints.Count == 0 || indices.Count == 0)
            {
                points    = null;
                triangles = null;
                return;
            }

            int triangleCount = 0;
            foreach (Indices item in indices)
            {
                triangleCount += item.To - item.From + 1;
            }
            points    = new SWPoint3D[inputPoints.Count + 1];
            triangles = new IndexTriangle[triangleCount];
            triangleCount = 0;
            int positionOffset = 0;
            foreach (Indices item in indices)
            {
                for (int pointIndex = item.From; pointIndex < item.To; pointIndex++)
                {
                    triangles[triangleCount].Index1 = pointIndex + 1 + positionOffset;
                    triangles[triangleCount].Index3 = pointIndex + 2 + positionOffset;
                    triangles[triangleCount].Index2 = 0;
                    triangleCount++;
                }
                triangles[triangleCount].Index1 = item.To + 1 + positionOffset;
                triangles[triangleCount].Index3 = item.From + 1 + positionOffset;
                triangles[triangleCount].Index2 = 0;
                triangleCount++;
            }
            // The hub is the first input point moved 0.01 along negative X; the input points
            // follow from slot 1.
            points[0] = inputPoints[0] - new Vector2(0.01, 0);
            inputPoints.CopyTo(points, 1);
        }

        /// <summary>
        /// Each inclusive range becomes one index polyline, and the point list is passed to the
        /// mesh as given.
        /// </summary>
        public static PolylineMesh CreatePolylineMesh(List<Vector2> points, List<Indices> indices)
        {
            List<IndexPolyline> indexCollection = new List<IndexPolyline>(indices.Count);
            foreach (Indices item in indices)
            {
                indexCollection.Add(new IndexPolyline(LorsaRa.Common.Collections.Helper.GenerateIndices(item.From, item.To)));
            }
            return new PolylineMesh(points, indexCollection);
        }
        #endregion
        /// <summary>
        /// Matching ignores case because both the keys and the query are lowercased. Null, empty or
        /// unknown names return null.
        /// </summary>
        public static FontFamily GetFontFamily(string fontName)
        {
            if (string.IsNullOrEmpty(fontName))
                return null;
            if (_fontFamilies == null)
            {
                Dictionary<string, FontFamily> dict = new Dictionary<string, FontFamily>();
                foreach (System.Windows.Media.FontFamily fontFamily in Fonts.SystemFontFamilies)
                {
                    dict[fontFamily.Source.ToLower()] = fontFamily;
                }
                _fontFamilies                                            = dict;
            }

            _fontFamilies.TryGetValue(fontName.ToLower(), out FontFamily result);
            return result;
        }

        #region Helpers
        /// <summary>
        /// Scales a size by a fixed factor; for example, 9 becomes 16.
        /// </summary>
        internal static double ComputeEmSize(this double size) { return 1.7777777777777777 * size; }

        /// <summary>
        /// Only stroked line and polyline segments add points; other segment kinds are skipped.
        /// After flattening, curves arrive as these two kinds.
        /// </summary>
        private static void ConvertSegment(PathSegment segment, List<SWPoint3D> points)
        {
            if (!segment.IsStroked)
                return;
            if (segment is LineSegment)
            {
                LineSegment lineSegment = (LineSegment)segment;
                AddPoint(points, ConvertPoint(lineSegment.Point));
                return;
            }
            if (segment is PolyLineSegment)
            {
                PolyLineSegment lineSegment = (PolyLineSegment)segment;
                PointCollection collection    = lineSegment.Points;
                points.EnsureCapacity(collection.Count);
                for (int i = 0; i < collection.Count; i++)
                {
                    AddPoint(points, ConvertPoint(collection[i]));
                }
                return;
            }
        }

        private static void AddPoint(List<SWPoint3D> points, SWPoint3D point)
        {
            // Skips a point equal to the last one, so flattened outlines carry no consecutive
            // duplicates.
            if (points.Count == 0 || points[points.Count - 1] != point)
            {
                points.Add(point);
            }
        }

        // Indices Helper

        private static void AddLetterIndices(List<IndexPolygon> wordIndices, IList<IndexPolygon> letterIndices, int indicesOffset)
        {
            // Each polygon gets its indices shifted by indicesOffset and then reversed in order
            // before it is added.
            foreach (IndexPolygon item in letterIndices)
            {
                IndexPolygon polygon = new IndexPolygon();
                if (indicesOffset == 0)
                {
                    polygon.Data = item.Data;
                }
                else
                {
                    List<int> sourceData = item.Data;
                    List<int> offsetData = new List<int>(sourceData.Count);
                    for (int j = 0; j < sourceData.Count; j++)
                    {
                        offsetData.Add(sourceData[j] + indicesOffset);
                    }
                    polygon.Data = offsetData;
                }
                polygon.Data.Reverse();
                wordIndices.Add(polygon);
            }
        }

        private static void AddMeshData(List<SWPoint3D> meshPoints, List<IndexPolygon> meshChildren, List<SWPoint3D> itemPoints, List<Indices> itemIndices)
        {
            // Points are appended after the existing ones, so item indices are shifted by the old
            // count and written from To down to From. For example, with 10 existing points, range
            // (0,3) becomes [13,12,11,10].
            int indicesOffset = meshPoints.Count;
            meshPoints.AddRange(itemPoints);
            foreach (Indices item in itemIndices)
            {
                List<int> list = new List<int>(item.To - item.From + 1);
                for (int i = item.To; i >= item.From; i--)
                {
                    list.Add(indicesOffset + i);
                }
                meshChildren.Add(new IndexPolygon(list));
            }
        }

        /// <summary>
        /// The caller's children list is shifted and reversed in place and then handed to the new
        /// polygon.
        /// </summary>
        private static void AddMeshData(List<SWPoint3D> meshPoints, List<IndexPolygon> meshChildren, List<SWPoint3D> points, List<int> children)
        {
            int indicesOffset = meshPoints.Count;
            meshPoints.AddRange(points);
            if (indicesOffset == 0)
            {
                children.Reverse();
                meshChildren.Add(new IndexPolygon(children));
            }
            else
            {
                for (int i = 0; i < children.Count; i++)
                {
                    children[i] = indicesOffset + children[i];
                }
                children.Reverse();
                meshChildren.Add(new IndexPolygon(children));
            }
        }

        private static void DoSubtract(PolygonMesh mesh, Polygon polygon, double tolerance = 1e-06)
        {
            List<SWPoint3D> buffer = new List<SWPoint3D>();
            // Walks backwards so RemoveChild(i) cannot shift children that are still to be
            // checked.
            for (int i = mesh.ChildrenIndexes.Count - 1; i >= 0; i--)
            {
                Vector2 averagePoint = Vector2.Zero;
                mesh.ChildrenIndexes[i].GetValues(mesh.Points, buffer);
                for (int j = 0; j < buffer.Count; j++)
                {
                    if (j == 0) averagePoint = buffer[j];
                    else averagePoint += buffer[j];
                }
                // Divides by the child's index count, which gives the vertex average used as that
                // child's representative point.
                averagePoint /= mesh.ChildrenIndexes[i].Count;
                // A child whose average point lies within the polygon's surface, up to the
                // tolerance, is removed from the mesh.
                if (Polygon.SurfaceContains(polygon.Points, averagePoint, tolerance))
                    mesh.RemoveChild(i);
                buffer.Clear();
            }
        }

        private static SWPoint3D ConvertPoint(Point point)
        {
            // Scales WPF points to metres and negates Y, because WPF's Y axis points down.
            return new SWPoint3D(point.X * LorsaRa.Common.Helper.WPFPointToMeter, -point.Y * LorsaRa.Common.Helper.WPFPointToMeter);
        }
        #endregion

        #region XML
        public static void AddXMLActivators(int version,IDictionary<string,IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            // Registers only the Orientation enum parser; the other arguments are not read.
            LorsaRa.Common.XML.Helper.AddEnumParser<System.Windows.Controls.Orientation>(parsers);
        }

        public static void AddXMLSerializators(IWriter writer)
        {
            // Registers the matching writer for the Orientation enum.
            LorsaRa.Common.XML.Helper.AddEnumXmlWriter<System.Windows.Controls.Orientation>(writer);
        }
        #endregion
    }
}
