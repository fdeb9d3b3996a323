/*
 * Base tree node holding a parent link, a tag object and a change-notifying child list, plus an
 * expanded flag that raises property change. Subclasses supply Name and fill Children in their
 * constructors. The tag doubles as identity, because Equals and GetHashCode defer to it.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Products;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace AlvoNor.Core.Project.Tree
{
	public abstract class Item : NotifyPropertyChangeSimple, IChildrenWritable<Item>
	{
		private bool _isExpanded;
		private NotifyChangeList<Item> _children;
		private object _tag;
		private Item _parent;
		//======================================================
		public abstract string Name { get; }
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="parent"></param>
		/// <param name="isExpanded"></param>
		//======================================================
		public Item(object tag, Item parent, bool isExpanded)
		{
			_parent = parent;
			_tag = tag;
			_isExpanded = isExpanded;
			_children = new NotifyChangeList<Item>(false);
		}
		//======================================================
		public Item Parent { get => _parent; }
		public object Tag { get => _tag; }
		public virtual string Description { get => null; }
		//======================================================
		public virtual bool HasDescription
		{
			get => false;
		}
		//======================================================
		public virtual bool HasName
		{
			get => true;
		}
		//======================================================
		public UnitItem UnitItem
		{
			get
			{
				// A unit node answers for itself. Any other node walks up and returns null if no
				// UnitItem ancestor exists.
				if (this is UnitItem)
				{
					return this as UnitItem;
				}
				Item parent = this;
				while (parent != null)
				{
					parent = parent.Parent;
					if (parent is UnitItem)
					{
						break;
					}
				}
				return parent as UnitItem;
			}
		}
		//======================================================
		public IList<Item> Children { get => _children; }
		IEnumerable<Item> IChildren<Item>.Children { get => Children; }
		//======================================================
		public bool IsExpanded
		{
			get => _isExpanded;
			// SetValue is given whether the value actually differs, along with the field to
			// update.
			set => SetValue(nameof(IsExpanded), (_isExpanded != value), value, ref _isExpanded);
		}
		//======================================================

		public override bool Equals(object obj)
		{
			if (obj is Item)
			{
				// Two nodes with equal tags compare equal even in different places, such as two
				// ComponentItems for the same Product under different branches.
				return ((obj as Item).Tag).Equals(Tag);
			}
			return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			// Hashing the tag keeps GetHashCode consistent with Equals. A null tag falls back to
			// the default hash.
			if (Tag != null)
				return Tag.GetHashCode();
			else
				return base.GetHashCode();
		}
	}
}
