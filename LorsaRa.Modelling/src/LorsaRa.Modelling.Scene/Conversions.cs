/*
 * Builds a 3D copy of a 2D scene tree that lies in the plane z = 0. The node method walks the tree
 * recursively. For each node it picks a geometry, text or group node, copies the settings all
 * nodes share, and then converts the children. Geometries, materials and matrices each go through
 * their own overload. A geometry is reduced to a mesh whose points already include the mesh's own
 * transformation. The node transformation is converted separately, as a matrix.
 */
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Copies of 2D scene trees placed in the plane z = 0 of a 3D scene.
    /// </summary>
    public static class Conversions
    {
        /// <summary>
        /// A 3D copy of <paramref name="node"/> and its children in the plane z = 0: geometries become
        /// their meshes (filled shapes polygons, the others polylines), texts stay texts, and
        /// transformations, materials, tags, layers, visibility and dynamic properties are kept.
        /// </summary>
        public static ISceneNode<Vector3> ConvertTo3D(this ISceneNode<Vector2> node)
        {
            if (node == null)
            {
                // A null node gives null rather than failing.
                return null;
            }
            SceneNode<Vector3> result;
            // A geometry node becomes a 3D geometry node only if its geometry converts. A geometry
            // without a mesh converts to null, so the node falls through and, unless it is a text
            // node, ends as a group node that still keeps its settings and children.
            if (node is IGeometryNode<Vector2> geometryNode && ConvertTo3D(geometryNode.Geometry) is IGeometry<Vector3> geometry)
            {
                result = new GeometryNode<IGeometry<Vector3>, Vector3>(geometry, ConvertTo3D(geometryNode.Material));
            }
            else if (node is TextNode<Vector2> textNode)
            {
                // The material overload returns a TextMaterial<Vector3> for a 2D text material and
                // null for null, so the cast holds in both cases.
                result = new Nodes.D3.TextNode(textNode.Value, (TextMaterial<Vector3>)ConvertTo3D(textNode.Material));
            }
            else
            {
                result = new Nodes.D3.GroupNode();
            }
            result.Tag = node.Tag;
            result.Layer = node.Layer;
            result.IsEnabled = node.IsEnabled;
            // The node transformation is flattened to its 2D matrix and then widened by the matrix
            // overload, which leaves z unchanged.
            result.Transformation = node.Transformation == null ? null : ConvertTo3D(node.Transformation.ToMatrixD2());
            node.DP.CopyTo(result.DP);
            // The id is carried over only when both the source and the result are id nodes;
            // otherwise it is dropped.
            if (node is IdSceneNode<Vector2> idNode && result is IdSceneNode<Vector3> idResult)
            {
                idResult.Id = idNode.Id;
            }
            // A copy of the child list is walked, and each child is converted by the same method,
            // so the whole subtree is copied.
            foreach (var child in node.Children.ToList())
            {
                result.Children.Add(child.ConvertTo3D());
            }
            return result;
        }

        /// <summary>The 3D matrix doing <paramref name="matrix"/> in the plane z = 0 and keeping z.</summary>
        public static MatrixD3 ConvertTo3D(MatrixD2 matrix)
        {
            // The 3×3 homogeneous matrix becomes 4×4 by inserting a z row and column that are zero
            // except for a 1 on the diagonal. Its third row and column become the fourth, so x and
            // y map as before and the translation moves along: a translation by (5, 2) becomes one
            // by (5, 2, 0).
            return new MatrixD3(
                matrix.M11, matrix.M12, 0, matrix.M13,
                matrix.M21, matrix.M22, 0, matrix.M23,
                0, 0, 1, 0,
                matrix.M31, matrix.M32, 0, matrix.M33);
        }

        /// <summary>
        /// The mesh of <paramref name="geometry"/> in the plane z = 0, placed: polygons for a filled
        /// surface, polylines otherwise; null for a geometry that has no mesh.
        /// </summary>
        public static IGeometry<Vector3> ConvertTo3D(IGeometry<Vector2> geometry)
        {
            // Cases are tried from top to bottom, so ready meshes are copied before any meshing
            // happens. A surface is filled with polygons only when its mode is an interior one;
            // all other geometries fall through to the polyline cases.
            switch (geometry)
            {
                case PolygonMesh<Vector2> polygons:
                    return ConvertTo3D(polygons);
                case PolylineMesh<Vector2> polylines:
                    return ConvertTo3D(polylines);
                case SurfaceGeometry<Vector2> surface when surface.Mode.IsInterior():
                    // Interior surfaces are meshed with the default surface parameters.
                    return ConvertTo3D(surface.GetPolygonMesh(SurfaceMeshParameters<Vector2>.Default));
                case IMeshable<ICurveMeshParameters<Vector2>, Vector2> curve:
                    return ConvertTo3D(curve.GetPolylineMesh(null));
                // A surface-meshable geometry that gets this far is drawn by its polyline mesh.
                case IMeshable<ISurfaceMeshParameters<Vector2>, Vector2> meshable:
                    return ConvertTo3D(meshable.GetPolylineMesh(null));
                default:
                    // Anything else has no mesh; the node method then makes a group node instead.
                    return null;
            }
        }

        private static Math.LinearAlgebra.Geometry.D3.PolygonMesh ConvertTo3D(PolygonMesh<Vector2> mesh)
        {
            // The index lists are reused unchanged, because the points keep their order.
            return new Math.LinearAlgebra.Geometry.D3.PolygonMesh(PlacedPoints(mesh), mesh.ChildrenIndexes);
        }

        private static Math.LinearAlgebra.Geometry.D3.PolylineMesh ConvertTo3D(PolylineMesh<Vector2> mesh)
        {
            return new Math.LinearAlgebra.Geometry.D3.PolylineMesh(PlacedPoints(mesh), mesh.ChildrenIndexes);
        }

        /// <summary>
        /// Each point is first moved by the mesh's own transformation, when it has one, and then
        /// given z = 0; for example, with a translation by (1, 0) the point (2, 3) becomes (3, 3,
        /// 0). ToList evaluates the sequence once, up front.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Vector3> PlacedPoints<TIndex>(Mesh<TIndex, Vector2> mesh)
            where TIndex : IndexPolygon
        {
            var transformation = mesh.Transformation;
            return mesh.Points.Select(p => transformation == null ? p : transformation.TransformPoint(p)).Select(p => new Vector3(p.X1, p.X2, 0)).ToList();
        }

        /// <summary>The same material for 3D; null stays null.</summary>
        public static IMaterial<Vector3> ConvertTo3D(IMaterial<Vector2> material)
        {
            switch (material)
            {
                case CurveMaterial<Vector2> curve:
                    return ConvertTo3D(curve);
                case SurfaceMaterial<Vector2> surface:
                    return ConvertTo3D(surface);
                case PointMaterial<Vector2> point:
                    return new PointMaterial<Vector3>(point.Size, point.Shape, point.Fill);
                case TextMaterial<Vector2> text:
                    // The box background goes through this same method, and a null box stays null.
                    var box = text.Box == null ? null : new ContentBox<Vector3>(text.Box.Size, text.Box.Anchor, text.Box.HorizontalAlignment,
                        text.Box.VerticalAlignment, text.Box.Padding, ConvertTo3D(text.Box.Background));
                    // The seventh argument is null, so nothing from the 2D material fills it.
                    return new TextMaterial<Vector3>(text.Family, text.Size, text.Stretch, text.Style, text.Weight, text.Decoration, null, text.Color, box);
                default:
                    // Null and unknown materials give null.
                    return null;
            }
        }

        private static CurveMaterial<Vector3> ConvertTo3D(CurveMaterial<Vector2> material)
        {
            return material == null ? null : new CurveMaterial<Vector3>(material.Thickness, material.Fill, material.Style);
        }

        private static SurfaceMaterial<Vector3> ConvertTo3D(SurfaceMaterial<Vector2> material)
        {
            // The third argument is null. The wire material is converted by the curve overload,
            // and a null wire stays null.
            return material == null ? null : new SurfaceMaterial<Vector3>(material.Mode, material.Fill, null, ConvertTo3D(material.Wire));
        }
    }
}
