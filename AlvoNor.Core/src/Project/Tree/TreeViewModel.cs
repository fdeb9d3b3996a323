/*
 * View model for the project tree: when the model list of UnitData changes, it builds a new
 * TranslatingItems root collection. It also tracks the selected node. Product lookups climb to the
 * outermost container, find that unit's root node by tag, and then search its subtree depth first.
 * FindParents, exposed as a delegate, lists a node's ancestors from the root down, and AreEqual
 * compares nodes by product and path rather than by object identity.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using LorsaRa.Products;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Core.Project.Tree
{
	public class TreeViewModel : SimpleViewModelBase<NotifyChangeList<UnitData>>
	{
		private Item _selectedItem;
		private TranslatingItems _treeViewItems;
		//======================================================
		protected override void InitCommands()
		{
		}
		//======================================================
		protected override void OnModelChanged(NotifyChangeList<UnitData> newValue, NotifyChangeList<UnitData> oldValue)
		{
			base.OnModelChanged(newValue, oldValue);
			// A new model rebuilds every node, and a null model clears the tree.
			TreeViewItems = newValue == null ? null : new TranslatingItems(newValue);
		}
		//======================================================
		public TranslatingItems TreeViewItems
		{
			get => _treeViewItems;
			private set => SetValue(nameof(TreeViewItems), (_treeViewItems != value), value, ref _treeViewItems);
		}
		//======================================================
		public Item SelectedItem
		{
			get => _selectedItem;
			set => SetValue(nameof(SelectedItem), (_selectedItem != value), value, ref _selectedItem);
		}
		//======================================================
		public Func<object, List<object>> FindParentsProperty => FindParents;
		//======================================================
		public Item FindItem(Product component)
		{
			if (component == null || _treeViewItems == null)
			{
				return null;
			}
			// The outermost container is the unit, e.g. a valve inside a coil inside a unit leads
			// to the unit.
			Product unit = component;
			while (unit.Container != null)
			{
				unit = unit.Container;
			}
			// Tag is typed as object, so == here compares references.
			UnitItem unitItem = _treeViewItems.FirstOrDefault(i => i.Tag == unit);
			if (unitItem == null)
			{
				return null;
			}
			else
			{
				return ItemFindItem(unitItem, component);
			}
		}
		//======================================================
		private Item ItemFindItem(Item rootItem, Product product)
		{
			// Depth-first search that returns the first match in child order. Branches come before
			// the accessory and MAR groups, so a branch match wins.
			foreach (Item item in rootItem.Children)
			{
				if (item.Tag == product)
				{
					return item;
				}
				Item ret = ItemFindItem(item, product);
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}
		//======================================================
		public Item FindUnitItem(Product unit)
		{
			if (_treeViewItems == null)
			{
				return null;
			}
			else
			{
				return _treeViewItems.FirstOrDefault(i => (i.Tag == unit));
			}
		}
		//======================================================
		public UnitItem FindItem(UnitData unit)
		{
			if (_treeViewItems == null)
			{
				return null;
			}
			return _treeViewItems.OfType<UnitItem>().FirstOrDefault(i => i.UnitData == unit);
		}
		//======================================================
		public static bool AreEqual(Item first, Item second)
		{
			// For a ComponentItem, the products must match and so must every parent up to the
			// branch or group node. That recursion lets nodes from a rebuilt tree match the old
			// ones. UnitItem and unknown types give false.
			if (first is ComponentItem)
			{
				return (first as ComponentItem).Product == (second as ComponentItem)?.Product && AreEqual(first.Parent, second.Parent);
			}
			if (first is BranchItem)
			{
				return (first as BranchItem)?.Branch.Name == (second as BranchItem)?.Branch.Name;
			}
			if (first is MARItem)
			{
				return second is MARItem;
			}
			if (first is AccessoriesItem)
			{
				return second is AccessoriesItem;
			}
			return false;
		}
		//======================================================
		private List<object> FindParents(object item)
		{
			// The item itself is excluded, and the list is reversed so the root comes first. For a
			// component under a branch, the result is [UnitItem, BranchItem]; a non-Item argument
			// gives an empty list.
			List<object> result = new List<object>();
			Item current = item as Item;
			while (current != null)
			{
				current = current.Parent;
				if (current != null)
				{
					result.Add(current);
				}
			}
			result.Reverse();
			return result;
		}
		//======================================================
	}
}
