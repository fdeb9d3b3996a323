/*
 * Links a view-model list to a multi-selection control's SelectedItems through a
 * NotifyCollectionChangedSynchronizer. Setting the public attached property disposes any
 * synchronizer already stored on the control in a private attached property. For a non-null list
 * it then picks the control's SelectedItems, creates a new synchronizer and stores it there.
 * Setting the property to null only disposes the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LorsaRa.Common.WPF.Collections;

namespace LorsaRa.UI.WPF
{
    public static class SelectedItemsSynchronizer
    {
        //
        // SelectedItemsSynchronized property allow to bind SelectedItems from collections like:
        //  ListBox
        //  DataGrid
        public static readonly DependencyProperty SelectedItemsSynchronizedProperty =
            DependencyProperty.RegisterAttached(
               "SelectedItemsSynchronized", typeof(IList), typeof(SelectedItemsSynchronizer),
                new UIPropertyMetadata(null, OnSelectedItemsSynchronizedChanged));

        /// <summary>
        /// Private, so only this class replaces the per-control synchronizer, and each control
        /// holds at most one.
        /// </summary>
        private static readonly DependencyProperty SelectedItemsSynchronizerProperty =
            DependencyProperty.RegisterAttached(
               "SelectedItemsSynchronizer", typeof(NotifyCollectionChangedSynchronizer), typeof(SelectedItemsSynchronizer));

        public static IList GetSelectedItemsSynchronized(DependencyObject obj)
        {
            return (IList)obj.GetValue(SelectedItemsSynchronizedProperty);
        }

        public static void SetSelectedItemsSynchronized(DependencyObject obj, IList value)
        {
            obj.SetValue(SelectedItemsSynchronizedProperty, value);
        }

        private static NotifyCollectionChangedSynchronizer GetSelectedItemsSynchronizer(DependencyObject obj)
        {
            return (NotifyCollectionChangedSynchronizer)obj.GetValue(SelectedItemsSynchronizerProperty);
        }

        private static void SetSelectedItemsSynchronizer(DependencyObject obj, NotifyCollectionChangedSynchronizer value)
        {
            obj.SetValue(SelectedItemsSynchronizerProperty, value);
        }

        private static void OnSelectedItemsSynchronizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old synchronizer is disposed before a new one is made, so rebinding does not
            // leave two of them attached to the same SelectedItems.
            var synchronizer = GetSelectedItemsSynchronizer(d);
            if(synchronizer != null)
            {
                synchronizer.Dispose();
                SetSelectedItemsSynchronizer(d, null);
            }

            IList sourceCollection = e.NewValue as IList;
            if(sourceCollection == null)
                return;

            IList targetCollection = null;
            // MultiSelector covers DataGrid. A ListBox does not accept changes to SelectedItems in
            // Single mode, so Single is switched to Multiple, and the same is done for TreeViewEx.
            // Extended mode is left as it is.
            if(d is MultiSelector)
                targetCollection = (d as MultiSelector).SelectedItems;
            else if(d is ListBox)
            {
                if((d as ListBox).SelectionMode == SelectionMode.Single)
                    (d as ListBox).SelectionMode = SelectionMode.Multiple;
                targetCollection = (d as ListBox).SelectedItems;
            }
            else if(d is TreeViewEx)
            {
                if((d as TreeViewEx).SelectionMode == TreeViewEx.SelectionModes.Single)
                    (d as TreeViewEx).SelectionMode = TreeViewEx.SelectionModes.Multiple;
                targetCollection = (d as TreeViewEx).SelectedItems;
            }
            if(targetCollection == null)
                throw new ArgumentException("SelectedItemsSynchronizer.SelectedItemsSynchronized property can be set only to MultiSelector/ListBox.");

            // The filter excludes CollectionView.NewItemPlaceholder, the blank new-row item a
            // DataGrid can select, from synchronization.
            SetSelectedItemsSynchronizer(d,
                new NotifyCollectionChangedSynchronizer(sourceCollection, targetCollection,
                    i => i != CollectionView.NewItemPlaceholder));
        }
    }
}
