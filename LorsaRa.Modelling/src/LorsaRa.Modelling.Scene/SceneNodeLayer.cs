using System;
using System.ComponentModel;

namespace LorsaRa.Modelling.Scene
{
    /// <summary>
    /// Something placed in a scene that carries a tag (the object it stands for).
    /// </summary>
    public interface ISceneItem
    {
        /// <summary>The object the item stands for, e.g. a product.</summary>
        object Tag { get; set; }
    }

    /// <summary>
    /// A layer of scene nodes that is shown or hidden as a whole. Layers are told apart by
    /// <see cref="Id"/>.
    /// </summary>
    public interface ISceneNodeLayer : INotifyPropertyChanged
    {
        /// <summary>Identity of the layer.</summary>
        Guid Id { get; }

        /// <summary>Display name.</summary>
        string Name { get; }

        /// <summary>Whether the nodes of the layer are shown.</summary>
        bool IsVisible { get; set; }
    }

    /// <summary>
    /// A layer of scene nodes.
    /// </summary>
    public class SceneNodeLayer : ISceneNodeLayer
    {
        private bool _isVisible;

        /// <summary>
        /// Creates a layer.
        /// </summary>
        public SceneNodeLayer(Guid id, string name = null, bool isVisible = true)
        {
            Id = id;
            Name = name;
            _isVisible = isVisible;
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc/>
        public Guid Id { get; }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }
        }

        /// <summary>Layers with the same id are the same layer.</summary>
        public override bool Equals(object obj)
        {
            return obj is ISceneNodeLayer layer && layer.Id == Id;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Name ?? Id.ToString();
        }
    }
}
