/*
 * Builds the 3D scene for a water heater from its shape dimensions and records where its ports
 * sit. CreateNode writes the air and water port orientations into the port data. It then groups a
 * body, a top plate, two air pipe stubs, two water pipe stubs and a manipulation-space helper into
 * one node, and tags the body, plate and air stubs for bounding boxes. AddDimensionsData adds
 * dimension data for the two air ports and for the bounding boxes in the node it is given.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.MBW
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory( Specification specification ) : base( specification, true )
        {
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            // Specification.Data must be this namespace's Data with air and water port data
            // present; the port writes below dereference them without checks.
            var data = Specification.Data as Data;
            var shape = data.ShapeDescription;

            var height = shape.H;
            // The plate thickness also widens and lengthens the top plate and lifts the helper
            // node.
            var thickness = 0.005;

            // Nastavení pozice portů
            data.Air.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>( new Vector3( 0, 0, -shape.L / 2 ), Vector3.E3 );
            data.Air.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>( new Vector3( 0, 0, shape.L / 2 ), Vector3.E3 );

            // Water ports are offset sideways by ±F/2 and raised by D/2 + d, matching the water
            // pipe stubs, and sit at the air outlet end, where the stubs end. The inlet faces -Z and the outlet
            // +Z.
            data.Water.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>( new Vector3( shape.F / 2, shape.D / 2 + shape.d, shape.L / 2 ), new Vector3( 0, 0, -1 ) );
            data.Water.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>( new Vector3( -shape.F / 2, shape.D / 2 + shape.d, shape.L / 2 ), Vector3.E3 );

            // 3D geometrie
            var mainBody = new Cuboid( shape.B, height, shape.L - shape.G * 2 );
            // The body is shortened by G at each end to leave room for the air pipe stubs. For L =
            // 1 and G = 0.1 it is 0.8 long.
            var node3DMainBody = mainBody.Node3D( null );

            var topCuboid = new Cuboid( shape.B + thickness, thickness, shape.L - shape.G * 2 + thickness );
            var node3DTopCuboid = topCuboid.Node3D( null );
            // The plate's centre is raised by half the body height plus half its own thickness, so
            // with both centred on the origin it rests on the body's top face.
            node3DTopCuboid.Transform( MatrixD3.Translation( new Vector3( 0, ( height + thickness ) / 2, 0 ) ) );

            // The air stub has diameter D and the water stub diameter d, both G long, and each
            // gets the same quarter turn about the X axis.
            var pipeLeft = new Cylinder( new Size2( shape.D, shape.D ), shape.G, true );
            pipeLeft.Transform( MatrixD3.Rotation( Vector3.E1, Math.PI / 2 ) );

            var pipeRight = new Cylinder( new Size2( shape.d, shape.d ), shape.G, true );
            pipeRight.Transform( MatrixD3.Rotation( Vector3.E1, Math.PI / 2 ) );

            // Stub centres sit (L - G) / 2 from the middle. With L = 1 and G = 0.1 they are at
            // ±0.45, so each stub spans 0.4 to 0.5 and ends at ±L/2, where the air ports were
            // placed.
            var CentreOfPipe = ( shape.L - shape.G ) / 2;

            // Two separate nodes are made from the one air cylinder and moved to opposite ends.
            var node3DPipeLeft1 = pipeLeft.Node3D( null );
            node3DPipeLeft1.Transform( MatrixD3.Translation( new Vector3( 0, 0, -CentreOfPipe ) ) );

            var node3DPipeLeft2 = pipeLeft.Node3D( null );
            node3DPipeLeft2.Transform( MatrixD3.Translation( new Vector3( 0, 0, CentreOfPipe ) ) );

            var node3DPipeRight1 = pipeRight.Node3D( null );
            // Both water stubs go to the +Z end, F apart sideways and raised D/2 + d, matching the
            // water port positions set above.
            node3DPipeRight1.Transform( MatrixD3.Translation( new Vector3( shape.F / 2, shape.D / 2 + shape.d, CentreOfPipe ) ) );

            var node3DPipeRight2 = pipeRight.Node3D( null );
            node3DPipeRight2.Transform( MatrixD3.Translation( new Vector3( -shape.F / 2, shape.D / 2 + shape.d, CentreOfPipe ) ) );

            // A second node of the body, with the manipulation-space material and its own layer,
            // is raised H + thickness, which stacks it directly on top of the plate.
            var node3DManipulationSpaceHelper = mainBody.Node3D( Helper.CreateManipulationSpaceMaterial() );
            node3DManipulationSpaceHelper.Transform( MatrixD3.Translation( new Vector3( 0, shape.H + thickness, 0 ) ) );
            node3DManipulationSpaceHelper.Layer = Helper.CreateManipulationSpaceLayer();

            // Vytvoření boundingboxů
            Helper.SetBoundingBoxDimesionsGroup( node3DMainBody, Helper.BoundingBoxGroup );
            // Only the body, plate and air stubs join the bounding-box group; the water stubs and
            // the helper are left out of it.
            Helper.SetBoundingBoxDimesionsGroup( node3DTopCuboid, Helper.BoundingBoxGroup );
            Helper.SetBoundingBoxDimesionsGroup( node3DPipeLeft1, Helper.BoundingBoxGroup );
            Helper.SetBoundingBoxDimesionsGroup( node3DPipeLeft2, Helper.BoundingBoxGroup );

            // Propojení nodes 
            var node3D = new GroupNode();
            node3D.Children.Add( node3DMainBody );
            node3D.Children.Add( node3DTopCuboid );
            node3D.Children.Add( node3DPipeLeft1 );
            node3D.Children.Add( node3DPipeLeft2 );
            node3D.Children.Add( node3DPipeRight1 );
            node3D.Children.Add( node3DPipeRight2 );
            node3D.Children.Add( node3DManipulationSpaceHelper );

            // Runs after every child has been added, using the air ports whose orientations were
            // written above.
            Helper.SetBranchLinePoints( data.Air.InputPortData, data.Air.OutputPortData, node3D );

            return node3D;
        }

        public override void AddDimensionsData( ISceneNode<Vector3> sceneNode )
        {
            base.AddDimensionsData( sceneNode );

            var data = Specification.Data as Data;
            var dimensionData = new System.Collections.Generic.List<IDimensionData<Vector3>>();

            // The flag is true for the inlet and false for the outlet; only the air ports get port
            // dimensions.
            PortDimensionData[] ports =
            {
                new PortDimensionData( data.Air.InputPortData.Region, Helper.PortOrientation( data.Air.InputPortData ), true ),
                new PortDimensionData( data.Air.OutputPortData.Region, Helper.PortOrientation( data.Air.OutputPortData ), false ),
            };
            Helper.AddPortsDimensionsData( dimensionData, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate );

            // Bounding-box dimensions go into the same list, and the combined list is attached to
            // the node in one call.
            Helper.GenerateAllBoundingBoxDimensionData( sceneNode, dimensionData );

            sceneNode.SetDimensionData( dimensionData );
        }
    }
}
