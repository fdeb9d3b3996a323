/*
 * Builds the 3D scene for the flange connector as a CSG difference: an outer cylinder minus an
 * inner one. The result is turned a quarter turn about E1 and wrapped in a group node. Both ports
 * get an orientation at the origin pointing along E3, and no dimension data is attached.
 */
using System;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;

namespace AlvoNor.Products.G7.G1.KAA {
    public class Model3DFactory : LorsaRa.Products.Model3DFactory {
        public Model3DFactory(Specification specification) : base(specification, true) {
        }

        protected override ISceneNode<Vector3> CreateNode() {
            var data = this.Specification.Data as Data;
            var shape = data.ShapeDescription;

            data.ConnectionData.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, 0), Vector3.E3);
            data.ConnectionData.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0, 0, 0), Vector3.E3);
            // The outer body uses Width and L/4, and the cut uses D and L/2. With D = 0.100 and L
            // = 0.170, that is 0.105 and 0.0425 against 0.100 and 0.085, so the cut is twice the
            // body length.
            var geometry1 = new Cylinder(data.Width, shape.L / 4.0, true);
            var geometry2 = new Cylinder(shape.D, shape.L / 2.0, true);
            var geometry = new CSGeometry(geometry1, geometry2, CSGOperation.Difference);
            geometry.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            
            var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(geometry);
            Helper.SetBoundingBoxDimesionsGroup(node, Helper.BoundingBoxGroup);
            var groupNode = new GroupNode();
            groupNode.Children.Add(node);
            return groupNode;
        }

        /// <summary>
        /// This override is left empty and does not call the base, so this product gets no
        /// dimension data.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode) {
        }
    }
}
