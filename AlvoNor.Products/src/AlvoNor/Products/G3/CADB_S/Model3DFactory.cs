/*
 * Builds the 3D scene for a horizontal box-shaped device: a main cuboid sized from the shape
 * description, four cylindrical ports on its front and back faces, four manipulation-space cuboids
 * and four feet, all children of one group node. While placing the ports, CreateNode also writes
 * each port's position and direction into the four port data objects of the specification's Data.
 * AddDimensionsData reads those same four port data objects, together with the main box corners,
 * to build the port dimension table and the bounding-box dimensions. Branch lines between the
 * ports are generated only when the specification has both circulation and air mixing.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.CADB_S
{
    /// <summary>
    /// Specialises the library factory of the same name for this product's Specification and Data
    /// types.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Every instance passes hideBranchesByEmptyLineLength as true to the base.
        /// </summary>
        public Model3DFactory(Specification specification) :
            base(specification, hideBranchesByEmptyLineLength: true)
        {
        }

        #region IModel3DFactory Members

        /// <summary>
        ///  Erstellt Knoten, die die verschiedenen Maßketten (Dimension-Chains) enthalten.
        /// </summary>
        /// <param name="sceneNode">SceneNode des Devices.</param>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            // The cast gives null if the specification's data is of another type; the port
            // accesses below assume it is not null.
            var data = this.Specification.Data as Data;
            var corners = Helper.MainBoxCorners(sceneNode);
            var dimDataList = new List<IDimensionData<Vector3>>();

            #region Erstellen der Port-Dimensions-Daten

            // Input ports are passed true and output ports false, in the order inlet input, inlet
            // output, exhaust input, exhaust output.
            var portDimensions = new List<PortDimensionData>();
            portDimensions.Add(Helper.CreatePortDimensionData(data.AirInletInputPortData, true, corners));
            portDimensions.Add(Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, corners));
            portDimensions.Add(Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, corners));
            portDimensions.Add(Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, corners));

            #endregion

            #region Tabelle Port Information hinzufügen

            Helper.AddPortsDimensionsData(dimDataList, portDimensions, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

            #endregion

            // Appends the bounding-box dimensions to the same list, so the port entries come
            // first.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimDataList, true, true, true);

            // Stores the combined list, base data not included, on the device's scene node.
            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimDataList);
        }

        #endregion Implementations of IModel3DFactory

        #region Helper Functions 

        /// <summary>
        /// Returns null rather than throwing when the specification is not this namespace's
        /// Specification or carries no Data.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            Specification specification = this.Specification as Specification;
            if (specification == null)
            {
                return null;
            }

            Data data = specification.Data;

            if (data == null)
            {
                return null;
            }

            var baseNode = new GroupNode { };
            
            var shapeDes = data.ShapeDescription;
            IdSceneNode<Vector3> inletOutputNode = null;
            IdSceneNode<Vector3> inletInputNode = null;
            IdSceneNode<Vector3> exhaustInputNode = null;
            IdSceneNode<Vector3> exhaustOutputNode = null;
            var horizontalShape = shapeDes.HorizontalShape;
            var manipuSpace1 = shapeDes.ManipulationShapeHorizontal1;
            var manipuSpace2 = shapeDes.ManipulationShapeHorizontal2;
            // Main Cuboid 
            var Node3D_X = horizontalShape.B;
            // Axis mapping: X is width B, Y is height C, Z is depth A, with the box centred on the
            // origin; e.g. B=1.2, C=0.8, A=0.6 gives half sizes 0.6, 0.4 and 0.3.
            var Node3D_Y = horizontalShape.C;
            var Node3D_Z = horizontalShape.A;
            var cuboidMain = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(Node3D_X, Node3D_Y, Node3D_Z);
            var cuboidMainNode = Helper.Node3D(cuboidMain, this.MainGeometryMaterial);

            // Only the main cuboid is given the bounding-box dimension group here.
            Helper.SetBoundingBoxDimesionsGroup(cuboidMainNode, Helper.BoundingBoxGroup);
            baseNode.Children.Add(cuboidMainNode);

            // Two ports at inlet room and two ports at exhaust room

            double portLength = 0.045;
            // A port centre sits half a length outside its face so the cylinder just touches the
            // box, while the port point is a full length out at the cylinder's tip; e.g. halfZ=0.3
            // gives centre z=-0.3225 and port point z=-0.345.
            var extraPortLength = portLength / 2.0;

            // One cylinder geometry is shared by all four port nodes.
            var portCyl = new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder(horizontalShape.PortDiameter, portLength, true);
            inletInputNode = Helper.Node3D(portCyl, this.MainGeometryMaterial);
            inletOutputNode = Helper.Node3D(portCyl, this.MainGeometryMaterial);
            exhaustInputNode = Helper.Node3D(portCyl, this.MainGeometryMaterial);
            exhaustOutputNode = Helper.Node3D(portCyl, this.MainGeometryMaterial);

            var halfZ = Node3D_Z / 2.0;
            var halfY = Node3D_Y / 2.0;
            var halfX = Node3D_X / 2.0;

            // Both port columns lie D in from the side faces; e.g. X=1.2, D=0.25 gives
            // xAirInlet=-0.35 and xAirExhaust=0.35.
            var xAirInlet = -Node3D_X / 2.0 + horizontalShape.D;
            var xAirExhaust = Node3D_X / 2.0 - horizontalShape.D;

            var yAll = 0.0;

            // Rotation is applied before translation, so the cylinder is turned about its own
            // centre and not about the box origin.
            inletInputNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2.0));
            inletInputNode.Transform(MatrixD3.Translation(xAirExhaust, yAll, -halfZ - extraPortLength));
            // The inlet input port sits at xAirExhaust on the back face, yet like the inlet output
            // its direction is +E3; both exhaust ports use -E3 whichever face they are on.
            Helper.SetPortDataFor3DModel(data.AirInletInputPortData, new LorsaRa.Math.LinearAlgebra.Vector3(xAirExhaust, yAll, -halfZ - portLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);

            inletOutputNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2.0));
            inletOutputNode.Transform(MatrixD3.Translation(xAirInlet, yAll, halfZ + extraPortLength));
            Helper.SetPortDataFor3DModel(data.AirInletOutputPortData, new LorsaRa.Math.LinearAlgebra.Vector3(xAirInlet, yAll, halfZ + portLength), LorsaRa.Math.LinearAlgebra.Vector3.E3);


            exhaustInputNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2.0));
            exhaustInputNode.Transform(MatrixD3.Translation(xAirExhaust, yAll, halfZ + extraPortLength));
            Helper.SetPortDataFor3DModel(data.AirExhaustInputPortData, new LorsaRa.Math.LinearAlgebra.Vector3(xAirExhaust, yAll, halfZ + portLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);

            exhaustOutputNode.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2.0));
            exhaustOutputNode.Transform(MatrixD3.Translation(xAirInlet, yAll, -halfZ - extraPortLength));
            Helper.SetPortDataFor3DModel(data.AirExhaustOutputPortData, new LorsaRa.Math.LinearAlgebra.Vector3(xAirInlet, yAll, -halfZ - portLength), LorsaRa.Math.LinearAlgebra.Vector3.E3Negated);



            // Add to base node
            baseNode.Children.Add(inletInputNode);
            baseNode.Children.Add(inletOutputNode);
            baseNode.Children.Add(exhaustInputNode);
            baseNode.Children.Add(exhaustOutputNode);

            #region Create Manipulations Space

            #region Horizontal Air Room

            // The first space lies against the left face, B wide in X, and spans A in Z starting E
            // in from the back face.
            var horiShape = manipuSpace1;
            var manipuSpaceHoriNode = Helper.Node3D(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(horiShape.B, horiShape.C, horiShape.A),
                            Products.Helper.CreateManipulationSpaceMaterial());
            manipuSpaceHoriNode.Transform(MatrixD3.Translation(-Node3D_X/2.0-horiShape.B / 2, 0, -Node3D_Z/2.0 + horiShape.E + horiShape.A / 2));
            manipuSpaceHoriNode.Layer = Products.Helper.CreateManipulationSpaceLayer();
            baseNode.Children.Add(manipuSpaceHoriNode);


            // A 0.35 strip left of the box covering the first E of depth; 0.175 is half of 0.35,
            // so the strip touches the left face.
            manipuSpaceHoriNode = Helper.Node3D(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(0.35, horiShape.C, horiShape.E),
                            Products.Helper.CreateManipulationSpaceMaterial());
            manipuSpaceHoriNode.Transform(MatrixD3.Translation(-Node3D_X / 2.0 - 0.175, 0, -Node3D_Z / 2.0 + horiShape.E / 2.0));
            manipuSpaceHoriNode.Layer = Products.Helper.CreateManipulationSpaceLayer();
            baseNode.Children.Add(manipuSpaceHoriNode);

            // A 0.35 strip in front of the front face, E wide starting at the left edge.
            manipuSpaceHoriNode = Helper.Node3D(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(horiShape.E, horiShape.C, 0.35),
                            Products.Helper.CreateManipulationSpaceMaterial());
            manipuSpaceHoriNode.Transform(MatrixD3.Translation(-Node3D_X / 2.0 + horiShape.E / 2.0, 0, +Node3D_Z / 2.0 + 0.175));
            manipuSpaceHoriNode.Layer = Products.Helper.CreateManipulationSpaceLayer();
            baseNode.Children.Add(manipuSpaceHoriNode);
            #endregion


            #region Horizontal Exhaust Room

            manipuSpaceHoriNode = Helper.Node3D(new LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid(manipuSpace2.B, manipuSpace2.C, manipuSpace2.A),
                            Products.Helper.CreateManipulationSpaceMaterial());
            // The exhaust-room space lies left of the box, rests on its bottom face and ends D
            // short of the front face.
            manipuSpaceHoriNode.Transform(MatrixD3.Translation(-Node3D_X/2.0-manipuSpace2.B / 2, -Node3D_Y/2.0+manipuSpace2.C / 2, Node3D_Z/2.0-manipuSpace2.D-manipuSpace2.A / 2));
            manipuSpaceHoriNode.Layer = Products.Helper.CreateManipulationSpaceLayer();
            baseNode.Children.Add(manipuSpaceHoriNode);
            #endregion

            #endregion



            // Arguments follow the method's order: depth, width, height.
            baseNode.Children.AddRange(CreateHorizontalFeetNodes(specification, Node3D_Z, Node3D_X,  Node3D_Y));

            // Falls Ventilator einen Kreislauf hat, sind die ein- und Ausgange der Ventilator und des Ventilators miteinander verbunden.
            Products.Helper.GenerateInletOutletBranchLinePoints(
                data.AirInletInputPortData,
                data.AirInletOutputPortData,
                data.AirExhaustInputPortData,
                data.AirExhaustOutputPortData,
                baseNode,
                Products.Helper.HasCirculation(specification) && Products.Helper.HasAirMixing(specification));

            return baseNode;


        }

        #endregion


        /// <summary>
        /// The four feet share one geometry and are placed at the bottom corners, each turned about
        /// Y in quarter steps; because this is an iterator, the nodes are only created when
        /// AddRange enumerates them.
        /// </summary>
        private IEnumerable<ISceneNode<Vector3>> CreateHorizontalFeetNodes(Specification specification, double depth, double width, double height)
        {
            // Foot sizes are fixed and do not depend on the specification.
            var feetGeometry = Products.Helper.CreateFeetGeometry2(
                feetWidth: 0.14,
                plateWidth: 0.005,
                feetHeight: 0.050);

            var inletOutputfeetNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(feetGeometry, null);
            // The unrotated foot goes to the corner at negative X and negative Z.
            inletOutputfeetNode.Transform(MatrixD3.Translation(new Vector3(width / -2.0, height / -2.0, depth / -2.0)));

            var exhaustInputFeetNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(feetGeometry, null);
            // A minus quarter turn about Y for the positive X, negative Z corner.
            exhaustInputFeetNode.Transform(MatrixD3.Rotation(Vector3.E2, -Math.PI / 2.0));
            exhaustInputFeetNode.Transform(MatrixD3.Translation(new Vector3(width / 2.0, height / -2.0, depth / -2.0)));

            var exhaustOutputFeetNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(feetGeometry, null);
            // A plus quarter turn for the negative X, positive Z corner.
            exhaustOutputFeetNode.Transform(MatrixD3.Rotation(Vector3.E2, Math.PI / 2.0));
            exhaustOutputFeetNode.Transform(MatrixD3.Translation(new Vector3(width / -2.0, height / -2.0, depth / 2.0)));

            var inletInputfeetNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(feetGeometry, null);
            // A half turn for the positive X, positive Z corner.
            inletInputfeetNode.Transform(MatrixD3.Rotation(Vector3.E2, -Math.PI));
            inletInputfeetNode.Transform(MatrixD3.Translation(new Vector3(width / 2.0, height / -2.0, depth / 2.0)));

            // Yield order differs from creation order, so the children are added exhaust input,
            // exhaust output, inlet input, inlet output.
            yield return exhaustInputFeetNode;
            yield return exhaustOutputFeetNode;
            yield return inletInputfeetNode;
            yield return inletOutputfeetNode;
        }

    }
}
