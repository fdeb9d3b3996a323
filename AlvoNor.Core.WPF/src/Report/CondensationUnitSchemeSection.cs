/*
 * Adds a condensation-unit scheme block to a report flow document. The section registers itself
 * with the report when it is constructed. When the flow document is ready, it asks the UnitData
 * for the scheme image path and a Count. It builds a two-column table (60/40 star widths): a
 * full-width image row, then a memo row. The memo row gets extra text when Count is above 2, and a
 * relay image with its memo in the second column when Count is above 1. If an image fails to load,
 * the exception is logged and that part is left out; the rest of the table is still added.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using System.Windows.Media.Imaging;
using LorsaRa.Products.Electrical;

namespace AlvoNor.Core.WPF.Report
{
	public class CondensationUnitSchemeSection : Section, IReportControl
	{
		public static readonly DependencyProperty UnitDataProperty = DependencyProperty.Register("UnitData", typeof(UnitData), typeof(CondensationUnitSchemeSection), new PropertyMetadata(null));

		#region Construction and Destruction
		public CondensationUnitSchemeSection()
		{
			LorsaRa.UI.WPF.Reports.Report.AddReportControl(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The relay scheme image is a fixed file under the application folder, in Data/UU/Images.
		/// </summary>
		public static string CondensationUnitRelaySchemeFilePath
			=> Path.Combine(ApplicationInfo.Instance.Folder, "Data", "UU", "Images", "Relay.jpg");

		public UnitData UnitData
		{
			get => (UnitData)GetValue(UnitDataProperty);
			set => SetValue(UnitDataProperty, value);
		}
		#endregion

		#region IReportControl
		public void OnFlowDocumentReady()
		{
			if (UnitData == null) return;

			// Count decides below which extra memo text and relay image are added.
			var imageFilepath = UnitData.GetCondensationUnitSchemeFilePath(out var Count);

			// The deployment file provider turns the scheme path into the full path used for the
			// absolute URI.
			var fileUri = DeploymentManager.Instance.FileProvider.GetFullPath(imageFilepath);

			Table table = new Table();
			table.Columns.Add(new TableColumn() { Width = new GridLength(0.6, GridUnitType.Star) });
			table.Columns.Add(new TableColumn() { Width = new GridLength(0.4, GridUnitType.Star) });

			TableRowGroup tableRowGroup = new TableRowGroup();

			try
			{
				var tableRow = new TableRow();

				// DownOnly with MaxHeight 275 lets a large image shrink but never grows a small
				// one.
				var image = new Image
				{
					StretchDirection = StretchDirection.DownOnly,
					MaxHeight = 275,
				};
				image.BeginInit();
				image.Source = new BitmapImage(new Uri(fileUri, UriKind.Absolute));
				image.EndInit();

				// The image cell spans both columns, so the scheme uses the full table width.
				tableRow.Cells.Add(new TableCell(new BlockUIContainer(image)) { ColumnSpan = 2 });

				tableRowGroup.Rows.Add(tableRow);
			}
			catch (Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
			}

			var tableRowMemo = new TableRow();

			Paragraph memoContent = new Paragraph
			{
				Margin = new Thickness(20, 10, 20, 5)
			};
			memoContent.Inlines.Add(new Run(Properties.Resources.MaR_Memo1));
			memoContent.Inlines.Add(new LineBreak());
			memoContent.Inlines.Add(new Run(Properties.Resources.CondensationUnitSchemeMemo));
			// Example: Count 3 adds the many-circuits memo and also the relay image below; Count 2
			// adds only the relay image; Count 1 adds neither.
			if (Count > 2)
			{
				memoContent.Inlines.Add(new LineBreak());
				memoContent.Inlines.Add(new LineBreak());
				memoContent.Inlines.Add(new Run(Properties.Resources.CondensationUnitSchemeWithManyCircuitsMemo));
			}

			tableRowMemo.Cells.Add(new TableCell(memoContent));

			// With Count of 1 or less, the memo row has a single cell in the first column.
			if (Count > 1)
			{
				try
				{
					var image = new Image
					{
						StretchDirection = StretchDirection.DownOnly,
						MaxHeight = 150,
					};

					image.BeginInit();
					image.Source = new BitmapImage(new Uri(CondensationUnitRelaySchemeFilePath, UriKind.Absolute));
					image.EndInit();

					Section section = new Section
					{
						Margin = new Thickness(20, 10, 20, 5)
					};
					section.Blocks.Add(new BlockUIContainer(image));
					section.Blocks.Add(new Paragraph(new Run(Properties.Resources.CondensationUnitRelayMemo)));

					tableRowMemo.Cells.Add(new TableCell(section));
				}
				catch (Exception ex)
				{
					ApplicationLog.Instance.AddException(ex);
				}
			}

			tableRowGroup.Rows.Add(tableRowMemo);
			table.RowGroups.Add(tableRowGroup);

			// The table is added even when the scheme image failed, so the memo text always
			// appears.
			Blocks.Add(table);
		}

		public void OnPageConnected()
		{
		}

		public void OnPageDisconnected()
		{
		}
		#endregion
	}
}
