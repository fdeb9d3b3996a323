/*
 * Places small property editors for a unit's air inlet and outlet branches on a canvas beside a 2D
 * schema scene, and keeps each editor next to its port as the view pans, zooms or scrolls.
 * OnApplyTemplate finds the first canvas among the enclosing grid's children and hooks the
 * enclosing scroll viewer. WorldToViewport changes on any scene viewer of the host, and scroll
 * changes, both lead to UpdateBranchFlowEditors. That method forces a layout pass, creates or
 * reuses one editor per branch, finds editors again by their Tag, and positions them from the
 * port's scene node mapped to viewport coordinates. The widest editor seen so far is added to the
 * measured width, so the scroll area leaves room for editors.
 */
using System.Linq;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.WPF.Scene;
using System.Windows;
using System.Windows.Data;
using LorsaRa.UI.WPF.PropertyDefinitions;
using static AlvoNor.Core.WPF.ProductSchemaControl;
using LorsaRa.Common;
using LorsaRa.Physics.Flows;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.WPF
{
    public class SchemaSceneViewerContainer : SingleRenderWindowContainer2D
    {
        #region constructor

        #endregion

        #region event handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The canvas is not part of this control's template; it is looked up among the
            // children of the enclosing grid. It stays null if the grid has none, and
            // UpdateBranchFlowEditors checks for that.
            System.Windows.Controls.Grid grid = LorsaRa.UI.WPF.Helper.FindParent<System.Windows.Controls.Grid>(this);
            _canvas = grid.Children.OfType<System.Windows.Controls.Canvas>().FirstOrDefault()!;
            System.Windows.Controls.ScrollViewer scrollViewer = LorsaRa.UI.WPF.Helper.FindParent<System.Windows.Controls.ScrollViewer>(this);

            // Scrolling moves the viewport origin relative to the canvas, so editors must be
            // placed again.
            scrollViewer.ScrollChanged += this.OnScrollChanged;
        }

        protected override void OnSceneViewerHostChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnSceneViewerHostChanged(e);
            // The subscription follows the host's current render window at the time of the swap.
            // Windows added or removed later are handled by OnRenderWindowAdded and
            // OnRenderWindowRemoved.
            if (e.OldValue is LorsaRa.Modelling.Scene.ISceneViewerHost<LorsaRa.Math.LinearAlgebra.Vector2> oldHost)
            {
                if (oldHost.CurrentRenderWindow != null)
                {
                    oldHost.CurrentRenderWindow.SceneViewer.PropertyChanged -= this.OnSceneViewerPropertyChanged;
                }
            }

            if (e.NewValue is LorsaRa.Modelling.Scene.ISceneViewerHost<LorsaRa.Math.LinearAlgebra.Vector2> newHost)
            {
                if (newHost.CurrentRenderWindow != null)
                {
                    newHost.CurrentRenderWindow.SceneViewer.PropertyChanged += this.OnSceneViewerPropertyChanged;
                }
            }
        }

        protected override void OnRenderWindowAdded(object sender, LorsaRa.Common.Events.ValueEventArgs<LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector2>> e)
        {
            base.OnRenderWindowAdded(sender, e);
            e.Value.SceneViewer.PropertyChanged += this.OnSceneViewerPropertyChanged;
        }

        protected override void OnRenderWindowRemoved(object sender, LorsaRa.Common.Events.ValueEventArgs<LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector2>> e)
        {
            base.OnRenderWindowRemoved(sender, e);
            e.Value.SceneViewer.PropertyChanged -= this.OnSceneViewerPropertyChanged;
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            System.Windows.Size result = base.MeasureOverride(constraint);
            // Widens a non-empty result by the widest editor seen, so the scroll extent includes
            // editors placed outside the drawing. Example: base width 800 with a 150-wide editor
            // gives 950. An empty size is left unchanged.
            if (result.IsEmpty == false)
            {
                result = new System.Windows.Size(result.Width + this._editorWidth, result.Height);
            }

            return result;
        }

        private void OnSceneViewerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only viewport transform changes (pan or zoom) move the port positions, so other
            // property changes are ignored.
            if (e.PropertyName == "WorldToViewport")
            {
                this.UpdateBranchFlowEditors();
            }
        }

        private void UpdateBranchFlowEditors()
        {
            // Guards against re-entrant calls, such as layout-driven scroll events raised by the
            // forced layout below. A call that arrives while an update is running returns at once.
            if (this._updating == true)
            {
                return;
            }
            this._updating = true;
            try
            {
                // The forced layout makes ActualWidth, ActualHeight and screen mapping current
                // before any editor is positioned.
                this.InvalidateMeasure();
                this.InvalidateArrange();
                this.UpdateLayout();

                if (_canvas == null)
                {
                    this._updating = false;
                    return;
                }

                SchemaSceneViewerControl schemaSceneViewerControl = this.SceneViewerHost as SchemaSceneViewerControl;
                UnitData? unitData = schemaSceneViewerControl?.UnitData;
                // If there is no unit data, editors are switched off, or there is no scene, both
                // editors are taken off the canvas. They are found by the inlet and outlet
                // condition tags.
                if (unitData == null || schemaSceneViewerControl!.ShowBranchInputEditors == false || schemaSceneViewerControl.SceneManager.Scene == null)
                {
                    this.RemoveEditor(this.GetBranchEditor(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag));
                    this.RemoveEditor(this.GetBranchEditor(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag));
                    return;
                }

                LorsaRa.UI.WPF.Helper.Measure(this._canvas);
                // Each branch is handled on its own: a present branch gets an editor that is
                // created or reused and then positioned, and a missing branch has its editor
                // removed.
                Branch inputBranch = unitData.AirInletBranch!;
                if (inputBranch != null)
                {
                    System.Windows.FrameworkElement editor = this.GetOrCreateBranchEditor(inputBranch!, true);
                    this.UpdateBranchFlowEditorPosition(editor, this.SceneViewerHost.CurrentRenderWindow!);
                }
                else
                {
                    this.RemoveEditor(this.GetBranchEditor(LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag));
                }

                Branch outputBranch = unitData.AirOutletBranch!;
                if (outputBranch != null)
                {
                    System.Windows.FrameworkElement editor = this.GetOrCreateBranchEditor(outputBranch!, false);
                    this.UpdateBranchFlowEditorPosition(editor, this.SceneViewerHost.CurrentRenderWindow!);
                }
                else
                {
                    this.RemoveEditor(this.GetBranchEditor(LorsaRa.Physics.Flows.Helper.AirOutletFlowConditionTag));
                }
            }
            finally
            {
                this._updating = false;
            }
        }

        /// <summary>
        /// Accepts a null editor, because GetBranchEditor returns null when no child carries the
        /// tag.
        /// </summary>
        private void RemoveEditor(System.Windows.FrameworkElement editor)
        {
            if (editor != null && _canvas != null)
            {
                _canvas.Children.Remove(editor);
            }
        }
        private void UpdateBranchFlowEditorPosition(System.Windows.FrameworkElement branchFlowEditor, LorsaRa.Modelling.Scene.RenderWindow<LorsaRa.Math.LinearAlgebra.Vector2> renderWindow)
        {
            // Every early return leaves the editor at its previous canvas position.
            if (branchFlowEditor == null || renderWindow == null || IsVisible == false)
            {
                return;
            }

            Branch branch = branchFlowEditor.DataContext as Branch;

            if (renderWindow.SceneViewer.SceneManager.Scene == null)
            {
                return;
            }
            // The anchor is the top-level scene node whose Tag is the branch's input port. If no
            // such node exists, the editor is not moved.
            ISceneNode<Vector2>? assignFlowNode = renderWindow.SceneViewer.SceneManager.Scene!.Children.FirstOrDefault(n => n.Tag == branch!.InputPort);

            if (assignFlowNode == null)
            {
                return;
            }

            if (renderWindow.Host.HasSize == false)
            {
                return;
            }

            Vector2 position = assignFlowNode.BoundingBox.Position;
            // TryTransformPoint converts the world point to viewport coordinates in place.
            if (renderWindow.SceneViewer.WorldToViewport.TryTransformPoint(ref position) == false)
            {
                return;
            }
            // Maps this control's origin into canvas coordinates through screen space. It is
            // clamped at zero so a scrolled-off origin does not push editors past the canvas edge.
            System.Windows.Point point = PointToScreen(new System.Windows.Point(0, 0));
            point = this._canvas!.PointFromScreen(point); // viewport origin on canvas
            point.X = System.Math.Max(point.X, 0);
            point.Y = System.Math.Max(point.Y, 0);

            double left = point.X + position.X1;
            // Centers the editor vertically on the port point.
            double top = point.Y + position.X2 - branchFlowEditor.ActualHeight / 2;
            // _editorWidth only grows; MeasureOverride uses it on the next measure pass.
            if (branchFlowEditor.ActualWidth > this._editorWidth)
            {
                this._editorWidth = branchFlowEditor.ActualWidth;
            }

            // A port pointing right (positive X1) puts the editor to the left of the point;
            // otherwise the editor moves right by one width. Example: origin 0, port at X 300,
            // width 120 gives left 180 or 420. The result is then clamped to at least 0.
            if (LorsaRa.Products.Helper.AppearanceSchemaSymbolPortData(branch.InputPort)!.Direction.X1 > 0)
            {
                left -= branchFlowEditor.ActualWidth;
            }
            else
            {
                left += branchFlowEditor.ActualWidth;
            }
            left = System.Math.Max(left, 0);

            System.Windows.Controls.Canvas.SetLeft(branchFlowEditor, left);
            System.Windows.Controls.Canvas.SetTop(branchFlowEditor, top);
        }
        private System.Windows.FrameworkElement GetOrCreateBranchEditor(Branch branch, bool inletBranch)
        {

            // Editors are matched by the branch's FlowConnectionTag, which CreateBranchInputEditor
            // stores in the Border's Tag.
            System.Windows.FrameworkElement branchFlowEditor = this.GetBranchEditor(branch.FlowConnectionTag);
            if (branchFlowEditor == null)
            {
                branchFlowEditor = this.CreateBranchInputEditor(branch, inletBranch);
                // A new editor is measured before it is added, so its size is known for the first
                // positioning.
                LorsaRa.UI.WPF.Helper.Measure(branchFlowEditor);
                _canvas.Children.Add(branchFlowEditor);
            }
            LorsaRa.UI.WPF.Helper.Measure(_canvas);
            // The DataContext is set again on reused editors, so an existing editor follows the
            // current Branch object with the same tag.
            branchFlowEditor.DataContext = branch;
            branchFlowEditor.Visibility = System.Windows.Visibility.Visible;

            return branchFlowEditor;
        }
        private System.Windows.FrameworkElement GetBranchEditor(string flowConnectionTag)
        {
            // Linear search over the canvas children; the first element whose Tag equals the
            // string wins, and null is returned when none matches.
            foreach (System.Windows.FrameworkElement element in _canvas.Children.OfType<System.Windows.FrameworkElement>())
            {
                if (object.Equals(element.Tag, flowConnectionTag))
                {
                    return element;
                }
            }
            return null!;
        }

        private System.Windows.Controls.Border CreateBranchInputEditor(Core.Project.Branch branch, bool input)
        {
            PropertiesControl propertiesControl = new()
            {
                ShowGroups = false
            };

            // A Binding with no path binds Value to the DataContext itself, which is the Branch.
            propertiesControl.SetBinding(LorsaRa.UI.WPF.ValueControl.ValueProperty, new Binding() { Mode = BindingMode.OneWay });
            // This single static provider instance is shared by every editor that is created.
            propertiesControl.ValuePropertyProvider = SchemaSceneViewerContainer.BranchPropertyProvider.InletBranchPropertyProviderInstance;


            System.Windows.Controls.StackPanel stackPanel = new();
            stackPanel.Children.Add(new System.Windows.Controls.TextBlock()
            {
                Text = branch.InputPort.Name,
                FontSize = 13,
                FontWeight = System.Windows.FontWeights.Bold,
                Foreground = input ? Helper.InletComponentBrush : Helper.OutletComponentBrush,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                TextAlignment = System.Windows.TextAlignment.Center,
                Background = System.Windows.Media.Brushes.LightGray,
                Margin = new System.Windows.Thickness(0, 0, 0, 2)
            });

            stackPanel.Children.Add(propertiesControl);


            System.Windows.Controls.Border result = new()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Child = stackPanel,
                Tag = branch.FlowConnectionTag,
                DataContext = branch

            };

            return result;
        }

        /// <summary>
        /// Only the shared static instance exists, because the constructor is private.
        /// </summary>
        public class BranchPropertyProvider : BranchFlowViewModel.BranchPropertyProvider
        {
            private BranchPropertyProvider(bool input)
                : base(input)
            {
            }

            protected override System.Collections.Generic.IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> CreateProperties(bool input)
            {
                // The input side lists inlet temperature and relative humidity; the other side
                // lists the outlet values.
                if (input)
                {
                    yield return Branch.InputTemperatureProperty;
                    yield return Branch.InputRelativeHumidityProperty;
                }
                else
                {
                    yield return Branch.OutputTemperatureProperty;
                    yield return Branch.OutputRelativeHumidityProperty;
                }
            }

            public static readonly BranchPropertyProvider InletBranchPropertyProviderInstance = new(true);
        }

        private void OnScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            this.UpdateBranchFlowEditors();
        }
        #endregion

        #region private declarations

        /// <summary>
        /// Re-entrancy flag for UpdateBranchFlowEditors, cleared in its finally block.
        /// </summary>
        private bool _updating = false;
        private double _editorWidth = 0; // keep the same width for all editors so that alignment is visually optimal
        /// <summary>
        /// Assigned in OnApplyTemplate; it is null before the template is applied.
        /// </summary>
        private System.Windows.Controls.Canvas _canvas = null!;

        #endregion
    }
}
