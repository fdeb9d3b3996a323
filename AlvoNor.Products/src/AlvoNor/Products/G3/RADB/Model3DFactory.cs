/*
 * Builds a 3D scene model of the product described by the specification and records where its air
 * ports sit in that model. CreateNode picks a horizontal or a vertical layout from the
 * specification's Construction value. Each layout returns a group holding a main cuboid, a
 * manipulation-space cuboid, four cylinder connectors and two channel-shaped meshes along the long
 * edges. It also writes a position and a direction for each port into the specification Data's
 * port property dictionaries. AddDimensionsData then builds dimension entries from the same port
 * data objects and the scene node, so CreateNode's port writes should happen before it runs.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using Vector3 = LorsaRa.Math.LinearAlgebra.Vector3;

namespace AlvoNor.Products.G3.RADB
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {
        }

        /// <summary>
        /// Returns null when Specification is not this namespace's Specification type or when its
        /// Data is null, so callers must handle a null node. Otherwise the result is a new
        /// GroupNode filled by one of the two layout branches below.
        /// </summary>
        protected override ISceneNode<Vector3> CreateNode()
        {
            var specification = this.Specification as Specification;
            if (specification is null) return null;

            var data = specification.Data;
            if (data is null) return null;

            var node = new GroupNode();

            // These two constants are shared by both branches. The positioning treats diameter as
            // each connector's length along its axis: cylinder centres sit diameter/2 past a face
            // and ports sit a full diameter past it. The value height is both the depth of the
            // channel meshes and the downward offset of the manipulation cuboid.
            const double diameter = 45.0 / 1000;
            const double height = 100.0 / 1000;

            // Any Construction value other than Horizontal takes the vertical branch.
            if (specification.Construction == Construction.Horizontal)
            {
                var shape = data.ShapeDescription;
                var horizontalShape = shape.HorizontalShape;
                var horizontalShapeManipulation = shape.ManipulationHorizontalShape;

                // Although z1 and z2 are named like z values, they are used as Y coordinates.
                // Their difference is always E. For example, C=0.4, D=0.1 and E=0.2 give z2 = -0.1
                // - 0.2 + 0.1 = -0.2 and z1 = 0.0.
                double halfLength = horizontalShape.A / 2;
                double z1 = -height - horizontalShape.C / 2 + horizontalShape.D + horizontalShape.E;
                double z2 = -height - horizontalShape.C / 2 + horizontalShape.D;

                double radbW = horizontalShape.B;
                double radbH = horizontalShape.C;
                double radbL = horizontalShape.A;

                // Size3 takes (B, C, A), so B is the X width, C the Y height and A the Z length.
                // The offsets below treat the origin as this cuboid's centre.
                var radbCuboid = new Cuboid(new Size3(horizontalShape.B, horizontalShape.C, horizontalShape.A));

                var cuboidNode1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(radbCuboid);
                // Tags the main box with the bounding-box group, which AddDimensionsData's
                // bounding-box step works from.
                Helper.SetBoundingBoxDimesionsGroup(cuboidNode1, Helper.BoundingBoxGroup);

                var cuboidNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(
                    new Cuboid(new Size3(horizontalShapeManipulation.C, horizontalShapeManipulation.A,
                        horizontalShapeManipulation.B)));
                // The X offset -(Cm + B)/2 puts this cuboid's +X face at -B/2, flush against the
                // main box's -X face. For example, Cm=0.3 and B=0.5 give a centre of -0.4, so its
                // faces sit at -0.55 and -0.25.
                cuboidNode2.Transform(MatrixD3.Translation(new Vector3(
                    -(horizontalShapeManipulation.C + horizontalShape.B) / 2, -height / 2, 0.0)));
                cuboidNode2.Layer = Helper.CreateManipulationSpaceLayer();
                cuboidNode2.Material = Helper.CreateManipulationSpaceMaterial();

                // Every cylinder node in this branch wraps this one Cylinder instance and differs
                // only by its own translation. The quarter turn about X matches the Z-pointing
                // port directions set below.
                var c = new Cylinder(new Size2(horizontalShape.T, horizontalShape.T), diameter, true);
                c.Transform(MatrixD3.Rotation(Vector3.E1, System.Math.PI / 2));

                var cylinderNode1 = new GeometryNode<Cylinder>(c);
                // The inlet pair sits at height z1 and the exhaust pair at z2, with one cylinder
                // just beyond each Z end face (±halfLength).
                cylinderNode1.Transform(MatrixD3.Translation(new Vector3(0, z1, -halfLength - diameter / 2)));

                var cylinderNode2 = new GeometryNode<Cylinder>(c);
                cylinderNode2.Transform(MatrixD3.Translation(new Vector3(0, z1, +halfLength + diameter / 2)));

                var cylinderNode3 = new GeometryNode<Cylinder>(c);
                cylinderNode3.Transform(MatrixD3.Translation(new Vector3(0, z2, +halfLength + diameter / 2)));

                var cylinderNode4 = new GeometryNode<Cylinder>(c);
                cylinderNode4.Transform(MatrixD3.Translation(new Vector3(0, z2, -halfLength - diameter / 2)));

                node.Children.Add(cuboidNode1);
                node.Children.Add(cuboidNode2);
                node.Children.Add(cylinderNode1);
                node.Children.Add(cylinderNode2);
                node.Children.Add(cylinderNode3);
                node.Children.Add(cylinderNode4);

                // The roof port sits at the centre of the main box's top face, at +HalfSize.Height
                // on Y, and points along +Y.
                data.RoofMountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(new Vector3(0.0, radbCuboid.HalfSize.Height, 0.0), Vector3.E2);

                // Each air port sits at the outer end of its cylinder (halfLength + diameter). The
                // inlet runs from the -Z end to the +Z end with direction +Z, and the exhaust runs
                // the other way with direction -Z.
                data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(
                        new Vector3(0.0, z1, -halfLength - diameter), Vector3.E3);

                data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(
                        new Vector3(0.0, z1, halfLength + diameter), Vector3.E3);

                data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(new Vector3(0.0, z2, halfLength + diameter),
                        new Vector3(0, 0, -1.0));

                data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(new Vector3(0.0, z2, -halfLength - diameter),
                        new Vector3(0, 0, -1.0));

                // The channel profile is one sixth of the box width wide, runs the full box length
                // and has a wall thickness of 0.05.
                double chW = radbW / 6;
                double chL = radbL;
                double chT = 5.0 / 100;

                var vertices = new NotifyChangeList<Vector3>();
                var polygons = new NotifyChangeList<IndexPolygon>();

                // These eight points trace, in order, a closed bracket outline in the y = 0 plane.
                // The outline has flanges chW wide at z = 0 and z = -chL, joined by a web chT
                // thick along x = 0..chT.
                var v1 = new Vector3(0.0, 0.0, 0.0);
                var v2 = new Vector3(chW, 0.0, 0.0);
                var v3 = new Vector3(chW, 0.0, -chT);
                var v4 = new Vector3(chT, 0.0, -chT);
                var v5 = new Vector3(chT, 0.0, -chL + chT);
                var v6 = new Vector3(chW, 0.0, -chL + chT);
                var v7 = new Vector3(chW, 0.0, -chL);
                var v8 = new Vector3(0.0, 0.0, -chL);

                // These points repeat the same outline at y = -height, so the mesh is that outline
                // extruded downward.
                var v1y = new Vector3(0.0, -height, 0.0);
                var v2y = new Vector3(chW, -height, 0.0);
                var v3y = new Vector3(chW, -height, -chT);
                var v4y = new Vector3(chT, -height, -chT);
                var v5y = new Vector3(chT, -height, -chL + chT);
                var v6y = new Vector3(chW, -height, -chL + chT);
                var v7y = new Vector3(chW, -height, -chL);
                var v8y = new Vector3(0.0, -height, -chL);

                // The order of the adds fixes the indices. Top point k has index k and its bottom
                // copy has index k + 8, and the polygons below depend on that.
                vertices.Add(v1);
                vertices.Add(v2);
                vertices.Add(v3);
                vertices.Add(v4);
                vertices.Add(v5);
                vertices.Add(v6);
                vertices.Add(v7);
                vertices.Add(v8);

                vertices.Add(v1y);
                vertices.Add(v2y);
                vertices.Add(v3y);
                vertices.Add(v4y);
                vertices.Add(v5y);
                vertices.Add(v6y);
                vertices.Add(v7y);
                vertices.Add(v8y);

                var pyT = new IndexPolygon(new[] {0, 1, 2, 3, 4, 5, 6, 7});
                var py = new IndexPolygon(new[] {8, 9, 10, 11, 12, 13, 14, 15});

                // Each quad joins top edge k→k+1 to its bottom copy. pl8 closes the loop from
                // point 7 back to point 0.
                var pl1 = new IndexPolygon(new[] {0, 1, 9, 8});
                var pl2 = new IndexPolygon(new[] {1, 2, 10, 9});
                var pl3 = new IndexPolygon(new[] {2, 3, 11, 10});
                var pl4 = new IndexPolygon(new[] {3, 4, 12, 11});
                var pl5 = new IndexPolygon(new[] {4, 5, 13, 12});
                var pl6 = new IndexPolygon(new[] {5, 6, 14, 13});
                var pl7 = new IndexPolygon(new[] {6, 7, 15, 14});
                var pl8 = new IndexPolygon(new[] {7, 0, 8, 15});

                polygons.Add(pyT);
                polygons.Add(py);

                polygons.Add(pl1);
                polygons.Add(pl2);
                polygons.Add(pl3);
                polygons.Add(pl4);
                polygons.Add(pl5);
                polygons.Add(pl6);
                polygons.Add(pl7);
                polygons.Add(pl8);

                // Both channel nodes below share this one mesh and place it differently.
                var ch = new PolygonMesh(vertices, polygons);

                var chNode1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(ch);
                // Moves the profile origin to the (-W/2, -H/2, +L/2) corner. The channel then
                // spans the full box length along the -X bottom edge, hangs height below the box
                // and has its flanges pointing inward.
                chNode1.Transform(MatrixD3.Translation(new Vector3(-radbW / 2, -radbH / 2, +radbL / 2)));

                var chNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(ch);

                // A half turn about Y maps (x, y, z) to (-x, y, -z) about the origin. Translating
                // afterwards puts the mirrored channel along the +X bottom edge. Applying the
                // translation first would swing the channel around the origin to a different
                // place.
                chNode2.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI));
                chNode2.Transform(MatrixD3.Translation(new Vector3(+radbW / 2, -radbH / 2, -radbL / 2)));

                node.Children.Add(chNode1);
                node.Children.Add(chNode2);
            }
            else
            {
                var shape = data.ShapeDescription;
                var verticalShape = shape.VerticalShape;
                var verticalShapeManipulation = shape.ManipulationVerticalShape;

                // z1v is the Y of the top face. z1h is a Z position measured D in from the -Z end.
                double z1v = verticalShape.C / 2;
                double z1h = -verticalShape.A / 2 + verticalShape.D;


                // Names again mix axes: x1, x3, x5 and x7 are X values, while x2, x2L and x6 are Z
                // values. For example, A=1.0, B=0.6, D=0.1, E=0.2, F=0.2, G=0.1, H=0.1 and I=0.2
                // give x1=x5=0.0, x3=x7=0.2, z1h=-0.4, x6=-0.2, x2=0.4 and x2L=0.2.
                double x1 = verticalShape.B / 2 - verticalShape.H - verticalShape.I;
                double x2 = verticalShape.A / 2 - verticalShape.G;
                double x2L = verticalShape.A / 2 - verticalShape.G - verticalShape.F;

                double x3 = verticalShape.B / 2 - verticalShape.H;

                double x5 = verticalShape.B / 2 - verticalShape.H - verticalShape.I;
                double x6 = -verticalShape.A / 2 + verticalShape.D + verticalShape.E;

                double x7 = verticalShape.B / 2 - verticalShape.H;

                // This uses the same (B, C, A) to (X, Y, Z) mapping as the horizontal main box.
                var shapeNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(new Size3(
                    verticalShape.B,
                    verticalShape.C,
                    verticalShape.A)));
                Helper.SetBoundingBoxDimesionsGroup(shapeNode, Helper.BoundingBoxGroup);

                var shapeNodeM = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(new Size3(
                    verticalShapeManipulation.C,
                    verticalShapeManipulation.A,
                    verticalShapeManipulation.B)));
                // This uses the same flush placement against the -X face as the horizontal
                // manipulation cuboid.
                shapeNodeM.Transform(
                    MatrixD3.Translation(new Vector3(-(verticalShapeManipulation.C + verticalShape.B) / 2,
                        -height / 2, +0)));

                shapeNodeM.Layer = Helper.CreateManipulationSpaceLayer();
                shapeNodeM.Material = Helper.CreateManipulationSpaceMaterial();

                // Unlike the horizontal branch, this cylinder is not rotated, and the ports below
                // point along Y.
                var c = new Cylinder(new Size2(verticalShape.T, verticalShape.T), diameter, true);

                var cylinderNode1 = new GeometryNode<Cylinder>(c);
                // All four connectors are centred diameter/2 above the top face, so they stand on
                // it at their four (X, Z) spots.
                cylinderNode1.Transform(MatrixD3.Translation(new Vector3(x1, z1v + diameter / 2, z1h)));

                var cylinderNode2 = new GeometryNode<Cylinder>(c);
                cylinderNode2.Transform(MatrixD3.Translation(new Vector3(x3, z1v + diameter / 2, x2)));

                var cylinderNode3 = new GeometryNode<Cylinder>(c);
                cylinderNode3.Transform(MatrixD3.Translation(new Vector3(x5, z1v + diameter / 2, x2L)));

                var cylinderNode4 = new GeometryNode<Cylinder>(c);
                cylinderNode4.Transform(MatrixD3.Translation(new Vector3(x7, z1v + diameter / 2, x6)));

                node.Children.Add(shapeNode);
                node.Children.Add(shapeNodeM);
                node.Children.Add(cylinderNode1);
                node.Children.Add(cylinderNode2);
                node.Children.Add(cylinderNode3);
                node.Children.Add(cylinderNode4);

                // Ports sit at the top of their cylinders (z1v + diameter). Inputs point along -Y
                // and outputs along +Y. Unlike the horizontal branch, no roof mount port position
                // is written here.
                data.AirInletInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(
                        new Vector3(x1, z1v + diameter, z1h), new Vector3(0, -1, 0));

                data.AirInletOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(
                        new Vector3(x3, z1v + diameter, x2), Vector3.E2);

                data.AirExhaustInputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(
                        new Vector3(x5, z1v + diameter, x2L), new Vector3(0, -1, 0));

                data.AirExhaustOutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] =
                    new PortOrientation<Vector3>(new Vector3(x7, z1v + diameter, x6), Vector3.E2);

                // This builds the same channel profile as the horizontal branch, taking width from
                // B and length from A. The two copies are independent, so a change to one does not
                // reach the other.
                double chW = verticalShape.B / 6;
                double chL = verticalShape.A;
                double chT = 5.0 / 100;

                var vertices = new NotifyChangeList<Vector3>();
                var polygons = new NotifyChangeList<IndexPolygon>();

                var v1 = new Vector3(0.0, 0.0, 0.0);
                var v2 = new Vector3(chW, 0.0, 0.0);
                var v3 = new Vector3(chW, 0.0, -chT);
                var v4 = new Vector3(chT, 0.0, -chT);
                var v5 = new Vector3(chT, 0.0, -chL + chT);
                var v6 = new Vector3(chW, 0.0, -chL + chT);
                var v7 = new Vector3(chW, 0.0, -chL);
                var v8 = new Vector3(0.0, 0.0, -chL);

                var v1y = new Vector3(0.0, -height, 0.0);
                var v2y = new Vector3(chW, -height, 0.0);
                var v3y = new Vector3(chW, -height, -chT);
                var v4y = new Vector3(chT, -height, -chT);
                var v5y = new Vector3(chT, -height, -chL + chT);
                var v6y = new Vector3(chW, -height, -chL + chT);
                var v7y = new Vector3(chW, -height, -chL);
                var v8y = new Vector3(0.0, -height, -chL);

                vertices.Add(v1);
                vertices.Add(v2);
                vertices.Add(v3);
                vertices.Add(v4);
                vertices.Add(v5);
                vertices.Add(v6);
                vertices.Add(v7);
                vertices.Add(v8);

                vertices.Add(v1y);
                vertices.Add(v2y);
                vertices.Add(v3y);
                vertices.Add(v4y);
                vertices.Add(v5y);
                vertices.Add(v6y);
                vertices.Add(v7y);
                vertices.Add(v8y);

                var pyT = new IndexPolygon(new[] {0, 1, 2, 3, 4, 5, 6, 7});
                var py = new IndexPolygon(new[] {8, 9, 10, 11, 12, 13, 14, 15});

                var pl1 = new IndexPolygon(new[] {0, 1, 9, 8});
                var pl2 = new IndexPolygon(new[] {1, 2, 10, 9});
                var pl3 = new IndexPolygon(new[] {2, 3, 11, 10});
                var pl4 = new IndexPolygon(new[] {3, 4, 12, 11});
                var pl5 = new IndexPolygon(new[] {4, 5, 13, 12});
                var pl6 = new IndexPolygon(new[] {5, 6, 14, 13});
                var pl7 = new IndexPolygon(new[] {6, 7, 15, 14});
                var pl8 = new IndexPolygon(new[] {7, 0, 8, 15});

                polygons.Add(pyT);
                polygons.Add(py);

                polygons.Add(pl1);
                polygons.Add(pl2);
                polygons.Add(pl3);
                polygons.Add(pl4);
                polygons.Add(pl5);
                polygons.Add(pl6);
                polygons.Add(pl7);
                polygons.Add(pl8);

                var ch = new PolygonMesh(vertices, polygons);

                var chNode1 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(ch);
                // The same corner placement and half-turn mirroring as the horizontal branch put
                // the two channels along the -X and +X bottom edges.
                chNode1.Transform(MatrixD3.Translation(
                    new Vector3(-verticalShape.B / 2, -verticalShape.C / 2, +verticalShape.A / 2)));

                var chNode2 = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(ch);

                chNode2.Transform(MatrixD3.Rotation(Vector3.E2, System.Math.PI));
                chNode2.Transform(MatrixD3.Translation(new Vector3(+verticalShape.B / 2, -verticalShape.C / 2,
                    -verticalShape.A / 2)));


                node.Children.Add(chNode1);
                node.Children.Add(chNode2);
            }

            return node;
        }

        /// <summary>
        /// Calls the base first, then appends port and bounding-box dimension entries to a new list
        /// and attaches that list to the scene node.
        /// </summary>
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            var specification = this.Specification.Data as Data;
            // Main box corners are taken from the scene node and serve as the reference for every
            // port dimension below.
            var mainBoxCorners = Helper.MainBoxCorners(sceneNode);
            var dimensionsData = new System.Collections.Generic.List<LorsaRa.Modelling.Dimensions.IDimensionData<Vector3>>();

            // Only the four air ports are listed; the roof mount port gets no dimension entry. The
            // flag is true for the two input ports and false for the two outputs.
            var ports = new System.Collections.Generic.List<PortDimensionData>
            {
                Helper.CreatePortDimensionData(specification.AirInletInputPortData, true, mainBoxCorners),
                Helper.CreatePortDimensionData(specification.AirInletOutputPortData, false, mainBoxCorners),
                Helper.CreatePortDimensionData(specification.AirExhaustInputPortData, true, mainBoxCorners),
                Helper.CreatePortDimensionData(specification.AirExhaustOutputPortData, false, mainBoxCorners)
            };
            Helper.AddPortsDimensionsData(dimensionsData, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate,
                Helper.ValueDelegate);
            // Adds bounding-box dimensions to the same list, after the port entries.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData);

            // The list is attached in a single call, once all entries have been added.
            sceneNode.SetDimensionData(dimensionsData);
        }
    }
}
