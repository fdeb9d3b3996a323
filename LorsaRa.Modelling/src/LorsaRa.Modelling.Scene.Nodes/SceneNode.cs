using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;

namespace LorsaRa.Modelling.Scene.Nodes
{
    /// <summary>
    /// A scene node: a transformation, a layer, a tag and child nodes. The base of every node.
    /// </summary>
    public class SceneNode<V> : ISceneNode<V>, IHaveBoundingRegion<V>, System.ICloneable
        where V : struct, IVector<V, double>
    {
        /// <summary>The dimensions drawn for a node, in its coordinates (see <see cref="Helper.DimensionData{V}"/>).</summary>
        public static readonly DynamicProperty DimensionDataProperty = DynamicProperty.Register<IList<IDimensionData<V>>>("DimensionData", typeof(SceneNode<V>), null);

        /// <summary>Tells that a node was made by the program, not by the user.</summary>
        public static readonly DynamicProperty IsGeneratedProperty = DynamicProperty.Register<bool>("IsGenerated", typeof(SceneNode<V>), false);

        /// <summary>Raised as a property name when whether the node is enabled in the tree may have changed.</summary>
        public const string IsEnabledInStructureName = "IsEnabledInStructure";

        /// <summary>Raised as a property name when whether the node is shown in the tree may have changed.</summary>
        public const string IsVisibleInStructureName = "IsVisibleInStructure";

        private ITransformation<V, double> _transformation;
        private ISceneNodeLayer _layer;
        private bool _isEnabled = true;
        private object _tag;
        private DynamicProperties _dp;

        /// <summary>
        /// Creates a node with the given children.
        /// </summary>
        public SceneNode(params ISceneNode<V>[] children)
            : this((IEnumerable<ISceneNode<V>>)children)
        {
        }

        /// <summary>
        /// Creates a node with the given children.
        /// </summary>
        public SceneNode(IEnumerable<ISceneNode<V>> children)
        {
            Children = new SceneNodeCollection<V>(this);
            Children.CollectionChanged += (s, e) => OnPropertyChanged(nameof(Children));
            if (children != null)
            {
                foreach (var child in children)
                {
                    Children.Add(child);
                }
            }
        }

        #region ISceneNode

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        public ISceneNode<V> Parent { get; private set; }

        /// <inheritdoc/>
        public SceneNodeCollection<V> Children { get; }

        IEnumerable<ISceneNode<V>> IChildren<ISceneNode<V>>.Children => Children;

        /// <inheritdoc/>
        public object Tag
        {
            get { return _tag; }
            set { SetField(ref _tag, value, nameof(Tag)); }
        }

        /// <inheritdoc/>
        public ISceneNodeLayer Layer
        {
            get { return _layer; }
            set
            {
                // Another instance replaces the layer even when it has the same id (layers equal
                // by id): each instance is shown or hidden on its own.
                var old = _layer;
                if (!ReferenceEquals(old, value))
                {
                    _layer = value;
                    OnPropertyChanged(nameof(Layer));
                    if (old != null)
                    {
                        old.PropertyChanged -= OnLayerPropertyChanged;
                    }
                    if (value != null)
                    {
                        value.PropertyChanged += OnLayerPropertyChanged;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (SetField(ref _isEnabled, value, nameof(IsEnabled)))
                {
                    OnPropertyChanged(IsEnabledInStructureName);
                    OnPropertyChanged(IsVisibleInStructureName);
                }
            }
        }

        /// <inheritdoc/>
        public ITransformation<V, double> Transformation
        {
            get { return _transformation; }
            set { SetField(ref _transformation, value, nameof(Transformation)); }
        }

        /// <inheritdoc/>
        public ITransformation<V, double> InverseTransformation => Transformation?.Inverse;

        /// <inheritdoc/>
        public ITransformation<V, double> GlobalTransformation
        {
            get
            {
                // AppendIfNotNull copies when it appends; a transformation taken as it is gets
                // copied at the end, so the caller never holds a node's own one.
                var global = Transformation;
                for (var parent = Parent; parent != null; parent = parent.Parent)
                {
                    global = global.AppendIfNotNull(parent.Transformation);
                }
                for (ISceneNode<V> node = this; node != null; node = node.Parent)
                {
                    if (global != null && ReferenceEquals(global, node.Transformation))
                    {
                        return global.Clone();
                    }
                }
                return global;
            }
        }

        /// <inheritdoc/>
        public IBoundingBox<V> BoundingBox => BoundsHelper.Transform(LocalBoundingBox, Transformation);

        /// <inheritdoc/>
        public IBoundingBox<V> GlobalBoundingBox => BoundsHelper.Transform(LocalBoundingBox, GlobalTransformation);

        /// <summary>
        /// The box around the node's own content and its children, in the node's coordinates;
        /// null when empty.
        /// </summary>
        public IBoundingBox<V> LocalBoundingBox =>
            BoundsHelper.Merge(new[] { ContentBoundingBox }.Concat(Children.Select(c => c.BoundingBox)));

        /// <inheritdoc/>
        public IBoundingBox<V> VisibleGlobalBoundingBox => BoundsHelper.Transform(GetLocalBoundingBox(true, true), GlobalTransformation);

        /// <inheritdoc/>
        public bool HasTransformation => Transformation != null && !Transformation.IsIdentity;

        /// <summary>
        /// The box around the node's content, and its children's when <paramref name="includeChildren"/>,
        /// in the node's coordinates; with <paramref name="visibleOnly"/>, only of what is shown
        /// (nodes enabled and in no hidden layer). Null when empty.
        /// </summary>
        public IBoundingBox<V> GetLocalBoundingBox(bool includeChildren, bool visibleOnly)
        {
            if (visibleOnly && (!IsEnabled || (Layer != null && !Layer.IsVisible)))
            {
                return null;
            }
            var boxes = new List<IBoundingBox<V>> { ContentBoundingBox };
            if (includeChildren)
            {
                foreach (var child in Children)
                {
                    var childBox = child is SceneNode<V> node
                        ? BoundsHelper.Transform(node.GetLocalBoundingBox(true, visibleOnly), node.Transformation)
                        : child.BoundingBox;
                    boxes.Add(childBox);
                }
            }
            return BoundsHelper.Merge(boxes);
        }

        /// <summary>The dynamic properties of the node.</summary>
        public DynamicProperties DP
        {
            get
            {
                if (_dp == null)
                {
                    _dp = new DynamicProperties();
                    _dp.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
                }
                return _dp;
            }
        }

        /// <inheritdoc/>
        public T Value<T>(DynamicProperty property)
        {
            return DP.Value<T>(property);
        }

        /// <inheritdoc/>
        public void SetValue(DynamicProperty property, object value)
        {
            DP.SetValue(property, value);
        }

        /// <inheritdoc/>
        public void Transform(ITransformation<V, double> transformation)
        {
            if (transformation == null)
            {
                return;
            }
            var current = Transformation?.Clone();
            if (current == null)
            {
                Transformation = transformation.Clone();
            }
            else
            {
                current.Append(transformation);
                Transformation = current;
            }
        }

        /// <inheritdoc/>
        public object Clone(SceneNodeCloningContext context = null)
        {
            context = context ?? new SceneNodeCloningContext();
            var clone = CreateEmptyClone(context);
            clone._tag = _tag;
            clone.Layer = _layer;
            clone._isEnabled = _isEnabled;
            clone._transformation = _transformation?.Clone();
            _dp?.CopyTo(clone.DP);
            if (this is IdSceneNode<V> original && clone is IdSceneNode<V> copy)
            {
                copy.Id = original.Id;
            }
            var dimensionData = this.DimensionData();
            if (dimensionData != null && context.CloneDimensionData)
            {
                clone.SetDimensionData(dimensionData.Select(d => d.Clone()).ToList());
            }
            var deeper = context.Deeper();
            foreach (var child in Children)
            {
                clone.Children.Add((ISceneNode<V>)child.Clone(deeper));
            }
            return clone;
        }

        #endregion

        /// <summary>
        /// A copy of the node and its children.
        /// </summary>
        public SceneNode<V> Clone()
        {
            return (SceneNode<V>)Clone(new SceneNodeCloningContext());
        }

        object System.ICloneable.Clone()
        {
            return Clone(new SceneNodeCloningContext());
        }

        /// <summary>
        /// The box around the node's own content (not its children) in its coordinates; null when
        /// it has none.
        /// </summary>
        protected virtual IBoundingBox<V> ContentBoundingBox => null;

        /// <summary>
        /// A new node of the same kind with the same own content, without children, tag, layer or
        /// transformation (Clone copies those).
        /// </summary>
        protected virtual SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new SceneNode<V>();
        }

        /// <summary>Raises <see cref="PropertyChanged"/>.</summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Sets a field and raises <see cref="PropertyChanged"/> when it changes.</summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Layer) + "." + e.PropertyName);
            if (e.PropertyName == nameof(ISceneNodeLayer.IsVisible))
            {
                OnPropertyChanged(IsVisibleInStructureName);
            }
        }

        internal void SetParent(ISceneNode<V> parent)
        {
            Parent = parent;
        }
    }

    /// <summary>
    /// A node that only groups its children.
    /// </summary>
    public class GroupNode<V> : SceneNode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a group of the given children.
        /// </summary>
        public GroupNode(params ISceneNode<V>[] children)
            : base(children)
        {
        }

        /// <summary>
        /// Creates a group of the given children.
        /// </summary>
        public GroupNode(IEnumerable<ISceneNode<V>> children)
            : base(children)
        {
        }

        /// <inheritdoc/>
        protected override SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new GroupNode<V>();
        }
    }

    /// <summary>
    /// A node with an identity that stays the same in its copies (e.g. to find the node of a
    /// port again in a copied scene).
    /// </summary>
    public class IdSceneNode<V> : SceneNode<V>
        where V : struct, IVector<V, double>
    {
        /// <summary>
        /// Creates a node with a new identity and the given children.
        /// </summary>
        public IdSceneNode(params ISceneNode<V>[] children)
            : base(children)
        {
            Id = System.Guid.NewGuid();
        }

        /// <summary>The identity.</summary>
        public System.Guid Id { get; set; }

        /// <inheritdoc/>
        protected override SceneNode<V> CreateEmptyClone(SceneNodeCloningContext context)
        {
            return new IdSceneNode<V>();
        }
    }
}
