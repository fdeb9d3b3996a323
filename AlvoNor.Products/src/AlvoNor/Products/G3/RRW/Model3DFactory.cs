/*
 * Builds the 3D scene for the rotating recuperator from the dimensions in its Shape. CreateNode
 * first stores a position and the E3 direction on each of the four ports. It then groups a B×H×J
 * housing with four flange nodes and four open-box nodes, placed at two heights and on both z
 * faces. AddDimensionsData runs afterwards and turns the port regions and the scene's bounding box
 * into dimension data. Because every value comes from the specification's Data, the Data must be
 * the RRW Data type with its ports filled before these methods run.
 */
using System.Collections.Generic;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;

using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

using LorsaRa.Physics;

using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;

namespace AlvoNor.Products.G3.RRW
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
        }


        protected override ISceneNode<Vector3> CreateNode()
        {
            // When Data is not the RRW type, the `as` cast yields null and the next line throws.
            Data data = Specification.Data as Data;
            Data.Shape shape = data.ShapeDescription;

            double mediaThickness = 5 / 1000.0;
            double octogonWidth = (shape.J + (shape.I - shape.J)) / 2.0;
            // Upper port height measured from the centre: H/2 − G − C/2. With the defaults that is
            // 0.36 − 0.06 − 0.10 = 0.20.
            double splitDistance = shape.H / 2 - shape.G - shape.C / 2;
            // Lower port height: −H/2 + F + C/2. With the defaults that is −0.36 + 0.16 + 0.10 =
            // −0.10.
            double splitDistanceOffset = -shape.H / 2 + shape.F + shape.C / 2;

            // Both inlet ports sit at the upper height, with the input at −z and the output at +z;
            // both exhaust ports sit at the lower height. All four ports share the direction E3.
            data.AirInlet.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0.0, splitDistance, -octogonWidth), Vector3.E3);
            data.AirInlet.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0.0, splitDistance, octogonWidth), Vector3.E3);

            data.AirExhaust.InputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0.0, splitDistanceOffset, -octogonWidth), Vector3.E3);
            data.AirExhaust.OutputPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(0.0, splitDistanceOffset, octogonWidth), Vector3.E3);

            // Main box
            GeometryNode<Cuboid> housing = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Cuboid(new Size3(shape.B, shape.H, shape.J)));

            //Regenerator node
            Size3 size = new Size3(shape.D / 2, shape.C / 2, ((shape.I - shape.J) / 2.0 - mediaThickness) / 2);
            // Half the gap between C2 and C; with the defaults that is (0.24 − 0.20) / 2 = 0.02.
            // It is passed to the flange as the adapter length.
            double adapterLength = (shape.C2 - shape.C) / 2;

            const double wallThickness = 0.02;
            // A single openBox mesh and a single flange geometry are wrapped by four nodes each;
            // only the translations differ between the nodes.
            PolygonMesh openBox = Helper.CreateOpenBoxNode(size, wallThickness);
            IGeometry flange = Helper.CreateFlangeNode(shape.D, shape.C, adapterLength, mediaThickness);

            // Media Inlet
            GeometryNode<IGeometry> inletMediaTop = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            // The flange is centred half a media thickness inside the ±octogonWidth face. With the
            // defaults its z is 0.221 − 0.0025 = 0.2185.
            inletMediaTop.Transform(MatrixD3.Translation(new Vector3(0.0, splitDistance, octogonWidth - mediaThickness / 2.0)));

            GeometryNode<PolygonMesh> inletTop = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(openBox);
            // The box sits further inward by its depth plus one media thickness. With the defaults
            // its z is 0.221 − 0.03425 − 0.005 = 0.18175.
            inletTop.Transform(MatrixD3.Translation(new Vector3(0, splitDistance, octogonWidth - size.Depth - mediaThickness)));

            GeometryNode<IGeometry> inletMediaBottom = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            // Bottom placements mirror the top ones in z, and each sits at whichever height its
            // pair uses.
            inletMediaBottom.Transform(MatrixD3.Translation(new Vector3(0.0, splitDistanceOffset, -octogonWidth + mediaThickness / 2.0)));

            GeometryNode<PolygonMesh> inletBottom = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(openBox);
            inletBottom.Transform(MatrixD3.Translation(new Vector3(0, splitDistanceOffset, -octogonWidth + size.Depth + mediaThickness)));

            GeometryNode<IGeometry> exhaustMediaTop = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            exhaustMediaTop.Transform(MatrixD3.Translation(new Vector3(0.0, splitDistanceOffset, octogonWidth - mediaThickness / 2.0)));

            GeometryNode<PolygonMesh> exhaustTop = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(openBox);
            exhaustTop.Transform(MatrixD3.Translation(new Vector3(0, splitDistanceOffset, octogonWidth - size.Depth - mediaThickness)));

            GeometryNode<IGeometry> exhaustMediabottom = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(flange);
            exhaustMediabottom.Transform(MatrixD3.Translation(new Vector3(0.0, splitDistance, -octogonWidth + mediaThickness / 2.0)));

            GeometryNode<PolygonMesh> exhaustBottom = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(openBox);
            exhaustBottom.Transform(MatrixD3.Translation(new Vector3(0, splitDistance, -octogonWidth + size.Depth + mediaThickness)));


            // The group contains the housing plus eight parts: on each z face there is one flange
            // and one box at each of the two heights.
            return new GroupNode(housing, inletMediaTop, inletTop, inletMediaBottom, inletBottom, exhaustMediaTop, exhaustTop, exhaustMediabottom, exhaustBottom);
        }

        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);
            Data data = Specification.Data as Data;

            List<IDimensionData<Vector3>> dimensions = new List<IDimensionData<Vector3>>();
            // The regions come from the port data, which Data.UpdatePortRegions fills. Input ports
            // are flagged true and output ports false. A null port or port data throws here,
            // whereas UpdatePortRegions returns early in that case.
            PortDimensionData[] ports = new PortDimensionData[]
            {
                new PortDimensionData(data.AirInlet.InputPortData.Region, Helper.PortOrientation(data.AirInlet.InputPortData), true),
                new PortDimensionData(data.AirInlet.OutputPortData.Region, Helper.PortOrientation(data.AirInlet.OutputPortData), false),
                new PortDimensionData(data.AirExhaust.InputPortData.Region, Helper.PortOrientation(data.AirExhaust.InputPortData), true),
                new PortDimensionData(data.AirExhaust.OutputPortData.Region, Helper.PortOrientation(data.AirExhaust.OutputPortData), false)
            };

            Helper.AddPortsDimensionsData(dimensions, ports, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);
            // This cast throws InvalidCastException if the scene node does not implement
            // IHaveBoundingRegion<Vector3>.
            Helper.AddCuboidDimensionData(dimensions, ((IHaveBoundingRegion<Vector3>)sceneNode).BoundingBox, Helper.BoundingBoxGroup, true, true, true, null);

            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData<Vector3>(sceneNode, dimensions);
        }
    }

}
