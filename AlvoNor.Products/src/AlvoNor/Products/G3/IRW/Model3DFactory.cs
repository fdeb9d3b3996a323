/*
 * Builds the 3D scene model of a recuperator from the shape description on its Data, and attaches
 * dimension annotations to such a model. CreateNode reads the shape values A, B, C, D, H and I. It
 * writes a position and direction into each of the four air port data entries, then builds an open
 * box body, four flange nodes at the port positions and a mesh of air directors, and groups them.
 * AddDimensionsData reads the same four port data entries together with the corners of the main
 * box to build port and bounding box dimensions, and stores them on the node. Both methods share
 * state through the port data held by Specification.Data, which CreateNode changes.
 */
using System.Collections.Generic;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products.Specifications;
using AlvoNor.Service.Common;

namespace AlvoNor.Products.G3.IRW
{
    /// <summary>
    /// A factory for 3D models representing G3 recuperator.
    /// </summary>
    public class Model3DFactory : global::LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Model3DFactory"/> class.
        /// </summary>
        /// <param name="specification">The specification.</param>
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
        }

        /// <summary>
        /// Adds additional dimension data to the specified recuperator scene node.
        /// </summary>
        /// <param name="sceneNode">The scene node.</param>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            // The base dimension logic runs first; the list built below is then handed to
            // SetDimensionData as a separate step.
            base.AddDimensionsData(sceneNode);

            // The as-cast gives null when the specification data is another type, and the port
            // accesses below would then throw.
            Data data = Specification.Data as Data;

            // Calculate main dimensions data
            Vector3[] corners = Helper.MainBoxCorners(sceneNode);
            IList<IDimensionData<Vector3>> additionalDimensions = new List<IDimensionData<Vector3>>();

            // Calculate ports dimensions data.
            var portInfos = new List<PortDimensionData>();
            // Input ports are flagged true and outputs false, in the order inlet input, inlet
            // output, exhaust input, exhaust output.
            portInfos.Add(Helper.CreatePortDimensionData(data.AirInlet.InputPortData, true, corners));
            portInfos.Add(Helper.CreatePortDimensionData(data.AirInlet.OutputPortData, false, corners));
            portInfos.Add(Helper.CreatePortDimensionData(data.AirExhaust.InputPortData, true, corners));
            portInfos.Add(Helper.CreatePortDimensionData(data.AirExhaust.OutputPortData, false, corners));
            Helper.AddPortsDimensionsData(additionalDimensions, portInfos, Helper.ValueDelegate,
                Helper.EllipseValueDelegate, Helper.ValueDelegate, null);

            // Calculate bounding box.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, additionalDimensions, true, true, true);

            // Set calculated additional dimensions data                
            sceneNode.SetDimensionData(additionalDimensions);
        }

        /// <summary>
        /// Creates the scene node used as 3D model representation.
        /// </summary>
        /// <returns>The scene node used as 3D appearance.</returns>
        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;
            Data.Shape shapeDescription = data.ShapeDescription;

            // Used twice: subtracted from the half-depth of the body, and halved to pull each
            // flange back toward the centre.
            double boxzCoord = .005; // half of shape surface thickness.            

            // Fill port orientations           
            double portAxisToYOff = (shapeDescription.H + shapeDescription.B) / 2;
            // Ports sit on the faces at z = ±I/2 and are offset sideways by (H + B) / 2. For
            // example, H = 0.2, B = 0.3 and I = 0.4 give offsets of 0.25 and 0.2.
            double portAxisToZOff = shapeDescription.I / 2;

            // Inlet input sits at +x, -z and faces E3. Together with the next entry, this places
            // the inlet stream diagonally across the body.
            data.AirInlet.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(portAxisToYOff, 0, -portAxisToZOff), Vector3.E3);

            data.AirInlet.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(-portAxisToYOff, 0, portAxisToZOff), Vector3.E3);

            // Exhaust ports face E3Negated and take the two corners the inlet ports leave free:
            // +x,+z for input and -x,-z for output.
            data.AirExhaust.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(portAxisToYOff, 0, portAxisToZOff), Vector3.E3Negated);

            data.AirExhaust.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty]
                = new LorsaRa.Products.PortOrientation<Vector3>(new Vector3(-portAxisToYOff, 0, -portAxisToZOff), Vector3.E3Negated);
            // Done with filling port orientations.


            // Create main body of recuperator.     
            double boxxSize = shapeDescription.A * 2 + shapeDescription.H + (shapeDescription.C - shapeDescription.A);
            double boxySize = shapeDescription.D;

            // Holds half-extents. With A = 0.2, C = 0.3, H = 0.1, D = 0.5 and I = 0.4, the full x
            // size A*2 + H + (C - A) is 0.6, giving half-extents of 0.3, 0.25 and 0.2 - 0.005 =
            // 0.195.
            Size3 boxSizes = new Size3(boxxSize / 2, boxySize / 2, shapeDescription.I / 2 - boxzCoord);
            GeometryNode<PolygonMesh> mainBody = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D<PolygonMesh>(Helper.CreateOpenBoxNode(boxSizes, 0.02));
            // One flange geometry serves all four flange nodes. Its third argument is half the
            // difference C - A.
            IGeometry flange = Helper.CreateFlangeNode(shapeDescription.A, shapeDescription.D, (shapeDescription.C - shapeDescription.A) / 2, boxzCoord);

            // All four nodes are created from the same flange object and differ only by the
            // translation applied below.
            GeometryNode<IGeometry> flangeAIn = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            GeometryNode<IGeometry> flangeAOut = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            GeometryNode<IGeometry> flangeBIn = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            GeometryNode<IGeometry> flangeBOut = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);

            // Moving flanges to proper locations. 
            flangeAIn.Transform(MatrixD3.Translation(new Vector3(portAxisToYOff, 0, -portAxisToZOff + boxzCoord / 2)));
            // Each flange matches one port: AIn to inlet input, AOut to inlet output, BIn to
            // exhaust input, BOut to exhaust output. Each is pulled inward by boxzCoord / 2, so a
            // face at 0.2 becomes 0.1975.
            flangeAOut.Transform(MatrixD3.Translation(new Vector3(-portAxisToYOff, 0, portAxisToZOff - boxzCoord / 2)));
            flangeBIn.Transform(MatrixD3.Translation(new Vector3(portAxisToYOff, 0, portAxisToZOff - boxzCoord / 2)));
            flangeBOut.Transform(MatrixD3.Translation(new Vector3(-portAxisToYOff, 0, -portAxisToZOff + boxzCoord / 2)));
            // Done with moving flanges.

            // Create and position air directors(not present in old recuperators.)
            double showBordersTh = 0.10;
            // x position of the director walls that meet the front and back faces.
            var posX = shapeDescription.H / 2;

            // Points 0 to 7 lie on z = 0: the vertical edges at x = ±half-width and the same edges
            // inset by showBordersTh, forming two end strips.
            var points = new List<Vector3>(24);
            points.Add(new Vector3(boxSizes.Width, boxSizes.Height, 0));
            points.Add(new Vector3(boxSizes.Width, -boxSizes.Height, 0));
            points.Add(new Vector3(boxSizes.Width - showBordersTh, boxSizes.Height, 0));
            points.Add(new Vector3(boxSizes.Width - showBordersTh, -boxSizes.Height, 0));

            points.Add(new Vector3(-boxSizes.Width, boxSizes.Height, 0));
            points.Add(new Vector3(-boxSizes.Width, -boxSizes.Height, 0));
            points.Add(new Vector3(-boxSizes.Width + showBordersTh, boxSizes.Height, 0));
            points.Add(new Vector3(-boxSizes.Width + showBordersTh, -boxSizes.Height, 0));

            // Points 8 to 15 are vertical edges at x = ±posX on the back (-Depth) and front
            // (+Depth) faces.
            points.Add(new Vector3(posX, boxSizes.Height, -boxSizes.Depth)); // 8
            points.Add(new Vector3(posX, -boxSizes.Height, -boxSizes.Depth));

            points.Add(new Vector3(posX, boxSizes.Height, boxSizes.Depth));
            points.Add(new Vector3(posX, -boxSizes.Height, boxSizes.Depth));

            points.Add(new Vector3(-posX, boxSizes.Height, -boxSizes.Depth)); // 12
            points.Add(new Vector3(-posX, -boxSizes.Height, -boxSizes.Depth));

            points.Add(new Vector3(-posX, boxSizes.Height, boxSizes.Depth));
            points.Add(new Vector3(-posX, -boxSizes.Height, boxSizes.Depth));


            // Points 16 to 23 are the corners of two rectangles between -posX and posX, one on the
            // back face and one on the front face.
            points.Add(new Vector3(-posX, -boxSizes.Height, -boxSizes.Depth)); // 16
            points.Add(new Vector3(posX, -boxSizes.Height, -boxSizes.Depth));

            points.Add(new Vector3(posX, boxSizes.Height, -boxSizes.Depth));
            points.Add(new Vector3(-posX, boxSizes.Height, -boxSizes.Depth));

            points.Add(new Vector3(posX, -boxSizes.Height, boxSizes.Depth)); // 20
            points.Add(new Vector3(-posX, -boxSizes.Height, boxSizes.Depth));

            points.Add(new Vector3(-posX, boxSizes.Height, boxSizes.Depth));
            points.Add(new Vector3(posX, boxSizes.Height, boxSizes.Depth));


            var polygons = new List<IndexPolygon>(8);
            // The first two polygons are the end strips. The next four join the inner edge of each
            // strip (points 3,2 or 7,6) to the posX edges on the back and front, making slanted
            // vanes. The last two cover the central rectangles.
            polygons.Add(new IndexPolygon(1, 0, 2, 3));
            polygons.Add(new IndexPolygon(5, 4, 6, 7));
            polygons.Add(new IndexPolygon(3, 2, 8, 9));
            polygons.Add(new IndexPolygon(3, 2, 10, 11));
            polygons.Add(new IndexPolygon(7, 6, 12, 13));
            polygons.Add(new IndexPolygon(7, 6, 14, 15));
            polygons.Add(new IndexPolygon(16, 17, 18, 19));
            polygons.Add(new IndexPolygon(20, 21, 22, 23));

            // The mesh is built from exactly the 24 points and 8 index polygons listed above; the
            // indices must stay in step with the point order.
            var directors = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new PolygonMesh(new LorsaRa.Common.Collections.NotifyChangeList<Vector3>(points, false), new LorsaRa.Common.Collections.NotifyChangeList<IndexPolygon>(polygons, false)));
            // With a half-width of 0.3, the outer edges move to 0.297, and the y extent shrinks by
            // 5 percent.
            directors.Transform(MatrixD3.Scaling(0.99, 0.95, 1.0)); // small scale is needed to prevent overlaping of air director and bodies.
            // Done with creating directors.            

            Helper.SetBoundingBoxDimesionsGroup(mainBody, Helper.BoundingBoxGroup);
            // The body and the four flanges are tagged into the bounding box group; the directors
            // are left out of it.
            Helper.SetBoundingBoxDimesionsGroup(flangeAIn, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(flangeAOut, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(flangeBIn, Helper.BoundingBoxGroup);
            Helper.SetBoundingBoxDimesionsGroup(flangeBOut, Helper.BoundingBoxGroup);

            // Create groupnode.
            GroupNode recup = new GroupNode(mainBody, directors, flangeAIn, flangeAOut, flangeBIn, flangeBOut);

            // Generate lines for branch when needed.
            Helper.GenerateInletOutletBranchLinePoints(
                data.AirInlet.InputPortData, data.AirInlet.OutputPortData,
                data.AirExhaust.InputPortData, data.AirExhaust.OutputPortData, recup,
                Helper.HasCirculation(Specification) || Helper.HasAirMixing(Specification));

            // The group holds six children: the body, the directors and the four flanges. It has
            // already been passed to the branch line generation, together with the circulation or
            // air-mixing flag.
            return recup;
        }
    }
}
