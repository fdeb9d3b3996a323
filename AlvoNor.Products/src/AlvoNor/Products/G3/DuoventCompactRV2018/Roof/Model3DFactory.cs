/*
 * Builds the roof's 3D node. The node is a box whose top slopes from height B1 at +x to height B2
 * at -x, both measured above the container's ceiling B. Two logo rectangles sit on the -x side,
 * and for roof type B a narrow cuboid hangs below. The depth keys are picked by whether the
 * container has both heater and cooler and whether it has air mixing or circulation. Event
 * handlers follow the owner's container and re-apply the roof specification whenever the
 * container's specification finishes being set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;


namespace AlvoNor.Products.G3.DuoventCompactRV2018.Roof
{
	public class Model3DFactory : LorsaRa.Products.Model3DFactory
    {
        /// <summary>
        /// The container subscription casts to the DuoventCompactRV2018 specification without a
        /// check, so an existing container must hold one.
        /// </summary>
        public Model3DFactory(Specification specification)
            : base(specification, true)
        {
            var owner = specification.Owner;
            owner.PropertyChanged += this.OnOwnerPropertyChanged;
            if (owner.Container != null)
                (owner.Container.Specification as G3.DuoventCompactRV2018.Specification).SpecificationSetCompleted += this.OnOwnerContainerSpecificationSetCompleted;
        }

        protected override ISceneNode<Vector3> CreateNode()
        {
            Specification specification = Specification as Specification;
            Data data = specification.Data;
            UniversalShapeDescription shape = data.ShapeDescription;

            // Sets the mount port at the origin, oriented along E2.
            data.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>(Vector3.Zero, Vector3.E2);

            return CreateVerticalShapeNode(specification, shape);
        }

        private void OnOwnerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to Container changes that carry old and new values. It moves the handler
            // from the old container to the new one, so only the current container triggers
            // updates.
            if (e.SinglePropertyName() == "Container" && e is LorsaRa.Common.Events.PropertyChangedEventArgs)
            {
                LorsaRa.Common.Events.PropertyChangedEventArgs e2 = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
                LorsaRa.Products.Product oldvalue = e2.OldValue as LorsaRa.Products.Product;
                if (oldvalue != null)
                    (oldvalue.Specification as G3.DuoventCompactRV2018.Specification).SpecificationSetCompleted -= this.OnOwnerContainerSpecificationSetCompleted;

                oldvalue = e2.NewValue as LorsaRa.Products.Product;
                if (oldvalue != null)
                    (oldvalue.Specification as G3.DuoventCompactRV2018.Specification).SpecificationSetCompleted += this.OnOwnerContainerSpecificationSetCompleted;
            }
        }

        /// <summary>
        /// Re-applies the roof specification to its owner after the container's specification
        /// completes, so roof geometry follows container changes.
        /// </summary>
        private void OnOwnerContainerSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
        {
            Specification.Set(Specification.Owner, true);
        }

        private static ISceneNode<Vector3> CreateVerticalShapeNode(Specification specification, UniversalShapeDescription shape)
        {
            var owner = specification.Owner;
            // Without a container there is no ceiling height, so an empty node is returned.
            if (owner == null || owner.Container == null)
                return new SceneNode<Vector3>();

            // Example: B1 = 1.2, B2 = 1.0 and ceiling B = 0.8 give height1 = 0.4 at +x and height2
            // = 0.2 at -x.
            double ceilingHeight = (owner.Container.Specification as G3.DuoventCompactRV2018.Specification).Data.ShapeDescription["B"];

            double height1 = shape["B1"] - ceilingHeight;
            double height2 = shape["B2"] - ceilingHeight;
            double width = shape["A"];
            GroupNode result = new GroupNode();

            //Kappe
            double depth = GetRoofDepth(shape, specification);
            double bottomDepth = GetBottomDepth(shape, specification);

            // Points 0–3 form the bottom rectangle at y = 0, width by depth. Points 4–7 lie above
            // them, with the +x edge at height1 and the -x edge at height2.
            var points = new List<Vector3>(8);
            points.Add(new Vector3(-width / 2, 0, -depth / 2));//points[0]
            points.Add(new Vector3(width / 2, 0, -depth / 2));//points[1]
            points.Add(new Vector3(width / 2, 0, depth / 2));//points[2]
            points.Add(new Vector3(-width / 2, 0, depth / 2));//points[3]

            points.Add(new Vector3(-width / 2, height2, -depth / 2));//points[4]
            points.Add(new Vector3(width / 2, height1, -depth / 2));//points[5]
            points.Add(new Vector3(width / 2, height1, depth / 2));//points[6]
            points.Add(new Vector3(-width / 2, height2, depth / 2));//points[7]

            // Four side faces and the sloped top are built. No face is built for the bottom at y =
            // 0.
            var polygons = new List<IndexPolygon>(5);
            polygons.Add(new IndexPolygon(1, 5, 6, 2));//x
            polygons.Add(new IndexPolygon(3, 7, 4, 0));//-x
            polygons.Add(new IndexPolygon(0, 4, 5, 1));//-z
            polygons.Add(new IndexPolygon(2, 6, 7, 3));//z

            polygons.Add(new IndexPolygon(4, 7, 6, 5));//y

            result.Children.Add(new PolygonMesh(points, polygons).Node3D());

            //front and back logo
            Rectangle rectangle = new Rectangle(depth / 2.5, height2 * 0.75);
            // The rectangle is depth/2.5 wide and 0.75·height2 high, centred at mid-height on x =
            // -width/2. The two copies are offset along z by ±1.2 half-widths. Example: depth 1.0
            // gives width 0.4, centres at ±0.24 and a 0.08 gap.
            GeometryNode<Rectangle> node = rectangle.Node3D();
            node.Transform(MatrixD3.RotationFromE3(Vector3.E1));
            node.Transform(MatrixD3.Translation(-width / 2, height2 * 0.5, rectangle.HalfSize.Width * 1.2));
            result.Children.Add(node);

            node = rectangle.Node3D();
            node.Transform(MatrixD3.RotationFromE3(Vector3.E1));
            node.Transform(MatrixD3.Translation(-width / 2, height2 * 0.5, -rectangle.HalfSize.Width * 1.2));
            result.Children.Add(node);

            //front narrow part
            ISceneNode<Vector3> node2 = null;

            // Only roof type B gets this part, A1 wide, 0.35 high and bottomDepth deep. The 0.175
            // shift is half of 0.35, so a cuboid centred on its origin ends with its top at y =
            // -ceilingHeight.
            if (specification.RoofType == RoofType.B)
            {
                node2 = new Cuboid(shape["A1"], .35 /*height*/, bottomDepth).Node3D();
                node2.Transform(MatrixD3.Translation(0, -(ceilingHeight + 0.175), 0));
                result.Children.Add((GeometryNode<Cuboid>)node2);
            }

            return result;
        }

        /// <summary>
        /// Falls back to L3X without a DuoventCompactRV2018 container. A DX unit means both heater
        /// and cooler are present. Each of the four combinations selects its own key.
        /// </summary>
        internal static double GetRoofDepth(UniversalShapeDescription shape, Specification specification)
        {
            var duoVentCompactRVSpecification = specification.Owner?.Container?.Specification as G3.DuoventCompactRV2018.Specification;
            if (duoVentCompactRVSpecification == null)
                return shape["L3X"];

            bool withDxUnit = duoVentCompactRVSpecification.Data.Heater != null && duoVentCompactRVSpecification.Data.Cooler != null;
            bool withAirMixingOrCirculation = Helper.HasAirMixing(duoVentCompactRVSpecification) || Helper.HasCirculation(duoVentCompactRVSpecification);

            if (withAirMixingOrCirculation && withDxUnit)
                return shape["L4XXXX"];
            else if (withAirMixingOrCirculation)
                return shape["L3XX"];
            else if (withDxUnit)
                return shape["L4XXX"];
            else
                return shape["L3X"];
        }

        /// <summary>
        /// Dereferences Owner and Container without checks. The shape builder calls it only after
        /// confirming both exist. The key choice matches GetRoofDepth with the F1 family.
        /// </summary>
        private static double GetBottomDepth(UniversalShapeDescription shape, Specification specification)
        {
            var duoVentCompactRVSpecification = specification.Owner.Container.Specification as G3.DuoventCompactRV2018.Specification;
            bool withDxUnit = duoVentCompactRVSpecification.Data.Heater != null && duoVentCompactRVSpecification.Data.Cooler != null;
            bool withAirMixingOrCirculation = Helper.HasAirMixing(duoVentCompactRVSpecification) || Helper.HasCirculation(duoVentCompactRVSpecification);

            if (withAirMixingOrCirculation && withDxUnit)
                return shape["F1XXXX"];
            else if (withAirMixingOrCirculation)
                return shape["F1XX"];
            else if (withDxUnit)
                return shape["F1XXX"];
            else
                return shape["F1X"];
        }
	}
}
