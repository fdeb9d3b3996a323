/*
 * Lets the user drag a component inside a unit schema onto a drop zone, which moves it to a new
 * place in the unit's connection chain. Mouse moves pass the left-button state to SetDragging. Its
 * start branch checks the product, records the cursor and the node transform, and creates drop
 * zones, after which DoDrag follows each cursor delta. A button-up, or a move with the button
 * released, runs the end branch: DoDrop restores the node transform, removes the component and
 * reinserts it at the zone's port or connection, and then the zones are deleted.
 * DnDSettings.IsDragging also narrows hit testing so that zones, not products or ports, get
 * highlighted.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.MVVM;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using LorsaRa.Products.HVAC.Components.Heater.Water;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Universal;
using LorsaRa.Products.Specifications;
using ConnectionData = LorsaRa.Products.Specifications.UniversalCompoundSpecificationData.ConnectionData;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System;
using System.Collections.Generic;
using System.Linq;

using Spec = LorsaRa.Products.HVAC.Units.Universal.Specification;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor.Core
{
    public class DragAndDropSnapper : Snapper
    {
        #region Static

        /// <summary>
        /// One rectangle, three quarters of the drop-area size and centred on its origin, is shared
        /// as the geometry of every drop-zone node. Each node is placed by its own translation.
        /// </summary>
        private static Rectangle _dropAreaGeometry;

        static DragAndDropSnapper()
        {
            _dropAreaGeometry = new Rectangle(AlvoNor.Products.Helper.DragAndDropAreaSize * 0.75, OriginLocation.Center);
        }

        #endregion

        #region DnDSettings

        /// <summary>
        /// Holds the drag state that the hit-test predicate reads. SetDragging is the only place in
        /// this class that changes IsDragging.
        /// </summary>
        public class DnDSettings : SnapperSettings
        {
            public bool IsDragging { get; set; }

            #region SnapperSettings Members

            public override Predicate<ISceneNode<Vector2>> HitTestPredicate
            {
                get
                {
                    // While dragging, drop-zone nodes pass even when they are tagged with an
                    // IConnectionPort, because the layer check runs first. Other nodes tagged with
                    // a product or port are excluded, so the dragged product cannot cover the zone
                    // under the cursor. Outside a drag, every node passes.
                    return sceneNode =>
                    {
                        ISceneNodeLayer layer = sceneNode.Layer;

                        if (IsDragging)
                        {
                            if (layer != null && layer.Id == AlvoNor.Products.Helper.DragAndDropZoneLayerId)
                                return true;

                            var tag = sceneNode.Tag;
                            if (tag is Product || tag is IConnectionPort)
                                return false;
                        }

                        return true;
                    };
                }
            }

            #endregion
        }

        #endregion

        #region Constructors

        public DragAndDropSnapper() : base(new DnDSettings()) { }

        #endregion

        #region Properties

        public new DnDSettings Settings { get { return base.Settings as DnDSettings; } }

        public UnitData UnitData { get; set; }

        protected ISceneNode<Vector2> HighlightedNode
        {
            get { return Observable.SceneManager.HighlightedNodes.FirstOrDefault(); }
        }

        protected Product DragedProduct
        {
            get
            {
                return _draggedSceneNode == null ?
                    null : _draggedSceneNode.Tag as Product;
            }
        }

        #endregion

        #region Snapper Members

        /// <summary>
        /// A move with the button released ends a drag in the same way as OnMouseUp. SetDragging
        /// ignores repeated calls with an unchanged state, so this runs safely on every move.
        /// </summary>
        protected override void DoOnMouseMove(Vector2 wpfPosition2D)
        {
            base.DoOnMouseMove(wpfPosition2D);

            SetDragging(NavigationService.Current.IsMouseLeftButtonDown());

            if (_canDoDrag)
                DoDrag();
        }

        protected override void DoSubscribe(ISceneViewerHost<Vector2> observable)
        {
            base.DoSubscribe(observable);

            observable.SceneViewerMouseLeftButtonUp += OnMouseUp;
        }
        /// <summary>
        /// Detaches the same handler that DoSubscribe attached, so a removed host no longer ends
        /// drags here.
        /// </summary>
        protected override void DoUnsubscribe(ISceneViewerHost<Vector2> observable)
        {
            base.DoUnsubscribe(observable);

            observable.SceneViewerMouseLeftButtonUp -= OnMouseUp;
        }

        #endregion

        #region Behaviour

        private void OnMouseUp(object sender, EventArgs e)
        {
            SetDragging(false);
        }

        /// <summary>
        /// Cursor position in world coordinates at the last drag step. DoDrag moves the node by the
        /// difference from it.
        /// </summary>
        private Vector2 _draggingOldPosition;
        private ISceneNode<Vector2> _draggedSceneNode;
        /// <summary>
        /// Node transform taken when the drag starts. DoDrop and CancelDragAndDrop restore it, so
        /// the node's drag offset is discarded.
        /// </summary>
        private ITransformation<Vector2, double> _draggedSceneNodeTransformationOnBegin;

        private void DoDrag()
        {
            // Only plain product nodes move. Nodes on a layer, such as drop zones, are left alone.
            if (_draggedSceneNode == null)
                return;

            if (_draggedSceneNode.Layer != null)
                return;

            if (_draggedSceneNode.Tag as Product == null)
                return;

            // For example, a last position of (10, 5) and a cursor at (13, 9) give a delta of (3,
            // 4), and (13, 9) becomes the base for the next step.
            var delta = Observable.CursorPositionInWorld - _draggingOldPosition;
            MatrixD2 translation = MatrixD2.Translation(delta);

            _draggedSceneNode.Transform(translation);

            _draggingOldPosition = Observable.CursorPositionInWorld;
        }
        private bool DoDrop()
        {
            // Cleared first so that a later mouse move cannot drag the node after the drop.
            _canDoDrag = false;

            ISceneNode<Vector2> hightlightedSceneNode = HighlightedNode;
            Product dragedProduct = DragedProduct;

            // A drop counts only over a drop-zone node. Anywhere else the node snaps back and the
            // model is left unchanged.
            if (hightlightedSceneNode == null ||
                dragedProduct == null ||
                hightlightedSceneNode.Layer == null ||
                hightlightedSceneNode.Layer.Id != AlvoNor.Products.Helper.DragAndDropZoneLayerId)
            {
                CancelDragAndDrop();
                return false;
            }

            UnitData data = UnitData;
            Spec spec = data.Specification;

            // The drag offset is discarded before the component is removed and reinserted into the
            // same unit specification.
            _draggedSceneNode.Transformation = _draggedSceneNodeTransformationOnBegin;

            var result = AlvoNor.Core.Helper.RemoveComponent(data, dragedProduct, true);
            ValidationHelper.ValidateArgument(result, true);

            // Zones from AddDropTargets carry either a branch port or a ConnectionData, so a tag
            // that is not a port is read as the connection between two products to insert into.
            Object tag = hightlightedSceneNode.Tag;
            if (tag is IConnectionPort)
            {
                AlvoNor.Core.Helper.InsertComponent(spec, tag as IConnectionPort, dragedProduct, true);
            }
            else
            {
                ConnectionData connectionData = tag as ConnectionData;
                AlvoNor.Core.Helper.InsertComponentBetweenProducts(spec, connectionData.InputProduct, connectionData.OutputProduct, dragedProduct, true);
            }

            return true;
        }
        private void CancelDragAndDrop()
        {
            if (_draggedSceneNode != null)
                _draggedSceneNode.Transformation = _draggedSceneNodeTransformationOnBegin;
        }

        /// <summary>
        /// True while the current drag has passed every check in SetDragging. It gates both DoDrag
        /// and the DoDrop call at the end.
        /// </summary>
        private bool _canDoDrag;
        private void SetDragging(bool dragging)
        {
            if (dragging == this.Settings.IsDragging)
                return;

            Settings.IsDragging = dragging;
            if (dragging)
            {
                _canDoDrag = true;

                _draggingOldPosition = Observable.CursorPositionInWorld;
                // The node highlighted when the button goes down becomes the dragged node, or null
                // when nothing is highlighted.
                _draggedSceneNode =
                    Observable.SceneManager.HighlightedNodes != null &&
                        Observable.SceneManager.HighlightedNodes.Count > 0 ? Observable.SceneManager.HighlightedNodes.First() : null;

                Product dragedProduct = DragedProduct;
                if (dragedProduct == null)
                {
                    _canDoDrag = false;
                    return;
                }

                ISpecification specification = dragedProduct.Specification;
                // Electric and water heater components cannot be dragged.
                if (specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification || specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification)
                {
                    _canDoDrag = false;
                    return;
                }

                // Only components of the current unit can be moved.
                if (!UnitData.Components.Contains(dragedProduct))
                {
                    _canDoDrag = false;
                    return;
                }

                _draggedSceneNodeTransformationOnBegin = _draggedSceneNode.Transformation;

                _canDoDrag &= _draggedSceneNode.Tag is Product;

                if (!_canDoDrag)
                    return;

                Spec unitSpecification = dragedProduct.Container.Specification as Spec;

                // Ak je v jednotke iba jeden regulovany rad tak sa nesmie rozobrat
                if (unitSpecification.Data.ProductConnectionsData.Count == 1 && unitSpecification.Data.ProductConnectionsData.First().IsSingleton)
                {
                    _canDoDrag = false;
                    return;
                }

                IList<IConnectionPort> dragedProductPorts = dragedProduct.Ports();

                // Produkt musi mat maximalne dve vzduchove porty
                _canDoDrag &= dragedProductPorts.Count(p => LorsaRa.Physics.Flows.Connections.Helper.IsAirFlowPort(p)) <= 2;

                if (!_canDoDrag)
                    return;

                // Zones are built before the layer is shown, so the visibility pass also reaches
                // the new zone nodes.
                AddDropTargets();
                SetIsVisibleToDragAndDropLayer(_canDoDrag);
            }
            else
            {
                // Zones are hidden first. The drop then reads the highlighted zone's tag, and the
                // zones are removed only after that.
                SetIsVisibleToDragAndDropLayer(false);

                if (_canDoDrag)
                    DoDrop();

                RemoveDropTargets();
                // With the node cleared, DragedProduct stays null until the next drag starts.
                _draggedSceneNode = null;
            }
        }

        /// <summary>
        /// Walks the whole scene tree and sets visibility on every layer whose id marks a drop
        /// zone.
        /// </summary>
        private void SetIsVisibleToDragAndDropLayer(bool isVisible)
        {
            foreach (ISceneNode<Vector2> node in Observable.SceneManager.Scene.ThisAndAllChildren())
            {
                ISceneNodeLayer layer = node.Layer;

                if (layer != null)
                {
                    if (layer.Id == AlvoNor.Products.Helper.DragAndDropZoneLayerId)
                    {
                        layer.IsVisible = isVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Builds two kinds of zone. One kind sits at the input port of each product connection in
        /// the unit and is tagged with its ConnectionData. The other sits at each branch input and
        /// output port and is tagged with the port.
        /// </summary>
        private void AddDropTargets()
        {
            Product dragedProduct = DragedProduct;
            if (dragedProduct == null)
                return;

            IList<IConnectionPort> dragedProductPorts = dragedProduct.Ports();
            UnitData unit = UnitData;
            Spec unitSpecification = unit.Specification;

            foreach (ConnectionData cd in unit.Specification.Data.ProductConnectionsData)
            {
                // A connection that involves any product which is not a component of this unit
                // gets no zone.
                Boolean unitContainsComponents = cd.Products.Any(p => !unit.Components.Contains(p));
                if (unitContainsComponents)
                    continue;

                // No zone is offered at a connection that touches one of the dragged product's own
                // ports.
                Boolean contains = dragedProductPorts.Any(pp =>
                    pp.IsDirectlyConnectedTo(cd.InputProductPort) ||
                    pp.IsDirectlyConnectedTo(cd.OutputProductPort));

                if (contains)
                    continue;

                PortOrientation<Vector2> portLocation = LorsaRa.Products.Helper.AppearanceSchemaSymbolPortData(cd.InputProductPort);

                if (portLocation != null)
                {
                    GeometryNode<Rectangle> sceneNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D<Rectangle>(_dropAreaGeometry, AlvoNor.Products.Helper.CreateDragAndDropTargetMaterial());

                    sceneNode.Layer = AlvoNor.Products.Helper.CreateDragAndDropZoneLayer();
                    sceneNode.Tag = cd;
                    sceneNode.Transform(MatrixD2.Translation(portLocation.Position));

                    Observable.SceneManager.Scene.Children.Add(sceneNode);
                }
            }

            var con = new List<IConnectionPort>();
            foreach (Branch branch in unit.Branches)
            {
                con.AddRange(LorsaRa.Common.Collections.Helper.ToEnumerable(branch.InputPort).Concat(new[] { branch.OutputPort }));
            }

            foreach (IConnectionPort port in con)
            {
                if (dragedProductPorts.Any(pp => pp.IsDirectlyConnectedTo(port)))
                    continue;

                IConnectionPort targetPort = port;

                // A branch port owned by the unit's owner is replaced by the port at the other end
                // of its first connection owned by the unit specification. First throws if no such
                // connection exists.
                if (targetPort.Owner == unitSpecification.Owner)
                {
                    targetPort = targetPort.Connections.First(c => c.Owner == unitSpecification).OtherPort(targetPort);
                }

                PortOrientation<Vector2> portLocation = LorsaRa.Products.Helper.AppearanceSchemaSymbolPortData(targetPort);

                if (portLocation != null)
                {
                    GeometryNode<Rectangle> sceneNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D<Rectangle>(_dropAreaGeometry, AlvoNor.Products.Helper.CreateDragAndDropTargetMaterial());

                    sceneNode.Layer = AlvoNor.Products.Helper.CreateDragAndDropZoneLayer();
                    sceneNode.Tag = targetPort;
                    sceneNode.Transform(MatrixD2.Translation(portLocation.Position));

                    Observable.SceneManager.Scene.Children.Add(sceneNode);
                }
            }
        }
        /// <summary>
        /// Removes only those direct children of the scene root that sit on the drop-zone layer,
        /// which is where AddDropTargets adds them. A missing scene is skipped.
        /// </summary>
        private void RemoveDropTargets()
        {
            if (Observable.SceneManager.Scene != null)
                Observable.SceneManager.Scene.Children.Remove(
                    n =>
                    {
                        ISceneNodeLayer layer = n.Layer;
                        return layer != null && layer.Id == AlvoNor.Products.Helper.DragAndDropZoneLayerId;
                    }
                );
        }

        #endregion
    }
}
