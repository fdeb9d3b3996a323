/*
 * Shows an available application update in a dialog and, on confirmation, downloads and runs its
 * installer. Item holds one update's version, changes and publication date as read-only
 * properties, and Properties lists which of them to display and in what order. The update command
 * closes the host window and starts an asynchronous download. Its completion handler either shuts
 * the application down, leaving an exit handler to start the installer, or reports the failure and
 * re-enables the welcome page.
 */
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlvoNor.Core.WPF
{
	public class UpdateControl : Control
	{
		/// <summary>
		/// Immutable row for one update: its values are set only through the constructor, and the
		/// static descriptors below expose them with localized names.
		/// </summary>
		public class Item : NotifyPropertyChange
		{
			public static readonly IProperty VersionProperty;
			public static readonly IProperty ChangesProperty;
			public static readonly IProperty DateOfPublicationProperty;

			private Version _version;
			private IEnumerable<LorsaRa.Common.Collections.IMultiCulture<string>> _changes;
			private DateTime _dateOfPublication;

			/// <summary>
			/// Registers each descriptor under the name of the matching CLR property and marks it
			/// read-only, so displays built from these descriptors show the values but do not edit
			/// them.
			/// </summary>
			static Item()
			{
				VersionProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Item>("Version", true, false, null);
				LorsaRa.Common.Metadata.Name[VersionProperty.Metadata] = LorsaRa.Common.Properties.Resources.Version;
				LorsaRa.Common.Metadata.IsReadOnly[VersionProperty.Metadata] = true;

				ChangesProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Item>("Changes", true, false, null);
				LorsaRa.Common.Metadata.Name[ChangesProperty.Metadata] = LorsaRa.Common.Properties.Resources.ApplicationVersionChanges;
				LorsaRa.Common.Metadata.IsReadOnly[ChangesProperty.Metadata] = true;

				DateOfPublicationProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Item>("DateOfPublication", true, false, null);
				LorsaRa.Common.Metadata.Name[DateOfPublicationProperty.Metadata] = LorsaRa.Common.Properties.Resources.DateOfPublication;
				LorsaRa.Common.Metadata.IsReadOnly[DateOfPublicationProperty.Metadata] = true;
			}

			public Item(Version version, IEnumerable<LorsaRa.Common.Collections.IMultiCulture<string>> changes, DateTime dateOfPublication)
			{
				_version = version;
				_changes = changes;
				_dateOfPublication = dateOfPublication;
			}

			public IEnumerable<LorsaRa.Common.Collections.IMultiCulture<string>> Changes => _changes;
			public DateTime DateOfPublication => _dateOfPublication;
			public Version Version => _version;
		}

		public static readonly RoutedUICommandEx UpdateCommand;

		/// <summary>
		/// Built on the first read of Items and kept afterwards, so later changes in the deployment
		/// manager are not picked up.
		/// </summary>
		private IList<Item> _items;
		private ObservableCollection<IProperty> _properties;

		static UpdateControl()
		{
			UpdateCommand = new RoutedUICommandEx(AlvoNor.Core.Properties.Resources.Update, null, "Update", typeof(UpdateControl));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdateControl), new FrameworkPropertyMetadata(typeof(UpdateControl)));
		}

		public UpdateControl()
		{
			_properties = new ObservableCollection<IProperty>();

			// The order of these adds is the order in which the properties are listed.
			Properties.Add(Item.VersionProperty);
			Properties.Add(Item.DateOfPublicationProperty);
			Properties.Add(Item.ChangesProperty);

			// These metadata writes go to the shared static ChangesProperty descriptor, so every
			// new control overwrites them; FindResource throws if the template key cannot be
			// found.
			LorsaRa.UI.WPF.PropertyDefinitions.Metadata.DirectViewerTemplateToDataGridColumn[Item.ChangesProperty.Metadata] = false;
			LorsaRa.Common.WPF.Metadata.ViewerTemplate[Item.ChangesProperty.Metadata] =
				Application.Current.FindResource(new ComponentResourceKey(typeof(AlvoNorInitialization), "VersionChangesTemplate")) as DataTemplate;

			CommandBindings.Add(new CommandBinding(UpdateCommand, OnUpdate));
			CommandBindings.Add(new CommandBinding(CommandHelper.CancelCommand, OnCancel));
		}

		public IEnumerable<Item> Items
		{
			get
			{
				if (_items == null)
					_items = CreateItems();

				return _items;
			}
		}

		public ObservableCollection<IProperty> Properties => _properties;

		private void OnUpdate(object sender, ExecutedRoutedEventArgs e)
		{
			// Reports acceptance to the caller of ShowDialog before the download begins; without a
			// host window this step is skipped.
			var window = (sender as Control).FindParent<Window>();

			if (window != null)
			{
				window.DialogResult = true;
				window.Close();
			}

			using (var webClient = DeploymentManager.Instance.CreateWebClient())
			{
				// The welcome page stays disabled until the download fails or is cancelled, when
				// OnFileDownloadCompleted turns it back on.
				AlvoNorInitialization.Instance.WelcomePage.IsEnabled = false;
				var viewModel = new DownloadProgressViewModel();
				viewModel.WebClient = webClient;
				webClient.DownloadFileCompleted += OnFileDownloadCompleted;
				// The local path written here is the same one OnApplicationExit later starts as
				// the installer.
				webClient.DownloadFileAsync(DeploymentManager.Instance.GetVentiCADUpdateFileUri(), DeploymentManager.Instance.GetLocalVentiCADUpdateFilePath());
				LorsaRa.Common.MVVM.NavigationService.Current.NavigateTo(viewModel, false);
			}
		}

		private void OnCancel(object sender, ExecutedRoutedEventArgs e)
		{
			var window = (sender as Control).FindParent<Window>();

			if(window != null)
			{
				window.DialogResult = false;
				window.Close();
			}
		}

		private void OnFileDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			var webClient = sender as LorsaRa.Common.WebClientEx;
			// Unsubscribes first so this handler runs only once per download.
			webClient.DownloadFileCompleted -= OnFileDownloadCompleted;

			if (e.Error == null && e.Cancelled == false)
			{
				// The Exit handler is attached before the shutdown request so that the installer
				// is started while the application closes.
				Application.Current.Exit += OnApplicationExit;
				LorsaRa.UI.WPF.ProcessHelper.CloseCurrentProcess(true);
			}
			else
			{
				// A cancelled download ends without a message; only an error is reported before
				// the cleanup.
				if (e.Cancelled == false)
					LorsaRa.Common.MVVM.NavigationService.Current.ShowErrorMessageBox(AlvoNor.Core.Properties.Resources.DownloadingFilesFailed);

				DeploymentManager.Instance.ClearTempDirectory();
				LorsaRa.Common.AppInitialization<AlvoNorInitialization>.Instance.WelcomePage.IsEnabled = true;
			}
		}

		private void OnApplicationExit(object sender, ExitEventArgs e)
		{
			// Starts the downloaded installer with arguments for an unattended install that cannot
			// be cancelled and overrides an existing installation.
			var info = new ProcessStartInfo(DeploymentManager.Instance.GetLocalVentiCADUpdateFilePath(),
				"/Silent /NoCancel /overrideIfAlreadyInstalled y");
			// The verb below is used only through the shell, which .NET no longer uses by default.
			info.UseShellExecute = true;

			// Needed to start process as administrator
			// This is only needed for Windows Vista and newer
			if (Environment.OSVersion.Version.Major >= 6 && !DeploymentManager.Instance.HasWriteAccessToApplicationFiles())
				info.Verb = "runas";

			// With the runas verb the system asks for elevation; if the user declines,
			// Process.Start throws a Win32Exception.
			Process.Start(info);
		}

		private IList<Item> CreateItems()
		{
			// Always a single item: the available version, the changes between the installed and
			// the available version, and the publication date.
			return new List<Item>
			{
				new Item(DeploymentManager.Instance.AvailableVentiCADVersion, 
				DeploymentManager.Instance.GetChanges(DeploymentManager.Instance.VentiCADVersion, DeploymentManager.Instance.AvailableVentiCADVersion), 
				DeploymentManager.Instance.AvailableVentiCADPublicationDate)
			};
		}
	}
}
