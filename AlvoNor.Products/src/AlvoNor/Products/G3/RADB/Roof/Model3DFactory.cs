#region Using directives

using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;

#endregion

namespace AlvoNor.Products.G3.RADB.Roof
{
  public class Model3DFactory : LorsaRa.Products.Model3DFactory
  {
    public Model3DFactory(Specification specification)
      : base(specification, createDefaultNode: true)
    {
    }

    /// <summary>
    /// Draws a pitched roof from two sloped panels and a thin ridge strip. With no shape, it
    /// returns an empty group.
    /// </summary>
    protected override ISceneNode<Vector3> CreateNode()
    {
      var parent = this.Specification.Data as AlvoNor.Products.G3.RADB.Roof.Data;
      var shape = parent.ShapeDescription;

      parent.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
          new PortOrientation<Vector3>(new Vector3(0, 0, 0), Vector3.E2);

      // set the parent node
      GroupNode parentNode = new GroupNode();

      if (shape != null)
      {
        // Half of the roof width, which is the run of each slope.
        double pomocna_stvorec = shape.P / 2; //pomocna veliicina
        // The panel width is the slope length: the square root of H squared plus the half width
        // squared. For the default roof that is about 0.589.
        var rectangleUp = new Rectangle(new Size2((Math.Sqrt((shape.H * shape.H) + (pomocna_stvorec * pomocna_stvorec))), shape.L));//creating the upper half
        rectangleUp.Transform(MatrixD3.Rotation(Vector3.E1, 1.570796326794897)); //rotation (along x axis) of 90 degrees

        var rectangleDown = new Rectangle(new Size2(shape.L, 0.05));//creating a small joint between the 2 halfs
        rectangleDown.Transform(MatrixD3.Rotation(Vector3.E2, 1.570796326794897)); //rotation (along y axis) of 90 degrees

        #region Visible part
        // now its the correct time to create visible part of the geometry
        var roofNode = rectangleUp.Node3D();
        var roofNodeNew = rectangleUp.Node3D();
        var roofNodeConnetion = rectangleDown.Node3D();

        // The arc tangent of H over the half width is used as the slope angle. It is the true
        // angle of each slope, so the panels meet at the ridge.
        var magi = Math.Atan((shape.H / pomocna_stvorec));
        roofNode.Transform(MatrixD3.Rotation(Vector3.E3, magi));
        // Each panel is centred halfway along its own half of the width and at half the height.
        roofNode.Transform(MatrixD3.Translation(-(pomocna_stvorec / 2), shape.H / 2, 0));

        roofNodeNew.Transform(MatrixD3.Rotation(Vector3.E3, -magi));
        roofNodeNew.Transform(MatrixD3.Translation((pomocna_stvorec / 2), shape.H / 2, 0));

        // Puts the ridge strip just above the peak at height H.
        roofNodeConnetion.Transform(MatrixD3.Translation(0, (shape.H + rectangleDown.HalfSize.Height), 0));

        parentNode.Children.Add(roofNode);
        parentNode.Children.Add(roofNodeNew);
        parentNode.Children.Add(roofNodeConnetion);
        #endregion
      }

      return parentNode;
    }

    public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
    {
    }

  }
}
