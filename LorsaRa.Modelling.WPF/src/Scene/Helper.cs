/*
 * Extension methods convert the library's vectors, matrices, transformations, triangle meshes,
 * sizes and colors into their WPF counterparts, and most of these also convert back. An inherited
 * RenderWindowIndex attached property is exposed here as well. Matrices keep one row-vector
 * layout, with the translation in the last row, so the conversions build on each other. A mesh is
 * converted by first converting its points and then its transformation. The text members only
 * forward to LorsaRa.Modelling.WPF.Helper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using LorsaRa.Common;
using LorsaRa.Common.Colors;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Modelling.WPF.Scene;

public static class Helper
{
    #region Conversions

    /// <summary>
    /// Copies all sixteen entries in row order. WPF's constructor takes its thirteenth to fifteenth
    /// arguments as OffsetX to OffsetZ, so M41 to M43 become the translation.
    /// </summary>
    public static System.Windows.Media.Media3D.Matrix3D Convert(this MatrixD3 matrix)
    {
        return new System.Windows.Media.Media3D.Matrix3D(
            matrix.M11, matrix.M12, matrix.M13, matrix.M14,
            matrix.M21, matrix.M22, matrix.M23, matrix.M24,
            matrix.M31, matrix.M32, matrix.M33, matrix.M34,
            matrix.M41, matrix.M42, matrix.M43, matrix.M44);
    }

    /// <summary>
    /// This is the inverse of the overload above. WPF exposes the fourth-row translation as OffsetX
    /// to OffsetZ instead of M41 to M43, so those values are read back into the fourth row.
    /// </summary>
    public static MatrixD3 Convert(this System.Windows.Media.Media3D.Matrix3D matrix)
    {
        return new MatrixD3(
            matrix.M11, matrix.M12, matrix.M13, matrix.M14,
            matrix.M21, matrix.M22, matrix.M23, matrix.M24,
            matrix.M31, matrix.M32, matrix.M33, matrix.M34,
            matrix.OffsetX, matrix.OffsetY, matrix.OffsetZ, matrix.M44);
    }

    /// <summary>
    /// Only the first two columns of each row are used, so the third row becomes OffsetX and
    /// OffsetY. M13, M23 and M33 are dropped.
    /// </summary>
    public static System.Windows.Media.Matrix Convert(this MatrixD2 matrix)
    {
        return new System.Windows.Media.Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32);
    }

    public static MatrixD2 Convert(this System.Windows.Media.Matrix matrix)
    {
        // Rebuilds the 3x3 matrix with 0, 0, 1 as its third column, which is the affine form a WPF
        // Matrix implies.
        return new MatrixD2(matrix.M11, matrix.M12, 0, matrix.M21, matrix.M22, 0, matrix.OffsetX, matrix.OffsetY, 1);
    }

    public static System.Windows.Media.Media3D.Transform3D Convert(this ITransformation<Vector3, double> transformation)
    {
        // Null and identity both map to the shared WPF identity, so no MatrixTransform3D is
        // allocated for them. Any implementation other than MatrixD3 is rejected.
        if (transformation == null || transformation.IsIdentity)
        {
            return System.Windows.Media.Media3D.Transform3D.Identity;
        }
        
        if (transformation is MatrixD3 matrix)
        {
            return new System.Windows.Media.Media3D.MatrixTransform3D(matrix.Convert());
        }
        
        throw new ArgumentException("Only MatrixD3 is supported.", "transformation");
    }

    public static ITransformation<Vector3, double> Convert(this System.Windows.Media.Media3D.Transform3D transformation)
    {
        ValidationHelper.ValidateNonNullArgument(transformation, "transformation");

        // Value flattens any WPF transform, including a group, into one Matrix3D, so the result is
        // a MatrixD3 whatever the input type was.
        return transformation.Value.Convert();
    }

    public static System.Windows.Media.Matrix Convert(this ITransformation<Vector2, double> transformation)
    {
        if (transformation == null || transformation.IsIdentity)
        {
            return System.Windows.Media.Matrix.Identity;
        }

        if (transformation is MatrixD2 matrix)
        {
            return matrix.Convert();
        }
        
        throw new ArgumentException("Only MatrixD2 is supported.", "transformation");
    }

    public static ITransformation<Vector2, double> Convert(this System.Windows.Media.Transform transformation)
    {
        // Flattens through Value into a MatrixD2. Unlike the 3D overload it has no argument check,
        // so a null input fails when Value is read.
        return (transformation.Value.Convert());
    }
    
    #endregion

    #region Conversions

    public static System.Windows.Media.Media3D.Point3D Convert(this Vector3 point)
    {
        return new System.Windows.Media.Media3D.Point3D(point.X1, point.X2, point.X3);
    }

    public static IEnumerable<System.Windows.Media.Media3D.Point3D> Convert(this IEnumerable<Vector3> points)
    {
        foreach (var point in points)
        {
            yield return point.Convert();
        }
    }

    public static Point Convert(this Vector2 point)
    {
        return new Point(point.X1, point.X2);
    }

    public static IEnumerable<Point> Convert(this IEnumerable<Vector2> points)
    {
        foreach (var point in points)
        {
            yield return point.Convert();
        }
    }

    #endregion

    #region Geometry Conversions

    /// <summary>
    /// Builds a non-indexed WPF mesh. Points are converted and, when the mesh has a transformation,
    /// transformed in place. Each triangle then copies its three corner positions into Positions
    /// and TriangleIndices stays empty, so WPF reads Positions as consecutive triples. For example,
    /// two triangles sharing an edge over four points yield six positions.
    /// </summary>
    public static System.Windows.Media.Media3D.MeshGeometry3D Convert(this LorsaRa.Math.LinearAlgebra.Geometry.D3.TriangleMesh mesh)
    {
        var meshGeometry = new System.Windows.Media.Media3D.MeshGeometry3D();
        var transformedPoints = new System.Windows.Media.Media3D.Point3DCollection(mesh.Points.Convert());
        if (mesh.HasTransformation)
        {
            var transformation = mesh.Transformation.Convert();
            LorsaRa.Common.Collections.Helper.Transform(transformedPoints, p => transformation.Transform(p));
        }
        meshGeometry.Positions = new System.Windows.Media.Media3D.Point3DCollection(mesh.ChildrenIndexes.Count * 3);
        foreach (var triangleIndex in mesh.ChildrenIndexes)
        {
            meshGeometry.Positions.Add(transformedPoints[triangleIndex.Index1]);
            meshGeometry.Positions.Add(transformedPoints[triangleIndex.Index2]);
            meshGeometry.Positions.Add(transformedPoints[triangleIndex.Index3]);
        }

        // With no normals WPF generates them itself. Because no position is shared between
        // triangles, each triangle gets its own facet normals.
        meshGeometry.Normals = null;
        return meshGeometry;
    }

    #endregion

    #region Size

    public static System.Windows.Size Convert(this Size2 size)
    {
        return new(size.Width, size.Height);
    }

    #endregion

    /// <summary>
    /// Goes through scRGB, scales each channel to 0..255 and truncates, so 0.5 becomes 127, not
    /// 128. Alpha is always 255, so any transparency in the source color is dropped.
    /// </summary>
    public static System.Windows.Media.Color Convert(this IColor color)
    {
        var c = color.ToScRGB();
        return new()
        {
            R = ((byte)(c.R * 255)),
            G = ((byte)(c.G * 255)),
            B = ((byte)(c.B * 255)),
            A = 255
        };
    }

    #region Text

    // The scene viewers and the text measurement call these under this Helper's name; the
    // conversions and the font lookup are LorsaRa.Modelling.WPF.Helper's.

    public static FontFamily GetFontFamily(string fontName) => LorsaRa.Modelling.WPF.Helper.GetFontFamily(fontName);

    public static FontWeight Convert(LorsaRa.Modelling.Materials.FontWeights weight) => LorsaRa.Modelling.WPF.Helper.Convert(weight);

    public static FontStyle Convert(LorsaRa.Modelling.Materials.FontStyles style) => LorsaRa.Modelling.WPF.Helper.Convert(style);

    public static TextAlignment Convert(LorsaRa.Modelling.Materials.Alignment alignment) => LorsaRa.Modelling.WPF.Helper.Convert(alignment);

    #endregion

    #region RenderWindow attached property

    /// <summary>
    /// Registered with Inherits, so a value set on an ancestor reaches every descendant that
    /// doesn't set its own. The default 0 selects the first render window when
    /// SingleRenderWindowContainer looks its window up by this index.
    /// </summary>
    public static readonly DependencyProperty RenderWindowIndexProperty = DependencyProperty.RegisterAttached(
        "RenderWindowIndex",
        typeof(int),
        typeof(Helper),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.Inherits));

    public static int GetRenderWindowIndex(DependencyObject obj)
    {
        return ((int)obj.GetValue(RenderWindowIndexProperty));
    }

    public static void SetRenderWindowIndex(DependencyObject obj, int value)
    {
        obj.SetValue(RenderWindowIndexProperty, value);
    }

    #endregion
}
