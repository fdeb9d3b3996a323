/*
 * Renders report scenes, optionally building its own scene from an HVAC unit product. Setting
 * HVACUnit rebuilds Scene from a clone of the unit's 3D model plus arrows on selected ports. Port
 * labels come from the base viewer when UnitData is set; otherwise air inlet and outlet labels are
 * computed from the unit's connection paths. DimensionTags filters both scene dimensions and port
 * labels. Adding a render window turns branch lines on when the branch-line geometry has visible
 * extent in view space.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products;
using LorsaRa.UI.WPF;

namespace AlvoNor.Core.WPF.Report
{
    using AlvoNor.Products.Properties;
    using AlvoNor.Core.Project;

    public class ModelSceneViewer : ProductModelControl.SceneViewerControl
    {
        /// <summary>
        /// Builds a new one-element array on each read, holding only the manipulation-space group
        /// tag.
        /// </summary>
        public static string[] ManipulationSpaceDimensionTags => [Products.Helper.ManipulationSpaceGroup];

        public ModelSceneViewer()
            : this(false)
        {
        }

        public ModelSceneViewer(bool hideDimensionLayerInPerspectiveView)
            : base(hideDimensionLayerInPerspectiveView)
        { }

        private LorsaRa.Products.Product _hVACUnit = null;
        public LorsaRa.Products.Product HVACUnit { get => _hVACUnit; set => SetValue(value, ref _hVACUnit); }

        /// <summary>
        /// When true, the air port labels are added only if a direct child of Scene is tagged with
        /// an HVAC unit product.
        /// </summary>
        private bool _testUnitWhenAddingPortdescription = true;
        public bool TestUnitWhenAddingPortdescription { get => _testUnitWhenAddingPortdescription; set => SetValue(value, ref _testUnitWhenAddingPortdescription); }

        private bool _addPortArrows = false;
        public bool AddPortArrows { get => _addPortArrows; set => SetValue(value, ref _addPortArrows); }

        /// <summary>
        /// Null disables filtering in both overrides. In GetDimensionsDataFromScene an empty list
        /// also disables it, but in GetPortDimensionsData an empty non-null list suppresses the
        /// port labels, because it lacks the air ports group.
        /// </summary>
        private IList<string> _dimensionTags = null;
        public IList<string> DimensionTags { get => _dimensionTags; set => SetValue(value, ref _dimensionTags); }

        protected override TextMaterial<Vector2> DimensionTextMaterial => Core.Helper.CreateDimensionTextMaterial(5);

        protected override bool ShowPortDescriptionWithDimensions => true;

        protected override void GetPortDimensionsData(List<DimensionDataBatch<Vector3>> batches, bool movePortDimensionsOut, double fontSize, double padding = 0, RelativePositions anchor = RelativePositions.BottomCenter)
        {
            if (DimensionTags is not null && !DimensionTags.Contains(Products.Helper.AirPortsDescriptionGroup))
            {
                return;
            }

            // The caller's font size is overwritten, so port labels always use size 5.
            fontSize = 5;
            if (UnitData is not null)
            {
                // Port dimensions are moved out only when the caller asks for it and AddPortArrows
                // is also set. Padding is 0.001 and the anchor is MiddleLeft, whatever was passed
                // in.
                base.GetPortDimensionsData(batches, movePortDimensionsOut && AddPortArrows, fontSize, 0.001, RelativePositions.MiddleLeft);
               return;
            }

            if (Scene is not null)
            {
                if (TestUnitWhenAddingPortdescription)
                {
                    // Only direct children of Scene are checked, not nested nodes.
                    if (!Scene.Children.Any(ch => (ch.Tag as LorsaRa.Products.Product)?.Specification is LorsaRa.Products.HVAC.Units.Specification))
                    {
                        return;
                    }
                }

                var unit = HVACUnit;
                if (unit is not null)
                {
                    // The inlet label is anchored on the Output end of the path tagged with the
                    // air inlet condition. The outlet label further down uses the Input end of the
                    // air outlet path.
                    var connectionPaths = LorsaRa.Common.Connections.Helper.FindConnectionPaths(unit.Ports());
                    var inputPath = LorsaRa.Physics.Flows.Connections.Helper.FindAlongFlowTag(connectionPaths, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);
                    if (inputPath is not null)
                    {
                        var unitDimension1Data = new List<Dimension1Data<Vector3>>();
                        CreatePortDescriptionsData([inputPath.Output], unitDimension1Data, CurrentCamera);
                        if (unitDimension1Data.Count > 0)
                        {
                            // Only the first generated entry is relabeled, with the localized
                            // inlet name; its text comes from that entry.
                            unitDimension1Data[0].Value = Resources.AirInputPort_Name;
                            batches.Add(new DimensionDataBatch<Vector3>((tm, d) => new Dimension1(tm))
                            {
                                DimensionsData = unitDimension1Data?.ToArray(),
                                TextMaterial = Core.Helper.CreateInletTextMaterial(7, 0.001, RelativePositions.MiddleLeft),
                                Material = Products.Helper.CreateModelInletMaterial(),
                                Layer = OverlayLayer,
                                Step = .002,
                                MinimalDistance = .006,
                                TestVisibility = TestPortDimensionsVisibility,
                                TestSceneIntersections = TestPortDimensionsVisibility,
                                TestDimensionIntersections = true
                            });
                        }
                    }

                    var outputPath = LorsaRa.Physics.Flows.Connections.Helper.FindAlongFlowTag(connectionPaths, LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag);
                    if (outputPath is not null)
                    {
                        var unitDimension1Data = new List<Dimension1Data<Vector3>>();
                        // Mirrors the inlet block but uses the outlet path's Input port, the
                        // outlet name and the outlet materials.
                        CreatePortDescriptionsData([outputPath.Input], unitDimension1Data, CurrentCamera);
                        if (unitDimension1Data.Count > 0)
                        {
                            unitDimension1Data[0].Value = Resources.AirOutputPort_Name;
                            batches.Add(new DimensionDataBatch<Vector3>((tm, d) => new Dimension1(tm))
                            {
                                DimensionsData = unitDimension1Data?.ToArray(),
                                TextMaterial = Core.Helper.CreateOutletTextMaterial(7, 0.001, RelativePositions.MiddleLeft),
                                Material = Products.Helper.CreateModelOutletMaterial(),
                                Layer = OverlayLayer,
                                Step = .002,
                                MinimalDistance = .006,
                                TestVisibility = TestPortDimensionsVisibility,
                                TestSceneIntersections = TestPortDimensionsVisibility,
                                TestDimensionIntersections = true
                            });
                        }
                    }
                }
            }
        }

        protected override void DoAddRenderWindow(RenderWindow<Vector3> renderWindow)
        {
            base.DoAddRenderWindow(renderWindow);
            if (Scene is not null)
            {
                // The camera view matrix of the new window is used to bring the bounding boxes of
                // every node on the branch-lines layer into view space, where they are merged into
                // one box.
                var view = renderWindow.SceneViewer.Camera.View.ToMatrixD3();
                var bb = Scene.AllChildren().Where(n => n.Layer?.Id == BranchLinesLayer.Id).Select(static n => n.BoundingBox).NonNull().Select(bb => bb.TransformClone(view)).Merge();
                if (bb is not null)
                {
                    // Both half-sizes must exceed 0.005, meaning a full extent above 0.01 on each
                    // view axis. Half-sizes of 0.02 and 0.003 fail, which avoids lines seen
                    // edge-on. The flag is only ever set to true here, never back to false.
                    const double k = 0.005;
                    if ((bb.HalfSize.X1 > k) && (bb.HalfSize.X2 > k))
                    {
                       ShowBranchLines = true;
                    }
                }
            }
        }
       
        protected override void GetDimensionsDataFromScene(List<Dimension2Data<Vector3>> unitDimension2Data, List<Dimension1Data<Vector3>> unitDimension1Data)
        {
            base.GetDimensionsDataFromScene(unitDimension2Data, unitDimension1Data);
            if (!LorsaRa.Common.Collections.Helper.IsNullOrEmpty(DimensionTags))
            {
                // Entries whose tag is missing from DimensionTags are dropped. A tag that is not a
                // string becomes null and is dropped unless the list contains null.
                unitDimension2Data.Remove(dd => !DimensionTags.Contains(dd.Tag as string));
                unitDimension1Data.Remove(dd => !DimensionTags.Contains(dd.Tag as string));
            }
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName == nameof(HVACUnit))
            {
                // A fresh scene is built on every HVACUnit change, so a null unit leaves an empty
                // scene.
                var scene = new SceneNode<Vector3>();
                if (HVACUnit is not null)
                {
                    // If the clone is not a 3D scene node, the model is skipped and only port
                    // arrows are added.
                    if (LorsaRa.Products.Helper.Model3DNode(HVACUnit.Appearances).Clone(new SceneNodeCloningContext(false, false)) is ISceneNode<Vector3> clone3d)
                    {
                        scene.Children.Add(clone3d);
                    }

                    // Only ports accepted by AddArrowForPort get arrows.
                    var ports = HVACUnit.Ports()?.Where(p => Core.Helper.AddArrowForPort(p)).ToList();
                    if (ports is not null)
                    {
                        ProductModelControl.AddPortArrows(scene, ports, null, 0.75);
                    }
                }
                
                // Scene is assigned after the model and arrows are added, so it is complete when
                // it is set.
                Scene = scene;
            }
        }
    }
}
