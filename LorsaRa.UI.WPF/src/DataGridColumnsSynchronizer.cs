/*
 * Keeps a DataGrid's Columns in step with an ObservableCollection of columns supplied through the
 * ColumnsSynchronized attached property. Each change of that property disposes the
 * NotifyCollectionChangedSynchronizer stored on the grid in a private attached property. For a
 * non-null collection it then creates a new synchronizer between the supplied collection and the
 * grid's Columns.
 */
using LorsaRa.Common.WPF.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
	public static class DataGridColumnsSynchronizer
	{
		#region ColumnsSynchronized Property
		public static readonly DependencyProperty ColumnsSynchronizedProperty =
			DependencyProperty.RegisterAttached(
				"ColumnsSynchronized",
				typeof(ObservableCollection<DataGridColumn>),
				typeof(DataGridColumnsSynchronizer),
				new UIPropertyMetadata(null, OnColumnsSynchronizedChanged));

		public static ObservableCollection<DataGridColumn> GetColumnsSynchronized(DependencyObject obj)
		{
			return (ObservableCollection<DataGridColumn>)obj.GetValue(ColumnsSynchronizedProperty);
		}

		public static void SetColumnsSynchronized(DependencyObject obj, IList<DataGridColumn> value)
		{
			obj.SetValue(ColumnsSynchronizedProperty, value);
		}
		#endregion ColumnsSynchronized Property

		#region DataGridColumnsSynchronizer Property
		/// <summary>
		/// Holds the live synchronizer for each grid so it can be disposed when the property
		/// changes or is cleared.
		/// </summary>
		private static readonly DependencyProperty DataGridColumnsSynchronizerProperty =
			DependencyProperty.RegisterAttached(
				"DataGridColumnsSynchronizer",
				typeof(NotifyCollectionChangedSynchronizer),
				typeof(DataGridColumnsSynchronizer));

		private static NotifyCollectionChangedSynchronizer GetDataGridColumnsSynchronizer(DependencyObject obj)
		{
			return (NotifyCollectionChangedSynchronizer)obj.GetValue(DataGridColumnsSynchronizerProperty);
		}
		private static void SetDataGridColumnsSynchronizer(DependencyObject obj, NotifyCollectionChangedSynchronizer value)
		{
			obj.SetValue(DataGridColumnsSynchronizerProperty, value);
		}
		#endregion DataGridColumnsSynchronizer Property

		private static void OnColumnsSynchronizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Disposing first keeps at most one synchronizer per grid; setting the property to
			// null only tears down the old one.
			var synchronizer = GetDataGridColumnsSynchronizer(d);
			if (synchronizer != null)
			{
				synchronizer.Dispose();
				SetDataGridColumnsSynchronizer(d, null);
			}

			// A value that is not an ObservableCollection of DataGridColumn creates no
			// synchronizer.
			var columns = e.NewValue as ObservableCollection<DataGridColumn>;
			if (columns != null)
			{
				ObservableCollection<DataGridColumn> dataGridColumns = null;
				if (d is DataGrid)
				{
					dataGridColumns = (d as DataGrid).Columns;
				}

				// Any element other than a DataGrid throws here when given a non-null collection.
				if (dataGridColumns == null)
				{
					throw new ArgumentException("DataGridColumnsSynchronizer.ColumnsSynchronized property can be set only to DataGrid.");
				}

				SetDataGridColumnsSynchronizer(d, new NotifyCollectionChangedSynchronizer(columns, dataGridColumns));
			}
		}
	}
}
