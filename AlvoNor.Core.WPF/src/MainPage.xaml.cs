/*
 * Switches the page content between the welcome page and the projects view, depending on whether
 * the projects document collection is empty. It tracks that collection through a weak
 * collection-changed listener registered in OnInitialized. Initialization sets up templates,
 * navigation, icons and shortcuts, and sizes the main window, then shows the welcome page; the
 * Loaded event hands on to the app's async main-page loading.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using AlvoNor.Core.WPF;
using AlvoNor.Core.WPF.Project;

using LorsaRa.Common;
using LorsaRa.Common.Documents;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.MVVM;

namespace AlvoNor.Core.WPF
{
    public partial class MainPage : MainPageBase, IWeakEventListener
    {
        public MainPage()
        {
            this.InitializeComponent();
            this.Loaded += this.OnMainPageLoaded;
        }
        /// <summary>
        /// Handles only collection changes: an empty Documents collection shows the welcome page,
        /// anything else shows the projects view. Any other manager type throws.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                var docs = sender as Documents;
                if (docs.IsEmpty)
                {
                    this.ShowWelcomePage();
                }
                else
                {
                    this.ShowProjectsViewModel();
                }
                return true;
            }
            throw new InvalidOperationException($"No weak event listener defined for weak event manager of {managerType} type");
        }
        public void ShowWelcomePage()
        {
            var vm = AppInitialization<AlvoNorInitialization>.Instance.WelcomePage;
            if (vm == null)
            {
                return;
            }
            // The content is replaced only when it is not already a ViewHost for the same view
            // model, so repeated change events do not rebuild the view.
            if (!(this.Content is ViewHost host && host.ViewModel == vm))
            {
                this.Content = new ViewHost(vm);
            }
        }

        public void ShowProjectsViewModel()
        {
            var vm = AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel;
            if (vm == null)
            {
                return;
            }
            if (!(this.Content is ViewHost host && host.ViewModel == vm))
            {
                this.Content = new ViewHost(vm);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Application.Current.MainWindow and ProjectsViewModel are used directly here, so both
            // must exist when the page is initialized.
            LorsaRa.UI.WPF.Helper.RegisterCloseHandlers(true, Application.Current, AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel);
            LorsaRa.UI.WPF.MVVM.Helper.SetWPFImplementations(LorsaRa.Common.MVVM.NavigationService.Current);
            WPFHelper.InitTemplates();
            WPFHelper.InitWelcompePageTemplates();
            WPFHelper.InitNavigationService();
            WPFHelper.InitIcons();
            WPFHelper.InitCommandShortcuts();
            Application.Current.MainWindow.Background = System.Windows.Media.Brushes.LightGray;
            Application.Current.MainWindow.MinHeight = 413;
            Application.Current.MainWindow.MinWidth = 668;
            // The weak event pattern keeps the model's collection from holding this page alive;
            // ReceiveWeakEvent is called for each change.
            CollectionChangedEventManager.AddListener(AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel.Model, this);
            // The welcome page is shown first even when documents already exist; the view only
            // switches on a later collection change.
            this.ShowWelcomePage();
        }

        private async void OnMainPageLoaded(object sender, RoutedEventArgs e)
        {
            await AppInitialization<AlvoNorInitialization>.Instance.OnMainPageLoaded();
        }
    }
}
