/*
 * A WPF control that lets the user pick a page margin from a list of labelled options. The
 * template's ComboBox is bound by hand in OnApplyTemplate so that its selected item follows
 * SelectedPageMargin in both directions. ThicknessToOptionConverter turns the stored Margin into
 * the matching (Margin, label) option from PageMarginOptions, and turns a chosen option back into
 * its Margin. The options list has to contain a value equal to the selected margin for anything to
 * be shown as selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.Reports;

namespace LorsaRa.UI.WPF.Reports
{
	public class PageMarginEditor : Control
	{
		public static readonly DependencyProperty SelectedPageMarginProperty =
			DependencyProperty.Register("SelectedPageMargin", typeof(Margin), typeof(PageMarginEditor));

		/// <summary>
		/// Each option pairs a Margin value (Item1) with the text shown for it (Item2).
		/// </summary>
		public static readonly DependencyProperty PageMarginOptionsProperty =
			DependencyProperty.Register("PageMarginOptions", typeof(IEnumerable<Tuple<Margin, String>>), typeof(PageMarginEditor));

		public static readonly DependencyProperty PageMarginTemplateProperty =
			DependencyProperty.Register("PageMarginTemplate", typeof(DataTemplate), typeof(PageMarginEditor));

		static PageMarginEditor()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PageMarginEditor), new FrameworkPropertyMetadata(typeof(PageMarginEditor)));
		}

		public Margin SelectedPageMargin
		{
			get { return (Margin)GetValue(SelectedPageMarginProperty); }
			set { SetValue(SelectedPageMarginProperty, value); }
		}

		public IEnumerable<Tuple<Margin, String>> PageMarginOptions
		{
			get { return (IEnumerable<Tuple<Margin, String>>)GetValue(PageMarginOptionsProperty); }
			set { SetValue(PageMarginOptionsProperty, value); }
		}

		public DataTemplate PageMarginTemplate
		{
			get { return (DataTemplate)GetValue(PageMarginTemplateProperty); }
			set { SetValue(PageMarginTemplateProperty, value); }
		}

		#region Control
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Binding to our custom properties has to be done
			// by hand since their templates are not loaded
			// yet when this is called
			FrameworkElement dummy;
			dummy=Helper.FindChild<ComboBox>(this, includeThis: false);
			// The converter gets the control itself, so it reads whatever PageMarginOptions holds
			// at the moment each conversion runs.
			dummy.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedPageMargin") {
				Source = this, Mode = BindingMode.TwoWay,
				Converter = new ThicknessToOptionConverter(this) });
		}
		#endregion

		#region Nested types
		public class ThicknessToOptionConverter : IValueConverter
		{
			public ThicknessToOptionConverter(PageMarginEditor pageMarginEditor)
			{
				ValidationHelper.ValidateNonNullArgument(pageMarginEditor, "pageMarginEditor");
				_pageMarginEditor = pageMarginEditor;
			}

			#region IValueConverter Members
			/// <summary>
			/// Finds the first option whose Item1 Equals the incoming margin. It returns null when
			/// there are no options or none match, which leaves the ComboBox with no selection.
			/// </summary>
			public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
			{
				Margin thickness;
				IEnumerable<Tuple<Margin, String>> pageMarginOptions;

				thickness = (Margin)value;
				pageMarginOptions = _pageMarginEditor.PageMarginOptions;
				if (pageMarginOptions != null)
					return pageMarginOptions.FirstOrDefault(delegate(Tuple<Margin, String> o)
					{
						return o.Item1.Equals(thickness);
					});
				return null;
			}

			public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
			{
				Tuple<Margin, String> option;

				option = (Tuple<Margin, String>)value;
				// A cleared selection is passed back as null rather than being unwrapped.
				if (option == null)
					return value;
				return option.Item1;
			}
			#endregion

			#region Fields
			private PageMarginEditor _pageMarginEditor;
			#endregion
		}
		#endregion
	}
}
