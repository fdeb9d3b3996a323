/*
 * Lays out a report page template: page border elements, optional background and foreground
 * content, and a DocumentPageView that shows one page of a FlowDocument at a time in the space the
 * borders leave. The nested Paginator exposes the whole template as a DocumentPaginator. It
 * paginates FlowContent into the page view and, for each requested page, selects that flow page
 * through PageIndex, lays out the template and returns the template itself as the DocumentPage.
 * PageSize, Margin, Width and Height are kept in step by property callbacks, with a skip flag that
 * stops them feeding back into each other. When a page connects, the data contexts and
 * IReportControl elements found on it are collected per page index. Dispose detaches the handlers
 * and drops the state built up here.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Reports;
using LorsaRa.Common.WPF;
using Media = System.Windows.Media;
using Win32 = Microsoft.Win32;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// описание поведения блоков страниц отчета
	/// </summary>
	/// <remarks>
	/// ВСЕ ПОВЕДЕНИЕ С ДАННЫМИ ДОЛЖНО БЫТЬ В ШАБЛОНЕ ОТЧЕТА!!!
	/// </remarks>
	[ContentProperty("FlowContent")]
	public partial class ReportTemplate: UserControl, IDocumentPaginatorSource, IDisposable
	{
		#region "Static Members"
		/// <summary>
		/// PageSize defaults to NaN x NaN, meaning not known yet. In that case
		/// UpdateFlowContentPageSize reports Size.Empty, and PageSizeForMeasure measures without a
		/// limit.
		/// </summary>
		public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(Size), typeof(ReportTemplate),
			new UIPropertyMetadata(new Size(double.NaN, double.NaN), OnPageSizeChanged));
		public static readonly DependencyProperty FlowContentProperty = DependencyProperty.Register("FlowContent", typeof(FlowDocument), typeof(ReportTemplate),
			new UIPropertyMetadata(null));
		public static readonly DependencyProperty PageForegroundProperty = DependencyProperty.Register("PageForeground", typeof(UIElement), typeof(ReportTemplate),
			new UIPropertyMetadata(null));
		public static readonly DependencyProperty PageBackgroundProperty = DependencyProperty.Register("PageBackground", typeof(UIElement), typeof(ReportTemplate),
			new UIPropertyMetadata(null));
		/// <summary>
		/// PageIndex and PageNumber mirror each other. Setting PageIndex to 2 sets PageNumber to 3,
		/// whose callback sets PageIndex back to 2; that is an unchanged value, so no further
		/// callback runs and the loop ends.
		/// </summary>
		public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(ReportTemplate),
			new UIPropertyMetadata(0, OnPageIndexChanged));
		public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof(int), typeof(ReportTemplate),
			new UIPropertyMetadata(1, OnPageNumberChanged));
		/// <summary>
		/// The validate callback accepts only positive counts, so assigning 0 or a negative number
		/// raises an ArgumentException from the property system.
		/// </summary>
		public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(ReportTemplate),
			new UIPropertyMetadata(1),
			delegate(object value) { return ((int) value) > 0; });
		/// <summary>
		/// Reuses FlowDocument.ColumnWidthProperty with a default of Double.MaxValue. The value
		/// reaches the flow document through the inherited-properties map, so by default the
		/// document gets a very wide column width.
		/// </summary>
		public static readonly DependencyProperty FlowContentColumnWidthProperty = FlowDocument.ColumnWidthProperty.AddOwner(
			typeof(ReportTemplate),
			new FrameworkPropertyMetadata(Double.MaxValue));

		public static readonly DependencyProperty ReportProperty = DependencyProperty.Register("Report", typeof(Report), typeof(ReportTemplate));	// read-write
		/// <summary>
		/// ключ шаблона в группе
		/// </summary>
		public static readonly DependencyProperty TemplateNameProperty = DependencyProperty.Register("TemplateName", typeof(String), typeof(ReportTemplate));	// read-write
		public static readonly DependencyProperty OwnerKeyProperty = DependencyProperty.Register("OwnerKey", typeof(String), typeof(ReportTemplate));	// read-write
		public static readonly DependencyProperty ReportGroupProperty = DependencyProperty.Register("ReportGroup", typeof(String), typeof(ReportTemplate));	// read-write

		/// <summary>
		/// The Margin metadata override adds coercion against PageSize and a change callback that
		/// recomputes Width and Height. IsBusyProperty can be read from IsBusyPropertyKey here
		/// because static field initializers run before the static constructor body.
		/// </summary>
		static ReportTemplate()
		{
			FrameworkElement.MarginProperty.OverrideMetadata(
				typeof(ReportTemplate),
				new FrameworkPropertyMetadata(
					OnMarginChanged,
					CoerseMargin));
			FlowContentPageSizePropertyKey = DependencyProperty.RegisterReadOnly("FlowContentPageSize", typeof(Size), typeof(ReportTemplate),
				new UIPropertyMetadata(Size.Empty));
			FlowContentPageSizeProperty = FlowContentPageSizePropertyKey.DependencyProperty;
			IsBusyProperty = IsBusyPropertyKey.DependencyProperty;
		}
		#endregion

		/// <summary>
		/// Registers itself under the resource key Template before InitializeComponent, so markup
		/// loaded there can resolve that key to this instance.
		/// </summary>
		public ReportTemplate()
		{
			Resources.Add("Template", this);
			InitializeComponent();

			// The border list and the flow page view must exist before FillPagePanel, which adds
			// them to the panel. Its UpdateFlowContentPageSize call returns early because the
			// paginator is created only afterwards.
			_pageBorderList = new NotifyChangeList<UIElement>(false);
			_pageBorderList.CollectionChanged += OnPageBorderItemsCollectionChanged;
			_flowContentPage = new DocumentPageView();
			_flowContentPage.PageConnected += _flowContentPage_PageConnected;
			// DocumentPageView.PageNumber is zero-based, so PageIndex selects the flow page shown.
			// Each PageConnected event then records that number in _pageConnected, which
			// RefreshAllPages polls.
			_flowContentPage.SetBinding(DocumentPageView.PageNumberProperty, new Binding("PageIndex") { Source = this });

			_reportControls = new List<IReportControl>();
			FillPagePanel();
			_documentPaginator = new Paginator(this);

			// при изменении размеров страницы изменяем размер области флоу-контента
			// (ширина и высота страницы флоу-контента изменяются внутри паджинатора, т.к. пока неизвестно, что эта страница именно флоу-контент)
			Type dependencyObjectType = GetType();
			// Width and Height changes are observed through property descriptors. These
			// subscriptions are removed again in Dispose, since descriptor value-changed handlers
			// hold a strong reference to this instance.
			DependencyPropertyDescriptor
				.FromProperty(WidthProperty, dependencyObjectType)
				.AddValueChanged(this, OnWidthHeightChanged);
			DependencyPropertyDescriptor
				.FromProperty(HeightProperty, dependencyObjectType)
				.AddValueChanged(this, OnWidthHeightChanged);

			// The fill method is virtual, so a derived template can replace the property map.
			_flowContentInheritedPropertiesDictionary = new Dictionary<DependencyProperty, DependencyProperty>();
			FillFlowContentInheritedProperties();
		}

        /// <summary>
        /// Stays -1 until the flow page view first reports a connected page; after that it holds
        /// the zero-based number of the last connected flow page.
        /// </summary>
        int _pageConnected = -1;
		/// <summary>
		/// Свойство FlowContentPageSize устанавливается при изменении ширины/высоте отчета и отступов
		/// </summary>
		public static readonly DependencyProperty FlowContentPageSizeProperty;

		private static readonly DependencyPropertyKey FlowContentPageSizePropertyKey;

		public static readonly DependencyProperty IsBusyProperty;
		internal static readonly DependencyPropertyKey IsBusyPropertyKey =
			DependencyProperty.RegisterReadOnly("IsBusy", typeof(bool), typeof(ReportTemplate), new PropertyMetadata());

		private void _flowContentPage_PageConnected(object sender, EventArgs e)
		{
            _pageConnected = _flowContentPage.PageNumber;
        }

        /// <summary>
        /// Set only through Lock, which keeps a nesting count.
        /// </summary>
        public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			protected internal set { SetValue(IsBusyPropertyKey, value); }
		}

		public Size PageSize
		{
			get { return (Size) GetValue(PageSizeProperty); }
			set { SetValue(PageSizeProperty, value); }
		}

		public FlowDocument FlowContent
		{
			get { return (FlowDocument) GetValue(FlowContentProperty); }
			set { SetValue(FlowContentProperty, value); }
		}

		/// <summary>
		/// Holds the size of the flow page view after the borders have taken their space, or
		/// Size.Empty while PageSize has a NaN dimension.
		/// </summary>
		public Size FlowContentPageSize
		{
			get { return (Size)GetValue(FlowContentPageSizeProperty); }
			set { SetValue(FlowContentPageSizePropertyKey, value); }
		}

		/// <summary>
		/// PageBorderList and PageBorder return the same list. A change made through either raises
		/// CollectionChanged, which rebuilds the page panel.
		/// </summary>
		public IList<UIElement> PageBorderList
		{
			get { return _pageBorderList; }
		}

		public System.Collections.IList PageBorder => this._pageBorderList;

		public UIElement PageForeground
		{
			get { return (UIElement) GetValue(PageForegroundProperty); }
			set { SetValue(PageForegroundProperty, value); }
		}

		public UIElement PageBackground
		{
			get { return (UIElement) GetValue(PageBackgroundProperty); }
			set { SetValue(PageBackgroundProperty, value); }
		}

		public int PageIndex
		{
			get { return (int) GetValue(PageIndexProperty); }
			set { SetValue(PageIndexProperty, value); }
		}

		public int PageNumber
		{
			get { return (int) GetValue(PageNumberProperty); }
			set { SetValue(PageNumberProperty, value); }
		}

		public int PageCount
		{
			get { return (int) GetValue(PageCountProperty); }
			set { SetValue(PageCountProperty, value); }
		}

		public Report Report
		{
			get { return (Report)GetValue(ReportProperty); }
			set { SetValue(ReportProperty, value); }
		}

		/// <summary>
		/// ключ владельца - уникальный ключ окна/вкладки=страницы приложения, к которой привязан этот шаблон
		/// </summary>
		public String OwnerKey
		{
			get { return (String)GetValue(OwnerKeyProperty); }
			set { SetValue(OwnerKeyProperty, value); }
		}

		/// <summary>
		/// ключ шаблона в группе
		/// </summary>
		public String TemplateName
		{
			get { return (String)GetValue(TemplateNameProperty); }
			set { SetValue(TemplateNameProperty, value); }
		}
		public String ReportGroup
		{
			get { return (String)GetValue(ReportGroupProperty); }
			set { SetValue(ReportGroupProperty, value); }
		}

		public double FlowContentColumnWidth
		{
			get { return (double) GetValue(FlowContentColumnWidthProperty); }
			set { SetValue(FlowContentColumnWidthProperty, value); }
		}

		/// <summary>
		/// Maps a property of this template to the FlowDocument property that receives its value in
		/// SetInheritedProperties.
		/// </summary>
		public Dictionary<DependencyProperty, DependencyProperty> FlowContentInheritedPropertiesDictionary
		{
			get { return _flowContentInheritedPropertiesDictionary; }
		}
		/// <summary>
		/// Holds the distinct data contexts found on each page index. Entries build up across
		/// UpdateDataContexts calls and are cleared only in Dispose.
		/// </summary>
		public Dictionary<int, IList<Object>> PageIndexToDataContexts { get { return _pageIndexToDataContexts; } }

		/// <summary>
		/// загружаем шаблон из указанного URI
		/// </summary>
		/// <param name="uri">The URI.</param>
		/// <returns></returns>
		public static ReportTemplate Load(Uri uri)
		{
			using (Stream stream = PackStreamHelper.GetWebStream(uri, FileAccess.Read))
			{
				ParserContext context = new ParserContext();
				context.BaseUri = uri;
				return ReportTemplate.Load(stream, context);
			}
		}

		/// <summary>
		/// Without a parser context the plain XamlReader overload is used. Either way the result is
		/// null when the root element is not a ReportTemplate.
		/// </summary>
		public static ReportTemplate Load(Stream stream, ParserContext context)
		{
			if (context == null)
				return XamlReader.Load(stream) as ReportTemplate;
			else
				return XamlReader.Load(stream, context) as ReportTemplate;
		}

		/// <summary>
		/// Returns the FlowContent instance itself after preparing it, or null when there is no
		/// content.
		/// </summary>
		public FlowDocument CreateFlowDocument()
		{
			FlowDocument result = FlowContent;
			if (result != null)
				SetupFlowDocument(result);

			return result;
		}

		/// <summary>
		/// Returns at once before the paginator exists (during construction) or after Dispose has
		/// set it to null. When both page dimensions are known, it invalidates the layout and the
		/// flow page count. It then measures and arranges the template and reads the page view's
		/// actual size, which is what remains after the borders.
		/// </summary>
		public void UpdateFlowContentPageSize()
		{
			if(DocumentPaginator?.Template == null)
				return;

			Size pageSize = PageSize;
			Size flowContentPageSize = Size.Empty;
			if (!Double.IsNaN(pageSize.Width) && !Double.IsNaN(pageSize.Height))
			{
				DocumentPaginator.Invalidate();
				DocumentPaginator.EnsureTemplateLayout(false, DocumentPaginator.Template);
				flowContentPageSize = new Size(FlowContentPage.ActualWidth, FlowContentPage.ActualHeight);
			}

			FlowContentPageSize = flowContentPageSize;
		}

		/// <summary>
		/// метод освобождения связанных с шаблоном ресурсов
		/// </summary>
		public void Dispose()
		{
			DisconnectLastPage();

			Type dependencyObjectType = GetType();
			DependencyPropertyDescriptor
				.FromProperty(WidthProperty, dependencyObjectType)
				.RemoveValueChanged(this, OnWidthHeightChanged);
			DependencyPropertyDescriptor
				.FromProperty(HeightProperty, dependencyObjectType)
				.RemoveValueChanged(this, OnWidthHeightChanged);

			if (_flowContentPage != null)
			{
				// Detaches the flow paginator from the view before disposing the view.
				_flowContentPage.DocumentPaginator = null;
				((IDisposable)_flowContentPage).Dispose();
			}
			_backgroundControl.Content = null;
			_foregroundControl.Content = null;
			_pagePanel.Children.Clear();

			_pageBorderList.CollectionChanged -= OnPageBorderItemsCollectionChanged;

			_flowContentPage = null;
			_pageBorderList = null;

			_documentPaginator.Dispose();
			_documentPaginator = null;

			_flowContentInheritedPropertiesDictionary.Clear();
			_flowContentInheritedPropertiesDictionary = null;

			// Bindings are cleared before Report is set to null, so that no binding can assign it
			// again.
			BindingOperations.ClearAllBindings(this);

			Report = null;
			_pageIndexToDataContexts.Clear();
		}

		/// <summary>
		/// Computes the printable area from the report's actual page size. Width loses the left and
		/// right margins; height loses the top and bottom margins and the ActualHeight of every
		/// border that is a FrameworkElement. Both are clamped at 0. For example, a 1000 height
		/// with borders of 50 and 30 and margins of 20 and 20 gives 880. It reads the borders of
		/// Report.Template, not necessarily this instance.
		/// </summary>
		public void UpdateReportSettingsPageSizeWithoutMarginAndBorderSize()
		{
			ReportSettingsData reportSettings = Report?.ReportSettings;
			ReportTemplate template = Report?.Template;
			if (reportSettings == null || template == null)
				return;
			PageSize templatePageSize = reportSettings.ActualPageSize;
			double width = templatePageSize.Width;
			double height = templatePageSize.Height;
			
			Margin margin = reportSettings.PageMargin;
			for (int borderIndex = 0; borderIndex < template.PageBorderList.Count; borderIndex++)
			{
				if (!(template.PageBorderList[borderIndex] is FrameworkElement border))
					continue;
				height -= border.ActualHeight;
			}
			width = Math.Max(width - margin.Left - margin.Right, 0d);
			height = Math.Max(height - margin.Bottom - margin.Top, 0d);
			reportSettings.ActualPageWithoutMarginAndBorderSize = new PageSize(width, height);
		}

		/// <summary>
		/// Notifies every report control collected on the current page and empties the list.
		/// </summary>
		internal void DisconnectLastPage()
		{
			OnPageDisconnected();
		}

		public Paginator DocumentPaginator
		{
			get { return _documentPaginator; }
		}

		DocumentPaginator IDocumentPaginatorSource.DocumentPaginator
		{
			get { return _documentPaginator; }
		}

		internal DocumentPageView FlowContentPage
		{
			get { return _flowContentPage; }
		}
		protected object Content
		{
			get { return base.Content; }
			set { base.Content = value; }
		}
		
		/// <summary>
		/// Lock calls nest. After Lock(true) twice and Lock(false) once the count is 1 and IsBusy
		/// stays true, so each lock needs a matching unlock.
		/// </summary>
		protected internal void Lock(bool doLock)
		{
			if (doLock)
				_lockCount++;
			else
				_lockCount--;

			IsBusy = _lockCount > 0;
		}
		
		/// <summary>
		/// The map is cleared first so that calling this again does not fail on duplicate keys.
		/// </summary>
		protected virtual void FillFlowContentInheritedProperties()
		{
			FlowContentInheritedPropertiesDictionary.Clear();

			FlowContentInheritedPropertiesDictionary.Add(LanguageProperty, FrameworkContentElement.LanguageProperty);

			// added default values setting
			FlowContentInheritedPropertiesDictionary.Add(FlowDirectionProperty, FlowDocument.FlowDirectionProperty);
			FlowContentInheritedPropertiesDictionary.Add(ForegroundProperty, FlowDocument.ForegroundProperty);
			FlowContentInheritedPropertiesDictionary.Add(BackgroundProperty, FlowDocument.BackgroundProperty);
			FlowContentInheritedPropertiesDictionary.Add(FlowContentColumnWidthProperty, FlowDocument.ColumnWidthProperty);
			FlowContentInheritedPropertiesDictionary.Add(FontFamilyProperty, FlowDocument.FontFamilyProperty);
			FlowContentInheritedPropertiesDictionary.Add(FontSizeProperty, FlowDocument.FontSizeProperty);
			FlowContentInheritedPropertiesDictionary.Add(FontStretchProperty, FlowDocument.FontStretchProperty);
			FlowContentInheritedPropertiesDictionary.Add(FontStyleProperty, FlowDocument.FontStyleProperty);
			FlowContentInheritedPropertiesDictionary.Add(FontWeightProperty, FlowDocument.FontWeightProperty);
		}

		/// <summary>
		/// FlowDocument's default PagePadding has NaN (automatic) sides. Each NaN side is replaced
		/// by 0, while sides that were set explicitly are kept.
		/// </summary>
		protected virtual void SetupFlowDocument(FlowDocument document)
		{
			// исправляем неверные "свойства" (NaN)
			Thickness pagePadding = document.PagePadding;
			if (Double.IsNaN(pagePadding.Left))
				pagePadding.Left = 0;
			if (Double.IsNaN(pagePadding.Top))
				pagePadding.Top = 0;
			if (Double.IsNaN(pagePadding.Right))
				pagePadding.Right = 0;
			if (Double.IsNaN(pagePadding.Bottom))
				pagePadding.Bottom = 0;

			document.PagePadding = pagePadding;
			// Detaches the view from any earlier flow paginator before the document is
			// reconfigured.
			FlowContentPage.DocumentPaginator = null;

			// для спец. обработок извне
			Report report = Report;
			// The report culture is applied as a local Language value before
			// SetInheritedProperties runs. Because that method fills only unset values, the report
			// culture wins over the template's Language.
			if (report != null && report.ReportSettings != null && report.ReportSettings.ReportCulture != null)
				document.Language = XmlLanguage.GetLanguage(report.ReportSettings.ReportCulture.IetfLanguageTag);
			SetInheritedProperties(document);
			// Order matters: bindings are refreshed, layout is updated, the printable size is
			// recomputed, and only then is the report told that the document is ready. Disabled
			// items are removed last.
			UpdateBindings(document);
			UpdateLayout();
			UpdateReportSettingsPageSizeWithoutMarginAndBorderSize();
            if (report != null)
                report.OnFlowDocumentReady();
			Flow.RemoveDisabledItems();
		}

		/// <summary>
		/// Copies a template value only where the document has no local value, so values set in the
		/// document's own markup take precedence.
		/// </summary>
		protected void SetInheritedProperties(FlowDocument document)
		{
			foreach (System.Collections.Generic.KeyValuePair<DependencyProperty, DependencyProperty> property in FlowContentInheritedPropertiesDictionary)
			{
				if (document.ReadLocalValue(property.Value) == DependencyProperty.UnsetValue)
					document.SetValue(property.Value, GetValue(property.Key));
			}
		}

		protected void UpdateBindings(FlowDocument document)
		{
			// DataContext is reassigned only when it differs, so bindings are not re-evaluated
			// needlessly. The assignment runs inside a temporary report-culture scope, which the
			// using block disposes.
			if (document.DataContext != DataContext)
			{
				using (CultureSelector.Instance.SetTemporaryCulture(Report?.ReportSettings?.ReportCulture))
				{
					document.DataContext = DataContext;
				}
			}
		}

		private void OnPageDisconnected()
		{
			foreach (IReportControl reportControl in _reportControls)
				reportControl.OnPageDisconnected();

			_reportControls.Clear();
		}

		/// <summary>
		/// Data contexts and report controls are collected first, then every collected control is
		/// told that its page is connected.
		/// </summary>
		private void OnPageConnected()
		{
			UpdateDataContexts(PageIndex);
			for (int reportControlIndex = 0; reportControlIndex < _reportControls.Count; reportControlIndex++)
				_reportControls[reportControlIndex].OnPageConnected();
		}

		/// <summary>
		/// Gets or creates the list for pageIndex, then walks the visual of the page currently
		/// shown in the flow view, plus each border and its children. AddNotContained keeps each
		/// page's data contexts distinct; report controls are appended to the shared list. Callers
		/// must make sure the shown page matches pageIndex, as RefreshAllPages does by waiting for
		/// _pageConnected.
		/// </summary>
		public void UpdateDataContexts(int pageIndex)
		{
			if (!this._pageIndexToDataContexts.TryGetValue(pageIndex, out IList<object>? dataContexts))
				this._pageIndexToDataContexts[pageIndex] = dataContexts = new List<object>();

			foreach (DependencyObject item in _flowContentPage.DocumentPage.Visual.ThisAndAllChildren(false))
				AddDataContextAndReportControl(dataContexts, _reportControls, item);

			for (int borderIndex = 0; borderIndex < PageBorderList.Count; borderIndex++)
			{
				UIElement border = PageBorderList[borderIndex];
				AddDataContextAndReportControl(dataContexts, _reportControls, border);

				foreach (DependencyObject item in border.AllChildren(false))
					AddDataContextAndReportControl(dataContexts, _reportControls, item);
			}

			UpdateReportSettingsPageSizeWithoutMarginAndBorderSize();
		}

		private void OnPageBorderItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FillPagePanel();
		}

		/// <summary>
		/// Always unsubscribes first so that repeated registration never subscribes twice. Passing
		/// register as false only detaches the handler. Elements that are not a FrameworkElement
		/// arrive as null and are ignored.
		/// </summary>
		private void RegisterPageBorderElementChange(FrameworkElement element, bool register)
		{
			if (element == null)
				return;

			element.SizeChanged -= OnPageBorderElementSizeChanged;
			if (register)
				element.SizeChanged += OnPageBorderElementSizeChanged;
		}

		private void OnPageBorderElementSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateFlowContentPageSize();
		}

		/// <summary>
		/// Rebuilds the panel on every border list change. With more than one border, the last one
		/// docks Bottom unless it already has a Dock value, and the rest default to Top. For
		/// example, three undocked borders become Top, Top, Bottom, while a single border docks
		/// Top. The flow page view is added after all the borders.
		/// </summary>
		private void FillPagePanel()
		{
			_pagePanel.Children.Clear();

			int borderCount = PageBorderList.Count;
			if (borderCount > 0)
			{
				if (borderCount > 1)
				{
					UIElement firstBorderItem = PageBorderList[borderCount - 1];
					if (firstBorderItem.ReadLocalValue(DockPanel.DockProperty) == DependencyProperty.UnsetValue)
						DockPanel.SetDock(firstBorderItem, Dock.Bottom);
				}
				foreach (UIElement borderItem in PageBorderList)
				{
					if (borderItem.ReadLocalValue(DockPanel.DockProperty) == DependencyProperty.UnsetValue)
						DockPanel.SetDock(borderItem, Dock.Top);
					_pagePanel.Children.Add(borderItem);
					RegisterPageBorderElementChange(borderItem as FrameworkElement, true);
				}
			}

			_pagePanel.Children.Add(_flowContentPage);

			UpdateFlowContentPageSize();
		}

		/// <summary>
		/// Walks children depth-first and lazily. It yields each child that Flow.IsEnabled reports
		/// as disabled without descending into it, and recurses into enabled children.
		/// </summary>
		private static IEnumerable<DependencyObject> ChildrenToRemove(DependencyObject parent, bool? logicalTree = null)
		{
			foreach (DependencyObject child in parent.Children(true, logicalTree))
			{
				if (!Flow.IsEnabled(child))
					yield return child;
				else
				{
					foreach (DependencyObject subChild in ChildrenToRemove(child, logicalTree))
						yield return subChild;
				}
			}
		}

		/// <summary>
		/// The margin is coerced first because its coercion depends on the new PageSize. The skip
		/// flag keeps OnWidthHeightChanged from writing PageSize back, and the finally block clears
		/// the flag even if a step throws. A page of 800 x 1000 with 40 margins gives a Width of
		/// 720 and a Height of 920.
		/// </summary>
		private static void OnPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ReportTemplate template = d as ReportTemplate;
			try
			{
				template.CoerceValue(MarginProperty);
				template._skipWidthHeightChanged = true;
				template.Width = template.PageSize.Width - (template.Margin.Left + template.Margin.Right);
				template.Height = template.PageSize.Height - (template.Margin.Top + template.Margin.Bottom);
				template.UpdateFlowContentPageSize();
			}
			finally
			{
				template._skipWidthHeightChanged = false;
			}
		}
		/// <summary>
		/// Converts the Thickness to a Margin, passes it to PageSizeWithName.EnsureMargin with the
		/// current page size, and converts the result back.
		/// </summary>
		private static object CoerseMargin(DependencyObject d, object baseValue)
		{
			ReportTemplate template = d as ReportTemplate;
			Thickness thickness = (Thickness)baseValue;
			Margin margin = PageSizeWithName.EnsureMargin(new Margin(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom), new PageSize(template.PageSize.Width, template.PageSize.Height));
			return new Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom);
		}
		/// <summary>
		/// Applies the same derivation as OnPageSizeChanged, using the new margin against the
		/// current page size.
		/// </summary>
		private static void OnMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ReportTemplate template = d as ReportTemplate;
			try
			{
				template._skipWidthHeightChanged = true;
				Size pageSize = template.PageSize;
				Thickness margin = template.Margin;
				template.Width = pageSize.Width - (margin.Left + margin.Right);
				template.Height = pageSize.Height - (margin.Top + margin.Bottom);
				template.UpdateFlowContentPageSize();
			}
			finally
			{
				template._skipWidthHeightChanged = false;
			}
		}

		private static void OnPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ReportTemplate).PageNumber = (d as ReportTemplate).PageIndex + 1;
		}
		private static void OnPageNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ReportTemplate).PageIndex = (d as ReportTemplate).PageNumber - 1;
		}
		/// <summary>
		/// Handles the reverse direction, when Width or Height is set directly: PageSize becomes
		/// the size plus the margins. Width 720 with 40 left and right margins gives a PageSize
		/// width of 800. The PageSize callback then sets Width to the same value while the skip
		/// flag is on.
		/// </summary>
		private void OnWidthHeightChanged(object sender, EventArgs e)
		{
			if (_skipWidthHeightChanged)
				return;
			UpdateFlowContentPageSize();
			PageSize = new Size(Width + Margin.Left + Margin.Right, Height + Margin.Top + Margin.Bottom);
		}

		/// <summary>
		/// Only FrameworkContentElement and FrameworkElement items can contribute a data context,
		/// and null contexts are skipped. Report controls are added without a duplicate check.
		/// </summary>
		private static void AddDataContextAndReportControl(
			IList<object> dataContexts,
			IList<IReportControl> reportControls,
			DependencyObject item)
		{
			object dataContext = null;
			if (item is FrameworkContentElement)
				dataContext = (item as FrameworkContentElement).DataContext;
			else if (item is FrameworkElement)
				dataContext = (item as FrameworkElement).DataContext;

			if (dataContext != null)
				dataContexts.AddNotContained(dataContext);

			if (item is IReportControl)
				reportControls.Add(item as IReportControl);
		}

		private readonly Dictionary<int, IList<Object>> _pageIndexToDataContexts = new Dictionary<int, IList<object>>();
		private Paginator _documentPaginator;
        private List<IReportControl> _reportControls;
		private NotifyChangeList<UIElement> _pageBorderList;
		private DocumentPageView _flowContentPage;
		/// <summary>
		/// Set while the page-size and margin callbacks assign Width and Height, so that
		/// OnWidthHeightChanged ignores those assignments.
		/// </summary>
		private bool _skipWidthHeightChanged;
		private Dictionary<DependencyProperty, DependencyProperty> _flowContentInheritedPropertiesDictionary;
		private int _lockCount;
		/// <summary>
		/// Each DocumentPage it returns is the whole template laid out with one flow page selected.
		/// Page counts come from the FlowDocument's own paginator, less any skipped page numbers.
		/// </summary>
		public class Paginator: DocumentPaginator
		{
			public Paginator(ReportTemplate template)
			{
				if (template == null)
					throw new ArgumentNullException("template");
				_template = template;
			}

			public ReportTemplate Template
			{
				get { return _template; }
			}

			/// <summary>
			/// Zero until a page count has been computed and stored by UpdatePageCount.
			/// </summary>
			public override int PageCount
			{
				get { return _pageCount; }
			}
			public override bool IsPageCountValid
			{
				get { return IsFlowPageCountValid || Template.FlowContent == null; }
			}

			public override Size PageSize
			{
				get { return Template.PageSize; }
				// Assigning an equal size does nothing. A different size changes the template's
				// PageSize and marks the flow page count invalid.
				set
				{
					if (value == Template.PageSize)
						return;
					Template.PageSize = value;
					IsFlowPageCountValid = false;
				}
			}

			public override IDocumentPaginatorSource Source
			{
				get { return Template; }
			}

			/// <summary>
			/// Synchronous counting; it does nothing when there is no FlowContent.
			/// </summary>
			public override void ComputePageCount()
			{
				if (Template.FlowContent == null)
					return;
				PaginateFlowContent();
				IsFlowPageCountValid = true;
			}
			/// <summary>
			/// Completion is reported through OnPaginatorComputePageCountCompleted. Without
			/// FlowContent no count starts and no completion is raised.
			/// </summary>
			public override void ComputePageCountAsync()
			{
				if (Template?.FlowContent == null)
					return;
				PaginateFlowContentAsync();
			}

			public override DocumentPage GetPage(int pageNumber)
			{
				return DoGetPage(pageNumber, false);
			}
			/// <summary>
			/// When the count is invalid an asynchronous count is started, and validity is checked
			/// again in case it has already completed. The requested index is mapped through
			/// GetPageIndex with the skipped numbers before it selects the flow page. Layout runs
			/// twice: once so the view shows the new page before controls are collected, and again
			/// to lay out whatever the controls changed in OnPageConnected. GetPage passes false,
			/// so report controls are not notified.
			/// </summary>
			public DocumentPage DoGetPage(int pageIndex, bool callPageConnected)
			{
				ReportTemplate template = Template;
				if (!IsPageCountValid)
					ComputePageCountAsync();

				if (IsPageCountValid)
				{
					if (callPageConnected)
						template.OnPageDisconnected();
					pageIndex = ReportSettingsData.GetPageIndex(pageIndex, _skippedPageNumbers);
					template.PageNumber = pageIndex + 1;
					EnsureTemplateLayout(true, template);
					if (callPageConnected)
						template.OnPageConnected();
					EnsureTemplateLayout(true, template);
				}
				// The template's DesiredSize serves as the page size and as both the bleed and
				// content boxes.
				var documentPageSize = new Rect(template.DesiredSize);
				_page = new DocumentPage(template, template.DesiredSize, documentPageSize, documentPageSize);
				return _page;
			}

			/// <summary>
			/// Forces a new measure and arrange, and a repagination on the next page request.
			/// </summary>
			public void Invalidate()
			{
				Template.InvalidateMeasure();
				Template.InvalidateArrange();
				IsFlowPageCountValid = false;
			}

			/// <summary>
			/// Drops the template reference and disposes the last page returned.
			/// </summary>
			public void Dispose()
			{
				_template = null;
				if (_page != null)
				{
					_page.Dispose();
					_page = null;
				}
			}

			/// <summary>
			/// The list reference itself is stored. When the count is already valid the skipped
			/// numbers apply at once; otherwise the completion handler applies them. With 10
			/// template pages and two skipped numbers, PageCount becomes 8.
			/// </summary>
			public void SetSkippedPageNumbers(List<int> skippedPageNumbers)
			{
				_skippedPageNumbers = skippedPageNumbers;
				if (IsPageCountValid)
					UpdatePageCount();
			}
			private void UpdatePageCount()
			{
				if (_skippedPageNumbers != null)
					_pageCount = Template.PageCount - _skippedPageNumbers.Count;
				else
					_pageCount = Template.PageCount;
			}

			/// <summary>
			/// A NaN dimension becomes Double.MaxValue, so the template is measured unconstrained
			/// in that direction; NaN x 1000 becomes MaxValue x 1000.
			/// </summary>
			protected Size PageSizeForMeasure
			{
				get
				{
 					Size result = PageSize;
					if (Double.IsNaN(result.Width))
						result.Width = Double.MaxValue;
					if (Double.IsNaN(result.Height))
						result.Height = Double.MaxValue;
					return result;
				}
			}
			protected internal bool IsFlowPageCountValid
			{
				get { return _isFlowPageCountValid; }
				set { _isFlowPageCountValid = value; }
			}

			/// <summary>
			/// PageIndex is reset to -1 (PageNumber 0), so that selecting any page afterwards,
			/// including page 0, counts as a change. The flow page size is taken from the view's
			/// size after the last layout. The count must be positive, because PageCount rejects
			/// anything else.
			/// </summary>
			protected virtual void PaginateFlowContent()
			{
				ReportTemplate template = Template;
				template.FlowContentPage.DocumentPaginator = null;
				template.PageIndex = -1; // reset page index

				FlowDocument flowContent = template.CreateFlowDocument();
				DocumentPaginator flowDocumentPaginator = ((IDocumentPaginatorSource)flowContent).DocumentPaginator;
				flowDocumentPaginator.PageSize = new Size(template.FlowContentPage.ActualWidth, template.FlowContentPage.ActualHeight);
				flowContent.PageWidth = flowDocumentPaginator.PageSize.Width;
				flowContent.PageHeight = flowDocumentPaginator.PageSize.Height;
				template.FlowContentPage.DocumentPaginator = flowDocumentPaginator;

				EnsureTemplateLayout(false, template);

				flowDocumentPaginator.ComputePageCount();
				template.PageCount = flowDocumentPaginator.PageCount;
				flowDocumentPaginator.ComputePageCount();
				template.PageCount = flowDocumentPaginator.PageCount;
				UpdatePageCount();
			}

			/// <summary>
			/// Unlike the synchronous version, this one lays out the template after attaching the
			/// paginator and before reading the view's size, so the flow page size comes from a
			/// fresh layout.
			/// </summary>
			protected virtual void PaginateFlowContentAsync()
			{
				ReportTemplate template = Template;
				template.FlowContentPage.DocumentPaginator = null;
				template.PageIndex = -1;		// reset page index

				FlowDocument flowContent = template.CreateFlowDocument();
				DocumentPaginator flowDocumentPaginator = ((IDocumentPaginatorSource)flowContent).DocumentPaginator;
				template.FlowContentPage.DocumentPaginator = flowDocumentPaginator;
				EnsureTemplateLayout(false, template);
				flowDocumentPaginator.PageSize = new Size(template.FlowContentPage.ActualWidth, template.FlowContentPage.ActualHeight);
				flowContent.PageWidth = flowDocumentPaginator.PageSize.Width;
				flowContent.PageHeight = flowDocumentPaginator.PageSize.Height;
				
				flowDocumentPaginator.ComputePageCountCompleted += OnPaginatorComputePageCountCompleted;
				flowDocumentPaginator.ComputePageCountAsync();
			}
			/// <summary>
			/// The handler unsubscribes itself before anything else. It then marks the count valid,
			/// stores the count with the skipped numbers applied, and raises
			/// ComputePageCountCompleted, which ComputeCount awaits, followed by PagesChanged
			/// covering every page.
			/// </summary>
			private void OnPaginatorComputePageCountCompleted(object sender, AsyncCompletedEventArgs e)
			{
				var pg = sender as DocumentPaginator;
				pg.ComputePageCountCompleted -= OnPaginatorComputePageCountCompleted;
				IsFlowPageCountValid = true;
				Template.PageCount = pg.PageCount;
				UpdatePageCount();
				OnComputePageCountCompleted(e);
				OnPagesChanged(new PagesChangedEventArgs(0, pg.PageCount));
			}

			/// <summary>
			/// Passing true runs a full UpdateLayout. Passing false measures and arranges only when
			/// the current measure or arrange is invalid, arranging at the desired size.
			/// </summary>
			protected internal void EnsureTemplateLayout(bool updateLayout, ReportTemplate template)
			{
				if (updateLayout)
					template.UpdateLayout();
				else
				{
					if (!template.IsMeasureValid)
						template.Measure(PageSizeForMeasure);

					if (!template.IsArrangeValid)
						template.Arrange(new Rect(Template.DesiredSize));
				}
			}

			public async Task RefreshAllPages(CancellationToken cancellationToken)
			{
				// ComputeCount can complete without the flow count becoming valid, so validity is
				// rechecked in a loop; with no FlowContent the page count already counts as valid
				// and no count is started, since completion would never be raised.
				while (!IsPageCountValid)
				{
					await ComputeCount(cancellationToken);
				}

				await Task.Delay(1);
				if (cancellationToken.IsCancellationRequested)
					throw new TaskCanceledException();

				// Walks pages from last to first. For each one it selects the page and polls every
				// millisecond until the view reports that page connected, then collects that
				// page's data contexts. Cancellation is checked after each wait and ends the walk
				// with TaskCanceledException.
				for (int i = PageCount - 1; i >= 0; i--)
				{
					Template.PageIndex = i;

                    while (Template._pageConnected != i)
                    {
                        await Task.Delay(1);
                        if (cancellationToken.IsCancellationRequested)
                            throw new TaskCanceledException();
                    }

					Template.UpdateDataContexts(i);
				}

				// The collected report controls are dropped without being notified.
				Template._reportControls.Clear();
			}

			/// <summary>
			/// The task completes on the first ComputePageCountCompleted raise, and the guard turns
			/// later raises into no-ops. The count starts through BeginInvoke on the calling
			/// thread's dispatcher, inside a temporary report culture that is disposed on
			/// completion. The token is checked only once the count has completed.
			/// </summary>
			private async Task ComputeCount(CancellationToken cancellationToken)
			{
				var tcs = new TaskCompletionSource();
				IDisposable cultureDisposable = null;
				ComputePageCountCompleted += (s, e) =>
				{
					if (!tcs.Task.IsCompleted)
					{
						tcs.SetResult();
						cultureDisposable?.Dispose();
					}
				};
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
				{
					cultureDisposable = CultureSelector.Instance.SetTemporaryCulture(_template?.Report?.ReportSettings?.ReportCulture);
					ComputePageCountAsync();
				}));
				await tcs.Task;

				if (cancellationToken.IsCancellationRequested)
					throw new TaskCanceledException();
			}

			private ReportTemplate _template;
			private bool _isFlowPageCountValid;
			/// <summary>
			/// Zero-based page numbers that are left out of PageCount and taken into account when
			/// an index is mapped in DoGetPage.
			/// </summary>
			private List<int> _skippedPageNumbers;
			private int _pageCount;
			/// <summary>
			/// The last page handed out, disposed together with the paginator.
			/// </summary>
			private DocumentPage _page;
		}
	}
}
