/*
 * Base for WPF applications. The constructor registers the dispatcher synchronizer, obtains the
 * subclass's AppInitialization, and hooks the issue report, unhandled UI exception and exit
 * events. On the first OnStartup, Init deletes an unreadable user configuration file, initializes
 * application info and the culture selector, then runs the subclass's initialization. A culture
 * change leads to a restart prompt, and on exit the handlers are detached and the initialization
 * object is cleared.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Threading;
using LorsaRa.Common;
using LorsaRa.Common.Text;
using LorsaRa.Common.WPF;
using LorsaRa.Common.Events;
using LorsaRa.Common.Properties;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Bugs;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
  /// <summary>
  /// Represents the base application class.
  /// </summary>
  public abstract class ApplicationBase : System.Windows.Application
  {
    #region Fields

    private CultureSelector _cultureSelector;
    private bool _initialized;

    #endregion

    #region Constructors

    public ApplicationBase()
    {
      DispatcherSynchronizer.Register();

      // This virtual call runs from the base constructor, so a subclass override executes before
      // the subclass's own constructor body. It must also return an object with an IssueReporter,
      // because the next line subscribes to it.
      AppInitialization.Instance = this.CreateInitializationClass();
      AppInitialization.Instance.IssueReporter.SendingReport += OnIssueReporterSendingReport;
      DispatcherUnhandledException += OnDispatcherUnhandledException;
      Exit += OnApplicationExit;
    }

    #endregion

    #region Properties

    public CultureSelector CultureSelector
    {
      get => _cultureSelector;
    }

    protected System.Configuration.SettingsBase Settings
    {
      get => UI.WPF.Properties.Settings.Default;
    }

    #endregion

    #region Methods

    protected abstract AppInitialization CreateInitializationClass();

    protected virtual void OnCultureChanged(CultureInfo oldCulture, CultureInfo newCulture)
    {
      Helper.RestartCurrentProcessWithQuestion(ApplicationInfo.Instance.Name, null, null);
    }
        
    protected virtual void Init()
    {
      try
      {
        // Opening the per-user configuration here only tests whether it can be parsed. A
        // ConfigurationException carries the path of the file that failed.
        ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
      }
      catch (ConfigurationException ex)
      {
        // Delete corrupted user configuration file.

        ApplicationLog.Instance.AddException(ex);

        // The path may be null or may point to a file that no longer exists. A failure to delete
        // is logged and startup continues.
        if (ex.Filename != null && System.IO.File.Exists(ex.Filename))
          try
          {
            System.IO.File.Delete(ex.Filename);
          }
          catch (Exception ex2)
          {
            ApplicationLog.Instance.AddException(ex2);
          }
      } 

      Helper.InitApplicationAndInfo(Settings, false);

      CultureSelector.Initialize();
      _cultureSelector = CultureSelector.Instance;
      _cultureSelector.PropertyChanged += OnCultureSelectorPropertyChanged;

      // This setting is global: for every MultiCulture<string>, this predicate treats a null or
      // empty value as default.
      MultiCulture<string>.IsDefaultPredicate = (value) => string.IsNullOrEmpty(value);

      AppInitialization.Instance.Init();
    }

    #region Events

    /// <summary>
    /// OnStartup is sealed so subclasses customize startup through Init instead. The flag makes
    /// Init run only once for this instance.
    /// </summary>
    protected sealed override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      if (!_initialized)
      {
        _initialized = true;        
        Init();
      }
    }

    /// <summary>
    /// System information is refreshed each time a report is about to be sent.
    /// </summary>
    private void OnIssueReporterSendingReport(object sender, EventArgs e)
    {
      AppInitialization.Instance.IssueReporter.SystemInfo = 
        new SystemInfo(
          Helper.GetFramewordsFromRegistry()
          );
    }

    /// <summary>
    /// An error on the UI thread is reported and shown, and the program goes on.
    /// </summary>
    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // Handled must be set to true, otherwise WPF would terminate the process. The report
      // method's result is not waited for, so the error is shown without waiting for the report to
      // finish.
      e.Handled = true;
      AppInitialization.Instance.IssueReporter.AddToLogAndSendReportAsync(e.Exception);
      AppInitialization.Instance.ShowUnhandledException(e.Exception);
    }

    private void OnCultureSelectorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(CultureSelector.Culture))
      {
        // Old and new cultures come from LorsaRa's own event args, which carry both values, unlike
        // the standard args that carry only the property name.
        LorsaRa.Common.Events.PropertyChangedEventArgs args = e as LorsaRa.Common.Events.PropertyChangedEventArgs;

        OnCultureChanged(
          args.OldValue as CultureInfo,
          args.NewValue as CultureInfo
          );
      }
    }

    private void OnApplicationExit(object sender, ExitEventArgs e)
    {
      // Every handler attached during construction and Init is detached here so the initialization
      // object can be cleared.
      Exit -= OnApplicationExit;

      if (_cultureSelector != null)
      {
        _cultureSelector.PropertyChanged -= OnCultureSelectorPropertyChanged;
      }

      if (AppInitialization.Instance != null)
      {
        AppInitialization.Instance.Clear();
      }
    }

    #endregion

    #endregion
  }
}
