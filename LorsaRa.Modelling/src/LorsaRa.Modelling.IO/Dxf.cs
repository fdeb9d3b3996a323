/*
 * Exports scene nodes to an ASCII DXF file in two passes. First, every visible node under the
 * given roots becomes entities in a buffering DxfWriter, which also records each layer name it
 * meets. Then a second DxfWriter on the target writes the header, a line-type table and a layer
 * table listing those layers, copies the buffered entities and ends the file. Geometry is meshed
 * according to its material. Points are moved by the mesh's own transformation and then by the
 * node's global one, and lengths are multiplied by the unit factor when written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Qualities;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.IO
{
    /// <summary>
    /// Writes 3D scenes to ASCII DXF (AutoCAD R12): surfaces as 3D faces or closed polylines,
    /// curves as polylines, texts as texts, each on the layer of its node (or of its nearest
    /// ancestor with one) and in the colour of its material.
    /// </summary>
    public static class Dxf
    {
        /// <summary>Length of a typographic point, in metres.</summary>
        private const double PointToMeter = 0.0254 / 72;

        /// <summary>
        /// What to write and where.
        /// </summary>
        public class ExportData
        {
            /// <summary>
            /// Creates the data of an export.
            /// </summary>
            /// <param name="path">The file written.</param>
            /// <param name="nodes">The nodes written, with their children; scene units are metres.</param>
            /// <param name="viewMode">Gives the material of nodes that have none.</param>
            /// <param name="unit">The unit of lengths in the file (null: metres).</param>
            /// <param name="exportSurfacesAsPolylines">Whether surfaces are written as their outlines (closed polylines) instead of faces.</param>
            public ExportData(string path, IEnumerable<ISceneNode<Vector3>> nodes, ISceneViewMode<Vector3> viewMode, IQuality<double> unit = null, bool exportSurfacesAsPolylines = false)
            {
                Path = path;
                // Copies the nodes into a list, so later changes to the caller's sequence don't
                // affect the export. A null sequence gives an empty list.
                Nodes = nodes?.ToList() ?? new List<ISceneNode<Vector3>>();
                ViewMode = viewMode;
                Unit = unit;
                ExportSurfacesAsPolylines = exportSurfacesAsPolylines;
            }

            /// <summary>The file written.</summary>
            public string Path { get; }

            /// <summary>The nodes written, with their children.</summary>
            public IReadOnlyList<ISceneNode<Vector3>> Nodes { get; }

            /// <summary>Gives the material of nodes that have none.</summary>
            public ISceneViewMode<Vector3> ViewMode { get; }

            /// <summary>The unit of lengths in the file; null for metres.</summary>
            public IQuality<double> Unit { get; }

            /// <summary>Whether surfaces are written as their outlines instead of faces.</summary>
            public bool ExportSurfacesAsPolylines { get; }
        }

        /// <summary>Writes <paramref name="data"/> to its file.</summary>
        public static void Write(ExportData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            // Overwrites any existing file, since append is false, and writes UTF-8 without a byte
            // order mark.
            using (var writer = new StreamWriter(data.Path, false, new UTF8Encoding(false)))
            {
                Write(data, writer);
            }
        }

        /// <summary>Writes <paramref name="data"/> to <paramref name="writer"/>.</summary>
        public static void Write(ExportData data, TextWriter writer)
        {
            // FromBase(1.0) is one metre expressed in the file unit, e.g. 1000 for millimetres.
            // With no unit, coordinates stay in metres.
            var scale = data.Unit?.FromBase(1.0) ?? 1.0;
            // Entities go to a memory buffer first because the layer table must come before them
            // in the file, yet it can only be built once every entity's layer is known.
            var entities = new DxfWriter(scale);
            foreach (var root in data.Nodes)
            {
                // Each descendant is visited on its own, so its visibility and layer are checked
                // individually.
                foreach (var node in root.ThisAndAllChildren())
                {
                    if (!node.IsVisibleInStructure())
                    {
                        continue;
                    }
                    var layer = LayerName(node);
                    switch (node)
                    {
                        case IGeometryNode<Vector3> geometryNode:
                            // A node without its own material falls back to the view mode's
                            // default material. With neither, WriteGeometry takes its default
                            // branch.
                            WriteGeometry(entities, geometryNode, layer, geometryNode.Material ?? data.ViewMode?.DefaultMaterial, data.ExportSurfacesAsPolylines);
                            break;
                        case TextNode<Vector3> textNode:
                            // Text without a material uses the view mode's text material, and with
                            // neither, WriteText falls back to size 10 and colour 7.
                            WriteText(entities, textNode, layer, textNode.Material ?? data.ViewMode?.TextMaterial);
                            break;
                    }
                }
            }

            // Writes directly to the target. The layer list used below comes from the buffering
            // writer.
            var w = new DxfWriter(scale, writer);
            w.Pair(0, "SECTION");
            w.Pair(2, "HEADER");
            w.Pair(9, "$ACADVER");
            w.Pair(1, "AC1009");
            w.Pair(9, "$INSUNITS");
            // InsUnits maps the scale to a unit code, or to 0 when no known unit matches.
            w.Pair(70, InsUnits(scale).ToString(CultureInfo.InvariantCulture));
            w.Pair(0, "ENDSEC");
            w.Pair(0, "SECTION");
            w.Pair(2, "TABLES");
            w.Pair(0, "TABLE");
            w.Pair(2, "LTYPE");
            // One entry: the CONTINUOUS line type that every layer refers to.
            w.Pair(70, "1");
            w.Pair(0, "LTYPE");
            w.Pair(2, "CONTINUOUS");
            w.Pair(70, "0");
            w.Pair(3, "Solid line");
            w.Pair(72, "65");
            w.Pair(73, "0");
            w.Pair(40, "0");
            w.Pair(0, "ENDTAB");
            w.Pair(0, "TABLE");
            w.Pair(2, "LAYER");
            // The count covers layer "0", which Layers starts with, plus every layer an entity
            // used.
            w.Pair(70, entities.Layers.Count.ToString(CultureInfo.InvariantCulture));
            foreach (var layer in entities.Layers)
            {
                w.Pair(0, "LAYER");
                w.Pair(2, layer);
                w.Pair(70, "0");
                // Every layer gets colour 7 and CONTINUOUS, while entities carry their own colour.
                w.Pair(62, "7");
                w.Pair(6, "CONTINUOUS");
            }
            w.Pair(0, "ENDTAB");
            w.Pair(0, "ENDSEC");
            w.Pair(0, "SECTION");
            w.Pair(2, "ENTITIES");
            // Copies the buffered entity text verbatim, since it already holds complete code and
            // value lines.
            writer.Write(entities.Content);
            w.Pair(0, "ENDSEC");
            w.Pair(0, "EOF");
        }

        /// <summary>
        /// Curve materials write outlines. Point materials write one POINT per mesh point. Surface
        /// materials write faces, an outline or both according to their mode flags. Any other
        /// material, or none, writes faces in colour 7 and writes an outline only when the geometry
        /// yields no polygon mesh.
        /// </summary>
        private static void WriteGeometry(DxfWriter w, IGeometryNode<Vector3> node, string layer, IMaterial<Vector3> material, bool surfacesAsPolylines)
        {
            var transformation = node.GlobalTransformation;
            switch (material)
            {
                case CurveMaterial<Vector3> curve:
                    WriteOutline(w, node.Geometry, transformation, layer, Color(curve.Fill), curve.MeshParameters);
                    break;
                case PointMaterial<Vector3> point:
                    foreach (var p in Points(node.Geometry))
                    {
                        w.Point(layer, Color(point.Fill), Place(p, null, transformation));
                    }
                    break;
                case SurfaceMaterial<Vector3> surface:
                    if ((surface.Mode & SurfaceModes.Fill) != 0)
                    {
                        WriteSurface(w, node.Geometry, transformation, layer, Color(surface.Fill), surface.MeshParameters, surfacesAsPolylines);
                    }
                    if ((surface.Mode & SurfaceModes.Wire) != 0 && surface.Wire != null)
                    {
                        // The wire's own mesh parameters take precedence; without them the
                        // surface's are reused.
                        WriteOutline(w, node.Geometry, transformation, layer, Color(surface.Wire.Fill), surface.Wire.MeshParameters ?? surface.MeshParameters);
                    }
                    break;
                default:
                    if (!WriteSurface(w, node.Geometry, transformation, layer, 7, null, surfacesAsPolylines))
                    {
                        WriteOutline(w, node.Geometry, transformation, layer, 7, null);
                    }
                    break;
            }
        }

        private static bool WriteSurface(DxfWriter w, IGeometry<Vector3> geometry, ITransformation<Vector3, double> transformation, string layer, int color,
            ISurfaceMeshParameters<Vector3> parameters, bool asPolylines)
        {
            // Geometry that isn't meshable as a surface gives null, and the method returns false
            // so the caller can try an outline.
            var mesh = (geometry as IMeshable<ISurfaceMeshParameters<Vector3>, Vector3>)?.GetPolygonMesh(parameters ?? SurfaceMeshParameters<Vector3>.Default);
            if (mesh == null || mesh.ChildrenIndexes.Count == 0)
            {
                return false;
            }
            foreach (var polygon in mesh.ChildrenIndexes)
            {
                var points = polygon.Data.Select(i => Place(mesh.Points[i], mesh.Transformation, transformation)).ToList();
                // Fewer than two corners can't form an entity and are skipped. Two corners become
                // a closed polyline below, since a face needs three.
                if (points.Count < 2)
                {
                    continue;
                }
                if (asPolylines || points.Count < 3)
                {
                    w.Polyline(layer, color, points, true);
                }
                else
                {
                    // A concave face is cut into convex pieces, each fanned from its first corner.
                    foreach (var piece in LorsaRa.Math.LinearAlgebra.Geometry.D3.Helper.ConvexPieces(points))
                    {
                        // Each 3DFACE takes up to four corners fanned from piece[0]. A 5-corner
                        // piece gives faces (0,1,2,3) and (0,3,4,4), and a triangle gives
                        // (0,1,2,2); the repeated last corner makes a three-sided face.
                        for (int i = 1; i + 1 < piece.Count; i += 2)
                        {
                            var last = i + 2 < piece.Count ? piece[i + 2] : piece[i + 1];
                            w.Face(layer, color, piece[0], piece[i], piece[i + 1], last);
                        }
                    }
                }
            }
            return true;
        }

        private static bool WriteOutline(DxfWriter w, IGeometry<Vector3> geometry, ITransformation<Vector3, double> transformation, string layer, int color,
            ICurveMeshParameters<Vector3> parameters)
        {
            // The default surface parameters also serve as curve parameters when none are given.
            parameters ??= SurfaceMeshParameters<Vector3>.Default;
            // Curve-meshable geometry is asked first. Otherwise a surface's polyline mesh serves
            // as its outline.
            var mesh = (geometry as IMeshable<ICurveMeshParameters<Vector3>, Vector3>)?.GetPolylineMesh(parameters)
                ?? (geometry as IMeshable<ISurfaceMeshParameters<Vector3>, Vector3>)?.GetPolylineMesh(parameters);
            if (mesh == null || mesh.ChildrenIndexes.Count == 0)
            {
                return false;
            }
            foreach (var polyline in mesh.ChildrenIndexes)
            {
                var points = polyline.Data.Select(i => Place(mesh.Points[i], mesh.Transformation, transformation)).ToList();
                // Single-point polylines are dropped.
                if (points.Count >= 2)
                {
                    w.Polyline(layer, color, points, false);
                }
            }
            return true;
        }

        private static IEnumerable<Vector3> Points(IGeometry<Vector3> geometry)
        {
            // Surface polyline meshes are tried before curve ones. Points get only the mesh's own
            // transformation here, and the caller applies the node's.
            var mesh = (geometry as IMeshable<ISurfaceMeshParameters<Vector3>, Vector3>)?.GetPolylineMesh(SurfaceMeshParameters<Vector3>.Default)
                ?? (geometry as IMeshable<ICurveMeshParameters<Vector3>, Vector3>)?.GetPolylineMesh(SurfaceMeshParameters<Vector3>.Default);
            if (mesh != null && mesh.Points.Count > 0)
            {
                return mesh.Points.Select(p => Place(p, mesh.Transformation, null));
            }
            var box = geometry?.BoundingBox;
            // Geometry without a mesh gives one point, the bounding box position, or no point if
            // the box is missing or empty.
            return box == null || box.IsEmpty ? Enumerable.Empty<Vector3>() : new[] { box.Position };
        }

        private static void WriteText(DxfWriter w, TextNode<Vector3> node, string layer, TextMaterial<Vector3> material)
        {
            // Null or empty text writes nothing, not even an empty TEXT entity.
            if (string.IsNullOrEmpty(node.Value))
            {
                return;
            }
            var transformation = node.GlobalTransformation;
            // The text origin is the node's local origin carried into the scene by its global
            // transformation.
            var origin = Place(Vector3.Zero, null, transformation);
            var along = transformation == null ? Vector3.E1 : transformation.TransformVector(Vector3.E1);
            // The angle, in degrees, is that of the transformed X axis in the X1-X2 plane. A
            // transformed axis of (0, 1, 0) gives 90.
            var angle = System.Math.Atan2(along.X2, along.X1) * 180 / System.Math.PI;
            // Size is in typographic points, 10 by default, converted to metres at 0.0254/72 m per
            // point. DxfWriter.Text then applies the unit scale.
            var height = (material?.Size ?? 10) * PointToMeter;
            w.Text(layer, material?.Color == null ? 7 : ColorIndex(material.Color), origin, height, angle, node.Value);
        }

        private static Vector3 Place(Vector3 point, ITransformation<Vector3, double> own, ITransformation<Vector3, double> node)
        {
            if (own != null)
            {
                // The mesh's own transformation is applied before the node's, since
                // transformations generally don't commute.
                point = own.TransformPoint(point);
            }
            if (node != null)
            {
                point = node.TransformPoint(point);
            }
            return point;
        }

        /// <summary>The layer of the node, or of its nearest ancestor with one, as a valid DXF name ("0" for none).</summary>
        private static string LayerName(ISceneNode<Vector3> node)
        {
            for (var n = node; n != null; n = n.Parent)
            {
                if (n.Layer != null)
                {
                    // A layer without a usable name is named after its Id.
                    var name = string.IsNullOrWhiteSpace(n.Layer.Name) ? n.Layer.Id.ToString() : n.Layer.Name;
                    // Every character in the listed set, and every control character, becomes an
                    // underscore: "Walls/North" becomes "Walls_North".
                    var valid = new string(name.Select(c => "<>/\\\":;?*|=',".IndexOf(c) >= 0 || char.IsControl(c) ? '_' : c).ToArray());
                    // A name that is blank after replacement falls back to layer "0".
                    return valid.Trim().Length == 0 ? "0" : valid;
                }
            }
            return "0";
        }

        private static int Color(IBrush brush)
        {
            // Only a ColorBrush holding a colour maps to a palette index. Any other brush, or
            // null, gives 7.
            return brush is ColorBrush colorBrush && colorBrush.Color != null ? ColorIndex(colorBrush.Color) : 7;
        }

        /// <summary>The nearest of the basic AutoCAD colours (7 is black or white, as the background).</summary>
        private static int ColorIndex(IColor color)
        {
            var c = color.ToScRGB().ColorSRGB;
            var palette = new (int Index, int R, int G, int B)[]
            {
                (1, 255, 0, 0), (2, 255, 255, 0), (3, 0, 255, 0), (4, 0, 255, 255), (5, 0, 0, 255),
                (6, 255, 0, 255), (7, 255, 255, 255), (7, 0, 0, 0), (8, 128, 128, 128), (9, 192, 192, 192),
            };
            // Picks the entry at the smallest squared RGB distance. OrderBy is stable, so ties
            // keep palette order. For example, (200, 30, 30) is 4825 from red and 24392 from grey
            // 128, which gives 1.
            return palette.OrderBy(p => (p.R - c.R) * (p.R - c.R) + (p.G - c.G) * (p.G - c.G) + (p.B - c.B) * (p.B - c.B)).First().Index;
        }

        /// <summary>The $INSUNITS code of a file whose unit is 1/<paramref name="scale"/> metre.</summary>
        private static int InsUnits(double scale)
        {
            // scale is the number of file units per metre. 1000 (millimetres) gives 4, 100 gives
            // 5, 1 gives 6, 0.001 gives 7, and 1/0.0254 (inches) gives 1. Anything else gives 0.
            if (System.Math.Abs(scale - 1000) < 1e-9) return 4;
            if (System.Math.Abs(scale - 100) < 1e-9) return 5;
            if (System.Math.Abs(scale - 1) < 1e-12) return 6;
            if (System.Math.Abs(scale - 0.001) < 1e-15) return 7;
            if (System.Math.Abs(scale - 1 / 0.0254) < 1e-9) return 1;
            return 0;
        }

        /// <summary>
        /// Writes group code and value pairs; collects entities and their layer names.
        /// </summary>
        private sealed class DxfWriter
        {
            private readonly double _scale;
            private readonly TextWriter _writer;
            private readonly StringWriter _buffer;

            /// <summary>
            /// Without a writer, pairs go into a StringWriter whose text Content returns. With a
            /// writer, pairs go straight out and Content is null.
            /// </summary>
            public DxfWriter(double scale, TextWriter writer = null)
            {
                _scale = scale;
                _buffer = writer == null ? new StringWriter(CultureInfo.InvariantCulture) : null;
                _writer = writer ?? _buffer;
            }

            /// <summary>
            /// Starts with "0", the layer used when no node in the chain has one.
            /// </summary>
            public List<string> Layers { get; } = new List<string> { "0" };

            public string Content => _buffer?.ToString();

            public void Pair(int code, string value)
            {
                // Group codes are right-aligned to three characters, and every line ends in CRLF.
                _writer.Write(code.ToString(CultureInfo.InvariantCulture).PadLeft(3));
                _writer.Write("\r\n");
                _writer.Write(value);
                _writer.Write("\r\n");
            }

            public void Polyline(string layer, int color, IList<Vector3> points, bool closed)
            {
                // Writes a POLYLINE header with flag 66 saying vertices follow, then one VERTEX
                // per point, then SEQEND. Flag 8 marks a 3D polyline, and 9 also closes it.
                Entity("POLYLINE", layer, color);
                Pair(66, "1");
                // The header's own point is zero, so leaving it unscaled changes nothing.
                Coordinates(10, Vector3.Zero, false);
                Pair(70, closed ? "9" : "8");
                foreach (var p in points)
                {
                    Entity("VERTEX", layer, color);
                    Coordinates(10, p, true);
                    // 32 marks each vertex as belonging to a 3D polyline.
                    Pair(70, "32");
                }
                Pair(0, "SEQEND");
                Pair(8, layer);
            }

            public void Face(string layer, int color, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
            {
                Entity("3DFACE", layer, color);
                Coordinates(10, a, true);
                Coordinates(11, b, true);
                Coordinates(12, c, true);
                // Four corners are always written, and callers repeat a corner for triangles.
                Coordinates(13, d, true);
            }

            public void Point(string layer, int color, Vector3 p)
            {
                Entity("POINT", layer, color);
                Coordinates(10, p, true);
            }

            public void Text(string layer, int color, Vector3 origin, double height, double angle, string value)
            {
                Entity("TEXT", layer, color);
                Coordinates(10, origin, true);
                // Height is scaled like coordinates; the angle, in degrees, is not.
                Pair(40, Number(height * _scale));
                // A line break would spill the value onto extra lines and break the code and value
                // pairing, so each one becomes a space.
                Pair(1, value.Replace("\r", " ").Replace("\n", " "));
                Pair(50, Number(angle));
            }

            private void Entity(string type, string layer, int color)
            {
                // Records a layer the first time it is used, so the layer table lists layers in
                // order of first use.
                if (!Layers.Contains(layer))
                {
                    Layers.Add(layer);
                }
                Pair(0, type);
                Pair(8, layer);
                Pair(62, color.ToString(CultureInfo.InvariantCulture));
            }

            private void Coordinates(int code, Vector3 p, bool scaled)
            {
                // Unscaled only for the polyline header's zero point.
                var k = scaled ? _scale : 1;
                // X, Y and Z go to code, code + 10 and code + 20, e.g. 10, 20 and 30.
                Pair(code, Number(p.X1 * k));
                Pair(code + 10, Number(p.X2 * k));
                Pair(code + 20, Number(p.X3 * k));
            }

            private static string Number(double value)
            {
                // Writes up to six decimals without trailing zeros: 2.0 gives "2", 0.1234567 gives
                // "0.123457", and values smaller than 5e-7 in size round to zero.
                return value.ToString("0.######", CultureInfo.InvariantCulture);
            }
        }
    }
}
