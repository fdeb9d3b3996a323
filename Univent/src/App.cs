/*
 * Starts the WPF application through a single-instance helper and sets its themes, shutdown rule,
 * deployment channel and startup window. ApplicationInfo is initialized from the command-line
 * arguments before the App is constructed. The base class later calls Init,
 * CreateInitializationClass and OnCultureChanged. The culture change handler reads
 * ApplicationInfo.Instance to offer a restart.
 */
using System.Windows;
using System.Windows.Threading;
using LorsaRa.Common;
using AlvoNor.Core;
using LorsaRa.UI.WPF;
using System.Windows.Controls;
using System;
using UIHelper = LorsaRa.UI.WPF.Helper;
using System.Windows.Interop;
using LorsaRa.Common.Bugs;
using System.Globalization;
using System.IO;
using Microsoft.Win32;
using AlvoNor.Core.WPF;
using AlvoNor.Core.Bugs;

namespace Univent
{
    public class App : ApplicationBase
    {
        public App()
        {
            // In WPF, a dictionary merged later wins for duplicate keys, so this order lets the
            // Univent theme override both library themes.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/LorsaRa.UI.WPF;component/Themes/Generic.xaml") });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/AlvoNor.Core.WPF;component/Themes/Generic.xaml") });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/Univent;component/Themes/Generic.xaml") });

            // Closing the main window ends the process, even if other windows are still open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            DeploymentManager.Instance = new DeploymentManager("Univent-Beta");
        }

        [STAThread]
        public static void Main(string[] args)
        {
            ApplicationInfo.Init(args);
            new SingleInstanceApplicationHelper(new App(), args).Run();
        }

        protected override void Init()
        {
            base.Init();
            // The main window is loaded from the AlvoNor.Core.WPF assembly, not from this one.
            StartupUri = new Uri("pack://application:,,,/AlvoNor.Core.WPF;component/MainWindow.xaml", UriKind.RelativeOrAbsolute);
        }

        protected override AppInitialization CreateInitializationClass()
        {
            return new AlvoNorInitialization(new BugSnagIssueReporter());
        }

        protected override void OnCultureChanged(System.Globalization.CultureInfo oldCulture, System.Globalization.CultureInfo newCulture)
        {
            // The path is wrapped in quotes so that a path containing spaces stays one argument.
            UIHelper.RestartCurrentProcessWithQuestion(ApplicationInfo.Instance.Name, null, "\"" + ApplicationInfo.Instance.Path + "\"");
        }
    }
}
