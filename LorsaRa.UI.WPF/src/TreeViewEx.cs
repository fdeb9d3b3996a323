/*
 * Extends TreeView with a settable, two-way SelectedItem, a Multiple selection mode and an
 * optional filtered, sorted CollectionViewSource as the item source. In Multiple mode each
 * TreeViewItem carries an IsMultiSelected attached flag, and the SelectedItems collection, those
 * flags and SelectedItem are kept in step through property callbacks and a weak collection-changed
 * listener, with _skip flags stopping each side from echoing the other. Containers not yet
 * realized are reached by walking the FindParents chain, expanding items and subscribing to
 * ItemContainerGenerator.StatusChanged, which re-applies the selection once containers exist; a
 * DispatcherTimer pages down so virtualized containers get generated.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.WPF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorsaRa.UI.WPF
{
	/// <summary>
	/// Implements IWeakEventListener so that changes to SelectedItems arrive through
	/// CollectionChangedEventManager and are routed by ReceiveWeakEvent to OnSelectedItemsChanged.
	/// </summary>
	public class TreeViewEx : TreeView, IWeakEventListener
	{
		/// <summary>
		/// Backs the settable SelectedItem declared below; unlike the read-only
		/// TreeView.SelectedItem it binds two-way by default and is coerced, and inside this class
		/// base.SelectedItem still reads the base TreeView value.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty;
		public static readonly DependencyProperty SelectionModeProperty;
		public static readonly DependencyProperty AutoBringSelectedItemIntoViewProperty;
		public static readonly DependencyProperty UsesSourceProperty;
		public static readonly DependencyProperty SourceItemTemplateProperty;
		public static readonly DependencyProperty SourceItemTemplateSelectorProperty;
		public static readonly DependencyProperty SourceItemsSourceProperty;
		public static readonly DependencyProperty SourceItemFilterProperty;
		public static readonly DependencyProperty SourceHierarchicalItemsPathProperty;
		/// <summary>
		/// Attached flag set on TreeViewItem containers to mark them as part of the Multiple-mode
		/// selection; its change callback casts the owner to TreeViewItem, so it only works on
		/// those containers.
		/// </summary>
		public static readonly DependencyProperty IsMultiSelectedProperty;
		public static readonly DependencyProperty FindParentsProperty;
		public static readonly DependencyProperty SortDescriptionProperty;

		public enum SelectionModes : byte { Single, Multiple };


		/// <summary>
		/// True while this class sets IsSelected on a container itself, so the base selection
		/// change it causes is not copied back into SelectedItem.
		/// </summary>
		private bool _skipSelectedItemSynchronization = false;
		/// <summary>
		/// True while SelectedItem is assigned from the base selection, so CoerceSelectedItem does
		/// not select the container a second time.
		/// </summary>
		private bool _skipCoerceSelectedItem = false;
		/// <summary>
		/// True during coercion so the base routed SelectedItemChanged event is not raised for a
		/// selection made through the SelectedItem property.
		/// </summary>
		private bool _skipBaseOnSelectedItemChanged = false;
		
		/// <summary>
		/// Guards the SelectedItem change callback while SelectedItem or SelectedItems is updated
		/// from the SelectedItems side.
		/// </summary>
		private bool _skipSelectedItemChanged = false;
		/// <summary>
		/// Guards OnSelectedItemsChanged and OnIsMultiSelectedChanged while the collection or the
		/// flags are updated from inside the class.
		/// </summary>
		private bool _skipSelectedItemsChanged = false;

		/// <summary>
		/// Generators whose StatusChanged is subscribed, held weakly; each entry is a place where a
		/// container is still expected, and AddWatchedGenerator keeps entries unique.
		/// </summary>
		private List<WeakReference<ItemContainerGenerator>> _watchedGenerators;
		/// <summary>
		/// Containers expanded only so that a searched-for child could be generated;
		/// ClearExpandedItems collapses them again.
		/// </summary>
		private List<TreeViewItem> _expandedItems;

		/// <summary>
		/// Repeatedly pages the scroll viewer down so that virtualized containers get generated
		/// while a selected item is still missing.
		/// </summary>
		private DispatcherTimer _scrollDownTimer;
		/// <summary>
		/// Number of ticks in the current paging run; OnScrollDownTimerTick stops the run once it
		/// passes 1000.
		/// </summary>
		private int _scrollDownTimerCounter;

		/// <summary>
		/// Data items selected in Multiple mode; in Single mode it holds at most the SelectedItem
		/// value.
		/// </summary>
		private ObservableCollectionEx<object> _selectedItems = new ObservableCollectionEx<object>();

		static TreeViewEx()
		{
			// Coercion runs before the change callback: CoerceSelectedItem selects the matching
			// container, then OnSelectedItemChanged mirrors the value into SelectedItems.
			SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(TreeViewEx),
				new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged, CoerceSelectedItem));
			// Defaults to Single; the change callback fires only on a change, so the mouse handler
			// is attached only after switching to Multiple.
			SelectionModeProperty = DependencyProperty.Register(nameof(SelectionMode), typeof(SelectionModes), typeof(TreeViewEx),
				new PropertyMetadata(SelectionModes.Single, OnSelectionModeChanged));
			AutoBringSelectedItemIntoViewProperty = DependencyProperty.Register(nameof(AutoBringSelectedItemIntoView), typeof(bool), typeof(TreeViewEx),
				new UIPropertyMetadata(true));
			UsesSourceProperty = DependencyProperty.Register(nameof(UsesSource), typeof(bool), typeof(TreeViewEx),
				new PropertyMetadata(new PropertyChangedCallback(OnUsesSourceChanged)));
			SourceItemTemplateProperty = DependencyProperty.Register(nameof(SourceItemTemplate), typeof(DataTemplate), typeof(TreeViewEx));
			SourceItemTemplateSelectorProperty = DependencyProperty.Register(nameof(SourceItemTemplateSelector), typeof(DataTemplateSelector), typeof(TreeViewEx));
			SourceItemsSourceProperty = DependencyProperty.Register(nameof(SourceItemsSource), typeof(IEnumerable), typeof(TreeViewEx));
			SourceItemFilterProperty = DependencyProperty.Register(nameof(SourceItemFilter), typeof(Predicate<object>), typeof(TreeViewEx),
				new PropertyMetadata(new PropertyChangedCallback(OnSourceItemFilterChanged)));
			SourceHierarchicalItemsPathProperty = DependencyProperty.Register(nameof(SourceHierarchicalItemsPath), typeof(PropertyPath), typeof(TreeViewEx),
				new PropertyMetadata(new PropertyChangedCallback(OnSourceHierarchicalItemsPathChanged)));
			IsMultiSelectedProperty = DependencyProperty.RegisterAttached("IsMultiSelected", typeof(bool), typeof(TreeViewEx),
				new PropertyMetadata(false, OnIsMultiSelectedChanged));
			// Default null: without it GetParents returns null and containers are searched only
			// among already generated children, expanding the level where the search stops.
			FindParentsProperty = DependencyProperty.Register(nameof(FindParents), typeof(Func<object, List<object>>), typeof(TreeViewEx),
				new PropertyMetadata(null, OnFindParentsChanged));
			// The change callback moves the value into Source.SortDescriptions.
			SortDescriptionProperty = DependencyProperty.Register(nameof(SortDescription), typeof(SortDescription), typeof(TreeViewEx),
				new PropertyMetadata(new PropertyChangedCallback(OnSortDescriptionChanged)));
		}

		public TreeViewEx()
			: base()
		{
			_source = new CollectionViewSource();
			_source.Filter += OnSourceItemFilter;

			// Weak subscription, so the collection does not hold this control alive; changes come
			// back through ReceiveWeakEvent.
			CollectionChangedEventManager.AddListener(_selectedItems, this);

			_watchedGenerators = new List<WeakReference<ItemContainerGenerator>>();
			// Watching the tree's own generator makes the first container generation call
			// SetSelectedItems, which applies a selection set before the items existed.
			AddWatchedGenerator(ItemContainerGenerator);

			_expandedItems = new List<TreeViewItem>();

			_scrollDownTimer = new DispatcherTimer();
			// 2 ms between page-downs; the actual rate depends on the dispatcher.
			_scrollDownTimer.Interval = new TimeSpan(0, 0, 0, 0, 2);
			_scrollDownTimer.Tick += OnScrollDownTimerTick;
		}

		#region SelectedItem

		/// <summary>
		/// Gets or sets the selected item on this TreeViewEx.
		/// This is a dependency property.
		/// </summary>
		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Gets or sets whether the selected item is brought into view automatically.
		/// This is a dependency property.
		/// </summary>
		public bool AutoBringSelectedItemIntoView
		{
			get { return (bool)GetValue(AutoBringSelectedItemIntoViewProperty); }
			set { SetValue(AutoBringSelectedItemIntoViewProperty, value); }
		}

		/// <summary>
		/// Finds the container for a data item, expanding ancestors and watching generators when
		/// canGenerateItems is true; returns null while the container does not exist yet.
		/// </summary>
		public TreeViewItem FindTreeViewItem(object item, bool canGenerateItems = true)
		{
			TreeViewItem dummy;
			return FindTreeViewItem(this, item, GetParents(item), out dummy, canGenerateItems);
		}

		/// <summary>
		/// Same search with generation enabled, also reporting the deepest ancestor container
		/// reached, which callers use to scroll towards an item that is still missing.
		/// </summary>
		public TreeViewItem FindTreeViewItem(object item, out TreeViewItem lastFoundParent)
		{
			return FindTreeViewItem(this, item, GetParents(item), out lastFoundParent);
		}

		/// <summary>
		/// Searches parentControl for item's container. parents holds the item's ancestors root
		/// first and is consumed in place: each visited entry is removed, and the same list goes
		/// into the recursive calls. Example with parents [A, B] for item C: C is not among the
		/// roots, so A is taken and found at the top level, A is expanded, B is taken and found in
		/// A, then C is searched in B; if B's children are not generated yet, B is expanded,
		/// recorded and its generator watched, and null is returned.
		/// </summary>
		protected TreeViewItem FindTreeViewItem(ItemsControl parentControl, object item, List<object> parents, out TreeViewItem lastFoundParent, bool generateItemsIfNeccessary = true)
		{
			lastFoundParent = null;
			if (parentControl == null || item == null)
			{
				return null;
			}

			// A container passed in as the item is returned unchanged.
			TreeViewItem treeViewItem = item as TreeViewItem;
			if (treeViewItem != null)
			{
				return treeViewItem;
			}

			// First try in the already generated containers
			if (parentControl.HasItems)
			{
				treeViewItem = parentControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
				if (treeViewItem != null)
				{
					return treeViewItem;
				}
				else
				{
					if (parents.IsNullOrEmpty() == false)
					{
						ItemsControl lastFoundParentItemsControl = parentControl;
						TreeViewItem lastfoundItem = null;
						// Walks down one ancestor per pass; lastFoundParentItemsControl is the
						// deepest container reached so far.
						while (parents.Count > 0)
						{
							// Expanding the current ancestor makes its generator create the child
							// containers that the next lookup needs.
							if (generateItemsIfNeccessary && lastFoundParentItemsControl is TreeViewItem)
							{
								(lastFoundParentItemsControl as TreeViewItem).IsExpanded = true;
							}

							object parent = parents[0];
							parents.RemoveAt(0);

							// Lookup of one ancestor; the discard drops that call's deepest-parent
							// report, and lastFoundParent is set from found below instead.
							TreeViewItem found = FindTreeViewItem(lastFoundParentItemsControl, parent, parents, out _, generateItemsIfNeccessary);
							lastfoundItem = found;
							if (found == null)
							{
								// A newly watched generator means containers are still being
								// built, so the walk stops and StatusChanged retries later; an
								// already watched one lets the loop try the next ancestor in the
								// same control.
								if (AddWatchedGenerator(lastFoundParentItemsControl.ItemContainerGenerator))
								{
									// The container for this item will be generated later: we must therefore break this loop
									break;
								}
								continue;
							}
							lastFoundParentItemsControl = found;
							if (found != null)
							{
								lastFoundParent = found;
							}
						}
						// Only when the last ancestor lookup succeeded is the item itself searched
						// inside the deepest container; otherwise treeViewItem is still null from
						// the failed lookup.
						if (lastfoundItem != null)
						{
							treeViewItem = FindTreeViewItem(lastFoundParentItemsControl, item, parents, out TreeViewItem lastFound, generateItemsIfNeccessary);
							if (lastFound != null)
							{
								lastFoundParent = lastFound;
							}
							return treeViewItem;
						}
						else
						{
							return treeViewItem;
						}
					}
					else
					if (generateItemsIfNeccessary)
					{
						// With no ancestor list, the search expands this level itself; only this
						// branch records the expansion in _expandedItems, so ClearExpandedItems
						// can collapse it once the target is found.
						if (parentControl is TreeViewItem treeViewItem2)
						{
							if (treeViewItem2.IsExpanded == false)
							{
								_expandedItems.Add(treeViewItem2);
								treeViewItem2.IsExpanded = true;
							}
						}
						AddWatchedGenerator(parentControl.ItemContainerGenerator);
						return null;
					}
				}
			}

			// Reached when parentControl has no items, giving null.
			return treeViewItem;
		}

		/// <summary>
		/// Sets IsSelected on the item's container with base synchronization suppressed, so
		/// SelectedItem is not rewritten by the base change event.
		/// </summary>
		protected TreeViewItem SelectItem(object item, bool select)
		{
			TreeViewItem treeViewItem = FindTreeViewItem(item);
			if (treeViewItem != null)
			{
				try
				{
					_skipSelectedItemSynchronization = true;
					treeViewItem.IsSelected = select;
					// Only Single mode expands the ancestors and scrolls; Multiple mode selection
					// goes through IsMultiSelected instead.
					if (select && SelectionMode == SelectionModes.Single)
					{
						ExpandAndBringIntoView(treeViewItem, AutoBringSelectedItemIntoView);
					}
					// Once the container is found, temporary expansions and generator
					// subscriptions are no longer needed.
					ClearExpandedItems();
					ClearAllWatchedGenerators();
				}
				finally
				{
					_skipSelectedItemSynchronization = false;
				}
			}
			return treeViewItem;
		}

		/// <summary>
		/// In Multiple mode the base selection is ignored and the base routed event is never
		/// raised; in Single mode the base selection is copied into SelectedItem before the event
		/// is raised.
		/// </summary>
		protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
		{
			if (SelectionMode == SelectionModes.Single)
			{
				SynchronizeSelectedItem();
				BaseOnSelectedItemChanged(e);
			}
		}

		/// <summary>
		/// Mirrors a new SelectedItem into SelectedItems: Single mode replaces the collection's
		/// content, Multiple mode adds the value if it is missing, and a null value clears the
		/// collection.
		/// </summary>
		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tree = d as TreeViewEx;
			if (tree == null || tree._skipSelectedItemChanged)
			{
				return;
			}
			object newValue = tree.SelectedItem;

			if (tree.SelectionMode == SelectionModes.Single)
			{
				// Guarded so OnSelectedItemsChanged does not react to this Clear and Add, which
				// only mirror the value already selected.
				tree._skipSelectedItemsChanged = true;
				tree.SelectedItems.Clear();
				if (newValue != null)
				{
					tree.SelectedItems.Add(newValue);
				}
				tree._skipSelectedItemsChanged = false;
				// A selection coming from outside may still need scrolling when its container
				// appears, so generator callbacks may bring it into view.
				tree._canBringIntoView = true;
			}
			else
			{
				// Adding here raises OnSelectedItemsChanged, which marks and reveals the container
				// and sets SelectedItem to the last element.
				if (newValue != null)
				{
					if (tree.SelectedItems.Contains(newValue) == false)
					{
						tree.SelectedItems.Add(newValue);
					}
				}
				else
				{
					if (tree.SelectedItems.Count > 0)
					{
						tree.SelectedItems.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Makes the visual selection follow a new SelectedItem value. Before the control is loaded
		/// the value passes through unchanged, and SetSelectedItems applies it when containers are
		/// generated. A null value deselects the container of the current base selection.
		/// </summary>
		private static object CoerceSelectedItem(DependencyObject d, object item)
		{
			TreeViewEx tree = d as TreeViewEx;
			if (tree._skipCoerceSelectedItem == false)
			{
				if (tree.IsLoaded == false)
				{
					return item;
				}
				try
				{
					// Selecting the container raises the base SelectedItemChanged; this flag keeps
					// that routed event from being raised.
					tree._skipBaseOnSelectedItemChanged = true;
					if (item != null)
					{
						tree.SelectItem(item, true);
					}
					else if ((tree as TreeView).SelectedItem != null)
					{
						tree.SelectItem((tree as TreeView).SelectedItem, false);
						item = null;
					}
				}
				finally
				{
					tree._skipBaseOnSelectedItemChanged = false;
				}
			}
			return item;
		}

		/// <summary>
		/// Copies the base selection into SelectedItem with coercion skipped, since the container
		/// is already selected.
		/// </summary>
		private void SynchronizeSelectedItem()
		{
			if (_skipSelectedItemSynchronization)
			{
				return;
			}
			try
			{
				_skipCoerceSelectedItem = true;
				SelectedItem = base.SelectedItem;
			}
			finally
			{
				_skipCoerceSelectedItem = false;
			}
		}

		/// <summary>
		/// Called for each watched generator; once it has built its containers, the stored
		/// selection is applied again without first clearing the flags, scrolling only if a new
		/// selection is still pending.
		/// </summary>
		private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
		{
			if ((sender as ItemContainerGenerator).Status != GeneratorStatus.ContainersGenerated)
			{
				return;
			}
			if (SelectedItem != null || SelectedItems.Count > 0)
			{
				SetSelectedItems(false, _canBringIntoView);
			}
			else
			{
				// Nothing is selected, so any paging run and pending waits end.
				StopScrollDownTimer();
			}
		}

		private void BaseOnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
		{
			if (_skipBaseOnSelectedItemChanged == false)
			{
				base.OnSelectedItemChanged(e);
			}
		}

		#endregion

		/// <summary>
		/// True while an externally set selection has not been brought into view; set by the
		/// SelectedItem callback and OnSelectedItemsChanged, cleared by ClearExpandedItems and when
		/// only part of a multi-selection is found.
		/// </summary>
		bool _canBringIntoView = false;


		#region SelectionMode

		/// <summary>
		/// Gets or sets the selection mode on this TreeViewEx.
		/// This is a dependency property.
		/// </summary>
		public SelectionModes SelectionMode
		{
			get { return (SelectionModes)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		#endregion

		#region SelectedItems

		/// <summary>
		/// Gets the selected items on this TreeViewEx in Multiple selection mode.
		/// </summary>
		public ObservableCollectionEx<object> SelectedItems
		{
			// Always the same collection instance, so bindings to it stay valid; changes made to
			// it from outside are applied to the containers by OnSelectedItemsChanged.
			get { return _selectedItems; }
		}

		#endregion

		#region SelectionHelpers


		/// <summary>
		/// Expected to return the ancestors of a data item, root first and excluding the item
		/// itself; the returned list is emptied by FindTreeViewItem as it is walked.
		/// </summary>
		public Func<object, List<object>> FindParents
		{
			get { return (Func<object, List<object>>)GetValue(FindParentsProperty); }
			set { SetValue(FindParentsProperty, value); }
		}

		public static bool GetIsMultiSelected(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMultiSelectedProperty);
		}

		public static void SetIsMultiSelected(DependencyObject obj, bool value)
		{
			obj.SetValue(IsMultiSelectedProperty, value);
		}

		/// <summary>
		/// Yields the DataContext of every generated container depth first in Items order; items
		/// without a generated container are skipped along with their subtrees.
		/// </summary>
		private static IEnumerable<object> GetAllItems(ItemsControl control)
		{
			for (int i = 0; i < control.Items.Count; i++)
			{
				var item = (TreeViewItem)control.ItemContainerGenerator.ContainerFromIndex(i);
				if (item != null)
				{
					yield return item.DataContext;
					foreach (var child in GetAllTreeViewItems(item))
					{
						yield return child.DataContext;
					}
				}
			}
		}

		/// <summary>
		/// Same depth-first walk yielding the containers, including those under collapsed items if
		/// they were generated.
		/// </summary>
		private static IEnumerable<TreeViewItem> GetAllTreeViewItems(ItemsControl control)
		{
			for (int i = 0; i < control.Items.Count; i++)
			{
				var item = (TreeViewItem)control.ItemContainerGenerator.ContainerFromIndex(i);
				if (item != null)
				{
					yield return item;
					foreach (var child in GetAllTreeViewItems(item))
					{
						yield return child;
					}
				}
			}
		}

		/// <summary>
		/// Descends only into expanded items, so the result follows the visible top-to-bottom
		/// order.
		/// </summary>
		private static IEnumerable<TreeViewItem> GetExpandedTreeViewItems(ItemsControl control)
		{
			for (int i = 0; i < control.Items.Count; i++)
			{
				var item = (TreeViewItem)control.ItemContainerGenerator.ContainerFromIndex(i);
				if (item != null)
				{
					yield return item;
					if (item.IsExpanded)
					{
						foreach (var child in GetExpandedTreeViewItems(item))
						{
							yield return child;
						}
					}
				}
			}
		}

		/// <summary>
		/// MouseUp handler used in Multiple mode. Left click selects only the clicked item,
		/// Ctrl+click toggles it, Shift+click adds the range between the last selected item and the
		/// clicked one when both share a parent; Ctrl+Shift is ignored. Right click keeps an
		/// existing multi-selection that includes the item, otherwise selects only that item.
		/// </summary>
		private static void OnItemClicked(object sender, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			var source = e.OriginalSource as DependencyObject;
			if (source == null)
			{
				return;
			}

			// Handle only clicks inside the item and not buttons
			if (Helper.FindParent<ButtonBase>(source) != null)
			{
				return;
			}

			TreeViewItem item = FindParentItem(source) as TreeViewItem;
			if (item == null)
			{
				return;
			}
			var tree = (TreeViewEx)sender;
			// Ignores clicks on items of a nested TreeViewEx, which handles them itself.
			if (Helper.FindParent<TreeViewEx>(item) != tree)
			{
				return;
			}

			switch (e.ChangedButton)
			{
				case MouseButton.Left:
				{
					if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
					{
						break; // not handled
					}

					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
					{
						MakeToggleSelection(tree, item);
					}
					else
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && tree.SelectedItems.Count > 0)
					{
						// The range starts at the last element of SelectedItems, not at the
						// earliest one.
						TreeViewItem lastSelectedTreeViewItem = tree.FindTreeViewItem(tree.SelectedItems.Last(), true);
						if (lastSelectedTreeViewItem == null)
						{
							break;
						}
						var lastSelectedParent = FindParentItem(lastSelectedTreeViewItem);
						var parent = FindParentItem(item);
						if (lastSelectedParent != null && lastSelectedParent == parent)
						{
							var items = lastSelectedParent.Items;
							int index1 = items.IndexOf(lastSelectedTreeViewItem.DataContext);
							int index2 = items.IndexOf(item.DataContext);
							if (index1 < 0 || index2 < 0)
							{
								break;
							}
							// Example: last selected at index 5 and clicked at index 2 are
							// swapped, so items 2 to 5 are added.
							if (index1 > index2)
							{
								LorsaRa.Common.Helper.Swap(ref index1, ref index2);
							}
							for (int i = index1; i <= index2; i++)
							{
								// Items already selected are skipped, so the collection holds no
								// duplicates.
								tree.SelectedItems.AddNotContained(items[i]);
							}
						}
					}
					else
					{
						MakeSingleSelection(tree, item);
					}
				}
				break;

				case MouseButton.Right:
				{
					if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
					{
						break; // not handled

					}
					// Keeps the multi-selection when right-clicking one of its items.
					if (GetIsMultiSelected(item))
					{
						return;
					}
					MakeSingleSelection(tree, item);

				}
				break;
			}
		}

		/// <summary>
		/// Keeps SelectedItems in step with the flag on one container: setting it adds the
		/// container's DataContext, clearing it removes it. Changes made inside the class while
		/// _skipSelectedItemsChanged is set are ignored here.
		/// </summary>
		private static void OnIsMultiSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			var item = (TreeViewItem)sender;

			var tree = Helper.FindParent<TreeViewEx>(item);
			if (tree == null || tree._skipSelectedItemsChanged)
			{
				return;
			}
			// The collection change raises OnSelectedItemsChanged, which sets SelectedItem itself;
			// this flag keeps the SelectedItem callback from writing back into SelectedItems.
			tree._skipSelectedItemChanged = true;
			var multiSelectedItems = tree.SelectedItems;
			if (multiSelectedItems != null)
			{
				if (GetIsMultiSelected(item))
				{
					multiSelectedItems.Add(item.DataContext);
				}
				else
				{
					multiSelectedItems.Remove(item.DataContext);
				}
			}
			tree._skipSelectedItemChanged = false;
		}

		private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			var tree = d as TreeViewEx;
			if (tree == null)
			{
				return;
			}

			// Leaving Multiple mode detaches the click handler and keeps only SelectedItem in the
			// collection.
			if ((SelectionModes)args.NewValue == SelectionModes.Single)
			{
				tree.RemoveHandler(MouseUpEvent, new MouseButtonEventHandler(OnItemClicked));

				var selectedItem = tree.SelectedItem;
				tree.SelectedItems.Remove(o => (o != selectedItem));
			}
			else
			{
				// handledEventsToo is true, so the handler also sees MouseUp events that the
				// containers have already marked handled.
				tree.AddHandler(MouseUpEvent, new MouseButtonEventHandler(OnItemClicked), true);
			}
		}

		/// <summary>
		/// Makes item the only selected one, branching on the current selection size: empty,
		/// exactly one element, or more.
		/// </summary>
		private static void MakeSingleSelection(TreeViewEx tree, TreeViewItem item)
		{
			if (tree.SelectedItems.Count == 0)
			{
				// The flag change adds the item to SelectedItems through OnIsMultiSelectedChanged.
				SetIsMultiSelected(item, true);
			}
			else
			if (tree.SelectedItems.Count == 1)
			{
				// With one element, it is replaced in place under the guard, so
				// OnSelectedItemsChanged ignores the Replace; flags and SelectedItem are then
				// updated directly.
				object selectedOne = tree.SelectedItems[0];
				tree._skipSelectedItemsChanged = true;
				if (tree.SelectedItems[0] != item.DataContext)
				{
					tree.SelectedItems[0] = item.DataContext;
					SetIsMultiSelected(item, true);
					// The old container is looked up without generating, since only an existing
					// container shows a mark that needs clearing.
					item = tree.FindTreeViewItem(tree, selectedOne, tree.GetParents(selectedOne), out TreeViewItem dummy, false);
					if (item != null)
					{
						SetIsMultiSelected(item, false);
					}
					tree._skipSelectedItemChanged = true;
					tree.SelectedItem = tree.SelectedItems[0];
					tree._skipSelectedItemChanged = false;
				}
				tree._skipSelectedItemsChanged = false;
			}
			else
			{
				// A snapshot is iterated because each cleared flag removes an element from
				// SelectedItems through OnIsMultiSelectedChanged.
				foreach (var selectedItem in tree.SelectedItems.ToArray())
				{
					TreeViewItem foundItem = tree.FindTreeViewItem(tree, selectedItem, tree.GetParents(selectedItem), out TreeViewItem dummy, false);
					if (item != foundItem && foundItem != null)
					{
						SetIsMultiSelected(foundItem, false);
					}
				}

				// Clears whatever was not removed through a container, such as items whose
				// containers do not exist; the Reset also clears the flags of all generated
				// containers, so the item's flag below changes and is added again.
				if (tree.SelectedItems.Count != 0)
				{
					tree.SelectedItems.Clear();
				}
				SetIsMultiSelected(item, true);
			}
		}

		/// <summary>
		/// Flips the flag; OnIsMultiSelectedChanged adds or removes the item in SelectedItems.
		/// </summary>
		private static void MakeToggleSelection(TreeView tree, TreeViewItem item)
		{
			SetIsMultiSelected(item, !GetIsMultiSelected(item));
		}

		/// <summary>
		/// Applies SelectedItem or SelectedItems to the containers. If the tree's own containers
		/// are not generated yet, its generator is watched and the work is retried from
		/// OnItemContainerGeneratorStatusChanged. canBringIntoView also decides whether missing
		/// containers may be generated by expanding and watching.
		/// </summary>
		private void SetSelectedItems(bool unselectAll = true, bool canBringIntoView = true)
		{
			if (ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
			{
				AddWatchedGenerator(ItemContainerGenerator);
				return;
			}

			_skipSelectedItemsChanged = true;
			// Clears every flag first so containers of deselected items lose their mark.
			if (unselectAll)
			{
				// Unselect alla items, because we need to update all of them
				foreach (TreeViewItem item in GetAllTreeViewItems(this))
				{
					SetIsMultiSelected(item, false);
				}
			}

			if (SelectionMode == SelectionModes.Single)
			{
				// set SelectedItem
				if (SelectedItem != null)
				{
					TreeViewItem item = FindTreeViewItem(SelectedItem, canBringIntoView);
					if (item != null)
					{
						ClearExpandedItems();
						ClearAllWatchedGenerators();

						ExpandAndBringIntoView(item, AutoBringSelectedItemIntoView && canBringIntoView);
						item.IsSelected = true;
					}
				}
				else
				{
					StopScrollDownTimer();
				}
			}
			else
			{
				// set SelectedItems
				if (SelectedItems.Count > 0)
				{
					TreeViewItem[] treeViewItems =
						SelectedItems.Select(i => FindTreeViewItem(i, canBringIntoView))
						.NonNull()
						.ToArray();

					if (treeViewItems.IsNullOrEmpty() == false)
					{
						// Every selected item has a container, so temporary expansions, watched
						// generators and the paging run all end.
						if (treeViewItems.Length == SelectedItems.Count)
						{
							ClearExpandedItems();
							ClearAllWatchedGenerators();

							StopScrollDownTimer();
						}
						else
						{
							// Only some containers exist; generator callbacks may still mark the
							// rest, but without scrolling.
							_canBringIntoView = false;
							StopScrollDownTimer();
						}

						foreach (var tvi in treeViewItems)
						{
							SetIsMultiSelected(tvi, true);
							if (canBringIntoView)
							{
								Expand(tvi);
							}
						}

						// The last found container is the one scrolled to.
						if (canBringIntoView)
						{
							ExpandAndBringIntoView(treeViewItems.Last(), AutoBringSelectedItemIntoView);
						}
					}
					else
					if (canBringIntoView)
					{
						// No container was found: scroll towards the deepest ancestor reached for
						// each item so paging can generate the rest.
						foreach (object i in SelectedItems)
						{
							FindTreeViewItem(i, out TreeViewItem lastFound);
							if (lastFound != null)
							{
								ScrollCloserToSelectedItem(lastFound);
							}
						}
					}
				}
				else
				{
					StopScrollDownTimer();
				}
			}
			_skipSelectedItemsChanged = false;
		}

		/// <summary>
		/// Null when FindParents is not set, which makes FindTreeViewItem search without an
		/// ancestor chain.
		/// </summary>
		private List<object> GetParents(object item)
		{
			return FindParents?.Invoke(item);
		}

		/// <summary>
		/// Applies changes made to SelectedItems from outside (bindings or code) to the containers
		/// in Multiple mode, then sets SelectedItem to the last element or null. Changes the class
		/// makes itself are skipped through _skipSelectedItemsChanged.
		/// </summary>
		private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_skipSelectedItemsChanged)
			{
				return;
			}

			_canBringIntoView = true;
			_skipSelectedItemsChanged = true;

			if (SelectionMode != SelectionModes.Single)
			{
				if (e.Action != NotifyCollectionChangedAction.Reset)
				{
					// Removed items lose their mark only if their container already exists;
					// nothing is generated for them.
					if (e.OldItems != null)
					{
						foreach (object oldItem in e.OldItems)
						{
							TreeViewItem item = FindTreeViewItem(this, oldItem, GetParents(oldItem), out TreeViewItem dummy, false);
							if (item != null)
							{
								SetIsMultiSelected(item, false);
							}
						}
					}

					if (e.NewItems.IsNullOrEmpty() == false)
					{
						for (int i = 0; i < e.NewItems.Count; i++)
						{
							var newItem = e.NewItems[i];
							TreeViewItem item = FindTreeViewItem(newItem, out TreeViewItem lastFound);
							if (item != null)
							{
								StopScrollDownTimer();
								ClearExpandedItems();
								ClearAllWatchedGenerators();

								SetIsMultiSelected(item, true);

								// Only the last added item is scrolled to, so adding several items
								// scrolls once.
								if (i == e.NewItems.Count - 1)
								{
									ExpandAndBringIntoView(item, AutoBringSelectedItemIntoView);
								}
							}
							else
							{
								// The item's container is missing; the deepest ancestor reached is
								// scrolled to and the paging timer started.
								ScrollCloserToSelectedItem(lastFound);
							}
						}
					}
					else
					{
						StopScrollDownTimer();
					}
				}
				else
				{
					// A Reset carries no item lists, so every flag is cleared and the flags of the
					// remaining elements are set again.
					foreach (TreeViewItem item in GetAllTreeViewItems(this))
					{
						SetIsMultiSelected(item, false);
					}
					if (SelectedItems.Count > 0)
					{
						foreach (var selectedItem in SelectedItems)
						{
							TreeViewItem item = FindTreeViewItem(selectedItem, out TreeViewItem lastFound);
							if (item != null)
							{
								StopScrollDownTimer();
								SetIsMultiSelected(item, true);
								ClearExpandedItems();
								ClearAllWatchedGenerators();
							}
							else
							{
								ScrollCloserToSelectedItem(lastFound);
							}
						}
					}
					else
					{
						StopScrollDownTimer();
					}
				}

				// Assigned with its callback skipped, since SelectedItems already holds the value.
				_skipSelectedItemChanged = true;
				if (SelectedItems.Count > 0)
				{
					SelectedItem = SelectedItems[SelectedItems.Count - 1];
				}
				else
				{
					SelectedItem = null;
				}
				_skipSelectedItemChanged = false;
			}

			_skipSelectedItemsChanged = false;
		}

		/// <summary>
		/// Ends a paging run and its side effects: forgets _lastFound, resets the counter,
		/// collapses temporary expansions and drops generator subscriptions.
		/// </summary>
		private void StopScrollDownTimer(bool collapseExpandedItems = true)
		{
			_lastFound = null;
			_scrollDownTimer.Stop();
			_scrollDownTimerCounter = 0;
			ClearExpandedItems();
			ClearAllWatchedGenerators();
		}

		#region _lastFound

		/// <summary>
		/// LastFound treeViewItem when adding many Items to SelectedItems collection 
		/// because it may not yet been updated in GUI when this is check again
		/// </summary>
		TreeViewItem _lastFound;

		#endregion

		/// <summary>
		/// Starts paging towards a missing item from the deepest ancestor found, lastFound. A
		/// repeat call with the same container, or with a descendant of the container already being
		/// scrolled to, is ignored so the running timer is not restarted.
		/// </summary>
		private void ScrollCloserToSelectedItem(TreeViewItem lastFound)
		{
			if (lastFound == null)
			{
				return;
			}
			if (_lastFound == lastFound)
			{
				return;
			}
			if (_lastFound != null && Helper.Parents(lastFound).OfType<TreeViewItem>().Contains(_lastFound))
			{
				return;
			}
			_lastFound = lastFound;
			// Expanding it generates the next level below, and the restarted timer pages down from
			// there.
			lastFound.IsExpanded = true;
			lastFound.BringIntoView();
			_scrollDownTimer.Stop();
			_scrollDownTimer.Start();
			_scrollDownTimerCounter = 0;
		}

		#region Keyboard Events

		/// <summary>
		/// Moves the Multiple-mode selection to the item reached by keyboard, toggling it when
		/// Shift is down, then focuses it and marks the key handled.
		/// </summary>
		private void EnsureSelectedItem(TreeViewItem treeViewItem, KeyEventArgs e)
		{
			if (treeViewItem == null)
			{
				return;
			}

			if (SelectionMode != SelectionModes.Single)
			{
				if (IsShiftDown(e.KeyboardDevice))
				{
					MakeToggleSelection(this, treeViewItem);
				}
				else
				{
					MakeSingleSelection(this, treeViewItem);
				}
			}
			if (treeViewItem.Focusable)
			{
				treeViewItem.Focus();
			}
			e.Handled = true;
		}

		/// <summary>
		/// Returns the container shown just above (negative offset) or below (positive offset)
		/// treeViewItem, assuming an offset of one step. Up from the first child gives the parent
		/// item; up from a sibling gives that sibling or, if it is expanded, its last child. Down
		/// into an expanded item gives its first child; down from a last child climbs the ancestors
		/// until one has a next sibling.
		/// </summary>
		private TreeViewItem FindTreeViewItem(TreeViewItem treeViewItem, int offset)
		{
			var parent = FindParentItem(treeViewItem);
			// The tree itself has no parent item, and items without DataContext cannot be located
			// in Items.
			if (parent == null || treeViewItem.DataContext == null)
			{
				return null;
			}

			int index = parent.Items.IndexOf(treeViewItem.DataContext);
			if (index < 0)
			{
				return null;
			}

			TreeViewItem dummy;
			if (offset < 0)
			{
				if (index == 0)
				{
					// At the top level the parent is the TreeView, so this gives null.
					return parent as TreeViewItem;
				}
			}
			else
			{
				if (treeViewItem.IsExpanded && treeViewItem.Items.IsNullOrEmpty() == false)
				{
					return FindTreeViewItem(treeViewItem, treeViewItem.Items[0], GetParents(treeViewItem.Items[0]), out dummy);
				}
				else
				if (index == parent.Items.Count - 1)
				{
					var sourceItemsSource = treeViewItem.ItemsSource as IList;
					if (treeViewItem.IsExpanded && sourceItemsSource.IsNullOrEmpty() == false)
					{
						treeViewItem = FindTreeViewItem(sourceItemsSource[0], true);
					}
					else
					{
						// No next sibling here: climb and take the next sibling of the nearest
						// ancestor that has one, or null at the end of the tree.
						ItemsControl parentItemsControl = FindParentItem(treeViewItem);
						while (parentItemsControl != null)
						{
							TreeViewItem treeViewItemFound = TrySelectNext(parentItemsControl);
							if (treeViewItemFound != null)
							{
								return treeViewItemFound;
							}
							parentItemsControl = FindParentItem(parentItemsControl);
						}
						return null;
					}
				}
			}

			treeViewItem = FindTreeViewItem(parent, parent.Items[index + offset], GetParents(parent.Items[index + offset]), out dummy);
			if (offset < 0)
			{
				// Going up lands on the last child of an expanded previous sibling, one level
				// deep.
				if (treeViewItem.IsExpanded && treeViewItem.Items.IsNullOrEmpty() == false)
				{
					treeViewItem = FindTreeViewItem(treeViewItem, treeViewItem.Items[treeViewItem.Items.Count - 1], GetParents(treeViewItem.Items[treeViewItem.Items.Count - 1]), out dummy);
				}
			}
			return treeViewItem;
		}

		/// <summary>
		/// Next sibling of the given container within its parent's Items, or null when it is
		/// last.
		/// </summary>
		private TreeViewItem TrySelectNext(ItemsControl treeViewItem)
		{
			var parent = FindParentItem(treeViewItem);
			if (parent == null)
			{
				return null;
			}
			IList sourceItemsSource = parent.Items;
			int index = sourceItemsSource.IndexOf(treeViewItem.DataContext);
			if (sourceItemsSource.Count > index + 1)
			{
				var newItem = sourceItemsSource[index + 1];
				return FindTreeViewItem(newItem);
			}
			return null;
		}

		/// <summary>
		/// Custom keyboard navigation in Multiple mode for events coming from a container; Single
		/// mode and other sources keep the default TreeView behaviour.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			TreeViewItem tvi = e.OriginalSource as TreeViewItem;
			if (SelectionMode == SelectionModes.Single|| tvi == null)
			{
				base.OnPreviewKeyDown(e);
				return;
			}

			switch (e.Key)
			{
				case Key.Down:
				case Key.Up:
					{
						TreeViewItem nextItem = FindTreeViewItem(tvi, e.Key == Key.Up ? -1 : 1);
						if (nextItem != null)
						{
							// Moving back over an item that is already marked while Shift is held
							// toggles the item being left, so a Shift range shrinks, and focus
							// moves on.
							if (GetIsMultiSelected(nextItem) && IsShiftDown(e.KeyboardDevice))
							{
								MakeToggleSelection(this, tvi);

								nextItem = FindTreeViewItem(tvi, e.Key == Key.Up ? -1 : 1);
								if (nextItem != null)
								{
									// Base IsSelected is set for focus and visuals; in Multiple
									// mode the base selection change is not copied into
									// SelectedItem.
									nextItem.IsSelected = true;
									nextItem.Focus();
								}

								e.Handled = true;
							}
							else
							{
								EnsureSelectedItem(nextItem, e);
							}
						}
					}
					break;
				case Key.Right:
					tvi.IsExpanded = true;
					e.Handled = true;
					break;
				case Key.Left:
					// An expanded item whose children come from ItemsSource collapses; otherwise
					// the parent collapses and the selection moves to it.
					if (tvi.IsExpanded && tvi.ItemsSource.IsNullOrEmpty() == false)
					{
						tvi.IsExpanded = false;
					}
					else
					{
						TreeViewItem parent = FindParentItem(tvi) as TreeViewItem;
						if (parent != null)
						{
							parent.IsExpanded = false;
						}
						EnsureSelectedItem(parent, e);
					}
					e.Handled = true;
					break;
				case Key.A:
					{
						// Exactly Ctrl, without other modifiers, marks every visible container;
						// TreeView keeps a single base selection, so the last item visited holds
						// it afterwards.
						if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
						{
							var expanded = GetExpandedTreeViewItems(this);
							foreach (TreeViewItem item in expanded.OfType<TreeViewItem>())
							{
								item.IsSelected = true;
								SetIsMultiSelected(item, true);
							}
							e.Handled = true;
						}
					}
					break;
			}
			// The base handler runs after the custom handling for every key, handled or not.
			base.OnPreviewKeyDown(e);
		}

		#endregion

		#region WatchedGenerators

		/// <summary>
		/// Subscribes weakly to a generator's StatusChanged. Returns false when the generator is
		/// already watched, which FindTreeViewItem takes to mean no new notification is pending.
		/// Entries whose generator was collected are dropped during the scan.
		/// </summary>
		private bool AddWatchedGenerator(ItemContainerGenerator newGenerator)
		{
			for (int i = _watchedGenerators.Count - 1; i >= 0; i--)
			{
				if (_watchedGenerators[i].TryGetTarget(out ItemContainerGenerator itemContainerGenerator) == false)
				{
					_watchedGenerators.RemoveAt(i);
				}
				if (itemContainerGenerator == newGenerator)
				{
					// Already hooked
					return false;
				}
			}

			// The weak manager keeps the generator from holding this tree alive.
			WeakEventManager<ItemContainerGenerator, EventArgs>.AddHandler(newGenerator, nameof(newGenerator.StatusChanged), OnItemContainerGeneratorStatusChanged);
			_watchedGenerators.Add(new WeakReference<ItemContainerGenerator>(newGenerator));

			return true;
		}

		/// <summary>
		/// Unsubscribes one watched generator and removes its entry, again pruning collected
		/// entries.
		/// </summary>
		private void RemoveWatchedGenerator(ItemContainerGenerator generator)
		{
			int existingGeneratorIndex = -1;
			for (int i = _watchedGenerators.Count - 1; i >= 0; i--)
			{
				if (_watchedGenerators[i].TryGetTarget(out ItemContainerGenerator itemContainerGenerator) == false)
				{
					_watchedGenerators.RemoveAt(i);
				}
				if (itemContainerGenerator == generator)
				{
					existingGeneratorIndex = i;
				}
			}

			if (existingGeneratorIndex >= 0)
			{
				WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(generator, nameof(generator.StatusChanged), OnItemContainerGeneratorStatusChanged);
				generator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
				_watchedGenerators.RemoveAt(existingGeneratorIndex);
			}
		}

		/// <summary>
		/// Drops every generator subscription; when the tree virtualizes they are kept, so later
		/// generation passes still reapply the selection.
		/// </summary>
		private void ClearAllWatchedGenerators()
		{
			if (VirtualizingPanel.GetIsVirtualizing(this))
			{
				return;
			}

			foreach (WeakReference<ItemContainerGenerator> generatorRef in _watchedGenerators)
			{
				if (generatorRef.TryGetTarget(out ItemContainerGenerator itemContainerGenerator))
				{
					WeakEventManager<ItemContainerGenerator, EventArgs>.RemoveHandler(itemContainerGenerator, nameof(itemContainerGenerator.StatusChanged), OnItemContainerGeneratorStatusChanged);
				}
			}
			_watchedGenerators.Clear();
		}

		#endregion

		#region ExpandedItems

		/// <summary>
		/// Collapses the items expanded only to find a container, except those that are ancestors
		/// of a selected item's existing container, and also ends any pending bring-into-view.
		/// Collapsing happens only when FindParents is set; otherwise the list is just cleared.
		/// </summary>
		private void ClearExpandedItems(bool collapseExpandedItems = true)
		{
			_canBringIntoView = false;
			if (_expandedItems.Count == 0)
			{
				return;
			}

			if (collapseExpandedItems && FindParents != null)
			{
				var parentsOfSelecteditems = new HashSet<TreeViewItem>();
				foreach (object item in SelectedItems)
				{
					TreeViewItem tvi = FindTreeViewItem(item, false);
					if (tvi != null)
					{
						// Collects the TreeViewItem ancestors of the container, so the path to
						// each selected item stays open.
						parentsOfSelecteditems.Add(Helper.Parents(tvi).OfType<TreeViewItem>());
					}
				}

				foreach (TreeViewItem isi in _expandedItems.ToArray())
				{
					if (parentsOfSelecteditems.Contains(isi) == false)
					{
						isi.IsExpanded = false;
					}
				}
			}

			_expandedItems.Clear();
		}

		#endregion

		/// <summary>
		/// Expands every ancestor of item, then optionally scrolls it into view.
		/// </summary>
		private void ExpandAndBringIntoView(TreeViewItem item, bool bringIntoView)
		{
			Expand(item);

			if (bringIntoView)
			{
				item.BringIntoView();
			}
		}

		/// <summary>
		/// Climbs with FindParentItem until the TreeView, where the cast gives null and the loop
		/// stops.
		/// </summary>
		private void Expand(TreeViewItem item)
		{
			var parent = FindParentItem(item) as TreeViewItem;
			while (parent != null)
			{
				parent.IsExpanded = true;
				parent = FindParentItem(parent) as TreeViewItem;
			}
		}

		#endregion

		#region source and source filter

		/// <summary>
		/// If true, the TreeViewEx uses this source
		/// </summary>
		public bool UsesSource
		{
			get { return (bool)GetValue(UsesSourceProperty); }
			set { SetValue(UsesSourceProperty, value); }
		}

		/// <summary>
		/// Source items source
		/// </summary>
		public IEnumerable SourceItemsSource
		{
			get { return (IEnumerable)GetValue(SourceItemsSourceProperty); }
			set { SetValue(SourceItemsSourceProperty, value); }
		}

		/// <summary>
		/// Source in this TreeViewEx
		/// </summary>
		CollectionViewSource _source;
		public CollectionViewSource Source
		{
			get { return _source; }
		}

		public DataTemplate SourceItemTemplate
		{
			get { return (DataTemplate)GetValue(SourceItemTemplateProperty); }
			set { SetValue(SourceItemTemplateProperty, value); }
		}

		public DataTemplateSelector SourceItemTemplateSelector
		{
			get { return (DataTemplateSelector)GetValue(SourceItemTemplateSelectorProperty); }
			set { SetValue(SourceItemTemplateSelectorProperty, value); }
		}

		/// <summary>
		/// This is the binding used in the ItemTemplate of the TreeViewEx
		/// </summary>
		BindingBase _sourceHierarchicalItemsBinding;
		/// <summary>
		/// Setting it rebuilds ItemTemplate; null gives a null template.
		/// </summary>
		public BindingBase SourceHierarchicalItemsBinding
		{
			get { return _sourceHierarchicalItemsBinding; }
			set
			{
				if (_sourceHierarchicalItemsBinding == value)
				{
					return;
				}
				_sourceHierarchicalItemsBinding = value;
				ItemTemplate = CreateSourceHierarchicalItemTemplate(_sourceHierarchicalItemsBinding, Source, this);
			}
		}

		/// <summary>
		/// PropertyPath for the Source of this TreeViewEx
		/// </summary>
		public PropertyPath SourceHierarchicalItemsPath
		{
			get { return GetValue(SourceHierarchicalItemsPathProperty) != null ? GetValue(SourceHierarchicalItemsPathProperty) as PropertyPath : null; }
			set { SetValue(SourceHierarchicalItemsPathProperty, value); }
		}

		/// <summary>
		/// If not null, the TreeViewEx uses this predicate to filter items
		/// </summary>
		public Predicate<object> SourceItemFilter
		{
			get { return (Predicate<object>)GetValue(SourceItemFilterProperty); }
			set { SetValue(SourceItemFilterProperty, value); }
		}

		/// <summary>
		/// Refreshes Source, filters items that may have changed
		/// </summary>
		public void RefreshSource()
		{
			if (Source.View == null)
			{
				return;
			}

			// If the filter would hide the selected item, the selection climbs to the nearest
			// ancestor it accepts, or to null when no container is found or the top is reached.
			// Example: C under B under A, filter rejecting C and B: SelectedItem becomes A.
			var selectedItem = SelectedItem;
			if (selectedItem != null)
			{
				var filter = SourceItemFilter;
				if (filter != null)
				{
					while (filter(selectedItem) == false)
					{
						var selectedItemContainer = FindTreeViewItem(selectedItem);
						if (selectedItemContainer == null)
						{
							selectedItem = null;
							break;
						}
						selectedItemContainer = FindParentItem(selectedItemContainer) as TreeViewItem;
						if (selectedItemContainer == null)
						{
							selectedItem = null;
							break;
						}

						selectedItem = selectedItemContainer.DataContext;
					}
				}
			}
			// During the refresh the base selection may change as containers are replaced; those
			// changes are not copied into SelectedItem, which is reassigned afterwards.
			_skipSelectedItemSynchronization = true;
			Source.View.Refresh();
			_skipSelectedItemSynchronization = false;
			SelectedItem = selectedItem;
		}

		private static void OnUsesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as TreeViewEx).SetupSource();
		}

		/// <summary>
		/// Accepts every item while no filter is set.
		/// </summary>
		private void OnSourceItemFilter(object sender, FilterEventArgs e)
		{
			e.Accepted = SourceItemFilter == null || SourceItemFilter(e.Item);
		}

		private static void OnSourceItemFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as TreeViewEx).RefreshSource();
		}

		/// <summary>
		/// A PropertyPath becomes a plain Binding on that path; any other value clears the
		/// hierarchical binding and ItemTemplate.
		/// </summary>
		private static void OnSourceHierarchicalItemsPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TreeViewEx tree = d as TreeViewEx;
			tree.SourceHierarchicalItemsBinding = (e.NewValue is PropertyPath) ? new Binding { Path = (PropertyPath)e.NewValue } : null;
		}

		private void SetupSource()
		{
			if (UsesSource)
			{
				// Binding by path keeps Source.Source following later changes of
				// SourceItemsSource.
				Binding bindingSourceItemsSource = new Binding("SourceItemsSource") { Source = this };
				BindingOperations.SetBinding(_source, CollectionViewSource.SourceProperty, bindingSourceItemsSource);
				// ItemsSource shows the filtered and sorted view of the CollectionViewSource
				// rather than the raw collection.
				Binding bindingSourceView = new Binding("Source.View") { Source = this };
				SetBinding(ItemsControl.ItemsSourceProperty, bindingSourceView);
			}
			else
			{
				BindingOperations.ClearBinding(_source, CollectionViewSource.SourceProperty);
				ItemsSource = null;
			}
		}

		#endregion

		#region SortDescription

		public SortDescription SortDescription
		{
			get { return (SortDescription)GetValue(SortDescriptionProperty); }
			set { SetValue(SortDescriptionProperty, value); }
		}

		#endregion

		#region IWeakEventListener Members

		/// <summary>
		/// Receives and translates events.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Only CollectionChangedEventManager is registered, for SelectedItems; any other
			// manager type throws.
			if (managerType == typeof(CollectionChangedEventManager))
			{
				OnSelectedItemsChanged(sender, e as NotifyCollectionChangedEventArgs);
				return true;
			}

			throw new InvalidCastException($"No weak event listener defined for weak event manager of {managerType} type");
		}

		#endregion

		#region ExpandAll

		public void ExpandAll()
		{
			ExpandAll(this, true);
		}

		public void CollapseAll()
		{
			ExpandAll(this, false);
		}

		#endregion

		/// <summary>
		/// Containers are TreeViewItemEx instances.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TreeViewItemEx();
		}

		/// <summary>
		/// A click or wheel turn ends automatic paging so it does not fight the user.
		/// </summary>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);

			StopScrollDownTimer(false);
		}

		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			base.OnPreviewMouseWheel(e);

			StopScrollDownTimer(false);
		}

		/// <summary>
		/// Recurses into children before setting the item itself; only containers that already
		/// exist are reached.
		/// </summary>
		private void ExpandAll(ItemsControl items, bool expand)
		{
			foreach (var i in items.Items)
			{
				var subItems = items.ItemContainerGenerator.ContainerFromItem(i) as
					ItemsControl;
				if (subItems != null)
				{
					ExpandAll(subItems, expand);
				}
				var treeViewItem = subItems as TreeViewItem;
				if (treeViewItem != null)
				{
					treeViewItem.IsExpanded = expand;
				}
			}
		}

		/// <summary>
		/// One step of a paging run: page down, and stop after about 1000 steps or soon after the
		/// offset stops moving.
		/// </summary>
		private void OnScrollDownTimerTick(object sender, EventArgs e)
		{
			// Post-increment: ticks that read 0 to 1000 keep paging; the tick that reads 1001
			// stops the timer and resets the state.
			bool timerIsWaitingForChanges = _scrollDownTimerCounter++ <= 1000;
			if (timerIsWaitingForChanges == false)
			{
				StopScrollDownTimer();
				return;
			}
			ScrollViewer scrollViewer = Helper.FindChild<ScrollViewer>(this);
			if (scrollViewer != null)
			{
				var prev = scrollViewer.VerticalOffset;
				scrollViewer.PageDown();
				scrollViewer.UpdateLayout();
				// Equal offsets after PageDown mean the bottom was reached.
				if (scrollViewer.VerticalOffset == prev)
				{
					if (_scrollDownTimerCounter < 1000)
					{
						_scrollDownTimerCounter = 1000; // next time => stop
					}
				}
			}
		}

		private static bool IsShiftDown(KeyboardDevice keyboard)
		{
			return keyboard.IsKeyDown(Key.LeftShift) || keyboard.IsKeyDown(Key.RightShift);
		}

		/// <summary>
		/// Removes the previous value from Source.SortDescriptions and adds the new one, so setting
		/// this property replaces its own entry rather than piling up.
		/// </summary>
		private static void OnSortDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TreeViewEx tree = d as TreeViewEx;
			if (e.OldValue is SortDescription)
			{
				tree.Source.SortDescriptions.Remove((SortDescription)e.OldValue);
			}

			if (e.NewValue is SortDescription)
			{
				tree.Source.SortDescriptions.Add((SortDescription)e.NewValue);
			}
		}

		/// <summary>
		/// A new ancestor callback starts with an empty record of temporary expansions; items
		/// already recorded stay expanded.
		/// </summary>
		private static void OnFindParentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as TreeViewEx)._expandedItems.Clear();
		}

		/// <summary>
		/// The TreeView is the root and has no parent item; anything else gets its nearest
		/// ItemsControl ancestor from Helper.FindParent.
		/// </summary>
		private static ItemsControl FindParentItem(DependencyObject control)
		{
			if (control is TreeView)
			{
				return null;
			}

			return Helper.FindParent<ItemsControl>(control);
		}

		/// <summary>
		/// The tree or any other non-item control counts as expanded.
		/// </summary>
		private static bool IsExpanded(ItemsControl itemsControl)
		{
			TreeViewItem treeViewItem = itemsControl as TreeViewItem;
			if (treeViewItem == null)
			{
				return true;
			}

			return treeViewItem.IsExpanded;
		}

		/// <summary>
		/// Builds the hierarchical template used when SourceHierarchicalItemsPath is set. The child
		/// collection is produced by a MultiBinding of the item's child binding and the tree's
		/// CollectionViewSource through ItemsToCollectionViewSourceConverter, and each item is
		/// shown by a ContentPresenter.
		/// </summary>
		private static HierarchicalDataTemplate CreateSourceHierarchicalItemTemplate(BindingBase sourceHierarchicalItemsBinding, object source, TreeViewEx treeViewEx)
		{
			if (sourceHierarchicalItemsBinding == null)
			{
				return null;
			}

			var template = new HierarchicalDataTemplate
			{
				ItemsSource = new MultiBinding
				{
					Converter = LorsaRa.Common.WPF.Converters.ItemsToCollectionViewSourceConverter.Instance,
					ConverterParameter = true,
					Bindings =
					{
						sourceHierarchicalItemsBinding,
						new Binding{Source = source},
					}
				},
				VisualTree = new FrameworkElementFactory(typeof(ContentPresenter))
			};
			// The empty Binding makes the data item itself the presenter's content.
			template.VisualTree.SetBinding(ContentPresenter.ContentProperty, new Binding());

			// Template and selector are bound to the tree, so changing SourceItemTemplate or
			// SourceItemTemplateSelector updates existing items without rebuilding this template.
			Binding binding = new Binding("SourceItemTemplate") { Source = treeViewEx };
			template.VisualTree.SetBinding(ContentPresenter.ContentTemplateProperty, binding);

			Binding binding2 = new Binding("SourceItemTemplateSelector") { Source = treeViewEx };
			template.VisualTree.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, binding2);

			return template;
		}
	}
}
