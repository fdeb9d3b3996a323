/*
 * Shows a unit in a 3D viewer with its port arrows, branch lines, dimensions and port labels.
 * FillScene builds a new root node each time from a clone of the product's appearance node. It
 * adds an arrow mesh for each port that passes AddArrowForPort and polylines traced along the
 * inlet, outlet and recuperator circulation branches, then gives that root to the viewer. The
 * nested SceneViewerControl splits the product's dimension data into batches and adds port labels
 * for the unit held in its UnitData, which OnUnitChanged sets. A weak property-change listener on
 * the current unit rebuilds the scene whenever RegeneratingBranches is raised for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D3;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.HVAC.Units.Universal;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using CameraView = AlvoNor.Products.CameraView;
using ContentViewMode = LorsaRa.Modelling.Scene.ContentViewMode;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// Builds the scene on demand from the current Unit and Appearance supplied by the base class;
    /// the scene is rebuilt by FillScene and by RegeneratingBranches notifications, not kept in
    /// sync incrementally.
    /// </summary>
    public class ProductModelControl : ProductSceneNodeAppearanceControl<Vector3>, IWeakEventListener
    {
        /// <summary>
        /// Fixed once in the constructor because the setter is private.
        /// </summary>
        public bool DisableDimensionsWhenArrowsAreVisible { get; private set; }

        /// <summary>
        /// The default viewer hides its dimension layer in perspective view, and the flag is set to
        /// true.
        /// </summary>
        public ProductModelControl() : this(new SceneViewerControl(hideDimensionLayerInPerspectiveView: true), true)
        {
        }

        public ProductModelControl(SceneViewer3D sceneViewer, Boolean disableDimensionsWhenArrowsAreVisible) : base(sceneViewer)
        {
            // The argument is checked here, after the base constructor has already received it.
            ValidationHelper.ValidateNonNullArgument(sceneViewer, nameof(sceneViewer));

            DisableDimensionsWhenArrowsAreVisible = disableDimensionsWhenArrowsAreVisible;

            // A fixed identifier gives every arrow node built by FillScene the same layer, across
            // all rebuilds of the scene.
            ArrowsLayer = new SceneNodeLayer(new("{E64BAC42-9A7C-4C32-8CB3-B91EB72E4452}"));

            // The same 2D air-inlet material is passed for both of the selector's material
            // parameters.
            SurfaceMaterial<Vector2> material = Products.Helper.CreateAirInletMaterial2D();
            Selector selector = new(material, material);
            selector.EnableBoxSelection = false;
            // Box selection is off and picking uses a hit tolerance of 0.001, so only direct picks
            // on geometry select nodes.
            selector.HitTestTolerance = 0.001;

            // The selector is attached to the typed viewer first and enabled only after that.
            selector.Subscribe(TypedSceneViewer);
            selector.IsEnabled = true;
        }

        /// <summary>
        /// Uses an "as" cast, so this is null when the base viewer is not a SceneViewer3D.
        /// </summary>
        public SceneViewer3D TypedSceneViewer => SceneViewer as SceneViewer3D;
        /// <summary>
        /// Receives every port arrow added by AddPortArrows during FillScene.
        /// </summary>
        public ISceneNodeLayer ArrowsLayer { get; }

        /// <summary>
        /// Viewer that turns scene dimension data and the port labels of UnitData into dimension
        /// batches. It opens with manipulators enabled and zooms to the content borders.
        /// </summary>
        public class SceneViewerControl : SceneViewer3D
        {
            public SceneViewerControl(bool hideDimensionLayerInPerspectiveView)
                : base(initManipulators: true)
            {
                HideDimensionLayerInPerspectiveView = hideDimensionLayerInPerspectiveView;
                ContentViewMode = ContentViewMode.ZoomBorders;
            }

            /// <summary>
            /// Starts true, so port label batches test visibility until this is switched off.
            /// </summary>
            private Boolean _testPortDimensionsVisibility = true;

            public Boolean TestPortDimensionsVisibility
            {
                get { return _testPortDimensionsVisibility; }
                // For a bool, !old == value is true exactly when the value changes: with old true
                // and value false, !true == false gives true.
                set { SetValue(nameof(TestPortDimensionsVisibility), !_testPortDimensionsVisibility == value, value, ref _testPortDimensionsVisibility, true); }
            }

            /// <summary>
            /// Assigned by the outer control's OnUnitChanged; when it is null,
            /// GetPortDimensionsData adds no port labels.
            /// </summary>
            public UnitData UnitData { get; set; }

            /// <summary>
            /// Adds one label entry to dimensionData for each port that has both a non-empty
            /// description and a 3D orientation; the entry's text is the description and its Tag is
            /// the port. With addOffset the label sits pushed outward from the port. Without it,
            /// the label sits on the port, and its directions depend on how the port faces the
            /// camera.
            /// </summary>
            public static void CreatePortDescriptionsData(IList<IConnectionPort> ports, List<Dimension1Data<Vector3>> dimensionData, ProjectionCameraNode camera, bool addOffset = false, bool cutPortName = false)
            {
                // A null camera adds nothing, even in offset mode, where the camera is not used.
                if(camera == null)
                {
                   return;
                }

                for(Int32 i = 0; i < ports.Count; i++)
                {
                    IConnectionPort port = ports[i];

                    String description = Core.Helper.GetPortDescription(port, null, cutPortName);

                    if(!String.IsNullOrEmpty(description))
                    {
                        PortOrientation<Vector3> orientation = LorsaRa.Products.Helper.Appearance3DModelPortData(port);

                        if(orientation != null)
                        {
                            Dimension1Data<Vector3> data = new();

                            data.Value = description;

                            data.Tag = port;

                            Vector3 position = orientation.Position;
                            // For input ports this direction is reversed, so it always points away
                            // from the port's owner.
                            Vector3 direction = GetDirectionOutFromThePort(port);

                            if(addOffset)
                            {
                                // Example: an arrow size of 0.1 moves the label 0.22 along the
                                // outward direction.
                                Double distance = GetArrowSize(port) * 2.2;

                                position = position + direction * distance;

                                data.Positions.Add(new Dimension1Position<Vector3>(position, new [] { direction }));

                                dimensionData.Add(data);
                            }
                            else
                            {
                                // Puts the outward direction into camera space so it can be
                                // compared with the screen axes.
                                Vector3 viewDirection = camera.View.TransformVector(direction);

                                Double angle = Double.NaN;

                                // The variable holds a dot product. The direction is kept only
                                // when it lies close to screen X or Y (absolute dot above 0.9): a
                                // port facing along X gives 1 and is kept, while one at 45 degrees
                                // gives about 0.707 on both axes and ends up zero.
                                angle = viewDirection.DotProduct(Vector3.E1);

                                if(angle is not (> 0.9 or < (-0.9)))
                                {
                                    angle = viewDirection.DotProduct(Vector3.E2);

                                    if(angle is not (> 0.9 or < (-0.9)))
                                    {
                                        direction = Vector3.Zero;
                                    }
                                }

                                // A zero direction, whether from the check above or because the
                                // port has no orientation, gives one position with no usable
                                // direction.
                                if(direction.IsZero)
                                {
                                    data.Positions.Add(new Dimension1Position<Vector3>(position, new [] { direction }));

                                    dimensionData.Add(data);
                                }
                                else
                                {
                                    // Otherwise the label gets both senses along that screen axis,
                                    // the negated direction first.
                                    data.Positions.Add(new Dimension1Position<Vector3>(position, new [] { direction.Negated, direction }));

                                    dimensionData.Add(data);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Each access builds a new text material with font size 7.
            /// </summary>
            protected virtual TextMaterial<Vector2> DimensionTextMaterial => Core.Helper.CreateDimensionTextMaterial(7);

            /// <summary>
            /// Dimension batches come from the scene only when the dimension layer is shown and the
            /// view is not isometric. Port label batches are requested in every case and come last.
            /// </summary>
            protected override void FillDimensionBatches(List<DimensionDataBatch<Vector3>> batches)
            {
                if(ShowDimensionLayer)
                {
                    List<Dimension2Data<Vector3>> unitDimensions2Data = new();
                    List<Dimension1Data<Vector3>> unitDimensions1Data = new();

                    GetDimensionsDataFromScene(unitDimensions2Data, unitDimensions1Data);

                    if(!ShowManipulationLayer)
                    {
                        // With the manipulation layer hidden, dimensions tagged with the
                        // manipulation space group are dropped before any batching.
                        unitDimensions2Data.Remove(d => Equals(d.Tag, Products.Helper.ManipulationSpaceGroup));
                        unitDimensions1Data.Remove(d => Equals(d.Tag, Products.Helper.ManipulationSpaceGroup));
                    }

                    if(SceneView != CameraView.Isometric)
                    {
                        if(unitDimensions2Data.Count > 0)
                        {
                            List<Dimension2Data<Vector3>> selectedItemsDimensions2Data = new();

                            // Walking backwards lets RemoveAt run without skipping items; the
                            // moved items end up in reverse of their source order.
                            for(Int32 i = unitDimensions2Data.Count - 1; i >= 0; i--)
                            {
                                if(Equals(unitDimensions2Data[i].Tag, Products.Helper.WaterExhaustPortsGroup))
                                {
                                    selectedItemsDimensions2Data.Add(unitDimensions2Data[i]);

                                    unitDimensions2Data.RemoveAt(i);
                                }
                            }

                            if(selectedItemsDimensions2Data.Count > 0)
                            {
                                // Water exhaust port dimensions form their own batch that skips
                                // the visibility test, so they stay drawn even when hidden by
                                // geometry; the remaining 2D dimensions are tested.
                                AddDimensionBatch(batches, selectedItemsDimensions2Data, false);
                            }

                            if(unitDimensions2Data.Count > 0)
                            {
                                AddDimensionBatch(batches, unitDimensions2Data, true);
                            }
                        }

                        if(unitDimensions1Data.Count > 0)
                        {
                            List<Dimension1Data<Vector3>> selectedItemsDimensions1Data = new();

                            for(Int32 i = unitDimensions1Data.Count - 1; i >= 0; i--)
                            {
                                // Manipulation space and transport module dimensions are split off
                                // the same way, into a batch that skips the visibility test.
                                if(Equals(unitDimensions1Data[i].Tag, Products.Helper.ManipulationSpaceGroup) || Equals(unitDimensions1Data[i].Tag, Products.Helper.TransportModulesGroup))
                                {
                                    selectedItemsDimensions1Data.Add(unitDimensions1Data[i]);

                                    unitDimensions1Data.RemoveAt(i);
                                }
                            }

                            if(selectedItemsDimensions1Data.Count > 0)
                            {
                                AddDimensionBatch(batches, selectedItemsDimensions1Data, false);
                            }

                            if(unitDimensions1Data.Count > 0)
                            {
                                AddDimensionBatch(batches, unitDimensions1Data, true);
                            }
                        }
                    }
                }

                // Port labels are always moved outward here; GetPortDimensionsData decides by
                // itself whether they are shown.
                GetPortDimensionsData(batches, movePortDimensionsOut: true);
            }

            /// <summary>
            /// Returns nothing without UnitData, or when the dimension layer is shown but port
            /// descriptions with dimensions are not. Each branch adds its input and output ports
            /// separately, and every label becomes a batch of its own. fontSize, padding and anchor
            /// only shape the text material.
            /// </summary>
            protected virtual void GetPortDimensionsData(List<DimensionDataBatch<Vector3>> batches, Boolean movePortDimensionsOut, Double fontSize = 7, Double padding = 0, RelativePositions anchor = RelativePositions.BottomCenter)
            {
                UnitData unitData = UnitData;

                if(unitData == null || (ShowDimensionLayer && !ShowPortDescriptionWithDimensions))
                {
                    return;
                }

                // One list is reused for all four port sets. It is cleared before each reuse
                // because AddPortDimensionsDataBatch copies items out but never empties the list.
                List<Dimension1Data<Vector3>> inletPortsDimensionsData = new();

                if(unitData.AirInletBranch != null)
                {
                    IConnectionPort[] inletPorts = new[] { unitData.AirInletBranch.InputPort };
                    IConnectionPort[] inletBranchOutputPorts = new[] { unitData.AirInletBranch.OutputPort };

                    // Without a current camera, CreatePortDescriptionsData adds nothing, so no
                    // inlet batch is added.
                    CreatePortDescriptionsData(inletPorts, inletPortsDimensionsData, CurrentCamera, movePortDimensionsOut, false);

                    AddPortDimensionsDataBatch(batches, inletPortsDimensionsData, Core.Helper.CreateInletTextMaterial(fontSize, padding, anchor), Products.Helper.CreateModelInletMaterial());

                    inletPortsDimensionsData.Clear();

                    CreatePortDescriptionsData(inletBranchOutputPorts, inletPortsDimensionsData, CurrentCamera, movePortDimensionsOut, false);

                    AddPortDimensionsDataBatch(batches, inletPortsDimensionsData, Core.Helper.CreateInletTextMaterial(fontSize, padding, anchor), Products.Helper.CreateModelInletMaterial());
                }

                if(unitData.AirOutletBranch != null)
                {
                    IConnectionPort[] outletPort = new[] { unitData.AirOutletBranch.InputPort };
                    IConnectionPort[] outletBranchOutputPorts = new[] { unitData.AirOutletBranch.OutputPort };

                    inletPortsDimensionsData.Clear();

                    // Outlet labels use the outlet text and surface materials but follow the same
                    // two-step pattern as the inlet.
                    CreatePortDescriptionsData(outletPort, inletPortsDimensionsData, CurrentCamera, movePortDimensionsOut, false);

                    AddPortDimensionsDataBatch(batches, inletPortsDimensionsData, Core.Helper.CreateOutletTextMaterial(fontSize, padding, anchor), Products.Helper.CreateModelOutletMaterial());

                    inletPortsDimensionsData.Clear();

                    CreatePortDescriptionsData(outletBranchOutputPorts, inletPortsDimensionsData, CurrentCamera, movePortDimensionsOut, false);

                    AddPortDimensionsDataBatch(batches, inletPortsDimensionsData, Core.Helper.CreateOutletTextMaterial(fontSize, padding, anchor), Products.Helper.CreateModelOutletMaterial());
                }
            }

            /// <summary>
            /// Only the root's direct children are searched, for the first node tagged with a
            /// Product. If that node has no dimension data yet, the specification's Model3DFactory
            /// is asked to add some. The result is then collected recursively.
            /// </summary>
            protected virtual void GetDimensionsDataFromScene(List<Dimension2Data<Vector3>> unitDimension2Data, List<Dimension1Data<Vector3>> unitDimension1Data)
            {
                ISceneNode<Vector3> scene = SceneManager.Scene;

                if(scene == null)
                {
                    return;
                }

                ISceneNode<Vector3> productNode = scene.Children.FirstOrDefault(n => n.Tag is Product);

                if(productNode == null)
                {
                    return;
                }

                if(productNode.DimensionData().IsNullOrEmpty())
                {
                    // The specification types are tried in this order and only the first match is
                    // used; any other specification leaves the node unchanged.
                    if(((productNode.Tag as Product).Specification is LorsaRa.Products.HVAC.Units.Universal.Specification specification))
                    {
                        specification.Model3DFactory.AddDimensionsData(productNode);
                    }
                    else if((productNode.Tag as Product).Specification is LorsaRa.Products.HVAC.Components.Specification componentSpecification)
                    {
                        componentSpecification.Model3DFactory.AddDimensionsData(productNode);
                    }
                    else if((productNode.Tag as Product).Specification is LorsaRa.Products.HVAC.Units.Specification unitSpecification)
                    {
                        unitSpecification.Model3DFactory.AddDimensionsData(productNode);
                    }
                }

                GetDimensionsData(productNode, unitDimension2Data, unitDimension1Data);
            }

            /// <summary>
            /// Collects 2D and 1D dimension data depth-first. A node with its own data stops the
            /// descent, so its children are not visited. Example: a root with an empty list is
            /// passed over for its children, but a child holding one item hides everything beneath
            /// it.
            /// </summary>
            private void GetDimensionsData(ISceneNode<Vector3> node, List<Dimension2Data<Vector3>> unitDimension2Data, List<Dimension1Data<Vector3>> unitDimension1Data)
            {
                Boolean isEmpty = true;

                IList<IDimensionData<Vector3>> dimensionData = node.DimensionData();

                // A null list returns straight away, so children are not searched in that case,
                // unlike an empty list.
                if(dimensionData == null)
                {
                    return;
                }

                foreach(IDimensionData<Vector3> data in dimensionData)
                {
                    // Data of any other kind still counts as present and blocks the descent, even
                    // though it is added to neither list.
                    isEmpty = false;

                    if(data is Dimension2Data<Vector3>)
                    {
                        unitDimension2Data.Add(data as Dimension2Data<Vector3>);
                    }
                    else if(data is Dimension1Data<Vector3>)
                    {
                        unitDimension1Data.Add(data as Dimension1Data<Vector3>);
                    }
                }

                if(isEmpty)
                {
                    foreach(ISceneNode<Vector3> childNode in node.Children)
                    {
                        GetDimensionsData(childNode, unitDimension2Data, unitDimension1Data);
                    }
                }
            }

            /// <summary>
            /// Batch of 1D dimensions with a placement step of 0.002 and a minimal distance of
            /// 0.004. It checks overlaps with other dimensions but not with scene geometry, and
            /// starts without computing an initial distance. A null list leaves DimensionsData
            /// null.
            /// </summary>
            private void AddDimensionBatch(List<DimensionDataBatch<Vector3>> batches, List<Dimension1Data<Vector3>> unitDimensions1Data, Boolean testVisibility)
            {
                DimensionDataBatch<Vector3> batch = DimensionDataBatch<Vector3>.CreateDimension1Batch();

                batch.DimensionsData = unitDimensions1Data?.ToArray();
                batch.TextMaterial = DimensionTextMaterial;
                batch.Material = Products.Helper.CreateDimensionLineMaterial();
                batch.Layer = DimensionLayer;
                batch.Step = 2 / 1000.0;
                batch.MinimalDistance = 4 / 1000.0;
                batch.TestDimensionIntersections = true;
                batch.TestSceneIntersections = false;
                batch.ComputeInitialDimensionDistance = false;
                batch.TestVisibility = testVisibility;

                batches.Add(batch);
            }

            /// <summary>
            /// 2D counterpart, with the same step, spacing and materials; the intersection and
            /// initial-distance settings keep the batch's defaults.
            /// </summary>
            private void AddDimensionBatch(List<DimensionDataBatch<Vector3>> batches, List<Dimension2Data<Vector3>> unitDimensions2Data, Boolean testVisibility)
            {
                DimensionDataBatch<Vector3> batch = DimensionDataBatch<Vector3>.CreateDimension2Batch();

                batch.DimensionsData = unitDimensions2Data?.ToArray();
                batch.TextMaterial = DimensionTextMaterial;
                batch.Material = Products.Helper.CreateDimensionLineMaterial();
                batch.Layer = DimensionLayer;
                batch.Step = 2 / 1000.0;
                batch.MinimalDistance = 4 / 1000.0;
                batch.TestVisibility = testVisibility;

                batches.Add(batch);
            }

            /// <summary>
            /// Wraps each label in its own Dimension1WithoutLines batch on the overlay layer. Each
            /// batch has a minimal distance of 0.006 and at most 10 placement steps. TestVisibility
            /// takes the value TestPortDimensionsVisibility has at the time of the call, and all
            /// the batches share the given materials.
            /// </summary>
            private void AddPortDimensionsDataBatch(List<DimensionDataBatch<Vector3>> batches, List<Dimension1Data<Vector3>> inletPortsDimensionsData, TextMaterial<Vector2> textMaterial, SurfaceMaterial<Vector2> material)
            {
                for(Int32 i = 0; i < inletPortsDimensionsData.Count; i++)
                {
                    Dimension1Data<Vector3> d10 = inletPortsDimensionsData[i];

                    batches.Add(new DimensionDataBatch<Vector3>((_, __) => new Dimension1WithoutLines(_))
                    {
                        DimensionsData = new [] { d10 },
                        TextMaterial = textMaterial,
                        Material = material,
                        Layer = OverlayLayer,
                        Step = 2 / 1000.0,
                        MinimalDistance = 6 / 1000.0,
                        MaxSteps = 10,
                        TestVisibility = TestPortDimensionsVisibility,
                        TestSceneIntersections = false,
                        TestDimensionIntersections = true
                    });
                }
            }
        }

        #region Arrowheads
        /// <summary>
        /// Appends one scene node's branch polyline to points, in global coordinates when the node
        /// has a global transformation. The points stored in pointsProperty are used first, falling
        /// back to the points the product helper computes. Nothing is added when neither source has
        /// any.
        /// </summary>
        public static void AddBranchLinePoints(ISceneNode<Vector3> sceneNode, DynamicProperty pointsProperty, IList<Vector3> points, Double overlapSize)
        {
            IList<Vector3> linePoints = sceneNode.Value(pointsProperty);

            if(linePoints.IsNullOrEmpty())
            {
                linePoints = Products.Helper.BranchLinePoints(sceneNode);
            }

            if(linePoints.IsNullOrEmpty())
            {
                return;
            }

            if(sceneNode.GlobalTransformation == null)
            {
                // Without a global transformation the line points are appended as stored.
                points.Add(linePoints);
            }
            else
            {
                foreach(Vector3 point in linePoints)
                {
                    points.Add(sceneNode.GlobalTransformation.TransformPoint(point));
                }
            }

            // Works on the whole accumulated list, so repeated calls extend its current ends
            // again. Example: with points (0,0,0) and (1,0,0) and an overlap of 0.1, (-0.1,0,0) is
            // inserted at the front.
            if(points.Count > 1 && overlapSize != 0)
            {
                points.Insert(0, points[0] + (points[0] - points[1]).Normalized * overlapSize);

                points.Insert(points.Count - 1, points.Last() + (points.Last() - points[points.Count - 2]).Normalized * overlapSize);
            }
        }

        /// <summary>
        /// Adds one arrow node under scene for each port with a 3D orientation, tagged with its
        /// port and placed on arrowsLayer. The mesh is built pointing along +X, then rotated to the
        /// port direction and moved arrowSize times arrowDistanceRatio along it.
        /// </summary>
        public static void AddPortArrows(ISceneNode<Vector3> scene, IEnumerable<IConnectionPort> ports, ISceneNodeLayer arrowsLayer, Double arrowDistanceRatio = 1.5)
        {
            Double lastSize = -1;
            PolygonMesh arrowModelNode = null;

            foreach(IConnectionPort port in ports)
            {
                PortOrientation<Vector3> orientation = LorsaRa.Products.Helper.Appearance3DModelPortData(port);

                if(orientation == null)
                {
                    continue;
                }

                Double arrowSize = SceneViewer3D.GetArrowSize(port);

                // A new mesh is built only when the size moves more than 0.005 from the last one
                // built. Example: sizes 0.2 then 0.203 share one mesh, but 0.21 builds another.
                // Consecutive arrows of similar size are given the same mesh instance.
                if(arrowModelNode == null || Math.Abs(arrowSize - lastSize) > 0.005)
                {
                    lastSize = arrowSize;
                    arrowModelNode = CreateArrowModelNode(arrowSize);
                }

                GeometryNode<PolygonMesh> portArrow = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(arrowModelNode);

                portArrow.Tag = port;
                portArrow.Layer = arrowsLayer;

                MatrixD3 arrowTransformation = MatrixD3.Identity;

                Boolean isAirInlet = LorsaRa.Physics.Flows.Connections.Helper.IsAirInletFlowPort(port);

                if(isAirInlet)
                {
                    portArrow.Material = Products.Helper.CreateModelAirInletMaterial(1.5);
                }
                else
                {
                    portArrow.Material = Products.Helper.CreateModelAirOutletMaterial(1.5);
                }

                // Defaults to whether the port's output is connected. When both input and output
                // are connected, it instead depends on whether any input connection is owned by a
                // universal unit specification.
                Boolean inletToPanel = port.IsOutputConnected();

                if(port.IsOutputConnected() && port.IsInputConnected())
                {
                    if(isAirInlet)
                    {
                        inletToPanel = port.InputConnections.Any(c => c.Owner is LorsaRa.Products.HVAC.Units.Universal.Specification);
                    }
                    else
                    {
                        inletToPanel = port.InputConnections.Any(c => c.Owner is LorsaRa.Products.HVAC.Units.Universal.Specification);
                    }
                }

                // Example: with arrowSize 0.2 and ratio 1.5 the arrow sits 0.3 along the port
                // direction here, or 0.3 against it in the other branch.
                if(inletToPanel)
                {
                    // When the direction already equals E1 the identity matrix is kept, since no
                    // rotation is needed.
                    if(orientation.Direction != Vector3.E1)
                    {
                        arrowTransformation = MatrixD3.Rotation(Vector3.E1, orientation.Direction, Vector3.Zero);
                    }

                    arrowTransformation.Append(MatrixD3.Translation(orientation.Position + (orientation.Direction * arrowSize * arrowDistanceRatio)));
                }
                else
                {
                    if(orientation.Direction != Vector3.E1)
                    {
                        arrowTransformation = MatrixD3.Rotation(Vector3.E1, orientation.Direction, Vector3.Zero);
                    }

                    arrowTransformation.Append(MatrixD3.Translation(orientation.Position - (orientation.Direction * arrowSize * arrowDistanceRatio)));
                }

                portArrow.Transform(arrowTransformation);

                scene.Children.Add(portArrow);
            }
        }

        /// <summary>
        /// Builds up to three polylines on layer: one joining every inlet component's inlet points,
        /// one for the outlet components, and a circulation line for the first recuperator among
        /// the inlet components. Null arrays and products without a 3D node are skipped. A polyline
        /// is added only when points were found.
        /// </summary>
        public static void AddBranchLines(ISceneNode<Vector3> scene, Product[] inletComponents, Product[] outletComponents, Double overlapSize, ISceneNodeLayer layer)
        {
            List<Vector3> linePoints = new();

            if(inletComponents != null)
            {
                foreach(Product product  in inletComponents)
                {
                    ISceneNode<Vector3> node =product.Appearances.Model3DNode();

                    if(node != null)
                    {
                        AddBranchLinePoints(node, Products.Helper.InletBranchLinePointsProperty, linePoints, overlapSize);
                    }
                }
            }

            if(linePoints.Count > 0)
            {
                GeometryNode<Polyline> inletPath = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Polyline(new NotifyChangeList<Vector3>(linePoints, false)), Products.Helper.CreateModelAirInletMaterial(3, false));

                inletPath.Layer = layer;

                scene.Children.Add(inletPath);
            }

            if(outletComponents != null)
            {
                // A fresh list is used so the outlet polyline does not share or extend the inlet
                // points.
                linePoints = new List<Vector3>();

                foreach(Product product in outletComponents)
                {
                    ISceneNode<Vector3> node =product.Appearances.Model3DNode();

                    if(node != null)
                    {
                        AddBranchLinePoints(node, Products.Helper.OutletBranchLinePointsProperty, linePoints, overlapSize);
                    }
                }

                if(linePoints.Count > 0)
                {
                    GeometryNode<Polyline> outletPath = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Polyline(new NotifyChangeList<Vector3>(linePoints)), Products.Helper.CreateModelAirOutletMaterial(3, false));

                    outletPath.Layer = layer;

                    scene.Children.Add(outletPath);
                }
            }

            if(inletComponents != null)
            {
                // The null-conditional chain gives null when no inlet component has a recuperator
                // specification or when it has no appearance.
                ISceneNode<Vector3> unitNode = inletComponents.FirstOrDefault(c => c.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification)?.Appearances?.Model3DNode();

                if(unitNode != null)
                {
                    linePoints = new List<Vector3>();

                    AddBranchLinePoints(unitNode, Products.Helper.CirculationBranchLinePointsProperty, linePoints, overlapSize);

                    if(linePoints.Count > 0)
                    {
                        GeometryNode<Polyline> outletPath = LorsaRa.Modelling.Scene.Nodes.Helper.Node3D(new Polyline(new NotifyChangeList<Vector3>(linePoints)), Products.Helper.CreateModelAirCirculationMaterial(3, false));

                        outletPath.Layer =  layer;

                        scene.Children.Add(outletPath);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the scene only when the current Unit raises a change whose single property name
        /// is RegeneratingBranches. It returns true for every event it receives.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if(managerType == typeof(PropertyChangedEventManager))
            {
                if(e.SinglePropertyName() == nameof(UnitData.RegeneratingBranches) && sender == Unit)
                {
                    FillScene();
                }
            }

            return true;
        }

        /// <summary>
        /// The listener is always removed first, so registering twice does not add a second
        /// subscription. An empty property name subscribes to every property change of the unit.
        /// </summary>
        public void RegisterChanges(UnitData unit, Boolean register)
        {
            if(unit == null)
            {
                return;
            }

            PropertyChangedEventManager.RemoveListener(unit, this, String.Empty);

            if(register)
            {
                PropertyChangedEventManager.AddListener(unit, this, String.Empty);
            }
        }

        /// <summary>
        /// Returns false and leaves the viewer untouched when the unit, its appearance or the
        /// appearance's scene node is missing, when branches are not generated yet, or when the
        /// unit has no ports. A filtered port list that ends up empty still builds a scene, just
        /// without arrows.
        /// </summary>
        protected override bool FillScene()
        {
            UnitData unit = Unit;
            SceneNodeAppearance<Vector3> appearance = Appearance;

            if(unit == null || appearance == null || appearance.SceneNode == null || !unit.AreBranchesGenerated())
            {
                return false;
            }

            IList<IConnectionPort> ports = LorsaRa.Products.Helper.Ports(unit.Unit);

            if(ports.IsNullOrEmpty())
            {
                return false;
            }

            ports = ports.Where(p => p.AddArrowForPort()).ToList();

            SceneNode<Vector3> scene = new();

            // Arrows and branch lines go under a new root beside a clone, so the appearance's own
            // node is never changed.
            ISceneNode<Vector3> specificationNode = appearance.SceneNode.Clone(new SceneNodeCloningContext()) as ISceneNode<Vector3>;

            scene.Children.Add(specificationNode);

            AddPortArrows(scene, ports, ArrowsLayer);

            // A missing branch gives null components, which AddBranchLines skips. The overlap of
            // 0.1 extends the line ends.
            AddBranchLines(scene, unit.AirInletBranch?.Components, unit.AirOutletBranch?.Components, 0.1, TypedSceneViewer.BranchLinesLayer);

            SceneViewer3D sceneViewer = TypedSceneViewer;

            // The viewer gets the new root before selection, highlight and overlay are updated
            // against it.
            sceneViewer.Scene = scene;

            EnsureSelectedNodes(sceneViewer, scene);
            sceneViewer.SceneManager.HighlightedNodes.Clear();

            sceneViewer.UpdateOverlay(true);

            return true;
        }

        protected override SceneNodeAppearance<Vector3> GetAppearance(Product product)
        {
            // A null product yields no appearance.
            if(product is null)
            {
                return null;
            }

            return product.Appearances.Model3DAppearance();
        }

        /// <summary>
        /// The base runs first. Then the listener moves from the old unit to the new one, and the
        /// camera switches to the new unit's (null when there is none). Only a SceneViewerControl
        /// receives UnitData; any other viewer gets no port labels from it.
        /// </summary>
        protected override void OnUnitChanged(UnitData oldValue, UnitData newValue)
        {
            base.OnUnitChanged(oldValue, newValue);

            RegisterChanges(oldValue, false);
            RegisterChanges(newValue, true);

            TypedSceneViewer.PerspectiveCamera = newValue?.PerspectiveCamera;

            if(TypedSceneViewer is SceneViewerControl control)
            {
                control.UnitData = newValue;
            }
        }

        /// <summary>
        /// Gives the port's normalized direction, reversed for input ports, or Vector3.Zero when
        /// the port has no 3D orientation.
        /// </summary>
        private static Vector3 GetDirectionOutFromThePort(IConnectionPort port)
        {
            PortOrientation<Vector3> orientation = LorsaRa.Products.Helper.Appearance3DModelPortData(port);

            if(orientation == null)
            {
                return Vector3.Zero;
            }

            if(LorsaRa.Products.Helper.IsInput((port.Owner as Product), port))
            {
                return orientation.Direction.Normalized.Negated;
            }
            else
            {
                return orientation.Direction.Normalized;
            }
        }

        /// <summary>
        /// Arrow mesh along +X, with t = size / 4 and c = t / 2. A square pyramid head has a base
        /// of half-width t at x = t and a tip at 3t. A box shaft of half-width c runs from -1.25t
        /// to t. That makes 13 vertices and 10 faces.
        /// </summary>
        private static PolygonMesh CreateArrowModelNode(Double size)
        {
            Double tempSize = size / 4;
            Double tempArrowCornerSize = tempSize / 2;

            List<Vector3> vertices = new(13);

            vertices.Add(new(tempSize, tempSize, tempSize));
            vertices.Add(new(tempSize, -tempSize, tempSize));
            vertices.Add(new(tempSize, -tempSize, -tempSize));
            vertices.Add(new(tempSize, tempSize, -tempSize));
            vertices.Add(new(tempSize * 3, 0, 0));
            vertices.Add(new(-tempSize * 1.25, tempArrowCornerSize, tempArrowCornerSize));
            vertices.Add(new(-tempSize * 1.25, -tempArrowCornerSize, tempArrowCornerSize));
            vertices.Add(new(-tempSize * 1.25, -tempArrowCornerSize, -tempArrowCornerSize));
            vertices.Add(new(-tempSize * 1.25, tempArrowCornerSize, -tempArrowCornerSize));
            vertices.Add(new(tempSize, tempArrowCornerSize, tempArrowCornerSize));
            vertices.Add(new(tempSize, -tempArrowCornerSize, tempArrowCornerSize));
            vertices.Add(new(tempSize, -tempArrowCornerSize, -tempArrowCornerSize));
            vertices.Add(new(tempSize, tempArrowCornerSize, -tempArrowCornerSize));

            List<IndexPolygon> polygons = new(10);

            // Four triangles join the head's base corners to the tip, and the face after the shaft
            // closes the base.
            polygons.Add(new(0, 1, 4));
            polygons.Add(new(1, 2, 4));
            polygons.Add(new(2, 3, 4));
            polygons.Add(new(3, 0, 4));

            // Four shaft sides and a cap at the tail. The shaft's front end is left open against
            // the head's base.
            polygons.Add(new(5, 6, 10, 9));
            polygons.Add(new(5, 9, 12, 8));
            polygons.Add(new(11, 7, 8, 12));
            polygons.Add(new(6, 7, 11, 10));
            polygons.Add(new(5, 8, 7, 6));

            polygons.Add(new(0, 3, 2, 1));

            PolygonMesh polygonMesh = new(new NotifyChangeList<Vector3>(vertices, false), new NotifyChangeList<IndexPolygon>(polygons, false));

            // Moves the mesh back by 0.875t, halfway between -1.25t and 3t, so it is centred on
            // the origin. Example: size 0.2 gives t = 0.05, so the arrow spans -0.10625 to
            // 0.10625.
            polygonMesh.Transform(MatrixD3.Translation(-(tempSize * 0.875), 0, 0));

            return polygonMesh;
        }
    }
}
