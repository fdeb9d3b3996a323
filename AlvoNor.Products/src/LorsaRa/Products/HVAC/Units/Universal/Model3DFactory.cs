/*
 * Builds the 3D scene node for a universal unit and then rewrites that node's dimension data.
 * CreateNode gathers the 3D model nodes of the input and output products of each connection entry
 * in the specification data and uses them as children. AddDimensionsData first collects the port
 * positions of connections that carry a flow connection tag. It then copies each child's dimension
 * data into global coordinates and drops any port-tagged datum that lands on one of those flow
 * positions.
 */
using System.Linq;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Products.HVAC.Units.Universal;

/// <summary>
/// Class for creating <see cref="IAppearance3DModel" /> using the
/// <see cref="Specification.Model3DFactory" />.
/// </summary>
public class Model3DFactory : Products.Model3DFactory
{
  /// <summary>
  /// Initializes a new instance of the <see cref="Model3DFactory"/> class.
  /// </summary>
  /// <param name="specification"></param>
  public Model3DFactory(Specification specification)
    : base(specification, false)
  {
  }

  /// <summary>
  /// Creates the node.
  /// </summary>
  /// <returns><see cref="ISceneNode{TVector}"/>.</returns>
  protected override ISceneNode<Vector3> CreateNode()
  {
    // A Data that is not UniversalCompoundSpecificationData becomes null here, so an empty scene
    // node is returned.
    UniversalCompoundSpecificationData data =
        Specification.Data as UniversalCompoundSpecificationData;

    SceneNode<Vector3> sceneNode = new SceneNode<Vector3>();

    if ((data != null) && (data.ProductConnectionsData != null))
    {
      foreach (UniversalCompoundSpecificationData.ConnectionData connectionData in data.ProductConnectionsData)
      {
        // The null-conditional passes null into Model3DNode when the input product is missing, and
        // only non-null nodes are added, via AddNotContained.
        ISceneNode<Vector3> inputNode = (connectionData.InputProduct?.Appearances).Model3DNode();
        if (inputNode != null)
        {
          sceneNode.Children.AddNotContained(inputNode);
        }

        // The same variable is reused for the output product's node.
        inputNode = (connectionData.OutputProduct?.Appearances).Model3DNode();
        if (inputNode != null)
        {
          sceneNode.Children.AddNotContained(inputNode);
        }
      }
    }
    return sceneNode;
  }

  /// <summary>
  /// Adds the dimensions data for unit, for models, which have raw 3D
  /// representation of port flow connection.
  /// </summary>
  /// <param name="sceneNode">The container node for all the nodes.</param>
  public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
  {
    // The base dimension data is added first, but SetDimensionData at the end replaces it with the
    // filtered list built here.
    base.AddDimensionsData(sceneNode);

    UniversalCompoundSpecificationData data =
        Specification.Data as UniversalCompoundSpecificationData;

    List<Vector3> flowLocations = new List<Vector3>();

    if ((data != null) && (data.ProductConnectionsData != null))
    {
      foreach (UniversalCompoundSpecificationData.ConnectionData connectionData in data.ProductConnectionsData)
      {
        // Only connections with a non-empty flow tag contribute positions, and ports without 3D
        // port data are skipped; these positions are compared as they stand, untransformed.
        if (!string.IsNullOrEmpty(connectionData.FlowConnectionTag))
        {
          foreach (var port in connectionData.ConnectionPorts)
          {
            PortOrientation<Vector3> orientation = port.Appearance3DModelPortData();
            if (orientation != null)
            {
              flowLocations.Add(orientation.Position);
            }
          }
        }
      }
    }

    List<IDimensionData<Vector3>> filtered = new List<IDimensionData<Vector3>>();

    foreach (ISceneNode<Vector3> children in sceneNode.Children)
    {
      IList<IDimensionData<Vector3>> dimensions = children.DimensionData();
      if (dimensions != null)
      {
        ITransformation<Vector3, double> transformation = children.GlobalTransformation;
        // An identity transform is dropped to null so data from untransformed children is neither
        // transformed nor re-projected.
        if ((transformation != null) && (transformation.IsIdentity))
        {
          transformation = null;
        }
        foreach (IDimensionData<Vector3> datum in dimensions)
        {
          if (datum.Tag is PortOrientation<Vector3>)
          {
            Vector3 transformed;
            if (transformation != null)
            {
              transformed = transformation.TransformPoint(((PortOrientation<Vector3>)datum.Tag).Position);
            }
            else
            {
              transformed = ((PortOrientation<Vector3>)datum.Tag).Position;
            }
            // For example, a port at (0,0,0) in a child translated by (1,0,0) is checked as
            // (1,0,0) against the flow positions with tolerance 1e-6, and on a match that datum is
            // omitted.
            if (flowLocations.Any(p => p.VectorEqual(transformed, 1e-6)))
            {
              continue;
            }
          }
          // The datum is cloned before Transform so the child node's own dimension data keeps its
          // local coordinates.
          IDimensionData<Vector3> clone = datum.Clone();
          if (transformation != null)
          {
            clone.Transform(transformation);
          }
          filtered.Add(clone);
        }
      }
    }
    sceneNode.SetDimensionData(filtered);
  }
}
