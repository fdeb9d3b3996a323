/*
 * Hosts the application's navigation frame: the constructor sets up window chrome, state
 * persistence and event hooks, OnInitialized binds the title to the projects view model, and
 * navigation is limited to new pages and going back. Once the window has loaded, it shows at most
 * one post-update page per run. It picks the newest page whose flag is not yet stored in the user
 * settings and records that flag before navigating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF;
using AlvoNor.Core.Properties;
using LorsaRa.Modelling.WPF;
using LorsaRa.Common.UserSettings;
using System.Windows.Threading;
using LorsaRa.Modelling;
using LorsaRa.Physics.Noises;
using System.Windows.Markup;
using LorsaRa.Math;
using AlvoNor.Core.Project;
using LorsaRa.UI.WPF.PropertyDefinitions;
using System.Linq.Expressions;
using AlvoNor.Service.Common;
using AlvoNor.Core.PostUpdateViewModels;

namespace AlvoNor.Core.WPF
{
    public partial class MainWindow : NavigationWindow
    {
        public MainWindow()
        {
            ShowsNavigationUI = false;
            WindowStatePersistor.RegisterWindowStatePersistence(
                this,
                "MainWindow");
            // Set before InitializeComponent; the binding added in OnInitialized later replaces
            // this local value.
            Title = ApplicationInfo.Instance.Name;
            Navigating += OnNavigating;
            Loaded += OnMainWindowLoaded;
            InitializeComponent();
            
            LorsaRa.UI.WPF.MVVM.Helper.EnsureShortcutsWork(this);
        }

        private void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once so the post-update check runs only for the first Loaded event,
            // even if the window is loaded again.
            Loaded -= OnMainWindowLoaded;

            // Queued on the dispatcher so the navigation happens after loading has finished rather
            // than inside the Loaded handler.
            Dispatcher.BeginInvoke(() => 
            {
                var userSettings = AppInitialization<AlvoNorInitialization>.Instance.TryGetUserSettings("UpdateViewModels");
                // Flags are checked newest first, and each branch returns after navigating, so one
                // page is shown per run. Example: with only 2_3 stored, this run records and shows
                // 2_2, the next run 2_1, then 2_0.
                if (!LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "2_3", false))
                {
                    // Copies the existing entries, or starts empty when there are none, and
                    // appends the new flag. The whole list is then written back under the same key
                    // so earlier flags are kept.
                    List<IUserSettings> settings = userSettings == null ? new List<IUserSettings>() : userSettings.ToList();
                    settings.Add(LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(true, "2_3"));
                    AppInitialization<AlvoNorInitialization>.Instance.UserSettings["UpdateViewModels"] = settings;
                    LorsaRa.Common.MVVM.NavigationService.Current.NavigateTo(new PostUpdateViewModels.ViewModel2_3(), true);
                    return;
                }

                if (!LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "2_2", false))
                {
                    List<IUserSettings> settings = userSettings == null ? new List<IUserSettings>() : userSettings.ToList();
                    settings.Add(LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(true, "2_2"));
                    AppInitialization<AlvoNorInitialization>.Instance.UserSettings["UpdateViewModels"] = settings;
                    LorsaRa.Common.MVVM.NavigationService.Current.NavigateTo(new PostUpdateViewModels.ViewModel2_2(), true);
                    return;
                }

                if (!LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "2_1", false))
                {
                    List<IUserSettings> settings = userSettings == null ? new List<IUserSettings>() : userSettings.ToList();
                    settings.Add(LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(true, "2_1"));
                    AppInitialization<AlvoNorInitialization>.Instance.UserSettings["UpdateViewModels"] = settings;
                    LorsaRa.Common.MVVM.NavigationService.Current.NavigateTo(new PostUpdateViewModels.ViewModel2_1(), true);
                    return;
                }

                if (!LorsaRa.Common.UserSettings.Helper.GetSettingsValue(userSettings, "2_0", false))
                {
                    List<IUserSettings> settings = userSettings == null ? new List<IUserSettings>() : userSettings.ToList();
                    settings.Add(LorsaRa.Common.UserSettings.Helper.ToValueUserSettings(true, "2_0"));
                    AppInitialization<AlvoNorInitialization>.Instance.UserSettings["UpdateViewModels"] = settings;
                    LorsaRa.Common.MVVM.NavigationService.Current.NavigateTo(new PostUpdateViewModels.ViewModel2_0(), true);
                    return;
                }
            });

            
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // One-way, so the title only follows the projects view model; SetBinding replaces the
            // application name set as a local value in the constructor.
            SetBinding(TitleProperty, new Binding("WindowTitle")
            {
                Source = AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel,
                Mode = BindingMode.OneWay
            });
        }

        private void OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // Only new navigations and going back are allowed; forward and refresh are cancelled.
            e.Cancel = e.NavigationMode != NavigationMode.New &&
                       e.NavigationMode != NavigationMode.Back;
        }
    }
}
