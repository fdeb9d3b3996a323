/*
 * An abstract flow-document Table that fills itself with generated rows once the report's flow
 * document is ready. The constructor registers the table with Report, and OnFlowDocumentReady then
 * calls the subclass's GenerateContent. The base class supplies the building blocks: cells styled
 * from metadata, per-property resources or table defaults; paragraphs that right-align numeric
 * values; templated or plain group and value cells; and row groups marked with a tag so that a
 * later run can remove only those. The attached InsertBeforeGeneratedRows property marks which
 * author-written row groups come before the generated ones.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using LorsaRa.Common;
using System.Windows.Threading;
using LorsaRa.Common.Reports;


namespace LorsaRa.UI.WPF.Reports
{
	#region Base class
	public abstract class PropertiesTable : Table, IReportControl
	{
		#region Constructor
		static PropertiesTable()
		{
			// This tag marks groups made by CreateRowGroup, and RemoveGeneratedRowGroups deletes
			// only groups that carry it.
			_rowGroupTag = "GeneratedRowGroup";

			GroupTemplateProperty
				= DependencyProperty.Register("GroupTemplate", typeof(DataTemplate), typeof(PropertiesTable), new PropertyMetadata((PropertyChangedCallback)null));
			ValueTemplateProperty
				= DependencyProperty.Register("ValueTemplate", typeof(DataTemplate), typeof(ItemsPropertiesTable), new PropertyMetadata((PropertyChangedCallback)null));
		}

		protected PropertiesTable()
		{
			// Registration is what later leads to OnFlowDocumentReady, and so to content
			// generation.
			Report.AddReportControl(this);
		}
		#endregion

		#region Properties
		public Boolean ShowHeaderRow
		{
			get { return (Boolean)GetValue(ShowHeaderRowProperty); }
			set { SetValue(ShowHeaderRowProperty, value); }
		}

		public Style CellStyle
		{
			get { return (Style)GetValue(CellStyleProperty); }
			set { SetValue(CellStyleProperty, value); }
		}

		public Style HeaderCellStyle
		{
			get { return (Style)GetValue(HeaderCellStyleProperty); }
			set { SetValue(HeaderCellStyleProperty, value); }
		}

		public DataTemplate ValueTemplate
		{
			get { return GetValue(ValueTemplateProperty) as DataTemplate; }
			set { SetValue(ValueTemplateProperty, value); }
		}

		public Boolean ShowGroups
		{
			get { return (Boolean)GetValue(ShowGroupsProperty); }
			set { SetValue(ShowGroupsProperty, value); }
		}

		public Style GroupCellStyle
		{
			get { return (Style)GetValue(GroupCellStyleProperty); }
			set { SetValue(GroupCellStyleProperty, value); }
		}

		public DataTemplate GroupTemplate
		{
			get { return (DataTemplate)GetValue(GroupTemplateProperty); }
			set { SetValue(GroupTemplateProperty, value); }
		}
		#endregion

		#region IReportControl Members
		public void OnPageConnected()
		{ /* Do nothing! */ }

		public void OnPageDisconnected()
		{ /* Do nothing! */ }

		public void OnFlowDocumentReady()
		{
			GenerateContent();
		}
		#endregion

		#region Methods
		protected abstract void GenerateContent();

		/// <summary>
		/// The text is the string itself, or ToString() for any other non-null value; null becomes
		/// an empty run. A numeric contentType gives right-aligned text, unless the cell's own
		/// style has a direct Setter for TextAlignment. Setters inherited through BasedOn are not
		/// checked.
		/// </summary>
		public static Paragraph CreateParagraph(TableCell cell, Object content, Type contentType)
		{
			String propertyValueString;
			Paragraph propertyValueParagraph;
			Style cellStyle;

			// Set up paragraph as needed
			propertyValueString = string.Empty;
			if (content is String)
				propertyValueString = content as String ?? string.Empty;
			else if (content != null)
				propertyValueString = content.ToString();

			// Prepare cell style
			cellStyle = cell?.Style;

			// If the property is a number, we want it to be right justified
			if (LorsaRa.Common.Helper.IsNumber(contentType))
			{
				// And the cell does not explicitly specify the text alignment
				if (
					(cellStyle == null)
					|| !cellStyle.Setters.OfType<Setter>().Any(delegate(Setter s) { return s.Property == TextAlignmentProperty; })
					)
				{
					propertyValueParagraph = new Paragraph(new Run(propertyValueString));
					propertyValueParagraph.TextAlignment = TextAlignment.Right;
					return propertyValueParagraph;
				}
			}
			return new Paragraph(new Run(propertyValueString));
		}

		protected Boolean InsertBeforeGeneratedRows(TableRowGroup rowGroup)
		{
			return (Boolean)rowGroup.GetValue(InsertBeforeGeneratedRowsProperty);
		}

		/// <summary>
		/// Counts the leading row groups that have InsertBeforeGeneratedRows set to true and stops
		/// at the first false. For flags [true, true, false, true] the result is 2. The attached
		/// value defaults to true, so unmarked groups are counted.
		/// </summary>
		protected Int32 GetGeneratedRowsStartIndex()
		{
			if (RowGroups.Count <= 0)
				return 0;
			Int32 generatedRowsStartIndex = 0;
			foreach (TableRowGroup rowGroup in RowGroups)
			{
				if (!InsertBeforeGeneratedRows(rowGroup))
					break;
				++generatedRowsStartIndex;
			}
			return generatedRowsStartIndex;
		}

		/// <summary>
		/// Style priority for the cell: a style from metadata for this context, then a resource
		/// named after the property, then HeaderCellStyle or CellStyle. For example, a value cell
		/// for "Amount" looks up the resource "Amount_ValueCellStyle".
		/// </summary>
		protected virtual TableCell CreateCell(String propertyName, MetadataCollection metadata, Boolean header, String context)
		{
			TableCell cell;
			Style columnStyle;

			cell = new TableCell();
			columnStyle = GetColumnStyle(propertyName, header);
			if (header)
				cell.Style = GetStyle(columnStyle ?? HeaderCellStyle, Metadata.PropertiesTableHeaderCellStyle, metadata, context);
			else
				cell.Style = GetStyle(columnStyle ?? CellStyle, Metadata.PropertiesTableCellStyle, metadata, context);
			return cell;
		}

		protected DataTemplate GetPropertyValueTemplate(MetadataCollection metadata, Object item, String context)
		{
			DataTemplate valueTemplate;
			// A template from the metadata for this item and context wins over the table-wide
			// ValueTemplate.
			valueTemplate = Metadata.ReportTemplate.GetValue(metadata, item, context);
			if (valueTemplate == null)
				valueTemplate = ValueTemplate;
			return valueTemplate;
		}

		protected TableRowGroup CreateRowGroup()
		{
			return new TableRowGroup() { Tag = _rowGroupTag };
		}

		protected void RemoveGeneratedRowGroups()
		{
			// The loop runs backwards so that RemoveAt does not shift groups that have not been
			// visited yet. Author-written groups have no tag and stay.
			for (int i = RowGroups.Count - 1; i >= 0; --i)
				if (_rowGroupTag.Equals(RowGroups[i].Tag))
					RowGroups.RemoveAt(i);
		}

		protected virtual TableCell CreateGroupCell(Object group)
		{
			TableCell cell;
			// Without a GroupTemplate the group object is shown as plain text. With one, the
			// template is loaded with the group as its data context.
			if (GroupTemplate == null)
				cell = new TableCell(CreateParagraph(null, group, null));
			else
				cell = new TableCell(Helper.LoadTemplatedContentWithBindings(GroupTemplate, @group, true) as Block);
			cell.Style = GroupCellStyle;
			return cell;
		}

		/// <summary>
		/// A template, when one is given, wins. Otherwise the allocator is tried, and
		/// CreateParagraph is used when there is no allocator or it returns null. The cell is
		/// returned so calls can be chained.
		/// </summary>
		protected static TableCell SetupCellWithContent(TableCell cell, DataTemplate contentTemplate, Object contentDataContext, Type contentType = null,
			Func<Object, Paragraph> paragraphAllocator = null)
		{
			if (contentTemplate != null)
			{
				cell.Blocks.Add(Helper.LoadTemplatedContentWithBindings(contentTemplate, contentDataContext, true) as Block);
			}
			else
			{
				Paragraph paragraph = null;
				if (paragraphAllocator != null)
					paragraph = paragraphAllocator(contentDataContext);
				if (paragraph == null)
					paragraph = CreateParagraph(cell, contentDataContext, contentType);
				cell.Blocks.Add(paragraph);
			}
			return cell;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Looks for a resource keyed by the property name plus the header or value suffix. It
		/// gives null for an empty name or when no Style is found.
		/// </summary>
		private Style GetColumnStyle(String propertyName, Boolean header)
		{
			if (String.IsNullOrEmpty(propertyName))
				return null;
			if (header)
				return TryFindResource(propertyName + HeaderCellStyleSuffix) as Style;
			return TryFindResource(propertyName + ValueCellStyleSuffix) as Style;
		}

		/// <summary>
		/// A null metadata collection, or no style stored under the key, falls back to
		/// defaultStyle. The lookup passes no item.
		/// </summary>
		private static Style GetStyle(Style defaultStyle, IMetadataKey<String, Style> metadataKey, MetadataCollection metadata, String context)
		{
			Style style;
			if (metadata == null)
				return defaultStyle;
			style = metadataKey.GetValue(metadata, null, context);
			if (style != null)
				return style;
			return defaultStyle;
		}
		#endregion

		#region Dependency properties
		public static readonly DependencyProperty ShowGroupsProperty =
			DependencyProperty.Register("ShowGroups", typeof(Boolean), typeof(PropertiesTable), new PropertyMetadata(true));

		public static readonly DependencyProperty GroupCellStyleProperty =
			DependencyProperty.Register("GroupCellStyle", typeof(Style), typeof(PropertiesTable));

		public static readonly DependencyProperty GroupTemplateProperty;

		public static readonly DependencyProperty ShowHeaderRowProperty =
			DependencyProperty.Register("ShowHeaderRow", typeof(Boolean), typeof(PropertiesTable), new PropertyMetadata(true));

		public static readonly DependencyProperty HeaderCellStyleProperty
			= DependencyProperty.Register("HeaderCellStyle", typeof(Style), typeof(PropertiesTable));

		public static readonly DependencyProperty CellStyleProperty
			= DependencyProperty.Register("CellStyle", typeof(Style), typeof(PropertiesTable));

		public static readonly DependencyProperty ValueTemplateProperty;

		/// <summary>
		/// The default is true, so a row group counts as coming before the generated rows unless it
		/// is explicitly set to false.
		/// </summary>
		public static readonly DependencyProperty InsertBeforeGeneratedRowsProperty =
			DependencyProperty.RegisterAttached("InsertBeforeGeneratedRows", typeof(Boolean), typeof(PropertiesTable),
			new PropertyMetadata(true));

		public static Boolean InsertBeforeGeneratedRows(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(InsertBeforeGeneratedRowsProperty);
		}

		public static void SetInsertBeforeGeneratedRows(DependencyObject obj, Boolean value)
		{
			obj.SetValue(InsertBeforeGeneratedRowsProperty, value);
		}

		public const String HeaderCellStyleSuffix = "_HeaderCellStyle";
		public const String ValueCellStyleSuffix = "_ValueCellStyle";
		#endregion

		#region Fields
		private static String _rowGroupTag;
		#endregion
	}
	#endregion
}
