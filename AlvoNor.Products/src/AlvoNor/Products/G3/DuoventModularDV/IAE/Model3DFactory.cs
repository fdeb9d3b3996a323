/*
 * Builds the 3D scene for the coupling described by IAE Data: a 140 mm open box body with a 5 mm
 * flange at each end, sized from the same shape letters Data uses for its port regions. CreateNode
 * also writes 3D port orientations into both air ports' data and sets their branch line points. It
 * tags every part with the bounding-box group. AddDimensionsData then adds port dimensions and
 * bounding-box dimensions to the finished scene node.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DuoventModularDV.IAE
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Assumes the specification's data is IAE Data; any other type makes `data` null and
            // the next line throws.
            Data data = this.Specification.Data as Data;
            UniversalShapeDescription shapeDescription = data.ShapeDescription;

            double length = shapeDescription["D"];
            double flangeLength = 5.0 / 1000.0;

            double mainBodyLength = 140.0 / 1000.0;


            // The ±0.07 port positions are half of mainBodyLength (0.14), so the ports sit at the
            // body's two ends, both facing E3 with E2 as up.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                new Vector3(0, 0, -70.0 / 1000.0),
                Vector3.E3,
                Vector3.E2,
                augmentPortData: true
                );

            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(
                new Vector3(0, 0, 70.0 / 1000.0),
                Vector3.E3,
                Vector3.E2,
                augmentPortData: true
                );

            // Same derivation as Data.UpdatePortRegions, so the model's cross-section matches the
            // port rectangles. Example: D=0.5, B=0.45, A=0.6 give lengthM=0.05, lengthA=0.55 and
            // lengthB=0.40.
            double lengthM = shapeDescription["D"] - shapeDescription["B"];

            double lengthA = shapeDescription["A"] - lengthM;

            double lengthB = shapeDescription["B"] - lengthM;


            // The body sizes are passed halved.
            var mainBodyNodeGeometry = Helper.CreateOpenBoxNode(new Size3((lengthA) / 2.0, lengthB / 2.0, mainBodyLength / 2.0), 0.02);
            var mainBodyNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(mainBodyNodeGeometry, null);

            // A single flange geometry is built and shared by both flange nodes.
            var flangeNodeGeometry = Helper.CreateFlangeNode(lengthA, lengthB, lengthM, flangeLength);


            var r1FlangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flangeNodeGeometry, null);
            var r2FlangeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flangeNodeGeometry, null);

            // (0.14-0.005)/2 = 0.0675, which places each flange half a flange length inside the
            // ±0.07 port positions.
            double mainBodyZOffset = (mainBodyLength - flangeLength) / 2.0;

            r1FlangeNode.Transform(MatrixD3.Translation(new Vector3(0, 0, -mainBodyZOffset)));
            r2FlangeNode.Transform(MatrixD3.Translation(new Vector3(0, 0, mainBodyZOffset)));

            // All three parts carry the bounding-box group tag so they can be picked up when
            // bounding-box dimensions are generated.
            mainBodyNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            r1FlangeNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            r2FlangeNode.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);

            var groupNode = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(
                new ISceneNode<Vector3>[]
                {
                    mainBodyNode,
                    r1FlangeNode,
                    r2FlangeNode
                }
                );

            // Runs on the assembled group, after both flanges have been translated.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, groupNode);

            return groupNode;
        }

        public override void AddDimensionsData(ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> sceneNode)
        {
            // Base dimensions are added first, then this factory's list is built and set on the
            // node.
            base.AddDimensionsData(sceneNode);

            Data data = this.Specification.Data as Data;

            List<IDimensionData<Vector3>> dimesionsData = new List<IDimensionData<Vector3>>();

            // Port dimension data is built from both air ports of this product's data.
            PortDimensionData[] portsDimensionData = Helper.CreatePortDimensionData(data.Air);

            Helper.AddPortsDimensionsData(dimesionsData, portsDimensionData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimesionsData, true, true, true);
            sceneNode.SetDimensionData(dimesionsData);
        }
    }
}
