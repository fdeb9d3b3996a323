/*
 * Builds the scene for the MSK damper: a cylindrical housing ring whose length lies along Z, a
 * service box and shaft stacked above it on Y, and a layer-tagged manipulation space above those.
 * A profile strip is added only when no actuator is set. CreateNode also writes the input, output
 * and shaft port orientations into the port data and registers the branch line. AddDimensionsData
 * runs on the finished scene and adds port and bounding-box dimensions for it.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MSK
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        #region Creation of 3D model

        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        /// <summary>
        /// Sizes come from the specification's shape description (D1) and Depth; every vertical
        /// offset below is built on boxY plus multiples of toMeter.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var shapeDescription = data.ShapeDescription;

            // Place ports on Z at both ends of the depth
            var halfZ = data.Depth / 2.0;
            // Input port at -Depth/2 and output port at +Depth/2 on Z, both facing +Z (E3). For
            // example, Depth 0.2 gives ports at z = -0.1 and z = 0.1.
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, -halfZ), Vector3.E3);
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, 0, halfZ), Vector3.E3);

            // Housing ring, service box and shaft
            var D1 = shapeDescription.D1;
            // Inner radius is 55 % of the outer radius; D1 = 0.08 gives 0.022.
            var innerRadius = D1 * 0.55 / 2.0;
            var toMeter = 0.0225;
            var wallThickness = 0.05;

            var outerR = D1 / 2.0;
            // Height on Y where the outer circle has half-width innerRadius, so the box sits on
            // the ring's surface. With D1 = 0.08: outerR 0.04, boxY = sqrt(0.0016 - 0.000484) ≈
            // 0.0334. D1 must be at least innerRadius * 2, which 0.55 guarantees for D1 >= 0.
            var boxY = System.Math.Sqrt(outerR * outerR - innerRadius * innerRadius);

            // Shaft node
            var shaftWidth = innerRadius / 5.0;
            var shaftHeight = toMeter * 2.0;
            var shaft = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(shaftWidth, shaftWidth), shaftHeight, true), null);
            // Shaft sits one toMeter step above the box, at boxY + 2 * toMeter.
            shaft.Transform(MatrixD3.Translation(0, boxY + toMeter * 2.0, 0));

            // Service-box housing
            var boxMesh = MSKT.Model3DFactory.CreateMesh(innerRadius, toMeter, wallThickness);
            var shaftNode = shaft;
            var box = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(boxMesh, null);
            box.Transform(MatrixD3.Translation(0, boxY + toMeter, 0));

            var housingRing = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cylinder(new LorsaRa.Math.LinearAlgebra.Size2(D1, D1), data.Depth, true), null);
            // Quarter turn about X, which carries Y onto Z, so the ring's length data.Depth runs
            // between the two air ports.
            housingRing.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2.0));

            // Apply bounding box group to all housing components
            Helper.SetBoundingBoxDimesionsGroup(box, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(housingRing, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(shaftNode, Helper.BoundingBoxGroup);

            // Manipulation space above the damper
            var manipulationSpace = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(innerRadius * 2.0, toMeter * 2.0, 0.1), Helper.CreateManipulationSpaceMaterial());
            // Placed above the shaft at boxY + 3 * toMeter and given its own material and layer.
            manipulationSpace.Transform(MatrixD3.Translation(new Vector3(0, boxY + toMeter * 3.0, 0)));
            manipulationSpace.Layer = Helper.CreateManipulationSpaceLayer();

            var root = new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(box, housingRing, shaft, manipulationSpace);

            // The profile strip is drawn only when the MSK specification has no actuator; it sits
            // 0.001 above the shaft height.
            if ((Specification as Specification).Actuator == null)
            {
                var iris = MSKT.Model3DFactory.CreateProfileStripMesh(innerRadius + 0.01, toMeter, wallThickness / 4.0, shaftWidth);
                var irisNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(iris, null);
                irisNode.Transform(MatrixD3.Translation(0, boxY + toMeter * 2.0 + 0.001, 0));
                root.Children.Add(irisNode);
            }

            // Port on shaft along local Y axis
            data.ShaftPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(0, boxY + toMeter * 2.0, 0), Vector3.E2);

            // Runs after all three port orientations are stored and the root group is complete.
            Helper.SetBranchLinePoints(data.Air.InputPortData, data.Air.OutputPortData, root);

            return root;
        }
        #endregion

        #region Post-load initialization

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // Base dimensions are added first; the list built here is then stored on the node with
            // SetDimensionData.
            base.AddDimensionsData(sceneNode);
            var data = Specification.Data as Data;
            var dimensionsData = new System.Collections.Generic.List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();
            var ports = Helper.CreatePortDimensionData(data.Air);
            Helper.AddPortsDimensionsData(dimensionsData, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate,
                Helper.ValueDelegate, null);

            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, false, true, true);

            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }
        #endregion
    }
}
