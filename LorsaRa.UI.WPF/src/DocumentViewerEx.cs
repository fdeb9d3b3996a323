/*
 * Extends DocumentViewer with scroll bar visibility settings and a merged toolbar.
 * UpdateTemplateParts runs after the template is applied and whenever one of the three properties
 * changes. It pushes the scroll bar settings onto PART_ContentHost and moves the main toolbar's
 * items into the find toolbar after a separator, dropping the Print button. It then collapses the
 * main toolbar and puts the find toolbar host in grid row 0. HideToolBar collapses the find
 * toolbar and its host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
	public class DocumentViewerEx : DocumentViewer
	{
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
			ScrollViewer.HorizontalScrollBarVisibilityProperty.AddOwner(
				typeof(DocumentViewerEx),
				new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, OnTemplatePartChanged));

		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
			ScrollViewer.VerticalScrollBarVisibilityProperty.AddOwner(
				typeof(DocumentViewerEx),
				new FrameworkPropertyMetadata(OnTemplatePartChanged));

		public static readonly DependencyProperty HideToolBarProperty =
			DependencyProperty.Register("HideToolBar", typeof(bool), typeof(DocumentViewerEx), new PropertyMetadata(false, OnTemplatePartChanged));

		public bool HideToolBar
		{
			get 
			{
				return ((bool)GetValue(HideToolBarProperty)); 
			}
			set 
			{ 
				SetValue(HideToolBarProperty, value);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateTemplateParts();
		}

		/// <summary>
		/// This can also run before a template exists; UpdateTemplateParts then stops at its first
		/// check.
		/// </summary>
		protected static void OnTemplatePartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			((d as DocumentViewerEx)).UpdateTemplateParts();
		}

		protected void UpdateTemplateParts()
		{
			// Any missing part ends the update early, and the steps already done keep their
			// effect.
			var scrollViewer = GetTemplateChild("PART_ContentHost");
			if (scrollViewer == null)
			{
				return;
			}
			scrollViewer.SetValue(HorizontalScrollBarVisibilityProperty, GetValue(HorizontalScrollBarVisibilityProperty));
			scrollViewer.SetValue(VerticalScrollBarVisibilityProperty, GetValue(VerticalScrollBarVisibilityProperty));

			var contentControl = this.FindChild<ContentControl>(false, false);
			if (contentControl == null)
			{
				return;
			}
			// Forces the content control's template to be built so that its ToolBar can be found.
			contentControl.ApplyTemplate();

			var mainToolBar = contentControl.FindChild<ToolBar>(false, false);
			if (mainToolBar == null)
			{
				return;
			}
			var findToolBarHost = GetTemplateChild("PART_FindToolBarHost") as ContentControl;
			if (findToolBarHost == null)
			{
				return;
			}
			if (HideToolBar)
			{
				findToolBarHost.Visibility = Visibility.Collapsed;
			}

			var findToolBar = findToolBarHost.FindChild<ToolBar>(true, false);
			if (findToolBar == null)
			{
				return;
			}
			if (HideToolBar)
			{
				findToolBar.Visibility = Visibility.Collapsed;
			}

			findToolBar.Items.Add(new Separator() { Margin = new Thickness(10, 0, 5, 0) });
			// Taken after the separator is added, so the moved items land after it.
			int insertIndex = findToolBar.Items.Count;
			// Iterates backwards so RemoveAt does not shift the items not yet visited. Each item
			// is detached before being added, since an element can have only one parent. Each item
			// is inserted at the same index, so the moved items keep their order.
			for (int i = mainToolBar.Items.Count-1; i >= 0; i--)
			{
				var item = mainToolBar.Items[i];
				mainToolBar.Items.RemoveAt(i);
				var button = item as Button;
				// The Print button is dropped and its command cleared rather than being moved.
				if (button != null && button.Command == ApplicationCommands.Print)
				{
					button.Command = null;
					continue;
				}
				findToolBar.Items.Insert(insertIndex, item);
			}
			mainToolBar.Visibility = Visibility.Collapsed;
			// Puts the find toolbar host in the first grid row.
			Grid.SetRow(findToolBarHost, 0);
		}
	}
}
