/*
 * Builds the 3D model of the mount: a casing mesh and a flange, with the two air ports placed at
 * the casing's ends along z. CreateNode reads H, E and D from the data's shape description and
 * picks a vertical or horizontal casing profile by the owner's type suffix. It turns flange and
 * casing half a turn about the y axis when input and output are swapped. AddDimensionsData uses
 * the same swap flag to choose the single port it dimensions, then adds bounding-box dimensions
 * and attaches everything to the node.
 */
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Mount
{
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        public Model3DFactory(Specification specification) : base(specification, true)
        {

        }

        public override void AddDimensionsData(LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> sceneNode)
        {
            base.AddDimensionsData(sceneNode);

            // This assumes the specification's data is this namespace's Data type, since the as
            // cast gives null otherwise.
            var data = Specification.Data as Data;
            var dimensionsData = new System.Collections.Generic.List<LorsaRa.Modelling.Dimensions.IDimensionData<LorsaRa.Math.LinearAlgebra.Vector3>>();

            // Only one port is dimensioned: the input port when input and output are swapped, and
            // the output port otherwise.
            var portData = new PortDimensionData[]
            {
                data.InputOutputSwapped ? new PortDimensionData(data.Air.InputPortData.Region, data.Air.InputPortData.PortOrientation(), false)  : new PortDimensionData(data.Air.OutputPortData.Region, data.Air.OutputPortData.PortOrientation(), false)
            };

            Helper.AddPortsDimensionsData(dimensionsData, portData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate);
            // The port entries are already in the list when the bounding-box dimensions are
            // generated from the node, and the combined list is attached last.
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensionsData, false, false, true);

            LorsaRa.Modelling.Scene.Nodes.Helper.SetDimensionData(sceneNode, dimensionsData);
        }

        protected override LorsaRa.Modelling.Scene.Nodes.ISceneNode<LorsaRa.Math.LinearAlgebra.Vector3> CreateNode()
        {
            var data = Specification.Data as Data;
            var dim = data.ShapeDescription;
            double H = dim["H"]; // Øpning +/- [mm]
            double E = dim["E"]; // Lengde på flensen [mm]
            double D = dim["D"]; // Bredde på flensen [mm]
            double m = 0.005; // flens tykkelse [m]

            string type = Specification?.Owner?.Type?.Current;
            // An owner type ending in "OUT" or "OUT-BV" selects the vertical casing. The mount's
            // Specification writes the " OUT" suffix when input and output are swapped.
            bool inSpiral = type != null && (type.EndsWith("OUT") || type.EndsWith("OUT-BV"));

            (data.Air.InputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, H / 2), -LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2);
            (data.Air.OutputPortData.AditionalPortProperties)[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<LorsaRa.Math.LinearAlgebra.Vector3>(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, -H / 2), -LorsaRa.Math.LinearAlgebra.Vector3.E3, LorsaRa.Math.LinearAlgebra.Vector3.E2);

            var flange = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(Helper.CreateFlangeNode(E, D, 0.02, m)); // Tar med en utsparing på 20 mm på bakde
            // This shifts the flange toward the -z end of the casing, which spans -H/2 to H/2
            // after centring. For example, -(H + m)/2 is -0.1525 for H = 0.3 and m = 0.005.
            flange.Transform(LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(0, 0, -(H + m) / 2));

            LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh geometry;
            if(inSpiral)
                geometry = GenerateVerticalCasing(E, D, H);
            else geometry = GenerateHorizontalCasing(E, D, H);

            var node = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(geometry);
            node.SetBoundingBoxDimesionsGroup(Helper.BoundingBoxGroup);
            if (data.InputOutputSwapped)
            {
                // A half turn about y maps z to -z and x to -x, moving the flange to the other
                // end. Flange and casing turn together, while the port orientations set above are
                // left as they are.
                var rotMatrix = LorsaRa.Math.LinearAlgebra.MatrixD3.Rotation(LorsaRa.Math.LinearAlgebra.Vector3.E2, System.Math.PI);

                flange.Transform(rotMatrix);
                node.Transform(rotMatrix);
            }
            return new LorsaRa.Modelling.Scene.Nodes.D3.GroupNode(flange, node);
        }

        /// <summary>
        /// Extrudes a four-corner side profile in the y–z plane from x = 0 to x = -width. The top
        /// edge runs the full depth, while the bottom edge rises from z = 0 to depth/10.
        /// </summary>
        private static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh GenerateVerticalCasing(double width, double height, double depth)
        {
            var vertexes = new System.Collections.Generic.List<LorsaRa.Math.LinearAlgebra.Vector3>();
            var polygons = new System.Collections.Generic.List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon>();

            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, 0)); // 0
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height, 0)); // 1
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height, depth)); // 2
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, depth / 10)); // 3
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, 0, 0)); // 4
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height, 0)); // 5
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height, depth)); // 6
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, 0, depth / 10)); // 7

            // Only the two profiles and the top and bottom strips get faces, so both z ends have
            // none. The second profile lists its corners in reverse order to the first.
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 1, 2, 3));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(7, 6, 5, 4));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(1, 2, 6, 5));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 3, 7, 4));

            // Centres the mesh on the origin. The ranges -width..0, 0..height and 0..depth each
            // shift to run from minus half to plus half of their extent.
            var matrix = LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(width / 2, -height / 2, -depth / 2);
            matrix.TransformPoints(vertexes);
            return new LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh(vertexes, polygons);
        }

        /// <summary>
        /// Uses the same extrusion with a six-corner profile. The top stays flat to depth/2, then
        /// steps down to 0.65 and 0.5 of the height at full depth, and the bottom rises to
        /// depth/10. For example, height 0.4 gives 0.26 and 0.2.
        /// </summary>
        private static LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh GenerateHorizontalCasing(double width, double height, double depth)
        {
            var vertexes = new System.Collections.Generic.List<LorsaRa.Math.LinearAlgebra.Vector3>();
            var polygons = new System.Collections.Generic.List<LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon>();

            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, 0)); // 0
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height, 0)); // 1
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height, depth / 2)); // 2
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height * 0.65, depth)); // 3
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, height * 0.5, depth)); // 4
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(0, 0, depth / 10)); // 5

            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, 0, 0)); // 6
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height, 0)); // 7
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height, depth / 2)); // 8
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height * 0.65, depth)); // 9
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, height * 0.5, depth)); // 10
            vertexes.Add(new LorsaRa.Math.LinearAlgebra.Vector3(-width, 0, depth / 10)); // 11

            // Besides the two profiles, faces are added along edges 1-2, 2-3, 3-4 and 5-0. The z =
            // 0 end and the 4-5 edge get no face.
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 1, 2, 3, 4, 5));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(11, 10, 9, 8, 7, 6));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(1, 2, 8, 7));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(2, 3, 9, 8));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(3, 4, 10, 9));
            polygons.Add(new LorsaRa.Math.LinearAlgebra.Geometry.IndexPolygon(0, 5, 11, 6));

            var matrix = LorsaRa.Math.LinearAlgebra.MatrixD3.Translation(width / 2, -height / 2, -depth / 2);
            matrix.TransformPoints(vertexes);
            return new LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh(vertexes, polygons);
        }
    }
}
