using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene.Nodes;

namespace LorsaRa.Products.HVAC.Units.Universal;

/// <summary>
/// Class for creating <see cref="IAppearance" /> with
/// <see cref="ISchemaSymbol"/> using the
/// <see cref="Specification.SchemaSymbolFactory"/>.
/// </summary>
public class SchemaSymbolFactory : Products.SchemaSymbolFactory
{
  /// <summary>
  /// Initializes a new instance of the <see cref="SchemaSymbolFactory"/> class.
  /// </summary>
  /// <param name="specification"></param>
  public SchemaSymbolFactory(Specification specification)
      : base(specification)
  {
  }

  /// <summary>
  /// Creates the specific node for the custom unit.
  /// </summary>
  /// <returns><see cref="ISceneNode{TVector}"/> for the custom unit.</returns>
  protected override ISceneNode<Vector2> CreateNode()
  {
    UniversalCompoundSpecificationData data =
        Specification.Data as UniversalCompoundSpecificationData;

    List<ISceneNode<Vector2>> childNodes = new List<ISceneNode<Vector2>>();

    if ((data != null) && (data.ProductConnectionsData != null))
    {
      for (int i = 0; i < data.ProductConnectionsData.Count; i++)
      {
        UniversalCompoundSpecificationData.ConnectionData connectionInformation =
          data.ProductConnectionsData[i];
        // A singleton connection uses only the input product; OutputProduct is not read.
        if (connectionInformation.IsSingleton)
        {
          ISceneNode<Vector2> inputNode = connectionInformation.InputProduct.SchemaSymbolNode();
          if (inputNode != null)
          {
            childNodes.AddNotContained(inputNode);
          }
        }
        else
        {
          // A null product here throws from SchemaSymbolNode only if that extension dereferences
          // it.
          ISceneNode<Vector2> inputNode = connectionInformation.InputProduct.SchemaSymbolNode();
          ISceneNode<Vector2> outputNode = connectionInformation.OutputProduct.SchemaSymbolNode();

          if (inputNode != null)
          {
            childNodes.AddNotContained(inputNode);
          }

          if (outputNode != null)
          {
            childNodes.AddNotContained(outputNode);
          }
        }
      }
    }

    // Children keep the order of the connection list, each shared product appearing once.
    return new SceneNode<Vector2>(childNodes);
  }

  /// <summary>
  /// Creates the name of the default appearance.
  /// </summary>
  /// <returns>Appearance name.</returns>
  protected override IMultiCulture<string> CreateDefaultAppearanceName() =>
    new ResourceValue<string>("AppearanceCompoundSchemaSymbol");
}
