/*
 * Keeps a tree of catalogue groups whose parent links always follow the child lists. Every add,
 * replace, remove or clear on Children goes through a private collection that sets or clears the
 * Parent of the group involved. Saving writes the base name and description, then the children as
 * an array. Loading creates an empty group and adds each stored child back through Children, so
 * the parent links are rebuilt rather than stored.
 */
using System.Collections.ObjectModel;
using LorsaRa.Common.XML;

namespace LorsaRa.Data
{
    /// <summary>
    /// A named group of the catalogue, with sub-groups.
    /// </summary>
    public class Group : ItemWithNameDescription
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor with this group as owner and never replaced, so Children
        /// always returns the same list.
        /// </summary>
        private readonly ChildrenCollection _children;

        #endregion

        #region Constructors

        public Group()
        {
            _children = new ChildrenCollection(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The sub-groups; a group added here gets this group as its <see cref="Parent"/>.
        /// </summary>
        public IList<Group> Children => _children;

        /// <summary>
        /// The group this group is a sub-group of, or null for a root group.
        /// </summary>
        public Group Parent { get; private set; }

        #endregion

        #region Methods

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddArray(Children.ToArray(), nameof(Children), true);
        }

        #endregion

        #region Class ChildrenCollection

        private sealed class ChildrenCollection : Collection<Group>
        {
            private readonly Group _owner;

            public ChildrenCollection(Group owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The parent is set only after the base insert has run, so an insert that throws
            /// leaves the item's Parent as it was.
            /// </summary>
            protected override void InsertItem(int index, Group item)
            {
                base.InsertItem(index, item);
                item.Parent = _owner;
            }

            protected override void SetItem(int index, Group item)
            {
                // The group leaving the slot is released before the new one takes it. Replacing a
                // group with itself still ends with it parented to this group, because the new
                // parent is set last.
                this[index].Parent = null;
                base.SetItem(index, item);
                item.Parent = _owner;
            }

            protected override void RemoveItem(int index)
            {
                this[index].Parent = null;
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                // Looping over the list is allowed here because the list itself only changes
                // afterwards, in base.ClearItems.
                foreach (Group group in this)
                {
                    group.Parent = null;
                }
                base.ClearItems();
            }
        }

        #endregion

        #region Class Activator

        public new class Activator : ItemWithNameDescription.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Group();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                Group group = (Group)item;

                // The pattern match fails when no children were stored or the value is not a
                // sequence of groups; in that case the new group keeps an empty child list.
                if (data.GetPropertyValue(nameof(Children), null) is IEnumerable<Group> children)
                {
                    foreach (Group child in children)
                    {
                        // Adding through Children, rather than filling a list directly, is what
                        // makes each loaded child's Parent point at this group.
                        group.Children.Add(child);
                    }
                }
            }
        }

        #endregion
    }
}
