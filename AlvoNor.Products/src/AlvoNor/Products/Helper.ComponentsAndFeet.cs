/*
 * Static helpers for product assemblies. They build branch-line polylines from port data, walk
 * product content trees, and wire or unwire components in a compound specification's connection
 * list. They also build extruded or meshed foot geometry and generate bounding-box dimension data.
 * The connection helpers edit specification.Data.ProductConnectionsData and then, unless told not
 * to, call specification.Set(specification.Owner) so the owner picks up the change. The geometry
 * and dimension helpers return new objects or append to the caller's list. The event handler
 * writes the shared static _componentGroup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.Connections;
using LorsaRa.Products.Regulators;
using LorsaRa.Physics.Flows.Connections;

using Vector3 = LorsaRa.Math.LinearAlgebra.Vector3;
using MatrixD3 = LorsaRa.Math.LinearAlgebra.MatrixD3;
using LorsaRa.Modelling.Dimensions;
using Convert = System.Convert;
using Assembly = System.Reflection.Assembly;
using LorsaRa.Physics;
namespace AlvoNor.Products
{
    public static partial class Helper
    {
        /// <summary>
        /// Builds a four-point polyline for each branch: the input port, a point maxDist along its
        /// normalized direction, a point maxDist back from the output port against its direction,
        /// and the output port. For example, an input at (0,0,0) with direction (2,0,0) and maxDist
        /// 0.1 gives a second point of (0.1,0,0).
        /// </summary>
        public static void SetInletOutletBranchLinePoints(PortData inletInputPortData, PortData inletOutputPortData, PortData exhaustInputPortData, PortData exhaustOutputPortData, ISceneNode<Vector3> sceneNode, double maxDist)
        {
            var inletInputPort = PortOrientation(inletInputPortData);
            var inletOutputPort = PortOrientation(inletOutputPortData);
            var exhaustInputPort = PortOrientation(exhaustInputPortData);
            var exhaustOutputPort = PortOrientation(exhaustOutputPortData);

            SetInletBranchLinePoints(sceneNode, new Vector3[]
            {
                inletInputPort.Position,
                inletInputPort.Position + inletInputPort.Direction.Normalized * maxDist,
                inletOutputPort.Position - inletOutputPort.Direction.Normalized * maxDist,
                inletOutputPort.Position
            });

            // The outlet uses 90% of the distance, so 0.1 becomes 0.09 and the outlet's bend
            // points sit closer to their ports than the inlet's.
            maxDist *= 0.9;
            SetOutletBranchLinePoints(sceneNode, new Vector3[]
            {
                exhaustInputPort.Position,
                exhaustInputPort.Position + exhaustInputPort.Direction.Normalized * maxDist,
                exhaustOutputPort.Position - exhaustOutputPort.Direction.Normalized * maxDist,
                exhaustOutputPort.Position
            });
        }

        /// <summary>
        /// Pre-order, depth-first: yields the product itself, then recurses into each content
        /// item's product. Because this is an iterator, the null check runs only when enumeration
        /// starts, not at the call.
        /// </summary>
        public static IEnumerable<Product> ThisAndAllContent(Product product)
        {
            ValidationHelper.ValidateNonNullArgument(product, "product");

            yield return product;
            foreach (var c in product.Content)
            {
                foreach (var p in ThisAndAllContent(c.Item))
                    yield return p;
            }
        }

        /// <summary>
        /// The valve becomes the heater's regulator. Only when the heater sits directly in the
        /// owner are two connections created. Otherwise the valve is added to the owner's content
        /// with quantity 1. The ports are filtered to water-flow ports, so the valve needs at least
        /// three and the heater at least two.
        /// </summary>
        public static void ConnectWaterMixingValve(UniversalCompoundSpecification specification, Product waterHeater, Product waterMixingValve, bool callSpecificationSet = true)
        {
            var specWithRegulator = waterHeater.Specification as ISpecificationWithRegulator;
            specWithRegulator.Regulator = waterMixingValve;
            if ((waterHeater.Container) == specification.Owner)
            {
                var waterHeaterPorts = waterHeater.Ports().Where(p => p.IsWaterFlowPort()).ToArray();
                var waterMixingValvePorts = waterMixingValve.Ports().Where(p => p.IsWaterFlowPort()).ToArray();
                
                // The first connection joins valve port 1 with heater port 0. The second joins
                // heater port 1 with valve port 2.
                var data = specification.CreateConnectionData(waterMixingValve, waterMixingValvePorts[1], waterHeater, waterHeaterPorts[0]);
                specification.Data.ProductConnectionsData.Add(data);

                data = specification.CreateConnectionData(waterHeater, waterHeaterPorts[1], waterMixingValve, waterMixingValvePorts[2]);
                specification.Data.ProductConnectionsData.Add(data);
            }
            else
                specification.Owner.Content.Add(new ItemQuantity<Product, double>(waterMixingValve, 1));

            // Passing false lets a caller batch several edits and call Set once.
            if (callSpecificationSet)
                specification.Set(specification.Owner);
        }

        /// <summary>
        /// Returns false for a null product or when it has no connection data. The data is copied
        /// with ToArray before any removal, so the later loop does not enumerate a collection it is
        /// changing.
        /// </summary>
        public static bool RemoveComponent(UniversalCompoundSpecification specification, Product removedProduct, bool callSpecificationSet = true)
        {
            var anyRemoved = false;
            if (removedProduct == null) return false;

            var connectionsData = specification.Data.ProductConnectionData(removedProduct);
            if (connectionsData == null) return false;
            connectionsData = connectionsData.ToArray();
            // With exactly two connections (one with the product as OutputProduct, one as
            // InputProduct), the neighbours on either side are joined by a bypass, unless both
            // sides are the same product. For A–X–B, removing X adds an A–B bypass. Because the
            // bypass is added first, A and B still have another connection when the private
            // overload runs, so their old links are removed rather than kept as singletons.
            if (connectionsData.Count() == 2)
            {
                var connData1 = connectionsData.First(cd => cd.OutputProduct == removedProduct);
                var connData2 = connectionsData.First(cd => cd.InputProduct == removedProduct);
                if (connData1.InputProduct != connData2.OutputProduct)
                {
                    var bypassConnData = specification.CreateBypass(connData1, connData2);
                    specification.Data.ProductConnectionsData.Add(bypassConnData);
                }
            }
            // The |= accumulates the results so that every connection is processed, even after one
            // reports a removal.
            foreach (var cd in connectionsData)
                anyRemoved |= RemoveComponent(specification, cd, removedProduct);

            if (callSpecificationSet) specification.Set(specification.Owner);
            return anyRemoved;
        }

        /// <summary>
        /// A singleton connection is removed outright. Otherwise, if the remaining product has no
        /// other connection, this entry is turned into a singleton for it, so the product keeps an
        /// entry, and this counts as a removal. If the remaining product has other connections, the
        /// entry is deleted.
        /// </summary>
        private static bool RemoveComponent(UniversalCompoundSpecification specification, UniversalCompoundSpecificationData.ConnectionData connectionData, Product removedProduct)
        {
            var anyRemoved = false;
            if (connectionData.IsSingleton)
                anyRemoved = specification.Data.ProductConnectionsData.Remove(connectionData);
            else
            {
                var stayingProduct = connectionData.OtherProduct(removedProduct);
                if (specification.Data.ProductConnectionData(stayingProduct).Except(connectionData).IsNullOrEmpty())
                {
                    connectionData.SetAsSingleton(stayingProduct);
                    anyRemoved = true;
                }
                else
                    anyRemoved = specification.Data.ProductConnectionsData.Remove(connectionData);
            }
            return anyRemoved;
        }

        /// <summary>
        /// An L-shaped six-point outline in the plane y = -size, extruded by size. With size 0.1
        /// and plateWidth 0.01, the points run (0,-0.1,-0.05), (0,-0.1,0), (0.05,-0.1,0),
        /// (0.05,-0.1,-0.01), (0.01,-0.1,-0.01), (0.01,-0.1,-0.05), giving two legs 0.05 long and
        /// 0.01 thick.
        /// </summary>
        public static ExtrudedGeometryVector CreateFeetGeometry(double size, double plateWidth)
        {
            var sizeHalf = size / 2;
            return new ExtrudedGeometryVector(new Polygon(new NotifyChangeList<Vector3>(6, false) {
                new Vector3(0, -size, -sizeHalf),
                new Vector3(0, -size, 0),
                new Vector3(sizeHalf, -size, 0),
                new Vector3(sizeHalf, -size, -plateWidth),
                new Vector3(plateWidth, -size, -plateWidth),
                new Vector3(plateWidth, -size, -sizeHalf)}), size, flipDirection: false);
        }

        /// <summary>
        /// An L-shaped outline at y = -feetHeight, extruded by feetHeight. Both legs span
        /// feetWidth, from -plateWidth to feetWidth - plateWidth along x and along z, and each is
        /// plateWidth thick. Their outer corner is at (-plateWidth, -plateWidth).
        /// </summary>
        public static ExtrudedGeometryVector CreateFeetGeometry2(double feetWidth, double feetHeight, double plateWidth)
        {
            return new ExtrudedGeometryVector(new Polygon(new NotifyChangeList<Vector3>(6, false) {
                new Vector3(0, -feetHeight, 0),
                new Vector3(feetWidth - plateWidth, -feetHeight, 0),
                new Vector3(feetWidth - plateWidth, -feetHeight, -plateWidth),
                new Vector3(-plateWidth, -feetHeight, -plateWidth),
                new Vector3(-plateWidth, -feetHeight, feetWidth - plateWidth),
                new Vector3(0, -feetHeight, feetWidth - plateWidth)}), feetHeight, flipDirection: false);
        }

        /// <summary>
        /// A U-shaped eight-point outline in the plane y = 0, extruded by height. Two legs of
        /// thickness plateWidth (x from -plateWidth to 0, and from -width to -width + plateWidth)
        /// run z from 0 to depth. They are joined by a strip from z = 0 to plateWidth.
        /// </summary>
        public static ExtrudedGeometryVector CreateFeetGeometry3(double width, double height, double depth, double plateWidth)
        {
            return new ExtrudedGeometryVector(new Polygon(new NotifyChangeList<Vector3>(new List<Vector3>(8) {
                new Vector3(0, 0, 0),
                new Vector3(0, 0, depth),
                new Vector3(-plateWidth, 0, depth),
                new Vector3(-plateWidth, 0, plateWidth),
                new Vector3(-width + plateWidth, 0, plateWidth),
                new Vector3(-width + plateWidth, 0, depth),
                new Vector3(-width, 0, depth),
                new Vector3(-width, 0, 0)},
            false)), height, flipDirection: false);
        }

        /// <summary>
        /// Starts from the CreateFeetGeometry2 L-profile with leg span 2w and thickness d/2. Two
        /// cylinders are rotated a quarter turn about E3 and E1, moved to mid-height -feetHeight/2
        /// near w/2, and subtracted from the profile's mesh. The width argument affects only the
        /// cylinder construction and the x offset of the first one.
        /// </summary>
        public static PolygonMesh CreateFeetGeometry4(double width, double feetHeight, double w, double d)
        {
            var base1 = CreateFeetGeometry2(w * 2, feetHeight, d / 2);
            var cylinder1 = new Cylinder(0.1, width * 1.1, true);
            cylinder1.Transform(MatrixD3.Rotation(Vector3.E3, Math.PI / 2));
            cylinder1.Transform(MatrixD3.Translation(-width / 2, -feetHeight / 2, w / 2 + 0.01));

            var cylinder2 = new Cylinder(0.1, width * 1.1, true);
            cylinder2.Transform(MatrixD3.Rotation(Vector3.E1, Math.PI / 2));
            cylinder2.Transform(MatrixD3.Translation(w / 2 + 0.015, -feetHeight / 2, w / 2));

            // All three shapes are meshed with the same shared SurfaceMeshParametes, so their
            // facets match in resolution.
            var base1Polygons = base1.ToPolygons(SurfaceMeshParametes);
            var cylinder1Polygons = cylinder1.ToPolygons(SurfaceMeshParametes);
            var cylinder2Polygons = cylinder2.ToPolygons(SurfaceMeshParametes);

            // The intersections run on the base mesh before the subtractions, with the same 0.001
            // tolerance.
            base1Polygons.IntersectPolygonPolygon(cylinder1Polygons, 0.001, false, null, true);
            base1Polygons.IntersectPolygonPolygon(cylinder2Polygons, 0.001, false, null, true);

            base1Polygons.DoSubtract(cylinder1.CreateIntersectable(), 0.001);
            base1Polygons.DoSubtract(cylinder2.CreateIntersectable(), 0.001);


            // Cleanup comes last: optimization, then removal of invalid parts, using the same
            // 0.001 length tolerance.
            base1Polygons.Optimize(new SurfaceMeshOptimizationParameters(true, true, new LorsaRa.Math.Geometry.Tolerances(0.001, 0.000001, 0)));
            base1Polygons.RemoveInvalidParts(0.001);

            return base1Polygons;
        }

        /// <summary>
        /// Wraps a new product named through the "Cable" resource, with its Type taken from the
        /// invariant form of the given string, in a quantity of 1.
        /// </summary>
        public static ItemQuantity<Product, double> CreateCable(string type)
        {
            var cable = new Product();
            cable.Name = new ResourceValue<string>("Cable");
            cable.Type = type.Invariant();
            return new ItemQuantity<Product, double>(cable, 1);
        }

        /// <summary>
        /// Reacts only to "Items" changes and unsubscribes itself first, so it caches the group at
        /// most once. FirstOrDefault leaves _componentGroup null when no group has
        /// ComponentGroupGuId. If Items is null, the field keeps its value.
        /// </summary>
        public static void OnGroupsDataSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Items")
            {
                var filter = sender as DataSourceFilter<Group, Group>;
                filter.PropertyChanged -= OnGroupsDataSourceFilterPropertyChanged;
                if (filter.Items != null)
                    _componentGroup = filter.Items.FirstOrDefault(g => g.Id == Helper.ComponentGroupGuId);
            }
        }

        /// <summary>
        /// Does nothing without an owner. If ClearPriceListKey says so, the key is set to null.
        /// Otherwise the key comes from the current type value, and a product with no type is left
        /// unchanged.
        /// </summary>
        public static void SetPriceListKeyFromType(this LorsaRa.Products.Specifications.ISpecification specification)
        {
            var product = specification.Owner;
            if (product == null) return;

            if (ClearPriceListKey(product))
                SetPriceListKey(product, null);
            else
            {
                var type = product.Type;
                if (type == null) return;
                SetPriceListKey(product, type.Current);
            }
        }

        /// <summary>
        /// Adds the main box's dimensions, with the chosen axes, to BoundingBoxGroup. Then, for
        /// each direct child on the ManipulationSpaceId layer, it adds all three dimensions to
        /// ManipulationSpaceGroup. Each child box is computed with the child's own transformation,
        /// but its data is placed with the parent's. Deeper descendants are not visited.
        /// </summary>
        public static void GenerateAllBoundingBoxDimensionData(ISceneNode<Vector3> sceneNode, IList<IDimensionData<Vector3>> dimensionData, bool width = true, bool height = true, bool depth = true)
        {
            if (sceneNode == null || dimensionData == null)
                return;

            var mainBoundingBox = MainBoxBoundingBox(sceneNode);
            AddCuboidDimensionData(dimensionData, mainBoundingBox, BoundingBoxGroup, width, height, depth, sceneNode.Transformation);

            foreach (var child in sceneNode.Children)
            {
                var layer = child.Layer;
                if (layer != null && layer.Id == ManipulationSpaceId)
                {
                    var boundingBox = LorsaRa.Modelling.Scene.Nodes.Helper.GetBoundingBox(child as SceneNode<Vector3>, false, false, child.Transformation);
                    if (boundingBox != null)
                        AddCuboidDimensionData(dimensionData, boundingBox, ManipulationSpaceGroup, true, true, true, sceneNode.Transformation);
                }
            }
        }

        /// <summary>
        /// Accepts only 2 or 4 boxes and returns null otherwise. Boxes are grouped by position X1
        /// and, separately, by X3, both rounded to thousandths. For example, X1 values 0.2504 and
        /// 0.2496 both become 250 and form one group. Only groups of exactly two are paired, so the
        /// result can be an empty list rather than null.
        /// </summary>
        public static IList<PointTuple<Vector3>> GetDimensionEdges(BoundingBox[] boundings)
        {
            if (boundings.IsNullOrEmpty())
                return null;

            if (boundings.Length != 2 && boundings.Length != 4)
                return null;

            var result = new List<PointTuple<Vector3>>();
            // Convert.ToInt32 rounds to nearest, with midpoints going to the even value, and
            // throws OverflowException for values beyond the int range after scaling.
            var yGrouped = boundings.GroupBy(b => Convert.ToInt32(b.Position.X1 * 1000));
            var zGrouped = boundings.GroupBy(b => Convert.ToInt32(b.Position.X3 * 1000));

            foreach (var group in yGrouped)
            {
                if (group.Count() == 2)
                {
                    var first = group.First();
                    var second = group.ElementAt(1);

                    Vector3[] firstPoints;
                    Vector3[] secondPoints;

                    // The X1 groups pass true to the overload and the X3 groups pass false. The
                    // returned point arrays are zipped index by index into tuples.
                    GetDimensionEdges(first, second, true, out firstPoints, out secondPoints);

                    for (int i = 0; i < firstPoints.Length; i++)
                        result.Add(new PointTuple<Vector3>(firstPoints[i], secondPoints[i]));
                }
            }

            foreach (var group in zGrouped)
            {
                if (group.Count() == 2)
                {
                    var first = group.First();
                    var second = group.ElementAt(1);

                    Vector3[] firstPoints;
                    Vector3[] secondPoints;

                    GetDimensionEdges(first, second, false, out firstPoints, out secondPoints);

                    for (int i = 0; i < firstPoints.Length; i++)
                        result.Add(new PointTuple<Vector3>(firstPoints[i], secondPoints[i]));
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the 3D-model orientation under the appearance property key of the port's
        /// additional properties, assigned through the indexer.
        /// </summary>
        public static void SetPortDataFor3DModel(this PortData portData, Vector3 portPosition, Vector3 portDirection)
        {
            portData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new PortOrientation<Vector3>(portPosition, portDirection);
        }
    }
}
