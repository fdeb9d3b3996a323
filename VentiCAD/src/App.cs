/*
 * Sets up and starts the WPF application. Main initializes ApplicationInfo from the arguments,
 * then runs a new App through SingleInstanceApplicationHelper. The constructor merges theme
 * dictionaries and registers a DeploymentManager, Init points StartupUri at a main window in
 * AlvoNor.Core.WPF, and a culture change leads to a prompted restart.
 */
using System;
using System.Windows;
using LorsaRa.Common;
using LorsaRa.UI.WPF;
using AlvoNor.Core;
using AlvoNor.Core.WPF;
using AlvoNor.Core.Bugs;
using UIHelper = LorsaRa.UI.WPF.Helper;

namespace VentiCAD
{
    public class App : ApplicationBase
    {
        #region Static

        [STAThread]
        public static void Main(string[] args)
        {
            // Runs before the App is constructed, so ApplicationInfo.Instance is prepared first.
            ApplicationInfo.Init(args);
            new SingleInstanceApplicationHelper(new App(), args).Run();
        }

        #endregion

        #region Construction

        public App()
        {
            // In WPF, later merged dictionaries win on duplicate keys, so VentiCAD's own theme
            // overrides both library themes.
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/LorsaRa.UI.WPF;component/Themes/Generic.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/AlvoNor.Core.WPF;component/Themes/Generic.xaml")
            });
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/VentiCAD;component/Themes/Generic.xaml")
            });

            // The process ends once the main window closes, even if other windows are still open.
            ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;

            DeploymentManager.Instance = new DeploymentManager("VentiCAD", null);
        }

        #endregion

        #region Overrides

        protected override void Init()
        {
            base.Init();
            StartupUri = new Uri("pack://application:,,,/AlvoNor.Core.WPF;component/MainWindow.xaml", UriKind.RelativeOrAbsolute);
        }

        protected override AppInitialization CreateInitializationClass()
        {
            return new AlvoNorInitialization(
                new BugSnagIssueReporter());
        }

        protected override void OnCultureChanged(System.Globalization.CultureInfo oldCulture,
                                                 System.Globalization.CultureInfo newCulture)
        {
            // The path is quoted so a path with spaces stays one token.
            UIHelper.RestartCurrentProcessWithQuestion(ApplicationInfo.Instance.Name, null,
                "\"" + ApplicationInfo.Instance.Path + "\"");
        }

        #endregion
    }
}
