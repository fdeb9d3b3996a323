/*
 * Forwards scene-node building, property definitions, dynamic property access and product property
 * setters to the framework's own Helper classes. Each member is a single call that passes its
 * arguments through unchanged, so behaviour, defaults and failures are those of the framework
 * member.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;

namespace AlvoNor.Products
{
  /// <summary>
  /// The framework helper members that code in AlvoNor.Products reaches as <c>Helper.X</c>: there
  /// the name Helper means this class, so each forwards to the framework member of that name.
  /// </summary>
  public static partial class Helper
  {
    #region scene nodes

    /// <summary>
    /// Builds a 3D geometry node typed on the geometry G. A null material is passed on as it is.
    /// </summary>
    public static LorsaRa.Modelling.Scene.Nodes.D3.GeometryNode<G> Node3D<G>(G geometry, IMaterial<Vector3> material = null)
      where G : IGeometry<Vector3> =>
      LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(geometry, material);

    /// <summary>
    /// Builds a node for any vector type V. It returns the node with its geometry typed as
    /// IGeometry&lt;V&gt;, not as the concrete geometry.
    /// </summary>
    public static GeometryNode<IGeometry<V>, V> Node<V>(IGeometry<V> geometry, IMaterial<V> material = null)
      where V : struct, IVector<V, double> =>
      LorsaRa.Modelling.Scene.Nodes.Helper.Node(geometry, material);

    /// <summary>
    /// Attaches the given dimension data to the node through the framework helper.
    /// </summary>
    public static void SetDimensionData<V>(ISceneNode<V> node, IList<IDimensionData<V>> dimensionData)
      where V : struct, IVector<V, double> =>
      LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(node, dimensionData);

    /// <summary>
    /// Unlike its neighbours, this one calls the matrix's own TransformVectors on the list rather
    /// than a framework Helper.
    /// </summary>
    public static void TransformVectors(IList<Vector3> vectors, MatrixD3 transformation) =>
      transformation.TransformVectors(vectors);

    #endregion

    #region properties

    /// <summary>
    /// Makes a SubProperty from a parent property and a child property, without metadata.
    /// </summary>
    public static LorsaRa.Common.PropertyDefinitions.SubProperty SubProperty(IProperty parent, IProperty child) =>
      LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(parent, child);

    /// <summary>
    /// The same as the overload above, with metadata passed on.
    /// </summary>
    public static LorsaRa.Common.PropertyDefinitions.SubProperty SubProperty(IProperty parent, IProperty child, MetadataCollection metadata) =>
      LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(parent, child, metadata);

    /// <summary>
    /// Property definition of type T. By default it is writable, not get-only, and has no metadata.
    /// </summary>
    public static PropertyWithDescriptor PropertyOf<T>(string name, bool canWrite = true, bool getOnly = false, MetadataCollection metadata = null) =>
      LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<T>(name, canWrite, getOnly, metadata);

    /// <summary>
    /// The same, with a display name object that is passed on untouched.
    /// </summary>
    public static PropertyWithDescriptor PropertyOf<T>(string name, bool canWrite, bool getOnly, object displayName, MetadataCollection metadata = null) =>
      LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<T>(name, canWrite, getOnly, displayName, metadata);

    /// <summary>
    /// Reads a dynamic property of the owner as T.
    /// </summary>
    public static T Value<T>(IHaveDynamicProperties owner, DynamicProperty property) =>
      LorsaRa.Common.Collections.Helper.Value<T>(owner, property);

    /// <summary>
    /// Reads a dynamic property untyped, as dynamic, so member access on the result binds at run
    /// time.
    /// </summary>
    public static dynamic Value(IHaveDynamicProperties owner, DynamicProperty property) =>
      LorsaRa.Common.Collections.Helper.Value(owner, property);

    /// <summary>
    /// Wraps the value as an InvariantValue&lt;T&gt;.
    /// </summary>
    public static InvariantValue<T> Invariant<T>(T value) => LorsaRa.Common.Collections.Helper.Invariant(value);

    #endregion

    #region product properties

    /// <summary>
    /// Exposes the framework's dynamic property for 3D model port data.
    /// </summary>
    public static DynamicProperty Appearance3DModelPortDataProperty => LorsaRa.Products.Helper.Appearance3DModelPortDataProperty;

    /// <summary>
    /// Exposes the framework's input power dynamic property.
    /// </summary>
    public static DynamicProperty InputPowerProperty => LorsaRa.Products.Helper.InputPowerProperty;

    /// <summary>
    /// Sets the rated voltage on the owner's dynamic properties.
    /// </summary>
    public static void SetRatedVoltage(IHaveDynamicProperties owner, double value) => LorsaRa.Products.Helper.SetRatedVoltage(owner, value);

    /// <summary>
    /// Sets the rated current on the owner's dynamic properties.
    /// </summary>
    public static void SetRatedCurrent(IHaveDynamicProperties owner, double value) => LorsaRa.Products.Helper.SetRatedCurrent(owner, value);

    /// <summary>
    /// Sets the weight on the owner's dynamic properties.
    /// </summary>
    public static void SetWeight(IHaveDynamicProperties owner, double value) => LorsaRa.Products.Helper.SetWeight(owner, value);

    #endregion

    #region unit decors

    /// <summary>
    /// Rows of decor rectangles that <see cref="GenerateRectanglesFrontBack"/> draws on the front and back
    /// faces (the callers pass it as the count): three on big units, two on the smaller ones.
    /// </summary>
    public enum FrontBackRectRows
    {
      /// <summary>
      /// The numeric value is the row count: RightLeft gives 2 rows.
      /// </summary>
      RightLeft = 2,
      /// <summary>
      /// LeftRight gives 3 rows.
      /// </summary>
      LeftRight = 3
    }

    #endregion
  }
}
