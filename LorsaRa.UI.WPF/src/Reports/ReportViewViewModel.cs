/*
 * Drives a report preview and its printing. Changes on the current ReportSettings arrive as weak
 * PropertyChanged events. Any property not in the no-refresh list restarts a 1.5 second
 * DispatcherTimer, or clears the preview when AutoRefresh is off. When the timer ticks,
 * CallRefreshTemplate rebuilds and paginates the template while settings changes are ignored.
 * Choosing a printer resolves a PrintQueue from a static, shared cache, reads its capabilities and
 * writes the options it offers back into the settings. Printing renders every page, fills a print
 * ticket, writes XPS asynchronously and then refreshes the preview.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Reports;
using LorsaRa.Common.UserSettings;
using LorsaRa.UI.WPF.Properties;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Xps;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// View model behind the report viewer page; it listens to its ReportSettings through
	/// PropertyChangedEventManager and stores the last used printer as a user setting.
	/// </summary>
	public class ReportViewViewModel :
		SimpleViewModelBase<object>,
		IWeakEventListener,
		IHaveUserSettings
	{
		private bool _isRefreshing;
		private bool _autoRefresh;
		private string _jobDescription;
		private string _lastUsedPrinterName;
		private ReportSettingsData _reportSettings;
		private Report _report;
		private DataTemplate _reportSettingsTemplate;
		/// <summary>
		/// Settings property names whose change does not restart the refresh timer;
		/// ReceiveWeakEvent matches them exactly with IndexOf.
		/// </summary>
		private System.Collections.Specialized.StringCollection _propertyNamesWithoutRefresh;
		/// <summary>
		/// Debounce timer: every relevant settings change restarts it, so a burst of edits within
		/// 1.5 seconds leads to a single refresh.
		/// </summary>
		private DispatcherTimer _timer;
		private PrintCapabilities _printerCapabilities;
		private PrintQueue _printer;
		private bool _prefereDefaultPrinterOverLastUsed;
		private string _defaultPrinterName;
		private FlowDocument _flowDocument;
		private DataTemplate _progressViewModelView;
		private int _currentPageNumber;
		/// <summary>
		/// Set only while a print job is being written; both writer handlers detach from it and set
		/// it back to null.
		/// </summary>
		private XpsDocumentWriter _printXpsDocumentWriter;
		private ReportCancelProgressViewModel _progressViewModel;
		private NotifyChangeList<IReportExport> _exports;
		/// <summary>
		/// Exists only while RefreshAllPages runs, so OnCancelRefresh can tell whether there is
		/// anything to cancel.
		/// </summary>
		private System.Threading.CancellationTokenSource _refreshCancellation;
		/// <summary>
		/// Zero-based indices of pages already forced to render since the last refresh; HashSet.Add
		/// returns false for a duplicate, so each page is rendered at most once.
		/// </summary>
		private readonly HashSet<int> _refreshedPages = new HashSet<int>();

		public ReportViewViewModel(string defaultPrinterName, bool prefereDefaultPrinterOverLastUsed)
		{
			_exports = new NotifyChangeList<IReportExport>(false);
			_progressViewModel = new ReportCancelProgressViewModel();

			_timer = new DispatcherTimer();
			_timer.Interval = new TimeSpan(0, 0, 0, 0, 1500);
			_timer.Tick += OnTimerElapsed;

			_propertyNamesWithoutRefresh = new System.Collections.Specialized.StringCollection()
			{
				"CopyCount",
				"PagesPerSheet",
				"Printer",
				"OutputColor",
				"Duplexing",
				"PrintRange",
				"AvailableDuplexing",
				"AvailablePageSizes",
				"AvailableOutputColors",
				"AvailableStaplings",
				"ActualPageWithoutMarginAndBorderSize"
			};

			_prefereDefaultPrinterOverLastUsed = prefereDefaultPrinterOverLastUsed;
			_defaultPrinterName = defaultPrinterName;
			_autoRefresh = true;
			// Runs after _prefereDefaultPrinterOverLastUsed and _defaultPrinterName are assigned,
			// because ProcessUserSettings reads the flag and may replace the default name.
			LorsaRa.Common.UserSettings.Helper.LoadUserSettings(this);
			NavigationConfiguration.NavigationType = NavigationType.ForwardOnly;
		}

		#region Properties

		public bool AutoRefresh
		{
			get { return _autoRefresh; }
			set { SetValue(nameof(AutoRefresh), _autoRefresh != value, value, ref _autoRefresh); }
		}

		public string Id
		{
			get { return "ReportViewViewModel"; }
		}

		public string JobDescription
		{
			get { return _jobDescription; }
			set { SetValue(nameof(JobDescription), _jobDescription != value, value, ref _jobDescription); }
		}

		public ReportSettingsData ReportSettings
		{
			get { return _reportSettings; }
			set { SetValue(nameof(ReportSettings), _reportSettings != value, value, ref _reportSettings); }
		}

		public DataTemplate ReportSettingsTemplate
		{
			get { return _reportSettingsTemplate; }
			set { SetValue(nameof(ReportSettingsTemplate), _reportSettingsTemplate != value, value, ref _reportSettingsTemplate, false); }
		}

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set { SetValue(nameof(IsRefreshing), _isRefreshing != value, value, ref _isRefreshing); }
		}

		public Report Report
		{
			get { return _report; }
			set { SetValue(nameof(Report), _report != value, value, ref _report); }
		}

		/// <summary>
		/// Lazily built, static list of print queues shared by all instances. If enumeration
		/// through a LocalPrintServer fails, it tries the default queue's hosting server. If that
		/// also fails, it falls back to a list holding only the default queue. Once set, even to
		/// the empty fallback, the list is not built again until ClearAvailablePrinters resets it.
		/// </summary>
		public static IEnumerable<PrintQueue> AvailablePrinters
		{
			get
			{
				if(_availablePrinters == null)
				{
					try
					{
						using (var printServer = new LocalPrintServer())
							_availablePrinters = printServer.GetPrintQueues(new EnumeratedPrintQueueTypes[]
							{
								EnumeratedPrintQueueTypes.Local,
								EnumeratedPrintQueueTypes.Connections,
							});
					}
					catch (Exception ex)
					{
						ApplicationLog.Instance.AddException(ex);
						// Fallback path: every failure is logged, and each failure narrows the
						// result further.
						try
						{
							var tmpD = LocalPrintServer.GetDefaultPrintQueue();
							if (tmpD != null)
							{
								try
								{
									_availablePrinters = tmpD.HostingPrintServer.GetPrintQueues(new EnumeratedPrintQueueTypes[]
									{
										EnumeratedPrintQueueTypes.Local,
										EnumeratedPrintQueueTypes.Connections,
									});
								}
								catch (Exception ex2)
								{
									ApplicationLog.Instance.AddException(ex2);
									_availablePrinters = new PrintQueue[] { tmpD };
								}

							}
						}
						catch (Exception ex3)
						{
							ApplicationLog.Instance.AddException(ex3);
						}
					}
				}

				// Callers always get a non-null sequence, which is empty when every attempt
				// failed.
				if (_availablePrinters == null)
					_availablePrinters = Enumerable.Empty<PrintQueue>();

				return _availablePrinters;
			}
		}

		public int CurrentPageNumber
		{
			get
			{ return _currentPageNumber; }
			set { SetValue(nameof(CurrentPageNumber), _currentPageNumber != value, value, ref _currentPageNumber); }
		}

		public ReportCancelProgressViewModel ProgressViewModel
		{
			get { return _progressViewModel; }
		}

		public DataTemplate ProgressViewModelView
		{
			get { return _progressViewModelView; }
			set { SetValue(nameof(ProgressViewModelView), _progressViewModelView != value, value, ref _progressViewModelView); }
		}


		public FlowDocument FlowDocument
		{
			get { return _flowDocument; }
			set { SetValue(nameof(FlowDocument), _flowDocument != value, value, ref _flowDocument); }
		}

		/// <summary>
		/// Printing needs a template, a printer name in the report's settings, a report that is not
		/// busy and rendered flow content; any missing piece yields false.
		/// </summary>
		public bool CanPrint
		{
			get
			{
				var report = Report;
				if (report?.Template == null || report.ReportSettings?.Printer == null)
					return false;

				if (report.IsBusy())
					return false;

				return report.Template.FlowContent != null;
			}
		}

		public IList<IReportExport> Exports
		{
			get { return _exports; }
		}
		#endregion   Properties

		/// <summary>
		/// Cancels a running refresh before storing user settings. Setting ReportSettings to null
		/// then goes through DoOnPropertyChanged, which detaches the listener and records the
		/// printer in _lastUsedPrinterName.
		/// </summary>
		public override void Clear()
		{
			OnCancelRefresh();

			LorsaRa.Common.UserSettings.Helper.StoreSettings(this);

			base.Clear();

			var settings = ReportSettings;
			if(settings != null)
			{
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(settings, this, String.Empty);
			}

			ReportSettingsTemplate = null;
			ReportSettings = null;
			if(Report != null)
			{
				// Report.Current is cleared only when it still points at this view's report.
				if(Report == Report.Current)
				{
					Report.Current = null;
				}

				Report.Template = null;
				Report = null;
			}

			// The timer is stopped and set to null here, so timer-based methods must not run after
			// Clear.
			if(_timer != null)
			{
				_timer.Tick -= OnTimerElapsed;
				_timer.Stop();
				_timer = null;
			}
		}

		/// <summary>
		/// Disposes every cached queue and resets the cache, so the next read of AvailablePrinters
		/// enumerates printers again.
		/// </summary>
		public static void ClearAvailablePrinters()
		{
			if (_availablePrinters == null)
				return;

			foreach (var printer in _availablePrinters)
			{
				printer.Dispose();
			}

			_availablePrinters = null;
		}

		private static string _defaultPrinterNameStatic;
		private static IEnumerable<PrintQueue> _availablePrinters;

		/// <summary>
		/// Caches the default queue's name. While the cached name is null or empty, each call tries
		/// again; on failure it logs and returns whatever is cached, possibly null.
		/// </summary>
		public static string GetDefaultPrinterName()
		{
			if (String.IsNullOrEmpty(_defaultPrinterNameStatic))
			{
				try
				{
					using (var defaultPrinter = LocalPrintServer.GetDefaultPrintQueue())
					{
						_defaultPrinterNameStatic = defaultPrinter.Name;
					}
				}
				catch (Exception ex)
				{
					LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
				}
			}

			return _defaultPrinterNameStatic;
		}

		public void GetUserSettings(List<IUserSettings> userSettings)
		{
			LorsaRa.Common.UserSettings.Helper.Add(userSettings, "LastUsedPrinterName", _lastUsedPrinterName);
		}

		/// <summary>
		/// When the default printer is not preferred, the stored last used name replaces the
		/// default name, even when it is null. DoOnPropertyChanged then falls back to the first
		/// available queue.
		/// </summary>
		public void ProcessUserSettings(IEnumerable<IUserSettings> userSettings)
		{
			_lastUsedPrinterName = LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "LastUsedPrinterName", (string)null);
			if (!_prefereDefaultPrinterOverLastUsed)
				_defaultPrinterName = _lastUsedPrinterName;
		}

		/// <summary>
		/// True while CallRefreshTemplate runs, so settings changes raised during a rebuild do not
		/// restart the timer.
		/// </summary>
		bool _ignoreChanges;
		/// <summary>
		/// Only events from the current ReportSettings count. A null property name, meaning all
		/// properties changed, triggers a refresh. A Printer change is always handled, even while
		/// changes are ignored. It clears the cached queue and its capabilities, so UpdatePrinter
		/// resolves the printer again. The method always returns true.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (sender == ReportSettings)
			{
				string propName = LorsaRa.Common.Events.Helper.SinglePropertyName(e);

				if (!_ignoreChanges)
				{
					if (propName == null || _propertyNamesWithoutRefresh.IndexOf(propName) < 0)
					{
						OnReportSettingsPropertyChanged();
					}
				}

				if (propName == "Printer")
				{
					_printer = null;
					_printerCapabilities = null;
					_lastUsedPrinterName = ReportSettings.Printer;
					UpdatePrinter();
				}
			}

			return true;
		}

		/// <summary>
		/// With AutoRefresh on, Stop followed by Start restarts the full interval. With it off, the
		/// preview is cleared instead of rebuilt.
		/// </summary>
		protected void OnReportSettingsPropertyChanged()
		{
			if (AutoRefresh)
			{
				_timer.Stop();
				_timer.Start();
			}
			else
			{
				FlowDocument = null;
			}
		}

		/// <summary>
		/// Reacts to three property changes: swapping ReportSettings, replacing Report, and moving
		/// to another page.
		/// </summary>
		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);

			if(propertyName == nameof(ReportSettings))
			{
				var oldSettings = oldValue as ReportSettingsData;
				var settings = newValue as ReportSettingsData;

				if (oldSettings != null)
				{
					System.ComponentModel.PropertyChangedEventManager.RemoveListener(oldSettings, this, String.Empty);

					// The printer of the settings being removed is remembered only when no new
					// settings replace them.
					if (settings == null && oldSettings.Printer != null)
						_lastUsedPrinterName = oldSettings.Printer;
				}

				if (settings != null)
				{
					System.ComponentModel.PropertyChangedEventManager.AddListener(newValue as ReportSettingsData, this, String.Empty);

					// An empty printer name takes _defaultPrinterName. If that is null too, the
					// queue found by UpdatePrinter supplies the name.
					if (String.IsNullOrEmpty(settings.Printer))
						settings.Printer = _defaultPrinterName;
					if(_printer == null)
						UpdatePrinter();

					if(settings.Printer == null)
					{
						settings.Printer = _printer?.Name;
					}
				}
			}
			else if(propertyName == nameof(Report))
			{
				// Keeps the static Report.Current in step, but only when it pointed at the report
				// being replaced.
				if(Report.Current == oldValue)
				{
					Report.Current = newValue as Report;
				}
			}
			else if(propertyName == nameof(CurrentPageNumber))
			{
				// CurrentPageNumber is one-based and -1 means no page. For example, page 3 gives
				// index 2, which is rendered and laid out once, on its first visit after a
				// refresh.
				int pageIndex = CurrentPageNumber - 1;
				var template = Report?.Template;

				if (pageIndex >= 0 && template != null && _refreshedPages.Add(pageIndex))
				{
					template.DocumentPaginator.DoGetPage(pageIndex, true);
					template.UpdateLayout();
				}

				// -1 is not broadcast; page 0 and higher are sent to the view as
				// GoToReportPageMessage.
				if(CurrentPageNumber >= 0)
				{
					WeakReferenceMessenger.Default.Send(new GoToReportPageMessage(CurrentPageNumber));
				}
			}
		}

		#region Design

		protected override void InitCommands()
		{
			Commands.Add(OnRefresh, null, "Refresh", LorsaRa.Common.Collections.ResourceValue<string>.GetValue("Refresh"));
			Commands.Add(OnCancelRefresh, null, "CancelRefresh", LorsaRa.Common.Collections.ResourceValue<string>.GetValue("Cancel"));
			Commands.Add<int>(OnMouseWheel, null, "MouseWheel", "MouseWheel");
			Commands.Add(OnPrint, null, "Print", LorsaRa.Common.Collections.ResourceValue<string>.GetValue("ReportPrint_PrintCommand"));
			Commands.Add(OnBack, OnCanBack, "Back", LorsaRa.Common.Collections.ResourceValue<string>.GetValue("Back"));
			Commands.Add<IReportExport>(OnExport, null, "Export", LorsaRa.Common.Collections.ResourceValue<string>.GetValue("ReportExportCommand"));
		}
		#endregion

		#region helpers

		/// <summary>
		/// Going back is blocked while there is no report or the report is busy.
		/// </summary>
		private bool OnCanBack()
		{
			if (Report.IsNull() || Report.IsBusy())
				return false;

			return true;
		}

		private void OnBack()
		{
			if (Report != null && Report.IsBusy())
				return;

			NavigateBack();
		}

		/// <summary>
		/// The finally block resets _ignoreChanges even when the refresh throws.
		/// </summary>
		protected async Task CallRefreshTemplate()
		{
			_ignoreChanges = true;
			try
			{
				await RefreshTemplate();
			}
			finally
			{
				_ignoreChanges = false;
			}
		}

		/// <summary>
		/// Needs a non-null Report with ReportSettings; its callers check the report first. It
		/// stops the debounce timer and rebuilds the template under the report's culture. It locks
		/// the template while the pages are paginated and publishes the flow content unless the
		/// work was canceled. It then moves to page 1.
		/// </summary>
		protected virtual async Task RefreshTemplate()
		{
			_timer.Stop();

			var report = Report;
			IsRefreshing = true;

			// Setting -1 first makes the later assignment of 1 always a change, so page index 0 is
			// rendered and the view is told to navigate.
			CurrentPageNumber = -1;

			using (CultureSelector.Instance.SetTemporaryCulture(report.ReportSettings.ReportCulture))
			{

				// Clearing the template forces UpdateTemplate to build a fresh one.
				report.Template = null;
				if (report.Template == null)
					report.UpdateTemplate();

				var template = report.Template;
				template.Lock(true);

				var paginator = template.DocumentPaginator;

				_refreshCancellation = new System.Threading.CancellationTokenSource();
				// Pages rendered for the old template no longer count.
				_refreshedPages.Clear();

				bool canceled = false;
				try
				{
					await paginator.RefreshAllPages(_refreshCancellation.Token);
				}
				catch (System.Threading.Tasks.TaskCanceledException)
				{
					canceled = true;
				}

				LorsaRa.Common.Helper.DisposeAndClear(ref _refreshCancellation);

				template.Lock(false);

				if (!canceled)
					FlowDocument = template.FlowContent;

				CurrentPageNumber = 1;
			}

			IsRefreshing = false;
		}

		/// <summary>
		/// A positive wheel direction goes to the previous page, and zero or negative goes to the
		/// next. The page stays between 1 and PageCount; with no template, the count is 0 and the
		/// page never advances.
		/// </summary>
		private void OnMouseWheel(int direction)
		{
			if (direction > 0)
			{
				if (CurrentPageNumber > 1)
					CurrentPageNumber--;
			}
			else if (direction <= 0)
			{
				int count = 0;
				if (Report?.Template != null)
					count = Report.Template.PageCount;
				if (CurrentPageNumber < count)
					CurrentPageNumber++;
			}
		}

		/// <summary>
		/// async void because it is bound directly as a command handler.
		/// </summary>
		private async void OnRefresh()
		{
			if (Report == null || Report.IsBusy())
				return;

			await CallRefreshTemplate();
		}

		/// <summary>
		/// Cancel wakes RefreshAllPages. The field is then cleared, so RefreshTemplate's own
		/// cleanup finds it already null.
		/// </summary>
		private void OnCancelRefresh()
		{
			if (_refreshCancellation == null)
				return;

			_refreshCancellation.Cancel();
			LorsaRa.Common.Helper.DisposeAndClear(ref _refreshCancellation);
		}

		/// <summary>
		/// Renders every page not yet rendered, walking from the last page down to the first. It
		/// clears the preview and starts the print job. It then polls every 100 ms until the
		/// template is no longer busy and rebuilds the preview.
		/// </summary>
		private async Task OnPrint()
		{
			var template = Report?.Template;
			if (template == null)
				return;

			IsRefreshing = true;
			for (int i = template.PageCount - 1; i >= 0; i--)
			{
				if (_refreshedPages.Add(i))
				{
					template.DocumentPaginator.DoGetPage(i, true);
					template.UpdateLayout();
				}
			}

			IsRefreshing = false;

			FlowDocument = null;
			OnPrintCommand();

			while (template.IsBusy)
			{
				await Task.Delay(100);
			}

			await CallRefreshTemplate();
		}

		/// <summary>
		/// Export runs synchronously under a wait cursor; any failure is logged and shown in an
		/// error box.
		/// </summary>
		private void OnExport(IReportExport export)
		{
			try
			{
				using (new MouseCursor(Cursors.Wait))
				{
					export.Export(Report);
				}
			}
			catch (Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
				NavigationService.Current.ShowErrorMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// A busy report postpones the refresh by another full interval. Otherwise the listener is
		/// detached during the refresh and attached again afterwards.
		/// </summary>
		private async void OnTimerElapsed(object sender, EventArgs e)
		{
			if (Report == null)
				return;

			if (Report.IsBusy())
			{
				_timer.Stop();
				_timer.Start();
			}
			else
			{
				_timer.Stop();

				var reportSettings = ReportSettings;
				if (reportSettings != null)
				{
					System.ComponentModel.PropertyChangedEventManager.RemoveListener(reportSettings, this, String.Empty);
				}

				await CallRefreshTemplate();

				if (reportSettings != null)
				{
					System.ComponentModel.PropertyChangedEventManager.AddListener(reportSettings, this, String.Empty);
				}
			}
		}

		/// <summary>
		/// Printer color modes are cast to the report's enum by underlying value; when the printer
		/// reports none, the list is set to null.
		/// </summary>
		private void EnsureOutputColors()
		{
			if (_printerCapabilities == null || ReportSettings == null)
				return;

			if (_printerCapabilities.OutputColorCapability?.IsNullOrEmpty() == false)
			{
				ReportSettings.AvailableOutputColors = _printerCapabilities.OutputColorCapability.Select(c => (LorsaRa.Common.Reports.OutputColor)c).ToArray();
			}
			else
				ReportSettings.AvailableOutputColors = null;
		}

		/// <summary>
		/// Two-sided printing is offered only when the printer supports long-edge duplexing;
		/// one-sided is always offered.
		/// </summary>
		private void EnsureDuplexing()
		{
			if (_printerCapabilities == null || ReportSettings == null)
				return;

			if(_printerCapabilities.DuplexingCapability?.IsNullOrEmpty() == false && _printerCapabilities.DuplexingCapability.Contains(System.Printing.Duplexing.TwoSidedLongEdge))
			{
				ReportSettings.AvailableDuplexing = new[] { LorsaRa.Common.Reports.Duplexing.OneSided, LorsaRa.Common.Reports.Duplexing.TwoSidedLongEdge };
			}
			else
			{
				ReportSettings.AvailableDuplexing = new[] { LorsaRa.Common.Reports.Duplexing.OneSided };
			}
		}

		/// <summary>
		/// Without a media size list, the printer's oriented page size is offered under the name
		/// Default, if both dimensions are known. Otherwise a supported size is kept when some
		/// printer size is within 2 units in both dimensions. For example, 793.7 against 794
		/// differs by 0.3 and is kept. If SupportedPageSizes is null, the list is left unchanged.
		/// </summary>
		private void EnsurePageSizes()
		{
			if (_printerCapabilities == null || ReportSettings == null)
				return;

			if (_printerCapabilities.PageMediaSizeCapability?.IsNullOrEmpty() != false)
			{
				if (_printerCapabilities.OrientedPageMediaWidth.HasValue && _printerCapabilities.OrientedPageMediaHeight.HasValue)
				{
					var pageSize = new LorsaRa.Common.Reports.PageSize(_printerCapabilities.OrientedPageMediaWidth.Value, _printerCapabilities.OrientedPageMediaHeight.Value);
					ReportSettings.AvailablePageSizes = new[]
					{
						new LorsaRa.Common.Reports.PageSizeWithName(LorsaRa.Common.Collections.ResourceValue<string>.GetValue("Default"), pageSize),
					};
				}
			}
			else
			{
				var printerPageSizes = _printerCapabilities.PageMediaSizeCapability;
				if(ReportSettingsData.SupportedPageSizes != null)
				{
					var availableSizes = ReportSettingsData.SupportedPageSizes.Where(pageSize =>
					{
						var size = pageSize.Size;
						return printerPageSizes.Any(ms => ms.Width.HasValue && ms.Height.HasValue && Math.Abs(ms.Width.Value - size.Width) < 2 && Math.Abs(ms.Height.Value - size.Height) < 2);
					}).ToArray();

					ReportSettings.AvailablePageSizes = availableSizes;
				}
			}
		}

		private void EnsureStamplings()
		{
			if (_printerCapabilities == null || ReportSettings == null)
				return;


			// No stapling list means only Stapling.None is offered.
			if (_printerCapabilities.StaplingCapability?.IsNullOrEmpty() != false)
			{
				ReportSettings.AvailableStaplings = new LorsaRa.Common.Reports.Stapling[] { LorsaRa.Common.Reports.Stapling.None };
			}
			else
			{
				ReportSettings.AvailableStaplings = _printerCapabilities.StaplingCapability.Select(s => (LorsaRa.Common.Reports.Stapling)s).ToArray();
			}
		}

		/// <summary>
		/// Does nothing without a running Application or without settings. It resolves the queue
		/// and reads its capabilities. It then refreshes the lists of color, stapling, page size
		/// and duplexing options in the settings. Any exception is logged and clears the
		/// capabilities.
		/// </summary>
		private void UpdatePrinter()
		{
			if (Application.Current == null)
				return;

			if (ReportSettings == null)
				return;

			var printerName = ReportSettings.Printer;
			// The queue is resolved again only when its name differs. For example, a name "A" that
			// matches no queue falls back to the first available queue; if there are no queues,
			// _printer stays null.
			if (!String.Equals(_printer?.Name, printerName))
			{
				if (!String.IsNullOrEmpty(printerName))
				{
					_printer = AvailablePrinters.FirstOrDefault(p => String.Equals(p.Name, printerName));
				}

				if (_printer == null)
					_printer = AvailablePrinters.FirstOrDefault();
			}

			if(_printer != null)
			{
				try
				{
					_printerCapabilities = _printer.GetPrintCapabilities();

					ApplicationLog.Instance.AddEntry("Selected printer: " + printerName + ".");
					ApplicationLog.Instance.AddEntry("Printer capabilities:");
					ApplicationLog.Instance.AddEntry("Duplexing: " + String.Join(",", _printerCapabilities.DuplexingCapability));
					ApplicationLog.Instance.AddEntry("OutputColors: " + String.Join(",", _printerCapabilities.OutputColorCapability));
					ApplicationLog.Instance.AddEntry("Staplings: " + String.Join(",", _printerCapabilities.StaplingCapability));
					ApplicationLog.Instance.AddEntry("PageSizes: " + String.Join(",", _printerCapabilities.PageMediaSizeCapability));

					if (_printerCapabilities != null)
					{
						EnsureOutputColors();
						EnsureStamplings();
						EnsurePageSizes();
						EnsureDuplexing();
					}
				}
				catch(Exception ex)
				{
					ApplicationLog.Instance.AddException(ex);
					_printerCapabilities = null;
				}
			}
		}

		/// <summary>
		/// Builds the job through DoPrintMethod and starts an asynchronous XPS write. The progress
		/// view model receives the writer before writing starts. Exceptions are reported through
		/// the issue reporter rather than thrown.
		/// </summary>
		private void OnPrintCommand()
		{
			if (!CanPrint)
				return;

			try
			{
				string description;
				List<int> skippedPages = new List<int>();
				var printer = DoPrintMethod(out description, skippedPages);
				if (printer == null)
					return;

				// An empty list of skipped pages is passed on as null.
				if (skippedPages.Count == 0)
					skippedPages = null;

				var paginator = Report.Template.DocumentPaginator;

				if (printer.CurrentJobSettings != null)
					printer.CurrentJobSettings.Description = description;

				_printXpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(printer);

				_progressViewModel.Header = Resources.ReportViewer_PrintProgressHeader;
				_progressViewModel.Writer = _printXpsDocumentWriter;
				_progressViewModel.ShowPreparingProgress();

				_printXpsDocumentWriter.WritingCompleted += PrintWritingCompleted;
				_printXpsDocumentWriter.WritingCancelled += PrintWritingCanceled;

				// When the export does not start, the handlers are detached and the progress view
				// is hidden, so no completion callback is expected.
				if (!Report.ExportXpsDocumentAsync(_printXpsDocumentWriter, null, skippedPages, printer.UserPrintTicket, paginator))
				{
					NavigationService.Current.ShowErrorMessageBox(LorsaRa.Common.Collections.ResourceValue<string>.GetValue("PrintingFailed"));
					_printXpsDocumentWriter.WritingCompleted -= PrintWritingCompleted;
					_printXpsDocumentWriter.WritingCancelled -= PrintWritingCanceled;

					_progressViewModel.IsVisible = false;
				}
			}
			catch (Exception ex)
			{
				AppInitialization.Instance.IssueReporter.AddToLogAndSendReportAsync(ex);
			}
		}

		/// <summary>
		/// Fills the queue's UserPrintTicket from the settings. If the queue has no user ticket, it
		/// uses a clone of the default ticket, or a new ticket. It then fills skippedPages from the
		/// print range. Any exception yields null and a null description.
		/// </summary>
		private PrintQueue DoPrintMethod(out string jobDescription, List<int> skippedPages)
		{
			try
			{
				jobDescription = JobDescription;
				var reportSettings = ReportSettings;
				if (reportSettings == null)
					return null;

				var printer = _printer;
				if (printer == null)
					return null;

				var pageSize = reportSettings.PageSize;

				var printTicket = (PrintTicket)null;
				printTicket = printer.UserPrintTicket;
				if(printTicket == null)
				{
					if (printer.DefaultPrintTicket != null)
						printTicket = printer.DefaultPrintTicket.Clone();
					else
						printTicket = new PrintTicket();
				}
				
				// The enum casts below convert the report values by their underlying numbers.
				printTicket.PageMediaSize = GetSelectedPageMediaSize(reportSettings);
				printTicket.PageOrientation = (System.Printing.PageOrientation)reportSettings.PageOrientation;
				printTicket.CopyCount = reportSettings.CopyCount;
				printTicket.OutputColor = (System.Printing.OutputColor)reportSettings.OutputColor;
				printTicket.Duplexing = (System.Printing.Duplexing)reportSettings.Duplexing;
				printTicket.Stapling = (System.Printing.Stapling)reportSettings.Stapling;

				printer.UserPrintTicket = printTicket;

				var report = Report;
				if (report?.Template != null)
					ReportSettingsData.FillSkippedPages(reportSettings.PrintRange, skippedPages, report.Template.PageCount);

				return printer;
			}
			catch
			{
				jobDescription = null;
				return null;
			}
		}

		/// <summary>
		/// Prefers a printer media size within 2 units of the selected page size in both
		/// dimensions. Without capabilities, without media sizes or without a match, it builds a
		/// size from the settings' width and height.
		/// </summary>
		private PageMediaSize GetSelectedPageMediaSize(ReportSettingsData reportSettings)
		{
			var capabilities = _printerCapabilities;
			if(capabilities == null)
			{
				return new PageMediaSize(reportSettings.PageSize.Width, reportSettings.PageSize.Height);
			}

			if(capabilities.PageMediaSizeCapability?.IsNullOrEmpty() != false)
			{
				return new PageMediaSize(reportSettings.PageSize.Width, reportSettings.PageSize.Height);
			}
			
			var result = capabilities.PageMediaSizeCapability.FirstOrDefault(ms =>
			{
				if (ms.Width.HasValue && ms.Height.HasValue)
				{
					if (Math.Abs(ms.Width.Value - reportSettings.PageSize.Width) < 2 && Math.Abs(ms.Height.Value - reportSettings.PageSize.Height) < 2)
						return true;
				}

				return false;
			});

			if (result == null)
				return new PageMediaSize(reportSettings.PageSize.Width, reportSettings.PageSize.Height);

			return result;
		}

		/// <summary>
		/// Detaches both handlers, drops the writer and asks WPF to re-query command states. Errors
		/// other than a user cancellation are reported.
		/// </summary>
		private void PrintWritingCompleted(object sender, System.Windows.Documents.Serialization.WritingCompletedEventArgs e)
		{
			_printXpsDocumentWriter.WritingCompleted -= PrintWritingCompleted;
			_printXpsDocumentWriter.WritingCancelled -= PrintWritingCanceled;
			_printXpsDocumentWriter = null;
			CommandManager.InvalidateRequerySuggested();

			if(e.Error != null && !(e.Error is System.Printing.PrintingCanceledException))
			{
				AppInitialization.Instance.IssueReporter.AddToLogAndSendReportAsync(e.Error, null);
			}
		}

		/// <summary>
		/// Same cleanup as on completion, because only one of the two events ends a job.
		/// </summary>
		private void PrintWritingCanceled(object sender, System.Windows.Documents.Serialization.WritingCancelledEventArgs e)
		{
			_printXpsDocumentWriter.WritingCompleted -= PrintWritingCompleted;
			_printXpsDocumentWriter.WritingCancelled -= PrintWritingCanceled;
			_printXpsDocumentWriter = null;
			CommandManager.InvalidateRequerySuggested();

			if (e.Error != null && !(e.Error is System.Printing.PrintingCanceledException))
			{
				AppInitialization.Instance.IssueReporter.AddToLogAndSendReportAsync(e.Error, null);
			}
		}
		#endregion

	}
}
