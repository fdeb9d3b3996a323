using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// An object with children.
    /// </summary>
    public interface IChildren<T>
    {
        IEnumerable<T> Children { get; }
    }

    /// <summary>
    /// An object whose children can be added and removed.
    /// </summary>
    public interface IChildrenWritable<T> : IChildren<T>
    {
        new IList<T> Children { get; }
    }

    /// <summary>
    /// Base of objects with a list of children; a change of the list or of a child is reported
    /// as a change of "Children".
    /// </summary>
    public class ChildrenWritable<T> : NotifyPropertyChange, IChildrenWritable<T>, ISerializable
    {
        private NotifyChangeList<T> _children;

        public ChildrenWritable()
        {
            _children = new NotifyChangeList<T>();
            RegisterSubChange(true, _children, nameof(Children));
        }

        /// <summary>The children.</summary>
        public NotifyChangeList<T> Children => _children;

        IList<T> IChildrenWritable<T>.Children => _children;

        IEnumerable<T> IChildren<T>.Children => _children;

        protected override object DoClone(object context)
        {
            var clone = (ChildrenWritable<T>)base.DoClone(context);
            clone._children = _children.CloneWithContext(context);
            clone.RegisterSubChange(true, clone._children, nameof(Children));
            return clone;
        }

        public virtual void Serialize(ISerializationData data)
        {
            data.AddArray(_children.ToArray(), nameof(Children));
        }

        /// <summary>Fills the children of a <see cref="ChildrenWritable{T}"/> being read back.</summary>
        public abstract class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public abstract object CreateObject(IDeserializationData data);

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var children = ((ChildrenWritable<T>)item).Children;
                foreach (T child in data.GetPropertyValue<T[]>(nameof(Children), Array.Empty<T>()))
                {
                    children.Add(child);
                }
            }
        }
    }
}
