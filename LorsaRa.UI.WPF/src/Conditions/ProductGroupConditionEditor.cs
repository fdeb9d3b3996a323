/*
 * Edits a condition over product groups by presenting the groups in a tree view taken from the
 * control template. OnApplyTemplate wires the tree to a parent lookup and applies the sort order
 * and the filter. Later GroupFilter changes re-run the filter and repair the selection, and
 * GroupTemplate changes rebuild the hierarchical template that walks Group.Children.
 * SortGroupsByName has no change callback, so it is read only when the template is applied.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Data;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Conditions;

/// <summary>
/// Editor zum Prüfen aktueller Gruppen.
/// </summary>
public class ProductGroupConditionEditor : Control {
    public static readonly DependencyProperty ConditionProperty;
    public static readonly DependencyProperty GroupsProperty;
    public static readonly DependencyProperty GroupTemplateProperty;
    public static readonly DependencyProperty GroupFilterProperty;
    public static readonly DependencyProperty SortGroupsByNameProperty = DependencyProperty.Register(nameof(SortGroupsByName), typeof(bool), typeof(ProductGroupConditionEditor), new PropertyMetadata(true));

    private HierarchicalDataTemplate _groupHierarchicalTemplate;
    /// <summary>
    /// Stays null until OnApplyTemplate runs; the filter and sort helpers return early while it is
    /// null, so a GroupFilter set before the template is applied takes effect only in
    /// OnApplyTemplate.
    /// </summary>
    private TreeViewEx _treeView;

    /// <summary>
    /// Makes the control look up its default style by its own type, so a theme style for this type
    /// has to supply the template.
    /// </summary>
    static ProductGroupConditionEditor() {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductGroupConditionEditor), new FrameworkPropertyMetadata(typeof(ProductGroupConditionEditor)));

        ConditionProperty = DependencyProperty.Register(nameof(Condition), typeof(ICondition<object>), typeof(ProductGroupConditionEditor));
        GroupsProperty = DependencyProperty.Register(nameof(Groups), typeof(IEnumerable<Group>), typeof(ProductGroupConditionEditor));
        GroupTemplateProperty = DependencyProperty.Register(nameof(GroupTemplate), typeof(DataTemplate), typeof(ProductGroupConditionEditor), new PropertyMetadata(OnGroupTemplateChanged));
        GroupFilterProperty = DependencyProperty.Register(nameof(GroupFilter), typeof(Predicate<Group>), typeof(ProductGroupConditionEditor), new PropertyMetadata(OnGroupFilterChanged));
    }

    public ProductGroupConditionEditor() {
        IsTabStop = false;
    }

    /// <summary>
    /// Gets/sets the condition which is modified by the ProductGroupConditionEditor.
    /// </summary>
    public ICondition<object> Condition {
        get => (ICondition<object>) GetValue(ConditionProperty);
        set => SetValue(ConditionProperty, value);
    }

    /// <summary>
    /// Gets/sets the list of available data groups to select from.
    /// </summary>
    public IEnumerable<Group> Groups {
        get => (IEnumerable<Group>) GetValue(GroupsProperty);
        set => SetValue(GroupsProperty, value);
    }

    /// <summary>
    /// Gets/sets the filter which is applied to the data groups shown in the tree view.
    /// </summary>
    public Predicate<Group> GroupFilter {
        get => GetValue(GroupFilterProperty) as Predicate<Group>;
        set => SetValue(GroupFilterProperty, value);
    }

    /// <summary>
    /// Gets/sets the data template which is used to visualize data groups in a list.
    /// </summary>
    public DataTemplate GroupTemplate {
        get => GetValue(GroupTemplateProperty) as DataTemplate;
        set => SetValue(GroupTemplateProperty, value);
    }

    /// <summary>
    /// Gets/sets whether data groups are sorted alphabetically or in order of the data provider.
    /// </summary>
    public bool SortGroupsByName {
        get => (bool)GetValue(SortGroupsByNameProperty);
        set => SetValue(SortGroupsByNameProperty, value);
    }

    /// <summary>
    /// Gets hierarchical data template to display data groups in a tree view.
    /// </summary>
    public DataTemplate GroupHierarchicalTemplate { get => _groupHierarchicalTemplate; }

    public override void OnApplyTemplate() {
        base.OnApplyTemplate();

        // The template must contain a TreeViewEx named "Tree", since the next line uses the result
        // directly.
        _treeView = GetTemplateChild("Tree") as TreeViewEx;
        _treeView.FindParents = FindGroupParents;
        EnsureTreeViewSort();
        UpdateTreeFilter();
    }

    private void UpdateTreeFilter() {
        if (_treeView == null) {
            return;
        }

        // A null filter clears any filtering previously set on the tree.
        Predicate<object> filter = null;
        var groupFilter = GroupFilter;

        if (groupFilter != null) {
            // Adapts the typed predicate to the tree's object predicate; items that are not a
            // Group reach the filter as null.
            filter = (o) => groupFilter(o as Group);
        }

        _treeView.SourceItemFilter = filter;
        Group selectedItem = _treeView.SelectedItem as Group;

        // The current selection is kept only if it is a Group, passes the filter and is still
        // reachable among the tree's items or their descendants; otherwise the first top-level
        // item is selected, or null when the tree is empty.
        if (selectedItem != null) {
            if (groupFilter == null || groupFilter(selectedItem)) {
                if (Contains(_treeView.Items, selectedItem)) {
                    return;
                }
            }
        }

        _treeView.SelectedItem = LorsaRa.Common.Collections.Helper.FirstOrDefault<object>(_treeView.Items, null);
    }

    private void EnsureTreeViewSort() {
        if (_treeView == null) return;

        if (_treeView.Source == null) return;

        // Sorting needs a ListCollectionView; with any other view the source order is left as is.
        if (_treeView.Source.View is not ListCollectionView view) return;

        if (SortGroupsByName) {
            // CustomSort takes the non-generic IComparer, hence the cast of the comparer built
            // from the group names.
            view.CustomSort = (System.Collections.IComparer)ComparisonHelper.ToComparer<Group>((a, b) => Helper.CompareCurrent(a.Name, b.Name));
        }
        else {
            // Clearing CustomSort restores the order in which the source supplies the groups.
            view.CustomSort = null;
        }
    }

    /// <summary>
    /// Rebuilds the tree's hierarchical template on every GroupTemplate change: child nodes come
    /// from Group.Children, and each node is a non-focusable ContentControl that shows the group
    /// through the new GroupTemplate; a null new value leaves the nodes without a content template.
    /// </summary>
    private static void OnGroupTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as ProductGroupConditionEditor)._groupHierarchicalTemplate = new HierarchicalDataTemplate(typeof(Group));
        ProductGroupConditionEditor q = d as ProductGroupConditionEditor;

        Binding binding = new Binding(nameof(Group.Children));
        q._groupHierarchicalTemplate.ItemsSource = binding;
        q._groupHierarchicalTemplate.VisualTree = new FrameworkElementFactory(typeof(ContentControl));
        q._groupHierarchicalTemplate.VisualTree.SetValue(ContentControl.FocusableProperty, false);
        // An empty binding path binds Content to the node's data item, the Group itself.
        q._groupHierarchicalTemplate.VisualTree.SetBinding(ContentControl.ContentProperty, new Binding());
        q._groupHierarchicalTemplate.VisualTree.SetValue(ContentControl.ContentTemplateProperty, e.NewValue);
    }

    private static void OnGroupFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as ProductGroupConditionEditor).UpdateTreeFilter();
    }

    /// <summary>
    /// Depth-first search that compares with Equals and descends only into Group items, through
    /// their Children.
    /// </summary>
    private static bool Contains(IEnumerable items, Group selectedItem) {
        foreach (object item in items) {
            if (item.Equals(selectedItem)) {
                return true;
            }

            if ((item is Group) && Contains((item as Group).Children, selectedItem)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks up the Parent chain and returns the ancestors nearest first, without the item itself;
    /// for group C under B under A the result is [B, A], and a root or non-Group item gives an
    /// empty list.
    /// </summary>
    private static List<object> FindGroupParents(object item) {
        List<object> parents = new List<object>();
        Group parentGroup = item as Group;

        while (parentGroup != null) {
            parentGroup = parentGroup.Parent;

            if (parentGroup != null) {
                parents.Add(parentGroup);
            }
        }

        return parents;
    }
}
