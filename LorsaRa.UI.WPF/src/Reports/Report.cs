using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;
using LorsaRa.Common;
using LorsaRa.Common.Reports;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// A report of a document (<see cref="DataContext"/>): its template, made on demand by the
	/// factory, its settings, the report controls of the template's content, and the XPS
	/// export that printing uses. The report being shown is <see cref="Current"/>.
	/// </summary>
	public class Report
	{
		#region Constructors

		public Report(Func<Report, ReportTemplate> createReportTemplate)
		{
			ValidationHelper.ValidateNonNullArgument(createReportTemplate, nameof(createReportTemplate));
			_createReportTemplate = createReportTemplate;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The report being shown; the report controls of the content being built register with it.
		/// </summary>
		public static Report Current { get; set; }

		/// <summary>The report controls of the current report; null without a current report.</summary>
		public static IEnumerable<IReportControl> ReportControls
		{
			get { return Current?._reportControls; }
		}

		/// <summary>The document the report shows.</summary>
		public object DataContext { get; set; }

		public ReportSettingsData ReportSettings { get; set; }

		/// <summary>The template; setting null releases the report controls of the old one.</summary>
		public ReportTemplate Template
		{
			get { return _template; }
			set
			{
				if (_template == value)
					return;
				if (_template != null && _template.Report == this)
					_template.Report = null;
				if (value == null)
					_reportControls.Clear();
				_template = value;
				if (_template != null)
				{
					_template.Report = this;
					_template.DataContext = DataContext;
				}
			}
		}

		public virtual bool CanPrint
		{
			get { return !IsBusy() && Template?.FlowContent != null; }
		}

		public virtual bool CanPrintPreview
		{
			get { return !IsBusy() && DataContext != null; }
		}

		#endregion

		#region Methods

		/// <summary>Registers a control of the current report's content; without a current report it is not registered.</summary>
		public static void AddReportControl(IReportControl reportControl)
		{
			ValidationHelper.ValidateNonNullArgument(reportControl, nameof(reportControl));
			Current?._reportControls.Add(reportControl);
		}

		/// <summary>True while the template lays out its pages or the report is written to XPS.</summary>
		public bool IsBusy()
		{
			return _isExporting || (_template != null && _template.IsBusy);
		}

		/// <summary>Makes a new template through the factory.</summary>
		public void UpdateTemplate()
		{
			var previous = Current;
			// The content registers its report controls while the template is made.
			Current = this;
			try
			{
				Template = null;
				Template = _createReportTemplate(this);
			}
			finally
			{
				if (previous != null)
					Current = previous;
			}
		}

		/// <summary>
		/// Tells the report controls that the template's flow document is laid out, those the
		/// content generated meanwhile registers (<see cref="Flow.ItemsSourceProperty"/>) included.
		/// </summary>
		public virtual void OnFlowDocumentReady()
		{
			for (int i = 0; i < _reportControls.Count; i++)
				_reportControls[i].OnFlowDocumentReady();
		}

		/// <summary>
		/// Starts writing the pages of <paramref name="paginator"/>, without the page indexes in
		/// <paramref name="skippedPages"/>, to <paramref name="writer"/>; the writer's events tell
		/// when it ends. False when the writing could not start.
		/// </summary>
		public bool ExportXpsDocumentAsync(XpsDocumentWriter writer, object userState, IList<int> skippedPages, PrintTicket printTicket, DocumentPaginator paginator)
		{
			ValidationHelper.ValidateNonNullArgument(writer, nameof(writer));
			ValidationHelper.ValidateNonNullArgument(paginator, nameof(paginator));
			if (IsBusy())
				return false;

			DocumentPaginator pages = skippedPages == null || skippedPages.Count == 0
				? paginator
				: new SkippingPaginator(paginator, skippedPages);
			_isExporting = true;
			writer.WritingCompleted += OnWritingEnded;
			writer.WritingCancelled += OnWritingEnded;
			try
			{
				if (printTicket != null)
					writer.WriteAsync(pages, printTicket, userState);
				else
					writer.WriteAsync(pages, userState);
				return true;
			}
			catch (Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
				OnWritingEnded(writer, EventArgs.Empty);
				return false;
			}
		}

		private void OnWritingEnded(object sender, EventArgs e)
		{
			var writer = (XpsDocumentWriter)sender;
			writer.WritingCompleted -= OnWritingEnded;
			writer.WritingCancelled -= OnWritingEnded;
			_isExporting = false;
		}

		#endregion

		#region SkippingPaginator class

		/// <summary>
		/// The pages of a paginator without the skipped page indexes.
		/// </summary>
		private class SkippingPaginator : DocumentPaginator
		{
			private readonly DocumentPaginator _paginator;
			private readonly List<int> _pageIndexes = new List<int>();

			public SkippingPaginator(DocumentPaginator paginator, IList<int> skippedPages)
			{
				_paginator = paginator;
				if (!_paginator.IsPageCountValid)
					_paginator.ComputePageCount();
				for (int i = 0; i < _paginator.PageCount; i++)
				{
					if (!skippedPages.Contains(i))
						_pageIndexes.Add(i);
				}
			}

			public override DocumentPage GetPage(int pageNumber) => _paginator.GetPage(_pageIndexes[pageNumber]);

			public override bool IsPageCountValid => true;

			public override int PageCount => _pageIndexes.Count;

			public override Size PageSize
			{
				get { return _paginator.PageSize; }
				set { _paginator.PageSize = value; }
			}

			public override IDocumentPaginatorSource Source => _paginator.Source;
		}

		#endregion

		#region Fields

		private readonly Func<Report, ReportTemplate> _createReportTemplate;
		private readonly List<IReportControl> _reportControls = new List<IReportControl>();
		private ReportTemplate _template;
		private bool _isExporting;

		#endregion
	}
}
