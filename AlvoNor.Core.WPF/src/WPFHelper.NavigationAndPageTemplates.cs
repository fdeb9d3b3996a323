/*
 * Sets up the WPF side of the application: data templates for version lists and product pickers,
 * and the navigation handlers that decide how each view model is shown. InitNavigationService
 * registers one handler per view-model type on NavigationService.Current. Most handlers wrap the
 * view model in a ViewHost and show it in a window, either as a modal dialog or as a modeless
 * window that disables the main window until it closes. Reports are shown instead as a page
 * navigated inside the main window. Report templates are loaded on first use into the shared
 * _reportSettingsTemplate field, either through InitReportTemplates or through the report handler,
 * which calls it when that field is still null. All lookups use Application.Current resources, so
 * they need a running WPF application.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.Bugs;
using LorsaRa.Common.Connections;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Reports;
using LorsaRa.Common.ServerTools;
using LorsaRa.Common.WPF;
using LorsaRa.Math;
using LorsaRa.Math.WPF;
using LorsaRa.Modelling;
using LorsaRa.Modelling.WPF;
using LorsaRa.Physics;
using LorsaRa.Physics.WPF;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.UI.WPF.Wizard;
using CommunityToolkit.Mvvm.Input;
using AlvoNor;
using AlvoNor.Core;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Core.WPF.Project;
using AlvoNor.Products;
using AlvoNor.Service.Common;
using LorsaRa.Products.Electrical;

namespace AlvoNor.Core.WPF
{
	public static partial class WPFHelper
	{
		/// <summary>
		/// Registers one version-list template under the viewer context for three keys: array,
		/// IEnumerable and single ApplicationVersion. Whichever of these shapes a value has, it
		/// resolves to the same template.
		/// </summary>
		public static void InitWelcompePageTemplates()
		{
			var res = Application.Current.Resources;
			// FindResource throws if the key is missing, so the template must be in the merged
			// resources before this is called.
			var versionListTemplate = (DataTemplate)Application.Current.FindResource(
				new ComponentResourceKey(typeof(Project.ProjectViewModel), "VersionListTemplate"));
			LorsaRa.UI.WPF.Helper.Add(res, versionListTemplate, ValueControl.ViewerContext, typeof(ApplicationVersion[]));
			LorsaRa.UI.WPF.Helper.Add(res, versionListTemplate, ValueControl.ViewerContext, typeof(IEnumerable<ApplicationVersion>));
			LorsaRa.UI.WPF.Helper.Add(res, versionListTemplate, ValueControl.ViewerContext, typeof(ApplicationVersion));
		}

		/// <summary>
		/// Builds the picker template for a flange connector. With viewer true it returns a
		/// read-only TextBlock template. Otherwise it returns a combo box editor whose items are
		/// drawn with that same viewer template, so list items look like the read-only display.
		/// </summary>
		public static DataTemplate CreateFlangeConnectorPropertyTemplate(IConnectionPort port, IConnectionPort otherPort, bool viewer)
		{
			// Without a running WPF application there are no resources or templates, so callers
			// get null and must handle it.
			if (Application.Current == null)
			{
				return null;
			}
			if (viewer)
			{
				// The viewer template does not depend on the ports, so it is built once and cached
				// in the field via ??=. Later calls reuse it whatever ports they pass.
				return _flangeConnectorViewerTemplate ??= LorsaRa.UI.WPF.Helper.CreateTemplate<TextBlock>(
					TextBlock.TextProperty, 
					new Binding { Mode = BindingMode.OneWay, Converter = ProductToTextConverter.FlangeConnectorConverter });
			}
			// The condition is built from both ports and set on the combo box below to decide
			// which products it lists.
			var condition = Core.Helper.CreateFlangeConenctorCondition(port, otherPort);
			// Recursive call with viewer true, which always takes the cached branch above.
			var itemTemplate = CreateFlangeConnectorPropertyTemplate(port, otherPort, true);
			var template = LorsaRa.UI.WPF.Helper.CreateTemplate<ComboBoxWithDataSource>(ComboBoxWithDataSource.SelectedProductProperty,
				ValueControl.CreateAssigningEditorBinding());
			template.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, itemTemplate);
			// The null item lets the user pick "no flange connector", labelled with the localized
			// text on the next line.
			template.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
			template.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoFlangeConnector_Text);
			template.VisualTree.SetValue(ComboBoxWithDataSource.ConditionProperty, condition);
			return template;
		}

		/// <summary>
		/// Same editor pattern as the flange picker, but it uses WaterMixingValveCombobox and a
		/// shared viewer template. The filter comes from the component's specification.
		/// </summary>
		public static DataTemplate CreateWaterMixingValveTemplate(Product component)
		{
			// The as-cast yields null when the specification is not an HVAC component
			// specification, and that null is what the condition factory receives.
			var condition = Core.Helper.CreateWaterMixingValveCondition(component.Specification as LorsaRa.Products.HVAC.Components.Specification);
			var template = LorsaRa.UI.WPF.Helper.CreateTemplate<WaterMixingValveCombobox>(ComboBoxWithDataSource.SelectedProductProperty,
				ValueControl.CreateAssigningEditorBinding());
			var viewerTemplate = Helper.WaterMixingValveViewerTemplate;
			template.VisualTree.SetValue(ComboBoxWithDataSource.ItemTemplateProperty, viewerTemplate);
			template.VisualTree.SetValue(ComboBoxWithDataSource.UseNullItemProperty, true);
			template.VisualTree.SetValue(ComboBoxWithDataSource.NullItemNameProperty, Core.Properties.Resources.NoWaterMixingValve_Text);
			template.VisualTree.SetValue(ComboBoxWithDataSource.ConditionProperty, condition);
			return template;
		}

		public static void InitNavigationService()
		{
			var ns = NavigationService.Current;
			// Background tasks get a borderless, modeless window. The handler returns true at once
			// instead of waiting for the task.
			ns.SetNavigation<BackgroundTaskViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				dlg.ShowInTaskbar = false;
				dlg.WindowStyle = WindowStyle.None;
				dlg.ResizeMode = ResizeMode.NoResize;
				dlg.Content = host;
				// The main window is disabled right after Show and re-enabled only here, so the
				// user cannot interact with it while the task window is open.
				dlg.Closed += (s, e) =>
				{
					Application.Current.MainWindow.IsEnabled = true;
				};
				dlg.Show();
				Application.Current.MainWindow.IsEnabled = false;
				return true;
			});
			// Drag start runs a blocking DoDragDrop from the main window's content. Any exception
			// is logged instead of reaching the caller.
			ns.SetDragStartImplementation((data, effects) =>
			{
				try
				{
					DragDrop.DoDragDrop(Application.Current.MainWindow.Content as DependencyObject, data.Convert(), effects.Convert());
				}
				catch (Exception x)
				{
					ApplicationLog.Instance.AddException(x);
				}
			});
			ns.SetNavigation<ReportViewViewModel>(vm =>
			{
				// On first use this loads the report settings template and registers the
				// output-colour editor. A null field means neither step has run yet.
				if (_reportSettingsTemplate == null)
				{
					InitReportTemplates();
					LorsaRa.Common.WPF.Metadata.AssigningEditorTemplate[ReportSettingsData.OutputColorProperty.Metadata] = ValueControl.CreateOutputColorTemplate();
				}
				vm.ProgressViewModelView = Application.Current.FindResource(
					new ComponentResourceKey(typeof(Project.ProjectViewModel), "ReportCancelProgressPopupContentTemplate")) as DataTemplate;
				vm.ReportSettingsTemplate = _reportSettingsTemplate;
				// This is WPF's frame navigation service for the main window's content, not the
				// application NavigationService above. If the content is not inside a navigation
				// host it is null, and the handler returns false without navigating.
				var ns = System.Windows.Navigation.NavigationService.GetNavigationService(Application.Current.MainWindow.Content as DependencyObject);
				if (ns == null)
				{
					return false;
				}
				var host = new ViewHost(vm);
				host.Loaded += OnReportViewerLoaded;
				host.Unloaded += OnReportViewerUnloaded;
				// KeepAlive false lets the page be discarded when navigated away from.
				var page = new Page {KeepAlive = false, Content = host};
				// On unload the page's content is cast back through ViewHost to the report view
				// model so it can be unloaded.
				page.Unloaded += (s, e) => ((ReportViewViewModel)((ViewHost)((Page)s).Content).ViewModel).Unload();
				return ns.Navigate(page);
			});
			ns.SetNavigation<Core.Project.ProjectPropertiesViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0,
					ResizeMode.NoResize, WindowStyle.SingleBorderWindow, SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				// Caps the height at 95% of the primary screen. On a 1080-pixel screen the window
				// can be at most 1026 pixels tall.
				dlg.MaxHeight = 0.95 * SystemParameters.PrimaryScreenHeight;
				// GetValueOrDefault turns a null dialog result into false.
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<ApplicationErrorViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<PostUpdateViewModels.ViewModel2_0>(vm =>
			{
				var host = new ViewHost(vm);
				// The post-update dialogs below are created with a null owner or an owner-less
				// overload, so they do not rely on an existing owner window.
				var dlg = host.CreateWindow<AutoCenterWindow>((Window)null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<PostUpdateViewModels.ViewModel2_1>(vm =>
			{
				var host = new ViewHost(vm);
				// This overload takes a title, here the application name, before the owner
				// arguments.
				var dlg = host.CreateWindow<AutoCenterWindow>(
					ApplicationInfo.Instance.Name, null, null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow, SizeToContent.WidthAndHeight,
					WindowStartupLocation.CenterScreen);
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<PostUpdateViewModels.ViewModel2_2>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(
					ApplicationInfo.Instance.Name, null, null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow, SizeToContent.WidthAndHeight,
					WindowStartupLocation.CenterScreen);
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<PostUpdateViewModels.ViewModel2_3>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(
					ApplicationInfo.Instance.Name, null, null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow, SizeToContent.WidthAndHeight,
					WindowStartupLocation.CenterScreen);
				return dlg.ShowDialog().GetValueOrDefault();
			});
			ns.SetNavigation<DownloadProgressViewModel>(vm =>
			{
				// The content template is set explicitly from the template named
				// "DownloadProgressViewModelTemplate" rather than left to ViewHost.
				var host = new ViewHost(vm)
				{
					ContentTemplate = LorsaRa.UI.WPF.Helper.FindDataTemplate(typeof(AlvoNorInitialization), "DownloadProgressViewModelTemplate")
				};
				var w = host.CreateWindow<AutoCenterWindow>(Application.Current.MainWindow, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				w.ShowInTaskbar = false;
				w.WindowStyle = WindowStyle.None;
				w.ResizeMode = ResizeMode.NoResize;
				// Checks Application.Current and MainWindow for null before re-enabling and
				// refocusing the main window.
				w.Closed += (s, e) =>
				{
					if (Application.Current?.MainWindow != null)
					{
						Application.Current.MainWindow.IsEnabled = true;
						Application.Current.MainWindow.Focus();
					}
				};
				w.Show();
				Application.Current.MainWindow.IsEnabled = false;
				return true;
			});
			// The login, registration and password-reset handlers return the nullable ShowDialog
			// result as is, unlike the handlers above that collapse null to false.
			ns.SetNavigation<UserLoginViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>((Window)null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				return dlg.ShowDialog();
			});
			ns.SetNavigation<UserRegistrationViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>((Window)null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				return dlg.ShowDialog();
			});
			ns.SetNavigation<UserPasswordResetViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>((Window)null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				return dlg.ShowDialog();
			});
			ns.SetNavigation<NewComponentViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				// SetupWindow runs first, then the minimum size of 650 by 450 is applied to the
				// size-to-content window.
				dlg.MinWidth = 650;
				dlg.MinHeight = 450;
				return dlg.ShowDialog();
			});
			ns.SetNavigation<NewSensorViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				return dlg.ShowDialog();
			});
			ns.SetNavigation<ReplaceUnitViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				LorsaRa.UI.WPF.MVVM.Helper.SetupWindow(vm, dlg);
				return dlg.ShowDialog();
			});
			ns.SetNavigation<Core.Project.Wizards.NewUnitWizard.Data>(data =>
			{
				// Shows a Wizard rather than a ViewHost. Its control template comes from
				// NewUnitWizardControlsResourceKey, and the as-cast yields null if that resource
				// is not a DataTemplate.
				var w = new Wizard
				{
					Data = data,
					WizardControlTemplate = Application.Current.FindResource(NewUnitWizardControlsResourceKey) as DataTemplate
				}.CreateWindow<AutoCenterWindow>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				w.Title = Core.Properties.Resources.NewUnitWizard;
				w.ResizeMode = ResizeMode.NoResize;
				return w.ShowDialog();
			});
			ns.SetNavigation<UnitPropertiesViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				// A plain resizable Window with manual sizing. Its size and position are persisted
				// under the view-model type name.
				var dlg = host.CreateWindow<Window>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.CanResizeWithGrip, WindowStyle.SingleBorderWindow,
					SizeToContent.Manual, WindowStartupLocation.CenterScreen);
				dlg.Title = Core.Properties.Resources.UnitProperties;
				dlg.Icon = IconProvider.Instance.GetIcon("Properties");
				dlg.RegisterWindowStatePersistence(nameof(UnitPropertiesViewModel));
				return dlg.ShowDialog();
			});
			ns.SetNavigation<ProductDetailViewModel>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<Window>(LorsaRa.UI.WPF.Helper.GetCurrentWindow(), true, 0, 0, ResizeMode.CanResizeWithGrip, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				dlg.Icon = IconProvider.Instance.GetIcon("Properties");
				dlg.RegisterWindowStatePersistence("ComponentProperties");
				// The window is built to size to its content. Sizing is switched to Manual only
				// after persistence is registered, leaving the user free to resize it.
				dlg.SizeToContent = SizeToContent.Manual;
				return dlg.ShowDialog();
			});
			ns.SetNavigation<FlangeConfigurationSelector>(vm =>
			{
				var host = new ViewHost(vm);
				var dlg = host.CreateWindow<AutoCenterWindow>(
					AlvoNor.Products.Properties.Resources.FlangeConfiguration, null, null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				// Limits the dialog to 90% of the screen holding the main window. On a 1920x1080
				// screen that is at most 1728 by 972.
				var screen = Application.Current.MainWindow.GetScreenBounds();
				dlg.MaxHeight = 0.9 * screen.Height;
				dlg.MaxWidth = 0.9 * screen.Width;
				return dlg.ShowDialog();
			});
			ns.SetNavigation<ApplicationSettingsViewModel>(vm =>
			{
				// MinWidth on the host keeps the settings content at least 400 wide even though
				// the window sizes to content.
				var host = new ViewHost(vm) {MinWidth = 400};
				var dlg = host.CreateWindow<AutoCenterWindow>(
					LorsaRa.Common.Properties.Resources.Group_Settings, null, null, true, 0, 0, ResizeMode.NoResize, WindowStyle.SingleBorderWindow,
					SizeToContent.WidthAndHeight, WindowStartupLocation.CenterScreen);
				dlg.ResizeMode = ResizeMode.CanResizeWithGrip;
				dlg.SizeToContent = SizeToContent.Manual;
				// Leaves 100 pixels of the main window's screen height free, so on a 1080-pixel
				// screen the dialog is at most 980 tall.
				dlg.MaxHeight = Application.Current.MainWindow.GetScreenBounds().Height-100;
				dlg.RegisterWindowStatePersistence("ApplicationSettings");
				return dlg.ShowDialog();
			});
		}

		/// <summary>
		/// Loads the report settings template into the shared field the report handler reads. It
		/// then registers three page-margin presets, each paired with its label: zero margin, half
		/// of Margin.Default, and Margin.Default.
		/// </summary>
		public static void InitReportTemplates()
		{
			_reportSettingsTemplate = (DataTemplate)Application.Current.FindResource(
				new ComponentResourceKey(typeof(Project.ProjectViewModel), "ReportSettingsTemplate"));
			LorsaRa.UI.WPF.Helper.InitReportSettingsTemplates(
				Tuple.Create(new Margin(),
					Core.Properties.Resources.PageMargin_NoMargin),
				Tuple.Create(Margin.Default.Multiple(0.5),
					LorsaRa.Common.Properties.Resources.Default),
				Tuple.Create(Margin.Default,
					Core.Properties.Resources.PageMargin_BigMargin));
		}
	}
}
