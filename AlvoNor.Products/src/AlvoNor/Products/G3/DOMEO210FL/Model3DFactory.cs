/*
 * Builds the Domeo 210 FL 3D model and its dimension annotations. CreateNode refreshes the port
 * regions and assembles a group containing the body box, a manipulation-space box beside it, four
 * port columns and a side outline. Along the way it stores each port's position and facing
 * direction in the port's additional properties, and it ends by setting the branch line points.
 * AddDimensionsData runs the base step, then builds dimension data for the four ports and the
 * bounding box and hands the list to the scene node.
 */
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using System.Collections.Generic;

namespace AlvoNor.Products.G3.DOMEO210FL
{
    /// <summary>
    /// Model3DFactory of the <c>DOMEO 210 FL</c>. Use the <see cref="CreateNode"/> method
    /// to generate the 3D model of the DOMEO 210 FL.
    /// </summary>
    public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        #region constructor
        /// <summary>
        /// Constructs a <see cref="Model3DFactory"/> object.
        /// </summary>
        public Model3DFactory(Specification specification) : base(specification, true)
        {

        }
        #endregion

        #region overrides
        public override void AddDimensionsData(ISceneNode<Vector3> sceneNode)
        {
           
            // The base call runs first; the list built below is then passed to the node in a
            // single SetDimensionData call.
            base.AddDimensionsData(sceneNode);

            // If the specification's data is not this Data type, the `as` cast yields null and the
            // port accesses below throw NullReferenceException.
            Data data = Specification.Data as Data;
            Vector3[] mainBoxCorners = Helper.MainBoxCorners(sceneNode);
            
            var dimensions = new List<IDimensionData<Vector3>>();
            // Input ports are passed `true` and output ports `false`, and each is measured against
            // the same main box corners.
            var portData = new List<PortDimensionData>(4)
            {
                    Helper.CreatePortDimensionData(data.AirInletInputPortData, true, mainBoxCorners ),
                    Helper.CreatePortDimensionData(data.AirInletOutputPortData, false, mainBoxCorners ),
                    Helper.CreatePortDimensionData(data.AirExhaustInputPortData, true, mainBoxCorners ),
                    Helper.CreatePortDimensionData(data.AirExhaustOutputPortData, false, mainBoxCorners ),
            };
            Helper.AddPortsDimensionsData(dimensions, portData, Helper.ValueDelegate, Helper.EllipseValueDelegate, Helper.ValueDelegate, null);
          
            Helper.GenerateAllBoundingBoxDimensionData(sceneNode, dimensions, true, true,true);

            sceneNode.SetDimensionData(dimensions);
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Data data = Specification.Data as Data;
            // Port regions are refreshed first, so every port has its 0.125 ellipse before the
            // model uses the ports.
            data.UpdatePortRegions();
        
            // The columns are 0.098 + 0.024 = 0.122 m tall.
            double actHeight = 0.098+0.024;
            #region geometry
            GroupNode<Vector3> rez;
            // Body size is depth 0.8 − 0.2 = 0.6, width 0.321 and height 0.808 m, which matches
            // Data's Width and Depth; Data's Height adds a further 0.03.
            double depth = 0.8 - 0.1 * 2;
            double width = 0.321;
            double height = 0.788 + 0.02;
            // posY = 0.750 − 0.808 = −0.058 m, the vertical position of the columns.
            double posY = 0.750 - height;

            var c = new Cuboid(width, height, depth);
            var chamber = new GeometryNode<Cuboid>(c);
            Helper.SetBoundingBoxDimesionsGroup(chamber, Helper.BoundingBoxGroup);

            // Reuses the body cuboid, shifted one full width (0.321 m) along −X, as the
            // manipulation-space box.
            var airBorderBox1 = new GeometryNode<Cuboid>(c);
            airBorderBox1.Transform(MatrixD3.Translation(new Vector3(-width, 0, 0)));

            airBorderBox1.Material = Helper.CreateManipulationSpaceMaterial();
            airBorderBox1.Layer = Helper.CreateManipulationSpaceLayer();
        
            double u = 0.13;
            var cuyl = new Cylinder(new Size2(u), actHeight, true);
            var colum = new GeometryNode<Cylinder>(cuyl);
            var colum1 = new GeometryNode<Cylinder>(cuyl);
            var colum2 = new GeometryNode<Cylinder>(cuyl);
            var colum3 = new GeometryNode<Cylinder>(cuyl);
            // Offsets are ±0.13 × 0.45 = ±0.0585 m in X and Z, so the four column centres form a
            // 0.117 m square.
            colum2.Transform(MatrixD3.Translation(new Vector3(u * 0.45, posY, -u * 0.45)));
            colum1.Transform(MatrixD3.Translation(new Vector3(u * 0.45, posY, u * 0.45)));
            colum.Transform(MatrixD3.Translation(new Vector3(-u * 0.45, posY, -u * 0.45)));
            colum3.Transform(MatrixD3.Translation(new Vector3(-u * 0.45, posY, u * 0.45)));
            // Moves posY up by half the column height, from −0.058 to 0.003; the ports are placed
            // at this height.
            posY += actHeight * 0.5;

            var inletInputPort = data.AirInletInputPortData;
            var inletOutputPort = data.AirInletOutputPortData;
            var exhaustInputPort = data.AirExhaustInputPortData;
            var exhaustOutputPort = data.AirExhaustOutputPortData;

            // Each port sits on one column: inlet ports are at +X and exhaust ports at −X, inputs
            // at −Z facing −X and outputs at +Z facing +X.
            inletInputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(u * 0.45, posY, -u * 0.45), -Vector3.UnitX);
            inletOutputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(u * 0.45, posY, +u * 0.45), Vector3.UnitX);
            exhaustInputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-u * 0.45, posY, -u * 0.45), -Vector3.UnitX);
            exhaustOutputPort.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(new Vector3(-u * 0.45, posY, u * 0.45), Vector3.UnitX);

            var polyl = new Polygon();
            // −0.1605 is half the 0.321 width, so the outline lies in the body's −X face. The
            // traced Y,Z points are −0.404,0.1605 → 0.2309,0.1605 → 0.2309,0.26 → 0.1909,0.26 →
            // 0.1909,−0.26 → 0.2309,−0.26 → 0.2309,−0.1605 → −0.404,−0.1605.
            double polX = -0.1605;
            polyl.Points.Add(new Vector3(polX, -height / 2, width / 2));
            polyl.Points.Add(new Vector3(polX, height/3.5, width / 2));
            polyl.Points.Add(new Vector3(polX, height / 3.5, depth/2-0.04));
            polyl.Points.Add(new Vector3(polX, height / 3.5-0.04, depth / 2 - 0.04));
            polyl.Points.Add(new Vector3(polX, height / 3.5 - 0.04, -(depth / 2 - 0.04)));
            polyl.Points.Add(new Vector3(polX, height / 3.5, -(depth / 2 - 0.04)));
            
            polyl.Points.Add(new Vector3(polX, height / 3.5, -width / 2));
            polyl.Points.Add(new Vector3(polX, -height / 2, -width / 2));

            rez = new GroupNode<Vector3>();
            rez.Children.Add(chamber);
            rez.Children.Add(airBorderBox1);
           rez.Children.Add(colum2);
           rez.Children.Add(colum);
           rez.Children.Add(colum3);
           rez.Children.Add(colum1);

            rez.Children.Add(polyl.CreateNode());
            #endregion geometry
            // Runs last, once the ports have their orientations and the group holds all the
            // geometry.
            Helper.SetInletOutletBranchLinePoints(inletInputPort, inletOutputPort, exhaustInputPort, exhaustOutputPort, rez, width);
            return rez;
        }
        #endregion       
    }
}
