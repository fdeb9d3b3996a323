/*
 * Base view model that shows one product's scene node appearance in a scene viewer and keeps it in
 * step with the current unit and its specification. A change of Unit reaches OnUnitChanged through
 * DoOnPropertyChanged, which moves the specification-set event hooks to the new unit and swaps
 * Appearance. The Appearance setter clears the old scene and calls the subclass's FillScene for
 * the new one. While a specification set runs, the scene is cleared when it starts and the
 * appearance is rebuilt when it completes.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Specifications;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SharpDX;
using MAS = LorsaRa.Math.LinearAlgebra;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor {
    public abstract class ProductSceneNodeAppearanceControl<V> : SimpleViewModelBase<object> where V : struct, IVector<V, Double> {
        private ISceneViewerHost<V> _sceneViewer;
        private SceneNodeAppearance<V> _appearance;
        private UnitData _unit;
        private String _context;

        /// <summary>
        /// The viewer becomes this object's to dispose in Clear, and its working plane stays hidden
        /// for this view.
        /// </summary>
        protected ProductSceneNodeAppearanceControl(ISceneViewerHost<V> sceneViewer) {
            ValidationHelper.ValidateNonNullArgument(sceneViewer, nameof(sceneViewer));
            _sceneViewer = sceneViewer;
            _sceneViewer.WorkingPlane.IsVisible = false;
        }
        public UnitData Unit {
            get => _unit;
            // Compared by reference, so assigning an equal but distinct UnitData still counts as a
            // change.
            set => SetValue(nameof(Unit), !ReferenceEquals(_unit, value), value, ref _unit);
        }
        public String Context {
            get => _context;
            set => SetValue(nameof(Context), _context != value, value, ref _context);
        }
        public ISceneViewerHost<V> SceneViewer => _sceneViewer;
        /// <summary>
        /// Unit is reset before the viewer is disposed because the Unit change handling uses
        /// SceneViewer; afterwards _sceneViewer is null and no scene can be shown.
        /// </summary>
        public override void Clear() {
            Unit = null;
            base.Clear();
            _sceneViewer.Dispose();
            _sceneViewer = null;
        }
        protected override void InitCommands() { }
        protected SceneNodeAppearance<V> Appearance {
            get => _appearance;
            // Assigning the same instance does nothing; otherwise the current scene is cleared
            // before the field changes and FillScene runs only for a non-null value, so null just
            // empties the scene. FillScene's result is ignored.
            set {
                if (ReferenceEquals(value, _appearance)) {
                    return;
                }
                if (_appearance != null) {
                    ClearScene();
                }
                _appearance = value;
                if (_appearance != null) {
                    FillScene();
                }
            }
        }
        /// <summary>
        /// Events move from the old unit's specification to the new one, so only the current
        /// specification can clear or rebuild the scene; clearing Unit also empties the viewer's
        /// selection.
        /// </summary>
        protected virtual void OnUnitChanged(UnitData oldValue, UnitData newValue) {
            if (oldValue != null) {
                RegisterSpecificationSetEvents(oldValue.Unit?.Specification, false);
            }
            if (newValue != null) {
                RegisterSpecificationSetEvents(newValue.Unit?.Specification, true);
                Appearance = GetAppearance(newValue.Unit);
            } else {
                Appearance = null;
                SceneViewer.SceneManager.SelectedNodes.Clear();
            }
        }
        protected abstract SceneNodeAppearance<V> GetAppearance(Product product);
        protected abstract Boolean FillScene();
        /// <summary>
        /// Empties and detaches the viewer's scene, then only empties the 2D scene of the current
        /// render window, if there is one.
        /// </summary>
        protected virtual void ClearScene() {
            if (SceneViewer.SceneManager?.Scene != null) {
                SceneViewer.SceneManager.Scene.Children.Clear();
                SceneViewer.SceneManager.Scene = null;
            }
            RenderWindow<V> renderWindow = SceneViewer.CurrentRenderWindow;
            if (renderWindow != null) {
                if (renderWindow.SceneViewer2D.SceneManager.Scene != null) {
                    renderWindow.SceneViewer2D.SceneManager.Scene.Children.Clear();
                }
            }
        }
        protected virtual void SetToolTipFromNode(ISceneNode<V> sceneNode) {
            Object tag = sceneNode.Tag;
            if (tag is IConnectionPort port) {
                SetToolTip(port);
            } else if (tag is Product product) {
                SetToolTip(product);
            }
        }
        protected virtual void OnContextChanged() { }
        protected override void DoOnPropertyChanged(String propertyName, Object newValue = null, Object oldValue = null) {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName == nameof(Unit)) {
                OnUnitChanged(oldValue as UnitData, newValue as UnitData);
            }
        }
        /// <summary>
        /// Rebinds the viewer's selection to nodes of a rebuilt scene, walking backwards so
        /// RemoveAt leaves unvisited indices valid. Products match by reference, ports by Id, and
        /// entries with no match or another tag type are removed. Example: selection [product A,
        /// port with Id 7, label] becomes [A's node, the new port node with Id 7].
        /// </summary>
        protected static void EnsureSelectedNodes(ISceneViewerHost<V> sceneViewer, SceneNode<V> scene) {
            for (Int32 index = sceneViewer.SceneManager.SelectedNodes.Count - 1; index >= 0; index--) {
                Object tag = sceneViewer.SceneManager.SelectedNodes[index].Tag;
                ISceneNode<V> node = null;
                if (tag is Product) {
                    node = scene.AllChildren().FirstOrDefault(ch => tag == ch.Tag);
                } else if (tag is IConnectionPort) {
                    node = scene.AllChildren().FirstOrDefault(ch => (tag as IConnectionPort).Id == (ch.Tag as IConnectionPort)?.Id);
                }
                if (node != null) {
                    sceneViewer.SceneManager.SelectedNodes[index] = node;
                } else {
                    sceneViewer.SceneManager.SelectedNodes.RemoveAt(index);
                }
            }
        }
        private void OnHighlightedNodesChanged(Object sender, PropertyChangedEventArgs e) {
        }
        private void SetToolTip(Product product) {
        }
        private void SetToolTip(IConnectionPort port) {
        }
        private void OnToolTipTimerTick(Object sender, EventArgs e) {
        }
        private void OnSpecificationSetCompleted(Object sender, SpecificationSetEventArgs e) {
            Update();
        }
        private void OnSpecificationSetStarted(Object sender, SpecificationSetEventArgs e) {
            ClearScene();
        }
        private void OnSceneViewerMouseLeave(Object sender, EventArgs e) {
        }
        /// <summary>
        /// Runs when a specification set completes: fits the current render window, then builds a
        /// fresh appearance for the unit, which the Appearance setter puts into the scene.
        /// </summary>
        private void Update() {
            if (SceneViewer?.CurrentRenderWindow != null) {
                SceneViewer.EnsureAutoZoomSizeAll(SceneViewer.CurrentRenderWindow);
            }
            Appearance = GetAppearance(Unit.Unit);
        }
        /// <summary>
        /// Unsubscribes first, so repeated registration keeps one handler per event and false only
        /// detaches; a null specification is skipped.
        /// </summary>
        private void RegisterSpecificationSetEvents(ISpecification specification, Boolean register) {
            if (specification == null) {
                return;
            }
            specification.SpecificationSetStarted -= OnSpecificationSetStarted;
            specification.SpecificationSetCompleted -= OnSpecificationSetCompleted;
            if (register) {
                specification.SpecificationSetStarted += OnSpecificationSetStarted;
                specification.SpecificationSetCompleted += OnSpecificationSetCompleted;
            }
        }
        /// <summary>
        /// Compound specifications other than UniversalCompoundSpecification yield every content
        /// item followed by the product itself; any other product yields only itself.
        /// </summary>
        private static IEnumerable<Product> GetSelectedProducts(Product product) {
            if (product.Specification is CompoundSpecificationWithPorts
                || product.Specification is LorsaRa.Products.Regulators.ICompoundSpecification) {
                if (!(product.Specification is UniversalCompoundSpecification)) {
                    return product.Content.Select(i => i.Item).Concat(new[] { product });
                }
            }
            return product.ToEnumerable();
        }
    }
}
