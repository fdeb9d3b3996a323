/*
 * Builds and keeps current a 2D schematic of a unit product: its symbols, port arrows, coloured
 * air branches, control-system sensor symbols and text labels. FillScene clones the unit's schema
 * appearance and puts it under a new scene root with an arrow for each eligible port. It then
 * recolours branch parts as inlet, outlet or disabled, adds the sensor symbols of the first
 * matched regulator and shifts water mixing valve symbols, and finally asks the nested viewer
 * control to rebuild its overlay. That nested control turns branches, products and regulation
 * positions into batches of text labels for the overlay, and on screen it adds drag-and-drop
 * snapping and selection. Weak property-change listeners on the unit and on each branch output
 * port trigger either an overlay rebuild or a full refill, and a unit change moves those listeners
 * and hands the unit to the viewer. While the unit regenerates its branches, both the scene fill
 * and the overlay rebuild are skipped until the flag returns to false.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Sharpdx.Direct3D9.Viewers.D2;
using LorsaRa.Modelling;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Electrical;
using Cooler = LorsaRa.Products.HVAC.Components.Cooler.Water;
using Filter = LorsaRa.Products.HVAC.Components.Filter;
using ElectricHeater = LorsaRa.Products.HVAC.Components.Heater.Electric;
using WaterHeater = LorsaRa.Products.HVAC.Components.Heater.Water;
using Recuperator = LorsaRa.Products.HVAC.Components.Recuperator;
using WaterMixingValve = LorsaRa.Products.HVAC.Components.WaterMixingValve;
using LorsaRa.Products.HVAC.Components;
using Fan = LorsaRa.Products.HVAC.Components.Fan;
using RecuperatorUnit = LorsaRa.Products.HVAC.Units.Recuperator;
using UnitWithHeater = LorsaRa.Products.HVAC.Units.UnitWithHeater;
using Units = LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF;
using AlvoNor.Core.Project;
using CORRIGO = AlvoNor.Products.G9.CORRIGO;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;
using MINIREG = AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products;
using System.ComponentModel;
using System.Windows;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// As an IWeakEventListener, this control handles every property change registered by
    /// RegisterChanges and RegisterBranchPortChanges in ReceiveWeakEvent.
    /// </summary>
    public class ProductSchemaControl :
        ProductSceneNodeAppearanceControl<Vector2>,
        IWeakEventListener
    {
        /// <summary>
        /// TypedSceneViewer casts SceneViewer to SchemaSceneViewerControl, and FillScene draws
        /// nothing when that cast gives null.
        /// </summary>
        public ProductSchemaControl(SchemaSceneViewerControl sceneViewer) : base(sceneViewer)
        {
        }

        /// <summary>
        /// A scene viewer that reports its scene bounding box enlarged by SceneBoundingBoxMargin;
        /// DoAddRenderWindow sets that margin whenever a render window's viewer is of this type.
        /// </summary>
        public class SchemaSceneViewer: SceneViewer
        {
            public SchemaSceneViewer(ISceneViewMode<Vector2> sceneViewMode)
                :base(sceneViewMode)
            {
            }
            public override IBoundingBox<Vector2> SceneBoundingBox
            {
                get
                {
                    // A null base box is returned as is, so the margin only applies when the base
                    // reports a box.
                    var boundingBox = base.SceneBoundingBox;
                    if (boundingBox == null)
                    {
                        return boundingBox;
                    }

                    // HalfSize grows by half the margin, so the full box grows by the whole
                    // margin; e.g. a margin of (0.05, 0.04) adds 0.025 and 0.02 to the half sizes.
                    return new BoundingBox(boundingBox.Position,
                            new Vector2(boundingBox.HalfSize.X1 + SceneBoundingBoxMargin.X1 / 2, boundingBox.HalfSize.X2 + SceneBoundingBoxMargin.X2 / 2));
                }
            }
            /// <summary>
            /// Its X1 part widens the box in X1 and its X2 part widens it in X2, each split evenly
            /// between both sides; DoAddRenderWindow sets different values on screen and in
            /// reports.
            /// </summary>
            public Vector2 SceneBoundingBoxMargin { get; set; }
        }
        /// <summary>
        /// A viewer control that owns the overlay of text labels for a unit schema. It holds the
        /// unit, the context and the report flag, builds label batches in GetDimensionsData, and
        /// for on-screen use sets up a snapper and a selector for each render window.
        /// </summary>
        public class SchemaSceneViewerControl : SceneViewer2D
        {
            /// <summary>
            /// Read only by GetBranchDimensionData, where true leaves out each branch's input port
            /// label.
            /// </summary>
            private bool _showBranchInputEditors;
            /// <summary>
            /// Backing field for UnitData; the same value is also handed to the first
            /// DragAndDropSnapper found among the observers.
            /// </summary>
            private UnitData _unitData;

            /// <summary>
            /// Leaves ShowBranchInputEditors and IsInReport false and keeps whatever content view
            /// mode the base class sets.
            /// </summary>
            public SchemaSceneViewerControl()
            {
            }

            public SchemaSceneViewerControl(bool isInReport, bool showBranchInputEditors) :
                this()
            {
                ShowBranchInputEditors = showBranchInputEditors;
                // Only this constructor switches the content view mode to FitWindow.
                ContentViewMode = ContentViewMode.FitWindow;
                // IsInReport has a private setter and this is the only place in the class that
                // sets it; it picks the smaller font scale and the wider margins, and it
                // suppresses the snapper and the selector.
                IsInReport = isInReport;
            }
            /// <summary>
            /// Setting a new unit stores it, passes it to the first snapper found among the
            /// observers and rebuilds the overlay; setting a value equal to the current one does
            /// nothing.
            /// </summary>
            public UnitData UnitData
            {
                get => _unitData;
                set
                {
                    if (_unitData == value)
                    {
                        return;
                    }
                    _unitData = value;

                    // The snapper is found among the observers, so a snapper added later in
                    // DoAddRenderWindow also gets the unit.
                    var snapper = Observers
                        .OfType<DragAndDropSnapper>()
                        .FirstOrDefault();
                    if (snapper != null)
                    {
                        snapper.UnitData = value;
                    }

                    // A null unit is allowed here: the rebuild still runs, and GetDimensionsData
                    // then returns null for the label data.
                    UpdateOverlay();
                }
            }

            /// <summary>
            /// Copied in from the owning control whenever its Context changes, and passed to every
            /// port and product description lookup while labels are built.
            /// </summary>
            public string Context
            {
                get;
                set;
            }
            /// <summary>
            /// Fixed at construction; read when building labels, when setting margins and when
            /// deciding whether to create snapping and selection.
            /// </summary>
            public bool IsInReport
            {
                get;
                private set;
            }
            /// <summary>
            /// Returns false when it is skipped during branch regeneration, and otherwise whatever
            /// the base rebuild returns; the UnitData setter, the owning control's handlers and
            /// FillScene all go through this method.
            /// </summary>
            public override bool UpdateOverlay()
            {
                // While branches regenerate the overlay is not rebuilt, because the branch data is
                // in flux.
                if (UnitData?.RegeneratingBranches == true)
                {
                    return false;
                }
                return base.UpdateOverlay();
            }

            /// <summary>
            /// The setter only stores the flag and doesn't rebuild the overlay, so a change shows
            /// up at the next UpdateOverlay.
            /// </summary>
            public bool ShowBranchInputEditors
            {
                get => _showBranchInputEditors;
                set
                {
                    _showBranchInputEditors = value;
                }
            }

            /// <summary>
            /// The default cursor is an empty group node with no geometry of its own.
            /// </summary>
            protected override ISceneNode<Vector2> CreateDefaultCursorNode() => new GroupNode();
            /// <summary>
            /// Builds the overlay's label batches from the current unit: outlet branch labels, then
            /// inlet branch labels, then one batch of regulation position labels, in that order.
            /// widthRatio only affects the font scale.
            /// </summary>
            protected override IEnumerable<DimensionDataBatch<Vector2>> GetDimensionsData(double widthRatio)
            {
                // The unit is read once into a local, so every step below works on the same unit.
                var unitData = UnitData;
                if (unitData == null)
                {
                    // This returns null rather than an empty sequence.
                    return default;
                }

                var nodeCenter = Vector2.Zero;
                // The recuperator centre splits labels above or below it; with no recuperator the
                // origin is used.
                var recuperatorNode = Scene?.ThisAndAllChildren().FirstOrDefault(n => n.Tag is Product product &&
                   product.Specification is Recuperator.Specification);
                if (recuperatorNode != null)
                {
                    nodeCenter = recuperatorNode.BoundingBox.Position;
                }

                // Inlet branch batches go into bottom and outlet branch batches into top; the two
                // lists are only joined at the end, so the names affect nothing but the order of
                // the returned batches.
                var top = new List<DimensionDataBatch<Vector2>>();
                var bottom = new List<DimensionDataBatch<Vector2>>();

                var fontScale = 7d;
                if (IsInReport)
                {
                    fontScale = 6d;
                }
                
                // scale font size to smaller unit scale
                if (widthRatio > 0.00019)
                {
                    // The larger threshold is checked first, so a ratio of 0.0002 takes only the
                    // 0.8 factor: 7 becomes 5.6 on screen and 6 becomes 4.8 in a report. A ratio
                    // of 0.00018 gives 6.3 or 5.4, and anything at or below 0.00017 keeps 7 or 6.
                    fontScale *= 0.8d;
                }
                else if (widthRatio > 0.00017)
                {
                    fontScale *= 0.9d;
                }

                // The inlet branch gets port and product labels for all of its components, drawn
                // with the inlet air material and the inlet text material.
                GetBranchDimensionData(
                    bottom,
                    unitData.AirInletBranch,
                    Context,
                    true,
                    null,
                    true,
                    nodeCenter,
                    Products.Helper.CreateAirInletMaterial2D(),
                    Core.Helper.CreateInletTextMaterial(fontScale));
                // The outlet call filters out recuperator products, so they get no outlet labels.
                // The hygiene minimum search inside this call runs on the filtered products and
                // finds none, so only the inlet call can add that label.
                GetBranchDimensionData(
                    top,
                    unitData.AirOutletBranch,
                    Context,
                    true,
                    p => !(p.Specification is Recuperator.Specification),
                    true,
                    nodeCenter,
                    Products.Helper.CreateAirOutletMaterial2D(),
                    Core.Helper.CreateOutletTextMaterial(fontScale));

                // Label positions come from the nodes in the scene the manager currently shows.
                var regulationTopAdd = ProductSchemaControl.GetRegulationDimensionData(
                    unitData,
                    SceneManager.Scene);
                // Regulation labels have text only and no material. Unlike the branch batches they
                // use a step of 0.001, skip the visibility test and don't compute an initial
                // distance, while still testing both label and scene intersections.
                var regulationPositionsAdd = new DimensionDataBatch<Vector2>(
                    (tm, d) => new DescriptionDimension1(tm))
                    {
                        DimensionsData = regulationTopAdd?.ToArray(),
                        TextMaterial = Core.Helper.CreateMARTextMaterial(fontScale),
                        Material = null,
                        Layer = OverlayLayer,
                        ComputeInitialDimensionDistance = false,
                        TestDimensionIntersections = true,
                        TestSceneIntersections = true,
                        TestVisibility= false,
                        MinimalDistance = 0.000,
                        Step = 0.001
                    };

                // merge lists
                return top
                    .Concat(bottom)
                    .Concat(new DimensionDataBatch<Vector2>[] { regulationPositionsAdd });
            }

            /// <summary>
            /// Runs as each render window is added. After the base setup it sets a small padding,
            /// sets the bounding box margin on schema viewers and, outside reports, creates and
            /// subscribes a snapper and a selector.
            /// </summary>
            protected override void DoAddRenderWindow(RenderWindow<Vector2> renderWindow)
            {
                base.DoAddRenderWindow(renderWindow);
                // This dereferences renderWindow before the null check below, so a null window
                // throws here.
                renderWindow.SceneViewer.Padding = new Vector2(0.0025);
                if (renderWindow != null && renderWindow.SceneViewer is SchemaSceneViewer viewer)
                {
                    double horizontalMargin = 0.04;
                    double bottomMargin = 0.05;

                    if (IsInReport)
                    {
                        // In a report the vector becomes (0.04, 0.08), so the half sizes grow by
                        // 0.02 in X1 and 0.04 in X2.
                        bottomMargin = 0.04;
                        horizontalMargin = 0.08;
                    }
                    // The vector is built as (bottomMargin, horizontalMargin), so X1 takes the
                    // bottom margin and X2 the horizontal one.
                    viewer.SceneBoundingBoxMargin = new Vector2(bottomMargin, horizontalMargin);
                }

                // Snapping and selection are only set up on screen, not in reports.
                if (IsInReport == false)
                {
                    /// new <see cref="DragAndDropSnapper"/>
                    var snapper = new DragAndDropSnapper
                    {
                        EnabledSnapTypes = SnapPointType.None,
                        IsEnabled = true,
                        UnitData = UnitData
                    };
                    // The snap hit tolerance is 1e-3 in scene units; the selector below uses 5,
                    // which is assumed to be in a different unit.
                    snapper.SnapParameters.HitTestTolerance = 1e-3;
                    // The snapper starts with the unit that is current at this moment.
                    snapper.Subscribe(this);

                    /// new selector
                    var material = Products.Helper.CreateAirInletMaterial2D();
                    // The same inlet air material is passed as both of the selector's materials.
                    var selector = new Selector(material, material);
                    selector.EnableBoxSelection = false;
                    selector.HitTestTolerance = 5;
                    selector.Subscribe(this);
                    // The selector is enabled only after it has subscribed.
                    selector.IsEnabled = true;
                }
            }
            /// <summary>
            /// Appends up to three label batches for one branch to batches: its border port labels,
            /// its product labels and, for a recuperator whose unit mixes or recirculates air, a
            /// hygiene minimum label. A null branch adds nothing.
            /// </summary>
            private void GetBranchDimensionData(
                List<DimensionDataBatch<Vector2>> batches,
                Branch branch,
                string context,
                bool productDescriptions,
                Predicate<Product> productPredicate,
                bool borderPortDescriptions,
                Vector2 unitNodeCenter,
                SurfaceMaterial<Vector2> material,
                TextMaterial<Vector2> textMaterial)
            {
                if (branch == null)
                {
                    return;
                }

                /// port descriptions
                if (borderPortDescriptions)
                {
                    // The output port is always offered for labelling; the input port is offered
                    // only when branch input editors are hidden.
                    var ports = new List<IConnectionPort>();
                    // With branch input editors shown, the input port label is left off so it
                    // doesn't overlap the editor.
                    if (ShowBranchInputEditors == false)
                    {
                        ports.Add(branch.InputPort);
                    }
                    ports.Add(branch.OutputPort);

                    // The report flag is passed as cutPortName, so port description text is
                    // requested in its cut form in reports.
                    var portDescriptionTopAdd = ProductSchemaControl.CreatePortDescriptionsData(
                        ports,
                        context,
                        IsInReport);
                    // An empty label list adds no batch.
                    if (portDescriptionTopAdd.IsNullOrEmpty() == false)
                    {
                        // Port labels compute an initial distance and are tested against the scene
                        // but not against each other, stepping by 0.002.
                        var portDescriptionDimensions = new DimensionDataBatch<Vector2>(
                            (tm, d) => new DescriptionDimension1(tm))
                        {
                            DimensionsData = portDescriptionTopAdd?.ToArray(),
                            TextMaterial = textMaterial,
                            Material = material,
                            Layer = OverlayLayer,
                            MinimalDistance = 0,
                            Step = 0.002,
                            ComputeInitialDimensionDistance = true,
                            TestDimensionIntersections = false,
                            TestSceneIntersections = true,
                        };
                        batches.Add(portDescriptionDimensions);
                    }
                }

                /// product descriptions
                if (productDescriptions)
                {
                    // When a predicate is given, products is a lazy query; it is enumerated once
                    // by the label builder and again by the recuperator search below.
                    var products = 
                        productPredicate != null ?
                        branch.AllComponents.Where(p => productPredicate(p)) : 
                        branch.AllComponents;
                    // Product labels are anchored at each symbol's world position and point up or
                    // down relative to unitNodeCenter.
                    var productDescriptionTopAdd = ProductSchemaControl.CreateProductsDescriptionsData(
                        UnitData,
                        products,
                        context,
                        unitNodeCenter,
                        (p) => p.AppearanceSchemaSymbolPortData());
                    if (productDescriptionTopAdd.IsNullOrEmpty() == false)
                    {
                        // This batch tests label intersections and sets
                        // AddDimensionIfMaxStepIsReached, leaving the other placement options at
                        // the batch defaults.
                        var portDescriptionDimensions = new DimensionDataBatch<Vector2>(
                            (tm, d) => new DescriptionDimension1(tm))
                        {
                            DimensionsData = productDescriptionTopAdd?.ToArray(),
                            TextMaterial = textMaterial,
                            Material = material,
                            Layer = OverlayLayer,
                            AddDimensionIfMaxStepIsReached = true,
                            TestDimensionIntersections = true,
                        };
                        batches.Add(portDescriptionDimensions);
                    }

                    // Despite its name, this looks for a recuperator product; a hygiene minimum
                    // label is drawn for it only when the unit mixes or recirculates air and has a
                    // regulator.
                    var heater = products.FirstOrDefault(p => p.Specification is Recuperator.Specification);
                    if (heater != null)
                    {

                        /// hygiene minimum description
                        var unitSpecification = (heater.Container.Specification as RecuperatorUnit.Specification);
                        // The hygiene minimum value comes from the specification of the regulator
                        // of the unit that contains the recuperator; without a regulator
                        // specification no label is made.
                        var hygieneMinimumSpecification = (unitSpecification as Units.Specification)?.Regulator?.Specification;
                        if (unitSpecification.HasAirMixing() || 
                            unitSpecification.HasCirculation())
                        {
                            if (hygieneMinimumSpecification != null)
                            {
                                var heaterNode = heater.SchemaSymbolNode();
                                // For a symbol box centred at (0.1, 0.05), the anchor is (0.086,
                                // 0.052) before the parent's global transform maps it into world
                                // space. A null parent or transform leaves the anchor in local
                                // coordinates.
                                var offset = heaterNode.BoundingBox.Position +
                                    new Vector2(-14 / 1000d, 2 / 1000d);
                                heaterNode.Parent?.GlobalTransformation?.TransformPoint(ref offset);

                                // A property value that isn't a string leaves the label value
                                // null.
                                var heaterValue = Products.Helper.HygieneMinimumProperty.Property.GetPropertyValue(hygieneMinimumSpecification, null, true, null) as string;
                                var heaterDescription = new Dimension1Data<Vector2>()
                                {
                                    Value = heaterValue,
                                    Tag = heater
                                };
                                // The single label position points toward -E1 from the anchor.
                                heaterDescription.Positions.Add(new Dimension1Position<Vector2>(offset, Vector2.E1Negated));

                                // This batch turns off the intersection tests, the visibility test
                                // and the initial distance computation that the port labels use.
                                var dimensionDataBatch = new DimensionDataBatch<Vector2>(
                                    (tm, d) => new DescriptionDimension1(tm))
                                    {
                                        DimensionsData = new[] { heaterDescription },
                                        TextMaterial = textMaterial,
                                        Material = material,
                                        Layer = OverlayLayer,
                                        TestDimensionIntersections = false,
                                        TestSceneIntersections = false,
                                        ComputeInitialDimensionDistance=false,
                                        TestVisibility=false
                                    };
                                batches.Add(dimensionDataBatch);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Null whenever SceneViewer is not a SchemaSceneViewerControl; FillScene checks for this
        /// before drawing.
        /// </summary>
        public SchemaSceneViewerControl TypedSceneViewer => SceneViewer as SchemaSceneViewerControl;

        /// <summary>
        /// Handles only PropertyChangedEventManager events that carry a property name. Port events
        /// refresh the overlay; unit events move the port listeners, refresh the overlay or refill
        /// the scene, depending on the property.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var unitData = Unit;
                var propertyName = e.PropertyName();
                // Events without a property name are ignored.
                if (propertyName != null)
                {
                    if (sender is IConnectionPort)
                    {
                        /// branches
                        if ((unitData != null) &&
                            (unitData.RegeneratingBranches == false) &&
                            (string.Equals(propertyName, unitData.CurrentContextFlow)))
                        {
                            // A port refresh needs a unit, no branch regeneration, and a property
                            // name equal to the unit's CurrentContextFlow, so changes to other
                            // port properties are ignored.
                            TypedSceneViewer.UpdateOverlay();
                        }
                    }
                    else if (sender is UnitData)
                    {
                        if (propertyName == "Branches")
                        {
                            /// unregister previously registered changes
                            var propertyChangedEventArgs = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
                            // Only the library's PropertyChangedEventArgs carries the old and new
                            // values; with any other event args the port listeners are left as
                            // they are.
                            if (propertyChangedEventArgs != null)
                            {
                                // Listeners on the old branches' output ports are dropped before
                                // the new ones are added, so replaced branches stop raising
                                // overlay updates.
                                RegisterBranchPortChanges(false, propertyChangedEventArgs.OldValue as IEnumerable<Branch>);
                                RegisterBranchPortChanges(true, propertyChangedEventArgs.NewValue as IEnumerable<Branch>);
                            }
                        }
                        else if (
                            (propertyName.Contains("ImmediateInputPower")) ||
                            (propertyName.Contains("ImmediateRecuperationEffectivity")) ||
                            (propertyName.EndsWith("HygieneMinimum")))
                        {
                            // The power and effectivity names match by substring and the hygiene
                            // minimum name matches by suffix, so longer property names that
                            // contain them also trigger a refresh. Any other unit property changes
                            // nothing here.
                            TypedSceneViewer.UpdateOverlay();
                        }
                        else if (propertyName == "RegeneratingBranches")
                        {
                            // Only the unit currently shown refills the scene; another UnitData
                            // that sends this event is ignored.
                            if (sender == Unit)
                            {
                                // A change to true does nothing here, because FillScene and
                                // UpdateOverlay already skip their work while the flag is set; the
                                // refill when it turns false redraws everything.
                                if (Unit.RegeneratingBranches == false)
                                {
                                    FillScene();
                                }
                            }
                        }
                    }
                }
            }

            // Always reports the event as handled, whatever the manager type.
            return true;
        }
        /// <summary>
        /// Removes this control's listeners from the unit and its branch output ports and, when
        /// register is true, adds them again; a null unit is ignored.
        /// </summary>
        public void RegisterChanges(UnitData unit, bool register)
        {
            if (unit == null)
            {
                return;
            }

            /// not branch ports related
            PropertyChangedEventManager.RemoveListener(unit, this, string.Empty);

            List<Branch> branches = null;
            // Branch ports are only touched once branches exist; otherwise only the unit itself is
            // (un)registered.
            if (unit.AreBranchesGenerated())
            {
                branches = unit.Branches;
            }
            // Branch port listeners are removed whether or not register is true, so a call with
            // false detaches everything.
            RegisterBranchPortChanges(false, branches);

            // Because removal runs first, calling with true twice leaves one registration rather
            // than two. The empty property name makes the unit listener hear every property.
            if (register)
            {
                /// register not branch port related
                PropertyChangedEventManager.AddListener(unit, this, string.Empty);

                RegisterBranchPortChanges(true, branches);
            }
        }
        /// <summary>
        /// Replaces the viewer's scene with a new root that holds productSceneNode and arrows for
        /// the unit's ports. It returns false and leaves the scene untouched when the unit or node
        /// is null or the unit has no ports.
        /// </summary>
        public static bool FillScene(Product unit, ISceneNode<Vector2> productSceneNode, ISceneViewerHost<Vector2> sceneViewer)
        {
            if (unit == null ||
                productSceneNode == null)
            {
                return false;
            }

            var ports = unit.Ports();
            if (ports.IsNullOrEmpty())
            {
                return false;
            }

            // The new root holds the product node plus one arrow per port, and replaces the whole
            // scene in one assignment.
            var newSceneRootNode = new SceneNode<Vector2>();
            newSceneRootNode.Children.Add(productSceneNode);

            /// ports
            foreach (var p in ports)
            {
                // Ports rejected by AddArrowForPort, and ports without schema symbol port data,
                // get no arrow.
                if (p.AddArrowForPort())
                {
                    var portOrientation = p.AppearanceSchemaSymbolPortData();
                    if (portOrientation != null)
                    {
                        IMaterial<Vector2> material = null;
                        /// port orientation
                        if (p.IsAirInletFlowPort())
                        {
                            // Inlet flow ports get the inlet material; every other port gets the
                            // outlet material.
                            material = Products.Helper.CreateSchemaAirInletMaterial();
                        }
                        else
                        {
                            material = Products.Helper.CreateSchemaAirOutletMaterial();
                        }

                        // Tagging the arrow with its port lets tag searches for that port, such as
                        // FindComponentNode, find this node.
                        var arrowNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(Core.Helper.CreateSchemeArrow(), material);
                        arrowNode.Tag = p;


                        // With SymbolSize 0.01, a port at (0.1, 0) facing E1 gets its arrow at
                        // (0.11, 0) when its output is connected and at (0.09, 0) otherwise, since
                        // the offset is added in one case and subtracted in the other.
                        var offset = portOrientation.Position;
                        var transition = MatrixD2.Identity;
                        /// move away from symbol
                        if (p.IsOutputConnected() == true)
                        {
                            // Rotation from E1 is only built when needed, because the arrow shape
                            // points along E1.
                            if (portOrientation.Direction != Vector2.E1)
                            {
                                transition = MatrixD2.Rotation(Vector2.E1, portOrientation.Direction, Vector2.Zero);
                            }
                            // Append applies the translation after the rotation, so the arrow
                            // turns about the origin first and then moves to the port.
                            transition.Append(MatrixD2.Translation(offset + portOrientation.Direction * Products.Helper.SymbolSize));
                        }
                        else
                        {
                            // This branch also runs when IsOutputConnected gives anything other
                            // than true.
                            if (portOrientation.Direction != Vector2.E1)
                            {
                                transition = MatrixD2.Rotation(Vector2.E1, portOrientation.Direction, Vector2.Zero);
                            }
                            transition.Append(MatrixD2.Translation(offset - portOrientation.Direction * Products.Helper.SymbolSize));
                        }
                        
                        /// add node
                        arrowNode.Transform(transition);
                        newSceneRootNode.Children.Add(arrowNode);
                    }
                }
            }
            // Assigning the new root replaces the whole previous scene, including earlier arrows
            // and regulation symbols.
            sceneViewer.SceneManager.Scene = newSceneRootNode;
            // Selection is carried over to the new root before highlights are cleared.
            EnsureSelectedNodes(sceneViewer, newSceneRootNode);

            // Highlights are cleared after the swap, so no node starts out highlighted in the new
            // scene.
            sceneViewer.SceneManager.HighlightedNodes.Clear();

            return true;
        }

        /// <summary>
        /// Products are drawn with their schema symbol appearance.
        /// </summary>
        protected override SceneNodeAppearance<Vector2> GetAppearance(Product product)
        {
            return product.SchemaSymbolAppearance();
        }
        protected override bool FillScene()
        {
            // The unit, context and appearance are read once, so every step below uses the same
            // values.
            var unitData = Unit;
            var context = Context;
            var appearance = Appearance;
            // No drawing while branches regenerate; the RegeneratingBranches handler calls this
            // again once it turns false.
            if (unitData == null || unitData.RegeneratingBranches || appearance == null || TypedSceneViewer==null)
            {
                return false;
            }

            // The appearance node is cloned so material changes and added symbols don't alter the
            // shared appearance.
            var appearanceNode = appearance.SceneNode.Clone(new SceneNodeCloningContext(false, false, 0)) as ISceneNode<Vector2>;

            // Order matters: the scene must be set first so that materials, regulation symbols and
            // valve fixes work on the nodes in place, and the overlay is refreshed last.
            bool result = FillScene(unitData.Unit, appearanceNode, SceneViewer);
            // Materials are set on the cloned appearance node, which now sits inside the new scene
            // root.
            SetBranchMaterials(unitData, appearanceNode, context);
            // Regulation symbols are added under the scene root rather than under the appearance
            // node, and their target nodes are searched for there.
            AddUnitRegulationSymbols(unitData, SceneViewer.SceneManager.Scene);
            // Runs after the regulation symbols are added, and moves the water mixing valve
            // symbols found under the appearance node.
            FixWaterMixingValvePosition(appearanceNode);
            TypedSceneViewer.UpdateOverlay();
            // The result only reports whether the scene itself was built; the later steps don't
            // change it.
            return result;
        }
        /// <summary>
        /// Walks the direct children of node and descends into nested unit products. Recuperator
        /// parts are split between inlet and outlet colours or are all greyed, and other products
        /// take the colour of their branch. Children without a Product tag are skipped together
        /// with their whole subtree, and products in neither branch keep their material.
        /// </summary>
        protected void SetBranchMaterials(UnitData unit, ISceneNode<Vector2> node, string context)
        {
            foreach (var child in node.Children)
            {
                var childProduct = child.Tag as Product;
                if (childProduct == null)
                {
                    continue;
                }

                // Nested units are handled by recursion with the same unit and context.
                if (childProduct.Specification is Units.Specification)
                {
                    SetBranchMaterials(unit, child, context);
                }
                else if (childProduct.Specification is Recuperator.Specification)
                {
                    /// color recuperator parts grey if the recuperator is off
                    var children = child.Children;
                    // With a null context the state isn't checked, and the split inlet and outlet
                    // colours below are used.
                    if (context != null &&
                        childProduct.Specification.State(context) == 0)
                    {
                        /// set all geometry nodes to <see cref="AlvoNor.Products.Helper.CreateSchemaDisabledMaterial"/>
                        for (int i = 0; i < children.Count; i++)
                        {
                            foreach (var geometryNode in children[i].ThisAndAllChildren().OfType<IGeometryNode<Vector2>>())
                            {
                                // A new disabled material is created for each geometry node.
                                geometryNode.Material = Products.Helper.CreateSchemaDisabledMaterial();
                            }
                        }
                    }
                    else
                    {
                        /// set all geometry nodes to inlet/outlet materials
                        var middle = children.Count / 2;
                        // odd is children.Count rounded down to even, so the outlet loop stops
                        // before a trailing middle child; e.g. 5 children: middle 2, odd 4,
                        // children 0-1 inlet, 2-3 outlet, child 4 keeps its material.
                        var odd = children.Count - (children.Count % 2);
                        for (int i = 0; i < middle; i++)
                        {
                            foreach (var geometryNode in children[i].ThisAndAllChildren().OfType<IGeometryNode<Vector2>>())
                            {
                                geometryNode.Material = Products.Helper.CreateSchemaAirInletMaterial();
                            }

                        }
                        for (int i = middle; i < odd; i++)
                        {
                            foreach (var geometryNode in children[i].ThisAndAllChildren().OfType<IGeometryNode<Vector2>>())
                            {
                                geometryNode.Material = Products.Helper.CreateSchemaAirOutletMaterial();
                            }
                        }
                    }
                }
                else
                {
                    // The child's node list includes the child itself, so a product node that is
                    // itself geometry is coloured too.
                    var childProductNodes = child.ThisAndAllChildren();
                    // Inlet membership is tested first, so a product that is in both branches
                    // takes the inlet colours.
                    if (unit.AirInletBranch != null &&
                        unit.AirInletBranch.AllComponents.Contains(childProduct))
                    {
                        var material = Products.Helper.CreateSchemaAirInletMaterial();
                        if (context != null &&
                            childProduct.Specification.State(context) == 0)
                        {
                            material = Products.Helper.CreateSchemaDisabledMaterial();
                        }
                        foreach (var n in childProductNodes)
                        {
                            // Only geometry nodes take a material; other nodes in the subtree are
                            // passed over.
                            if (n is IGeometryNode<Vector2>)
                            {
                                (n as IGeometryNode<Vector2>).Material = material;
                            }
                        }
                    }
                    else if(unit.AirOutletBranch != null &&
                        unit.AirOutletBranch.AllComponents.Contains(childProduct))
                    {
                        var material = Products.Helper.CreateSchemaAirOutletMaterial();
                        if (context != null &&
                            childProduct.Specification.State(context) == 0)
                        {
                            material = Products.Helper.CreateSchemaDisabledMaterial();
                        }
                        foreach (var n in childProductNodes)
                        {
                            if (n is IGeometryNode<Vector2>)
                            {
                                (n as IGeometryNode<Vector2>).Material = material;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Listeners move from the old unit to the new one after the base has handled the change; a
        /// null old or new unit is skipped inside RegisterChanges.
        /// </summary>
        protected override void OnUnitChanged(UnitData oldValue, UnitData newValue)
        {
            base.OnUnitChanged(oldValue, newValue);

            /// move change registration to the new unit
            RegisterChanges(oldValue, false);
            RegisterChanges(newValue, true);
        }
        /// <summary>
        /// Left empty, so this control sets no tooltip from a scene node.
        /// </summary>
        protected override void SetToolTipFromNode(ISceneNode<Vector2> sceneNode)
        {
        }
        /// <summary>
        /// A context change refills the whole scene, because branch and recuperator colours depend
        /// on each product's state in that context.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            FillScene();
        }
        /// <summary>
        /// Forwards Unit and Context changes to the viewer control after the base has handled them.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == "Unit")
            {
                // The viewer's UnitData setter also updates the snapper and rebuilds the overlay.
                TypedSceneViewer.UnitData = Unit;
            }
            else if (propertyName == "Context")
            {
                // The viewer keeps its own Context, which is read while labels are built, so it is
                // set before the overlay is rebuilt.
                TypedSceneViewer.Context = Context;
                TypedSceneViewer.UpdateOverlay();
            }
        }
        /// <summary>
        /// Adds or removes this control as a weak listener for every property of each branch's
        /// output port; a null branch list does nothing.
        /// </summary>
        private void RegisterBranchPortChanges(bool register, IEnumerable<Branch> branches)
        {
            if (branches == null)
            {
                return;
            }

            foreach(var b in branches)
            {
                if (register)
                {
                    // Only output ports are watched; a port that isn't a NotifyPropertyChange is
                    // passed as null.
                    PropertyChangedEventManager.AddListener(b.OutputPort as NotifyPropertyChange, this, string.Empty);
                }
                else
                {
                    PropertyChangedEventManager.RemoveListener(b.OutputPort as NotifyPropertyChange, this, string.Empty);
                }
            }
        }
        /// <summary>
        /// Makes one label for each port that has a non-empty description and schema symbol port
        /// data, anchored at the port position.
        /// </summary>
        private static List<Dimension1Data<Vector2>> CreatePortDescriptionsData(List<IConnectionPort> ports, string context, bool cutPortName)
        {
            var result = new List<Dimension1Data<Vector2>>();
            foreach (var port in ports)
            {
                // The context picks which description text is used, and cutPortName is passed
                // straight through.
                var description = port.GetPortDescription(context, cutPortName);
                if (string.IsNullOrEmpty(description) == false)
                {
                    var portLocation = port.AppearanceSchemaSymbolPortData();
                    if (portLocation != null)
                    {
                        var bd = new Dimension1Data<Vector2>
                        {
                            Value = description,
                            Tag = port
                        };
                        var direction = portLocation.Direction;

                        /// input port, return
                        if (port.InputConnections.IsNullOrEmpty())
                        {
                            direction.Negate();
                        }
                        // The direction is negated once for a port with no input connections and
                        // again here. So with port direction E1, such a port's label points toward
                        // E1, and the label of any other port points toward -E1.
                        bd.Positions.Add(new Dimension1Position<Vector2>(portLocation.Position, direction.Negated));
                        result.Add(bd);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Makes one label for each product that has a schema symbol node and a non-empty
        /// description, anchored at the symbol's world position.
        /// </summary>
        private static List<Dimension1Data<Vector2>> CreateProductsDescriptionsData(
            UnitData unitData,
            IEnumerable<Product> products, 
            string contextId, 
            Vector2 unitNodeCenter,
            Func<IConnectionPort, PortOrientation<Vector2>> getPortOrientation)
        {
            var result = new List<Dimension1Data<Vector2>>();
            foreach (var p in products)
            {
                // Products without a schema symbol node get no label.
                var appearanceSchemaSymbolNode = p.SchemaSymbolNode();
                if (appearanceSchemaSymbolNode == null)
                {
                    continue;
                }

                /// add a dimension for every product
                var description = unitData.GetProductDescription(p, contextId, false);
                if (string.IsNullOrEmpty(description) == false)
                {
                    //  compute offset
                    var offset = appearanceSchemaSymbolNode.BoundingBox.Position;
                    // The parent's global transform maps the local box position into world space;
                    // with no parent or transform, the local position is used.
                    appearanceSchemaSymbolNode.Parent?.GlobalTransformation?.TransformPoint(ref offset);

                    // Labels at or below the recuperator's X2 point toward -E2, and the others
                    // toward +E2.
                    var direction = offset.X2 <= unitNodeCenter.X2 ? Vector2.E2Negated : Vector2.E2;

                    var bd = new Dimension1Data<Vector2>
                    {
                        Value = description,
                        Tag = p
                    };
                    // With unitNodeCenter at X2 0.05, a symbol at X2 0.03 or exactly 0.05 gets a
                    // label pointing toward -E2, and a symbol at 0.08 gets one pointing toward
                    // +E2.
                    bd.Positions.Add(new Dimension1Position<Vector2>(offset, direction));
                    result.Add(bd);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds position labels for the components of the first MAR component whose specification
        /// is a CompoundSpecification, using nodes found by tag in unitSceneNode.
        /// </summary>
        private static List<Dimension1Data<Vector2>> GetRegulationDimensionData(UnitData unitData, ISceneNode<Vector2> unitSceneNode)
        {
            var result = new List<Dimension1Data<Vector2>>();

            // Only a compound spec control system has position labels; without one the list is
            // empty.
            var regulation = unitData.MARComponents.FirstOrDefault(p => p.Specification is CompoundSpecification);
            if (regulation == null)
            {
                return result;
            }

            foreach (var product in (regulation.Specification as CompoundSpecification).Data.Components)
            {
                // Components whose current position string is null or empty get no label.
                var value = product.Position().CurrentOrDefault();
                if (string.IsNullOrEmpty(value) == false)
                {
                    /// symbol node
                    var appearanceSchemaSymbolNode = FindComponentNode(unitSceneNode, product);
                    // Components with no node tagged with them in the scene, and components whose
                    // node has no global bounding box, are skipped.
                    if (appearanceSchemaSymbolNode != null)
                    {
                        var bb = appearanceSchemaSymbolNode.GlobalBoundingBox;
                        if (bb != null)
                        {
                            //  compute offset
                            var offset = bb.Position;

                            var bd = new Dimension1Data<Vector2>
                            {
                                Value = value,
                                Tag = product
                            };
                            var direction = Vector2.E2;
                            if (product.Specification is WaterMixingValve.Specification)
                            {
                                direction = Vector2.E1;
                            }
                            else
                            {
                                // Apart from the mixing valve, labels start at the symbol's top
                                // edge in X2.
                                offset.X2 = bb.MaxCorner.X2;
                            }

                            // The label "S1" always points toward -E1, overriding the direction
                            // chosen above.
                            if (value == "S1")
                            {
                                direction = Vector2.E1Negated;
                            }

                            // For a box centred at (0.2, 0.1) with its top edge at X2 0.12, a
                            // component labelled S2 is anchored at (0.2, 0.12) pointing +E2, and a
                            // non-valve labelled S1 is anchored at the same point pointing -E1. A
                            // mixing valve is anchored at (0.2, 0.1) pointing +E1.
                            bd.Positions.Add(new Dimension1Position<Vector2>(offset, direction));
                            result.Add(bd);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Moves the product held by each water mixing valve property beside its owner's node, on
        /// the side where the owner lies relative to the recuperator in X2. It returns true on
        /// every path, so the result doesn't tell whether anything moved.
        /// </summary>
        protected bool FixWaterMixingValvePosition(ISceneNode<Vector2> unitNode)
        {
            var unitData = Unit;
            if ((unitData == null) ||
                (unitData.IsEmpty) ||
                (unitData.WaterMixingValveProperties.IsNullOrEmpty()))
            {
                // With no unit, an empty unit or no water mixing valve properties, there is
                // nothing to move.
                return true;
            }

            var recuperator = unitData.Components.FirstOrDefault(c => c.Specification is RecuperatorUnit.Specification);
            if (recuperator == null)
            {
                // With no recuperator unit, the first component serves as the reference; if there
                // are no components this stays null.
                recuperator = unitData.Components.FirstOrDefault();
            }
            // Falls back to 0 when no node carries the recuperator's tag or the node has no
            // bounding box.
            var recuperatorOffsetX = unitNode.ThisAndAllChildren().FirstOrDefault(n => n.Tag == recuperator)?.BoundingBox?.Position.X2 ?? 0.0;

            foreach (var waterMixingValve in unitData.WaterMixingValveProperties)
            {
                var unitProduct = waterMixingValve.Owner;
                // The property is read for its owner; a value that isn't a Product is skipped.
                var product = waterMixingValve[unitProduct] as Product;
                if (product == null)
                {
                    continue;
                }

                // The owner's node and the product's symbol node are both looked up by tag in
                // unitNode.
                var appearanceSceneNode = unitNode.ThisAndAllChildren().FirstOrDefault(n => n.Tag == unitProduct);
                var appearanceSchemaSymbolNode = FindComponentNode(unitNode, product);

                // appearanceSceneNode is not null-checked; a water mixing valve whose owner has no
                // node in the tree reaches this call with null.
                var center = appearanceSceneNode.GetCenterInWorldSpace();
                // With the recuperator node at X2 0.05, an owner centred at X2 0.08 is on the left
                // side and one at 0.03 is not. With SymbolSize 0.01 and SymbolSpacing 0.004, the
                // symbol then moves 0.012 up or down in X2.
                var onLeftSide = center.X2 > recuperatorOffsetX;

                if (appearanceSchemaSymbolNode != null)
                {
                    Vector2 additionalOffset;
                    if (onLeftSide)
                    {
                        // The regulator is pushed one symbol size plus half the spacing along X2,
                        // toward the side the unit sits on.
                        additionalOffset = new Vector2(0, Products.Helper.SymbolSize + Products.Helper.SymbolSpacing / 2);
                    }
                    else
                    {
                        additionalOffset = new Vector2(0, -Products.Helper.SymbolSize - Products.Helper.SymbolSpacing / 2);
                    }
                    // onLeftSide is also passed as the rotate flag, so a symbol on the left side
                    // is turned by half a turn before it is moved.
                    TransformRegulationSymbol(
                        appearanceSceneNode,
                        appearanceSchemaSymbolNode,
                        onLeftSide,
                        additionalOffset);
                }
            }

            return true;
        }


        /// <summary>
        /// Adds control-system symbols for the first regulator among the unit's MAR components
        /// whose specification one of the three helpers below handles; a null unit or scene node
        /// adds nothing.
        /// </summary>
        protected static void AddUnitRegulationSymbols(UnitData unit, ISceneNode<Vector2> unitSceneNode)
        {
            if (unit == null ||
                unitSceneNode == null)
            {
                return;
            }

            // Only the first product whose spec is DIGIREG, MINIREG or CORRIGO adds symbols; the
            // method returns right after it, so later regulators are ignored.
            foreach (var p in unit.MARComponents)
            {
                var spec = p.Specification;
                if (spec is DIGIREG.Specification)
                {
                    /// add DIGIREG regulation symbols
                    AddDigiregRegulationSymbols(unit, unitSceneNode, p);
                    return;
                }

                if(spec is MINIREG.Specification)
                {
                    /// add MINIREG regulation symbols
                    AddMiniregRegulationSymbols(unit, unitSceneNode, p);
                    return;
                }

                if (spec is CORRIGO.Specification)
                {
                    /// add CORRIGO regulation symbols
                    AddCorrigoRegulationSymbols(unit, unitSceneNode, p);
                    return;
                }
            }
            return;
        }

        private static void AddCorrigoRegulationSymbols(UnitData unit, ISceneNode<Vector2> unitSceneNode, Product corrigo)
        {
            // The dispatcher only calls this for a matching specification, so the cast yields a
            // value there.
            CORRIGO.Specification corrigoSpecification = corrigo.Specification as CORRIGO.Specification;

            // CORRIGO passes no external inlet input sensor and no water cooler regulator, so
            // those symbols never appear for it.
            AddRegulationSymbols(unit, unitSceneNode,
                corrigo,
                corrigoSpecification.Data.RecuperatorIcingSensor,
                corrigoSpecification.Data.InletFilterPressureSensor,
                corrigoSpecification.Data.InletFanPressureSensor,
                null,
                corrigoSpecification.Data.InletInputThermalSensor,
                corrigoSpecification.Data.InletOutputThermalSensor,
                corrigoSpecification.Data.ExternalInletOutputThermalSensor,
                corrigoSpecification.Data.ExhaustFilterPressureSensor,
                corrigoSpecification.Data.ExhaustInputThermalSensor,
                corrigoSpecification.Data.ExhaustOutputThermalSensor,
                corrigoSpecification.Data.WaterHeaterIcingSensor,
                corrigoSpecification.Data.WaterHeaterRegulator,
                null);
        }

        private static void AddMiniregRegulationSymbols(UnitData unit, ISceneNode<Vector2> unitSceneNode, Product minireg)
        {
            // As with the other helpers, the cast succeeds for calls that come from the
            // dispatcher.
            MINIREG.Specification miniregSpecification = minireg.Specification as MINIREG.Specification;
            Product temperatureSensor = miniregSpecification.Data.ExternalInletOutputThermalSensor;
            // When the main regulation runs from the recuperator sensors, the external outlet
            // temperature sensor is left off the drawing.
            if (miniregSpecification.Value<RegulationMainSystem>(Products.Helper.RegulationMainSystemProperty) == RegulationMainSystem.FromRecuperatorSensors)
            {
                temperatureSensor = null;
            }

            // The external inlet input sensor is passed as null here; of the three helpers, only
            // the last one supplies it.
            AddRegulationSymbols(unit, unitSceneNode,
                minireg,
                miniregSpecification.Data.RecuperatorIcingSensor,
                miniregSpecification.Data.InletFilterPressureSensor,
                miniregSpecification.Data.InletFanPressureSensor,
                null,
                miniregSpecification.Data.InletInputThermalSensor,
                miniregSpecification.Data.InletOutputThermalSensor,
                temperatureSensor,
                miniregSpecification.Data.ExhaustFilterPressureSensor,
                miniregSpecification.Data.ExhaustInputThermalSensor,
                miniregSpecification.Data.ExhaustOutputThermalSensor,
                miniregSpecification.Data.WaterHeaterIcingSensor,
                miniregSpecification.Data.WaterHeaterRegulator,
                miniregSpecification.Data.WaterCoolerRegulator);
        }

        private static void AddDigiregRegulationSymbols(UnitData unit, ISceneNode<Vector2> unitSceneNode, Product digireg)
        {
            DIGIREG.Specification digiregSpecification = digireg.Specification as DIGIREG.Specification;
            Product temperatureSensor = digiregSpecification.Data.ExternalInletOutputThermalSensor;
            // Same rule as for MINIREG: the external outlet sensor is hidden when regulation comes
            // from the recuperator sensors.
            if (digiregSpecification.Value<RegulationMainSystem>(Products.Helper.RegulationMainSystemProperty) == RegulationMainSystem.FromRecuperatorSensors)
            {
                temperatureSensor = null;
            }

            AddRegulationSymbols(unit, unitSceneNode,
                digireg,
                digiregSpecification.Data.RecuperatorIcingSensor,
                digiregSpecification.Data.InletFilterPressureSensor,
                digiregSpecification.Data.InletFanPressureSensor,
                digiregSpecification.Data.ExternalInletInputThermalSensor,
                digiregSpecification.Data.InletInputThermalSensor,
                digiregSpecification.Data.InletOutputThermalSensor,
                temperatureSensor,
                digiregSpecification.Data.ExhaustFilterPressureSensor,
                digiregSpecification.Data.ExhaustInputThermalSensor,
                digiregSpecification.Data.ExhaustOutputThermalSensor,
                digiregSpecification.Data.WaterHeaterIcingSensor,
                digiregSpecification.Data.WaterHeaterRegulator,
                digiregSpecification.Data.WaterCoolerRegulator);
        }
        /// <summary>
        /// Collects the branch components and heaters from the unit's recuperator unit, or else
        /// from a unit with a heater, and places the recuperator icing sensor. It then adds the
        /// inlet, exhaust, water heater and water cooler symbols, in that order, each as a clone
        /// added as a child of unitSceneNode.
        /// </summary>
        private static void AddRegulationSymbols(
            UnitData unit, 
            ISceneNode<Vector2> unitSceneNode, 
            Product regulator, 
            Product recuperatorIcingSensor,
            Product inletFilterPressureSensor,
            Product inletFanPressureSensor,
            Product externalInletInputThermalSensor,
            Product inletInputThermalSensor,
            Product inletOutputThermalSensor,
            Product externalInletOutputThermalSensor,
            Product exhaustFilterPressureSensor,
            Product exhaustInputThermalSensor,
            Product exhaustOutputThermalSensor,
            Product waterHeaterIcingSensor,
            Product waterHeaterRegulator,
            Product waterCoolerRegulator)
        {

            // These stay null when the unit has neither kind of unit component, and each helper
            // below then returns without adding symbols.
            IEnumerable<Product> recuperatorAirInletComponents = null, recuperatorAirExhaustComponents = null;
            Product waterHeater = null, waterCooler = null;
            Vector2 recuperatorCenter = Vector2.Zero;
            // Only a recuperator unit supplies exhaust components and a cooler; for a unit with a
            // heater, the exhaust and cooler symbols are skipped because those values stay null.
            var recuperator = unit.Components.FirstOrDefault(c => c.Specification is RecuperatorUnit.Specification);

            if (recuperator == null)
            {
                // A unit with a heater is only looked for when no recuperator unit is found.
                var unitWithHeater = unit.Components.FirstOrDefault(c => c.Specification is UnitWithHeater.Specification);
                if (unitWithHeater != null)
                {
                    var unitWithHeaterSpec = (unitWithHeater.Specification as UnitWithHeater.Specification);
                    // For a unit with a heater, all of its content is treated as inlet components.
                    recuperatorAirInletComponents = unitWithHeaterSpec.Data.ProductContent;
                    // Only the first water heater in the content is used.
                    waterHeater = unitWithHeaterSpec.Data.ProductContent.FirstOrDefault(p => p.Specification is WaterHeater.Specification);
                }
            }
            else
            {
                var recuperatorSpecification = (recuperator.Specification as RecuperatorUnit.Specification);
                // Inlet and exhaust components come from the recuperator unit's own lists, while
                // the heater and cooler are the first of each kind in its content.
                recuperatorAirInletComponents = recuperatorSpecification.Data.AirInletComponents;
                recuperatorAirExhaustComponents = recuperatorSpecification.Data.AirExhaustComponents;
                waterHeater = recuperatorSpecification.Data.ProductContent.FirstOrDefault(p => p.Specification is WaterHeater.Specification);
                waterCooler = recuperatorSpecification.Data.ProductContent.FirstOrDefault(p => p.Specification is Cooler.Specification);

                if (recuperatorIcingSensor != null)
                {
                    // AllChildren leaves out unitSceneNode itself, and the match is on the
                    // recuperator component, not on the recuperator unit.
                    var recuperatorNode = unitSceneNode.AllChildren().FirstOrDefault(n => n.Tag is Product product &&
                        product.Specification is Recuperator.Specification);
                    if (recuperatorNode != null)
                    {
                        recuperatorCenter = recuperatorNode.GetCenterInWorldSpace();
                        // The symbol is cloned, so the product's own schema node stays untouched
                        // when this clone is moved and recoloured.
                        var appearanceSchemaSymbolNode = recuperatorIcingSensor.SchemaSymbolNode().CloneOrDefault(null);
                        if (appearanceSchemaSymbolNode != null)
                        {
                            // With SymbolSize s the first edge is s*2/sqrt(2) = s*sqrt(2), and
                            // halfEdgeLength = sqrt(2*2s^2)/2 = s; e.g. s = 0.01 gives an offset
                            // of 0.01.
                            var diagonalLength = Math.Sqrt(2.0);
                            var firstEdgeLength = Products.Helper.SymbolSize * 2 / diagonalLength;
                            // The result is half the diagonal of a square whose side is
                            // firstEdgeLength.
                            var halfEdgeLength = Math.Sqrt(2.0 * firstEdgeLength * firstEdgeLength) / 2;
                            // The icing sensor is not rotated and sits halfEdgeLength above the
                            // recuperator node's world translation in X2.
                            TransformRegulationSymbol(
                                recuperatorNode,
                                appearanceSchemaSymbolNode,
                                false,
                                new Vector2(0, halfEdgeLength));
                            unitSceneNode.Children.Add(appearanceSchemaSymbolNode);
                        }
                    }
                }
            }

            // Besides the sensors, the inlet helper draws the link between the fan and the
            // electric heater, tagged with the regulator.
            AddInletBranchRegulationSymbols(
                unit,
                unitSceneNode,
                regulator,
                inletFilterPressureSensor,
                inletFanPressureSensor,
                externalInletInputThermalSensor,
                inletInputThermalSensor,
                inletOutputThermalSensor,
                externalInletOutputThermalSensor,
                recuperatorAirInletComponents);
            // The exhaust helper takes only the filter pressure sensor and the two thermal
            // sensors; its components are null for a unit with a heater.
            AddExhaustBranchRegulationSymbols(
                unit,
                unitSceneNode,
                exhaustFilterPressureSensor,
                exhaustInputThermalSensor,
                exhaustOutputThermalSensor,
                recuperatorAirExhaustComponents);

            // The heater and cooler helpers take recuperatorCenter as their side reference.
            AddWaterHeaterRegulationSymbols(unit,
                unitSceneNode,
                recuperatorCenter,
                waterHeater,
                waterHeaterIcingSensor,
                waterHeaterRegulator);
            AddWaterCoolerRegulationSymbols(
                unit,
                unitSceneNode,
                recuperatorCenter,
                waterCooler,
                waterCoolerRegulator);
        }
        /// <summary>
        /// Recolours a regulation symbol with the MAR material and places it at the target's world
        /// translation plus additionalOffset, optionally turned by half a turn; a null symbol is
        /// ignored.
        /// </summary>
        private static void TransformRegulationSymbol(
            ISceneNode<Vector2> targetNode, 
            ISceneNode<Vector2> regulationSymbol,
            bool rotate,
            Vector2 additionalOffset)
        {
            if (regulationSymbol == null)
            {
                return;
            }

            // Every symbol passed here is recoloured with the control-system material and loses
            // its previous material.
            foreach (var geometryNode in regulationSymbol.ThisAndAllChildren().OfType<IGeometryNode<Vector2>>())
            {
                geometryNode.Material = Products.Helper.CreateSchemaMARMaterial();
            }

            // A null target puts the symbol at additionalOffset from the scene origin.
            var globalTransform = (targetNode != null) ? targetNode.GlobalTransformation.ToMatrixD2() : MatrixD2.Identity;
            // Only the target's translation is used; any rotation or scale of the target is
            // dropped, so the symbol keeps its own orientation.
            var transition = MatrixD2.Translation(globalTransform.TransformPoint(Vector2.Zero) + additionalOffset);
            if (rotate)
            {
                // Prepend applies the half-turn about the origin before the translation, so the
                // symbol turns in place and is then moved.
                transition.Prepend(MatrixD2.Rotation(Math.PI, Vector2.Zero));
            }
            // The node's transformation is overwritten, so any transform the clone carried is
            // replaced. For example, a target translation of (0.3, 0.1) with an offset of (0,
            // 0.012) puts the symbol's origin at (0.3, 0.112), and with rotate a local point (a,
            // b) first becomes (-a, -b).
            regulationSymbol.Transformation = transition;
        }
        /// <summary>
        /// Returns the first node in sceneNode's subtree, sceneNode itself included, whose Tag ==
        /// the given object; returns null when none matches or sceneNode is null.
        /// </summary>
        private static ISceneNode<Vector2> FindComponentNode(
            ISceneNode<Vector2> sceneNode, 
            object tag)
        {
            if (sceneNode == null)
            {
                return null;
            }

            return sceneNode
                .ThisAndAllChildren()
                .FirstOrDefault(n => n.Tag == tag);
        }
        /// <summary>
        /// Places the inlet branch sensor symbols around the filter, the fan and the branch's input
        /// and output port nodes, mirrored by branch direction, and joins the fan and the electric
        /// heater with a polyline. It returns false without adding anything when the branch or its
        /// component list is null, and true otherwise.
        /// </summary>
        private static bool AddInletBranchRegulationSymbols(UnitData unit,
            ISceneNode<Vector2> sceneNode,
            Product regulation,
            Product inletFilterPressureSensor,
            Product inletFanPressureSensor,
            Product externalInletInputThermalSensor,
            Product inletInputThermalSensor, 
            Product inletOutputThermalSensor,
            Product externalInletOutputThermalSensor,
            IEnumerable<Product> branchComponents)
        {
            var branch = unit.AirInletBranch;
            if (branch == null ||
                branchComponents == null)
            {
                return false;
            }

            // The inlet is treated as on the left when its input port arrow points toward +X1;
            // every inlet sensor offset below is mirrored on this flag.
            bool inletBranchLeft = branch.InputPort.AppearanceSchemaSymbolPortData().Direction.X1 > 0;

            // The first fan in the components is used for the polyline and is looked up again
            // below for the fan pressure sensor.
            var fan = branchComponents.FirstOrDefault(c => c.Specification is Fan.Specification);
            // Despite its name, this variable holds the first electric heater in the branch.
            var waterHeater = branchComponents.FirstOrDefault(c => c.Specification is ElectricHeater.Specification);
            // When both a fan and an electric heater are present, a polyline joins their symbols:
            // it drops half a symbol below each centre, then goes a further SymbolSpacing down.
            if (fan != null && waterHeater != null)
            {
                // With SymbolSize 0.01 and SymbolSpacing 0.004, a fan centred at (0.1, 0.2) gives
                // the polyline points (0.1, 0.195) and then (0.1, 0.191), and the heater end
                // mirrors that.
                var support = new Vector2(0, Products.Helper.SymbolSize / 2);
                // These centres come from the products' own schema symbol nodes, not from nodes
                // found in sceneNode.
                var fanSymbolLocation = fan.SchemaSymbolNode().GetCenterInWorldSpace() - support;
                var heaterSymbolLocation = waterHeater.SchemaSymbolNode().GetCenterInWorldSpace() - support;

                var polyline = new Polyline();
                polyline.Points.Add(fanSymbolLocation);
                polyline.Points.Add(fanSymbolLocation + new Vector2(0, -Products.Helper.SymbolSpacing));
                polyline.Points.Add(heaterSymbolLocation + new Vector2(0, -Products.Helper.SymbolSpacing));
                polyline.Points.Add(heaterSymbolLocation);

                // The polyline node gets no material here and is tagged with the regulator, so it
                // can be matched back to the regulator.
                var regulationSymbol = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(polyline, null);
                regulationSymbol.Tag = regulation;
                sceneNode.Children.Add(regulationSymbol);
            }

            if (inletFilterPressureSensor != null)
            {
                var filter = branchComponents.FirstOrDefault(p => p.Specification is Filter.Specification);
                if (filter != null)
                {
                    var filterNode = FindComponentNode(sceneNode, filter);
                    var inletFilterPressureSensorNode = inletFilterPressureSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (inletFilterPressureSensorNode != null)
                    {
                        Vector2 additionalOffset;
                        if (inletBranchLeft)
                        {
                            // With SymbolSize 0.01, the filter sensor sits 0.005 toward +X1 when
                            // the branch runs left and 0.005 toward -X1 otherwise, level with the
                            // filter node's translation.
                            additionalOffset = new Vector2(Products.Helper.SymbolSize / 2, 0);
                        }
                        else
                        {
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize / 2, 0);
                        }



                        TransformRegulationSymbol(
                            filterNode,
                            inletFilterPressureSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(inletFilterPressureSensorNode);
                    }
                }
            }

            if (inletFanPressureSensor != null)
            {
                var inletFan = branchComponents.FirstOrDefault(p => p.Specification is Fan.Specification);
                if (inletFan != null)
                {
                    var fanNode = FindComponentNode(sceneNode, inletFan); 
                    var inletFanPressureSensorNode = inletFanPressureSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (inletFanPressureSensorNode != null)
                    {
                        Vector2 additionalOffset;
                        if (inletBranchLeft)
                        {
                            // The fan sensor sits SymbolSize / 1.5 along X1, about 0.00667 for a
                            // size of 0.01, with the same side rule as the filter sensor.
                            additionalOffset = new Vector2(Products.Helper.SymbolSize / 1.5, 0);
                        }
                        else
                        {
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize / 1.5, 0);
                        }

                        TransformRegulationSymbol(
                            fanNode,
                            inletFanPressureSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(inletFanPressureSensorNode);
                    }
                }
            }

            // Port-side sensors need the port's own node in the tree; if the input port has no
            // node, both input sensors are skipped.
            var inletInputPortSensorNode = FindComponentNode(sceneNode, branch.InputPort);
            if (inletInputPortSensorNode != null)
            {
                if (externalInletInputThermalSensor != null)
                {
                    var externalInletInputThermalSensorNode = externalInletInputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (externalInletInputThermalSensorNode != null)
                    {
                        Vector2 additionalOffset = Vector2.Zero;
                        if (inletBranchLeft)
                        {
                            // The external input sensor sits half a symbol up in X2 and half a
                            // symbol along X1, toward -X1 when the branch runs left.
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize / 2, Products.Helper.SymbolSize * 0.5);
                            
                        }
                        else
                        {
                            additionalOffset = new Vector2(Products.Helper.SymbolSize / 2, Products.Helper.SymbolSize * 0.5);
                        }

                        TransformRegulationSymbol(
                            inletInputPortSensorNode,
                            externalInletInputThermalSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(externalInletInputThermalSensorNode);
                    }
                }

                if (inletInputThermalSensor != null)
                {
                    var inletInputThermalSensorNode = inletInputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (inletInputThermalSensorNode != null)
                    {
                        Vector2 additionalOffset = Vector2.Zero;
                        if (inletBranchLeft)
                        {
                            // For a left-running branch the input sensor moves one symbol toward
                            // +X1, while the output sensor below uses the opposite sign for the
                            // same flag.
                            additionalOffset = new Vector2(Products.Helper.SymbolSize, 0);
                        }
                        else
                        {
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize, 0);
                        }

                        TransformRegulationSymbol(
                            inletInputPortSensorNode,
                            inletInputThermalSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(inletInputThermalSensorNode);
                    }
                }

            }

            // The output port node is looked up separately; without it, both output sensors are
            // skipped.
            var inletOutputPortSensorNode = FindComponentNode(sceneNode, branch.OutputPort);
            if (inletOutputPortSensorNode != null)
            {
                if (inletOutputThermalSensor != null)
                {
                    var inletOutputThermalSensorNode = inletOutputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (inletOutputThermalSensorNode != null)
                    {
                        Vector2 additionalOffset;
                        if (inletBranchLeft)
                        {
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize, 0);
                        }
                        else
                        {
                            additionalOffset = new Vector2(Products.Helper.SymbolSize, 0);
                        }

                        TransformRegulationSymbol(
                            inletOutputPortSensorNode,
                            inletOutputThermalSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(inletOutputThermalSensorNode);
                    }
                }

                if (externalInletOutputThermalSensor != null)
                {
                    var externalInletOutputThermalSensorNode = externalInletOutputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if (externalInletOutputThermalSensorNode != null)
                    {
                        Vector2 additionalOffset;
                        if (inletBranchLeft)
                        {
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize * 0.5, -Products.Helper.SymbolSize * 1.5);
                        }
                        else
                        {
                            // Unlike the other mirrored offsets, the X1 part here is not the
                            // negation of the left case (-0.5 vs -1 symbol size), so the
                            // right-side placement is not symmetric.
                            additionalOffset = new Vector2(-Products.Helper.SymbolSize, -Products.Helper.SymbolSize * 1.5);
                        }

                        TransformRegulationSymbol(
                            inletOutputPortSensorNode,
                            externalInletOutputThermalSensorNode,
                            false,
                            additionalOffset);
                        sceneNode.Children.Add(externalInletOutputThermalSensorNode);
                    }
                }
            }

            // Returns true even when no symbol was added.
            return true;
        }

        /// <summary>
        /// Places the water heater icing sensor and regulator symbols next to the heater's node in
        /// sceneNode, on a side chosen by comparing the heater's world X2 with sceneCenter; a null
        /// heater adds nothing.
        /// </summary>
        private static void AddWaterHeaterRegulationSymbols(
            UnitData unit,
            ISceneNode<Vector2> sceneNode,
            Vector2 sceneCenter,
            Product waterHeater,
            Product waterHeaterIcingSensor,
            Product waterHeaterRegulator)
        {
            if (waterHeater == null)
            {
                return;
            }

            var waterHeaterNode = FindComponentNode(sceneNode, waterHeater);

            // waterHeaterNode is not null-checked; a heater with no node in sceneNode reaches this
            // call with null.
            var center = waterHeaterNode.GetCenterInWorldSpace();
            // The side is decided by comparing X2 with sceneCenter, which stays zero when there is
            // no recuperator node or no icing sensor.
            var onLeftSide = center.X2 > sceneCenter.X2;

            if (waterHeaterIcingSensor != null)
            {
                var waterHeaterIcingSensorNode = waterHeaterIcingSensor.SchemaSymbolNode().CloneOrDefault(null);
                if (waterHeaterIcingSensorNode != null)
                {
                    Vector2 additionalOffset;
                    if (onLeftSide)
                    {
                        // With SymbolSize 0.01, the icing sensor goes to (-0.00667, 0.015) from
                        // the heater's translation on the left side and to (-0.00667, -0.015)
                        // otherwise; X1 is the same for both sides.
                        additionalOffset = new Vector2(-Products.Helper.SymbolSize / 1.5, Products.Helper.SymbolSize * 1.5);
                    }
                    else
                    {
                        additionalOffset = new Vector2(-Products.Helper.SymbolSize / 1.5, -Products.Helper.SymbolSize * 1.5);
                    }

                    // The icing sensor is never rotated.
                    TransformRegulationSymbol(
                        waterHeaterNode,
                        waterHeaterIcingSensorNode,
                        false,
                        additionalOffset);
                    sceneNode.Children.Add(waterHeaterIcingSensorNode);
                }
            }

            if (waterHeaterRegulator != null)
            {
                var waterHeaterRegulatorNode = waterHeaterRegulator.SchemaSymbolNode().CloneOrDefault(null);
                if (waterHeaterRegulatorNode != null)
                {
                    Vector2 additionalOffset;
                    if (onLeftSide)
                    {
                        // With SymbolSize 0.01 and SymbolSpacing 0.004, the regulator moves 0.012
                        // up in X2 on the left side and 0.012 down otherwise.
                        additionalOffset = new Vector2(0, Products.Helper.SymbolSize + Products.Helper.SymbolSpacing / 2);
                    }
                    else
                    {
                        additionalOffset = new Vector2(0, -Products.Helper.SymbolSize - Products.Helper.SymbolSpacing / 2);
                    }

                    // onLeftSide doubles as the rotate flag, so symbols on the left side are
                    // turned by half a turn.
                    TransformRegulationSymbol(
                        waterHeaterNode,
                        waterHeaterRegulatorNode,
                        onLeftSide,
                        additionalOffset);
                    sceneNode.Children.Add(waterHeaterRegulatorNode);
                }
            }
        }
        /// <summary>
        /// AddRegulationSymbols passes the water cooler and its regulator to the two product
        /// parameters. The regulator symbol is placed exactly as the water heater regulator is, and
        /// there is no icing sensor step.
        /// </summary>
        private static void AddWaterCoolerRegulationSymbols(
            UnitData unit,
            ISceneNode<Vector2> sceneNode,
            Vector2 sceneCenter,
            Product waterHeater,
            Product waterHeaterRegulator)
        {
            if (waterHeater == null)
            {
                return;
            }

            var waterHeaterNode = FindComponentNode(sceneNode, waterHeater);

            // The same side test as for the water heater is used, with the same zero fallback for
            // sceneCenter.
            var center = waterHeaterNode.GetCenterInWorldSpace();
            var onLeftSide = center.X2 > sceneCenter.X2;

            if (waterHeaterRegulator != null)
            {
                var waterHeaterRegulatorNode = waterHeaterRegulator.SchemaSymbolNode().CloneOrDefault(null);
                if (waterHeaterRegulatorNode != null)
                {
                    Vector2 additionalOffset;
                    if (onLeftSide)
                    {
                        additionalOffset = new Vector2(0, Products.Helper.SymbolSize + Products.Helper.SymbolSpacing / 2);
                    }
                    else
                    {
                        additionalOffset = new Vector2(0, -Products.Helper.SymbolSize - Products.Helper.SymbolSpacing / 2);
                    }

                    // As for the heater regulator, a symbol on the left side is turned by half a
                    // turn.
                    TransformRegulationSymbol(
                        waterHeaterNode,
                        waterHeaterRegulatorNode,
                        onLeftSide,
                        additionalOffset);
                    sceneNode.Children.Add(waterHeaterRegulatorNode);
                }
            }
        }
        /// <summary>
        /// Places the exhaust branch sensors beside the filter node and the branch's input and
        /// output port nodes with fixed offsets. It returns false when the branch or the component
        /// list is null, and true otherwise.
        /// </summary>
        private static bool AddExhaustBranchRegulationSymbols(UnitData unit,
            ISceneNode<Vector2> sceneNode,
            Product exhaustFilterPressureSensor,
            Product exhaustInputThermalSensor,
            Product exhaustOutputThermalSensor,
            IEnumerable<Product> branchComponents)
        {
            var branch = unit.AirOutletBranch;
            if (branch == null ||
                branchComponents == null)
            {
                return false;
            }

            if (exhaustFilterPressureSensor != null)
            {
                var filter = branchComponents.FirstOrDefault(p => p.Specification is Filter.Specification);
                if (filter != null)
                {
                    var filterNode = FindComponentNode(sceneNode, filter);
                    var exhaustFilterPressureSensorNode = exhaustFilterPressureSensor.SchemaSymbolNode().CloneOrDefault(null);
                    if(exhaustFilterPressureSensorNode != null)
                    {
                        // The exhaust side uses fixed offsets that are not mirrored by branch
                        // direction, unlike the inlet side.
                        TransformRegulationSymbol(
                            filterNode,
                            exhaustFilterPressureSensorNode,
                            false,
                            new Vector2(Products.Helper.SymbolSize / 2, 0));
                        sceneNode.Children.Add(exhaustFilterPressureSensorNode);
                    }
                }
            }


            // Despite the name, this is the input port's node; the sensor clone is placed relative
            // to it.
            var exhaustInputThermalSensorNode = FindComponentNode(sceneNode, branch.InputPort);
            if (exhaustInputThermalSensorNode != null && exhaustInputThermalSensor != null)
            {
                var exhaustInputThermalSensorNodeClone = exhaustInputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                if (exhaustInputThermalSensorNodeClone != null)
                {
                    // The input sensor sits one symbol toward +X1 from its port node, and the
                    // output sensor below sits one symbol toward -X1.
                    TransformRegulationSymbol(
                        exhaustInputThermalSensorNode,
                        exhaustInputThermalSensorNodeClone,
                        false,
                        new Vector2(Products.Helper.SymbolSize, 0));
                    sceneNode.Children.Add(exhaustInputThermalSensorNodeClone);
                }
            }

            // Without an output port node, or without an output sensor, nothing is added here.
            var exhaustOutputThermalSensorNode = FindComponentNode(sceneNode, branch.OutputPort);
            if (exhaustOutputThermalSensorNode != null && exhaustOutputThermalSensor != null)
            {
                var exhaustOutputThermalSensorNodeClone = exhaustOutputThermalSensor.SchemaSymbolNode().CloneOrDefault(null);
                if (exhaustOutputThermalSensorNodeClone != null)
                {
                    TransformRegulationSymbol(
                        exhaustOutputThermalSensorNode,
                        exhaustOutputThermalSensorNodeClone,
                        false,
                        new Vector2(-Products.Helper.SymbolSize, 0));
                    sceneNode.Children.Add(exhaustOutputThermalSensorNodeClone);
                }
            }

            return true;
        }
    }
}
