/*
 * Builds the coupling's 3D scene and its dimension annotations. CreateNode stores each port's
 * position and orientation in the port data, then assembles an open box and two flange nodes, one
 * at each face, and places all three in one group. It also sets branch line points between the two
 * ports. AddDimensionsData adds port dimensions and bounding-box dimensions to a scene node after
 * the base has added its own.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Products;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Physics.Flows;
using LorsaRa.Common;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products.Specifications;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Common.Collections;
using LorsaRa.Modelling.Scene.Nodes.D2;
using AlvoNor.Products.G3.DuoventCompactRVTOP;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Common.Text;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {

        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // A Data of another type makes this null, and the next line would then throw.
            var data = this.Specification.Data as Data;
            var shapeDesc = data.ShapeDescription;
            _ = shapeDesc["D"];
            var conTh = .005;
            // The flange is 0.005 thick, and dep = (0.14 - 0.005) / 2 = 0.0675, so each flange
            // copy is moved 0.0675 along z, half a thickness short of the 0.07 port planes.
            var dep = (0.14 - conTh) / 2;

            // The input port sits at z = -0.07 and the output at +0.07, half of the 0.140 depth;
            // both use E3 as direction and E2 as the second vector.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, -0.07),
                LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2, true);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, 0.07),
                LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2, true);

            // This is the same inner size, A - 0.02 by B - 0.02, that Data.UpdatePortRegions gives
            // the ports.
            var L = shapeDesc["A"] - .02;
            var H = shapeDesc["B"] - .02;

            // Size3 receives halves of L and H and 0.07, half of the 0.14 depth.
            var boxnode = Helper.CreateOpenBoxNode(new LorsaRa.Math.LinearAlgebra.Size3(L / 2, H / 2, 0.07), 0.02).Node3D();
            // One flange is built from the inner size, a rim of D - B and the thickness; Node3D is
            // then called on it twice, once per side, and each result is translated separately.
            var conen = Helper.CreateFlangeNode(L, H, shapeDesc["D"] - shapeDesc["B"], conTh);
            var con1 = conen.Node3D();
            con1.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, -dep)));
            var cone2 = conen.Node3D();
            cone2.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, dep)));

            // All three nodes are tagged with the same bounding-box group before they are grouped.
            Helper.SetBoundingBoxDimesionsGroup(boxnode, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(con1, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(cone2, Helper.BoundingBoxGroup);

            var group = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(boxnode, con1, cone2);
            // Branch line points are set on the finished group, after the port positions above
            // were stored.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, group);
            return group;
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            Data data = this.Specification.Data as Data;
            List<IDimensionData<Vector3>> dimensionDataList = new List<IDimensionData<Vector3>>();
            PortDimensionData[] portDataArray = Helper.CreatePortDimensionData(data.Air);
            Helper.AddPortsDimensionsData(dimensionDataList, portDataArray, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            // Bounding-box dimensions are appended to the same list as the port dimensions, and
            // the combined list is then set on the node.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionDataList, true, true, true);
            sceneNode.SetDimensionData<Vector3>(dimensionDataList);
        }
    }
}
