/*
 * A dimension that draws no lines and only places its value text beside the target point, for
 * labelling edges.
 */
using System;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;

namespace AlvoNor.Core
{
  /// <summary>
  /// Tento <see cref="Dimension1"/> nevytváří žádný odvěsný rozměr. Používá se především k popisování hran
  /// </summary>
  public class DescriptionDimension1 : Dimension1
  {
    public DescriptionDimension1(TextMaterial<Vector2> textMaterial)
      : base(textMaterial)
    {
    }

    /// <summary>
    /// Returning null leaves the dimension without a line.
    /// </summary>
    protected override ISceneNode<Vector2> UpdateLineNode()
    {
      return null;
    }

    protected override ISceneNode<Vector2> UpdateLineNodeEnd()
    {
      return null;
    }

    protected override void UpdateTextNode()
    {
      var textNode = TextNode;
      if (textNode is null)
      {
        // A text node is created on the first update and reused afterwards.
        textNode = new LorsaRa.Modelling.Scene.Nodes.D2.TextNode(Value, TextMaterial);
      }
      textNode.Value = Value;

      Vector2 textPosition = Vector2.Zero;
      // Directions that are nearly parallel (angle below 0.2) shift the text along the value
      // direction by half its width, e.g. 20 for width 40.
      if (OutgoingDirection.Angle(ValueDirection) < 0.2)
      {
        textPosition = TargetPoint +
          OutgoingDirection +
          ValueDirection.Normalized * textNode.Size.Width / 2;
      }
      else
      {
        textPosition = TargetPoint + OutgoingDirection;
        Vector2 v = ValueDirection.Perpendicular;
        // Taking the absolute value of X2 keeps the perpendicular offset on the positive-X2 side,
        // whichever way the value direction points.
        v.X2 = System.Math.Abs(v.X2);
        textPosition += v * TextYOffset;
      }
      textNode.Transformation = MatrixD2.Translation(textPosition);
      TextNode = textNode;
    }
  }
}
