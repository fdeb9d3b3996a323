using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using LorsaRa.Common.Bugs;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.XML;
using Microsoft.Extensions.DependencyInjection;

namespace LorsaRa.Common
{
    /// <summary>
    /// Starts the program's parts in order. <see cref="Init"/> first makes the reader and writer of
    /// the user settings, then the services, and then calls <see cref="OnInit"/>, where the program
    /// reads its settings and builds its objects.
    /// </summary>
    public abstract class AppInitialization
    {
        #region Fields

        private static AppInitialization _instance;
        private IServiceProvider _serviceProvider;
        private bool _userSettingsLoaded;

        #endregion

        #region Constructors

        protected AppInitialization(IssueReporter issueReporter)
        {
            ValidationHelper.ValidateNonNullArgument(issueReporter, nameof(issueReporter));
            IssueReporter = issueReporter;
            BackgroundTaskScheduler = TaskScheduler.Default;
            MainThreadTaskScheduler = TaskScheduler.Default;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised once the stored user settings have been read.
        /// </summary>
        public event EventHandler UserSettingsLoaded;

        #endregion

        #region Properties

        public static AppInitialization Instance
        {
            get => _instance;
            set => _instance = value;
        }

        public IssueReporter IssueReporter { get; }

        /// <summary>
        /// The user settings by the id of their owner.
        /// </summary>
        public IDictionary<string, IEnumerable<IUserSettings>> UserSettings { get; } = new Dictionary<string, IEnumerable<IUserSettings>>();

        /// <summary>
        /// The services registered by <see cref="InitServices"/>; set during <see cref="Init"/>.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get => _serviceProvider;
            protected set
            {
                if (!ReferenceEquals(_serviceProvider, value))
                {
                    _serviceProvider = value;
                    OnServiceProviderChanged(value);
                }
            }
        }

        /// <summary>
        /// Runs work off the UI thread.
        /// </summary>
        public TaskScheduler BackgroundTaskScheduler { get; protected set; }

        /// <summary>
        /// Runs work on the thread <see cref="Init"/> was called on, when that thread has a
        /// synchronization context (the UI thread).
        /// </summary>
        public TaskScheduler MainThreadTaskScheduler { get; protected set; }

        /// <summary>
        /// Device pixels per logical pixel of the main window.
        /// </summary>
        public double DpiRatio { get; set; } = 1.0;

        /// <summary>
        /// The units offered for each quantity.
        /// </summary>
        public IDictionary<IContext<Guid>, IEnumerable<IQuality>> ContextToQualities { get; } = new Dictionary<IContext<Guid>, IEnumerable<IQuality>>();

        /// <summary>
        /// The unit values of each quantity are shown in.
        /// </summary>
        public IDictionary<IContext<Guid>, IQuality> ContextToDisplayQuality { get; } = new Dictionary<IContext<Guid>, IQuality>();

        /// <summary>
        /// The mail server of <see cref="CreateSmtpClient"/>: the environment variable
        /// LORSARA_SMTP_HOST, else this machine.
        /// </summary>
        public string SmtpHost { get; set; } = Environment.GetEnvironmentVariable("LORSARA_SMTP_HOST") ?? "localhost";

        /// <summary>
        /// The port of <see cref="SmtpHost"/>: the environment variable LORSARA_SMTP_PORT, else 25.
        /// </summary>
        public int SmtpPort { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("LORSARA_SMTP_PORT"), out var port) ? port : 25;

        /// <summary>
        /// Reads the user settings; made by <see cref="InitializeUserSettingsReader"/>.
        /// </summary>
        protected Reader UserSettingsReader { get; private set; }

        /// <summary>
        /// Writes the user settings; made by <see cref="InitializeUserSettingsWriter"/>.
        /// </summary>
        protected Writer UserSettingsWriter { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the program: user settings reader and writer, services, then <see cref="OnInit"/>.
        /// </summary>
        public void Init()
        {
            if (SynchronizationContext.Current != null)
            {
                MainThreadTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            }

            // Unhandled errors go to the bug report of the current instance; subscribed once.
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            InitializeUserSettingsReader();
            InitializeUserSettingsWriter();

            var serviceCollection = new ServiceCollection();
            InitServices(serviceCollection);
            ServiceProvider = serviceCollection.BuildServiceProvider();

            OnInit();

            // Nothing was stored: what waits for the settings can go on with none.
            if (!_userSettingsLoaded)
            {
                SetUserSettingsLoaded();
            }
        }

        /// <summary>
        /// Called by the main page once it is created, on the UI thread.
        /// </summary>
        public virtual void OnInitUI()
        {
        }

        /// <summary>
        /// Shows an error that reached the UI thread unhandled, once it is reported; the program
        /// shows its own dialog.
        /// </summary>
        public virtual void ShowUnhandledException(Exception exception)
        {
        }

        /// <summary>
        /// Releases what <see cref="Init"/> built; the program saves its settings before.
        /// </summary>
        public virtual void Clear()
        {
            ContextToQualities.Clear();
            ContextToDisplayQuality.Clear();
        }

        public bool IsUserSettingsLoaded()
        {
            return _userSettingsLoaded;
        }

        /// <summary>
        /// The settings stored under <paramref name="id"/>, or null.
        /// </summary>
        public IEnumerable<IUserSettings> TryGetUserSettings(string id)
        {
            if (id == null)
            {
                return null;
            }
            UserSettings.TryGetValue(id, out IEnumerable<IUserSettings> userSettings);
            return userSettings;
        }

        /// <summary>
        /// Registers the program's services.
        /// </summary>
        public virtual void InitServices(ServiceCollection serviceCollection)
        {
        }

        /// <summary>
        /// A client of the mail server that <see cref="SmtpHost"/> names.
        /// </summary>
        public virtual SmtpClient CreateSmtpClient()
        {
            return new SmtpClient(SmtpHost, SmtpPort);
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnServiceProviderChanged(IServiceProvider newServiceProvider)
        {
        }

        /// <summary>
        /// Makes the reader of the user settings, able to read the settings of simple values.
        /// </summary>
        protected virtual void InitializeUserSettingsReader()
        {
            UserSettingsReader = new Reader();
            UserSettingsReader.Initializators.Add(reader =>
            {
                reader.Activators.AddDictionaryActivator<string, string[]>();
                reader.Activators.AddArrayActivator<IUserSettings>();
                reader.Activators.AddListActivator<IUserSettings>();
                AddValueUserSettingsActivator<bool>(reader);
                AddValueUserSettingsActivator<int>(reader);
                AddValueUserSettingsActivator<double>(reader);
                AddValueUserSettingsActivator<string>(reader);
                AddValueUserSettingsActivator<DateTime>(reader);
                AddValueUserSettingsActivator<Uri>(reader);
                reader.Activators.AddArrayActivator<string>();
                reader.Activators.AddArrayActivator<int>();
                AddValueUserSettingsActivator<string[]>(reader);
                AddValueUserSettingsActivator<int[]>(reader);
                reader.Activators[typeof(ProxySettings).FullName] = new ProxySettings.Activator();
                reader.Activators[typeof(ApplicationSettings).ToString()] = new ApplicationSettings.Activator();
                reader.Activators[typeof(ApplicationSettings.Item).ToString()] = new ApplicationSettings.Item.Activator();
                reader.XmlParsers.AddEnumParser<ProxySettings.ProxyMode>();
            });
        }

        /// <summary>
        /// Makes the writer of the user settings.
        /// </summary>
        protected virtual void InitializeUserSettingsWriter()
        {
            UserSettingsWriter = new Writer();
            UserSettingsWriter.AddEnumXmlWriter<ProxySettings.ProxyMode>();
        }

        /// <summary>
        /// Replaces the user settings with those in <paramref name="serializedUserSettings"/>, as
        /// <see cref="SerializeUserSettings"/> wrote them. Empty or unreadable text leaves no
        /// settings, an unreadable setting leaves out only itself; failures are logged. Raises
        /// <see cref="UserSettingsLoaded"/>.
        /// </summary>
        protected void ParseUserSettings(string serializedUserSettings)
        {
            UserSettings.Clear();
            if (!string.IsNullOrWhiteSpace(serializedUserSettings))
            {
                try
                {
                    var stored = LorsaRa.Common.XML.Helper.DeserializeFromString(serializedUserSettings, UserSettingsReader) as IEnumerable<KeyValuePair<string, string[]>>;
                    if (stored != null)
                    {
                        foreach (var pair in stored)
                        {
                            UserSettings[pair.Key] = pair.Value.Select(s => TryConvert(() => LorsaRa.Common.XML.Helper.DeserializeFromString(s, UserSettingsReader) as IUserSettings)).Where(s => s != null).ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.AddException(ex);
                    UserSettings.Clear();
                }
            }
            SetUserSettingsLoaded();
        }

        /// <summary>
        /// The user settings as text for <see cref="ParseUserSettings"/>, each setting as text of
        /// its own; a setting that cannot be written is left out and the failure logged.
        /// </summary>
        protected string SerializeUserSettings()
        {
            var stored = UserSettings
                .Where(pair => pair.Value != null)
                .ToDictionary(pair => pair.Key, pair => pair.Value.Where(s => s != null).Select(s => TryConvert(() => LorsaRa.Common.XML.Helper.SerializeToString(s, UserSettingsWriter))).Where(s => s != null).ToArray());
            return LorsaRa.Common.XML.Helper.SerializeToString(stored, UserSettingsWriter);
        }

        /// <summary>What <paramref name="convert"/> gives, or null when it fails (the failure logged).</summary>
        private static T TryConvert<T>(Func<T> convert)
            where T : class
        {
            try
            {
                return convert();
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
                return null;
            }
        }

        private static void AddValueUserSettingsActivator<T>(IReader reader)
        {
            reader.Activators[typeof(ValueUserSettings<T>).ToString()] = new ValueUserSettings<T>.Activator();
        }

        /// <summary>The process ends after this: the report is sent first.</summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _instance?.IssueReporter.AddToLogAndSendReportAsync((Exception)e.ExceptionObject).Wait();
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            _instance?.IssueReporter.AddToLogAndSendReportAsync(e.Exception);
        }

        private void SetUserSettingsLoaded()
        {
            _userSettingsLoaded = true;
            UserSettingsLoaded?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }

    /// <summary>
    /// The program's own initialization class <typeparamref name="T"/>, reachable typed through
    /// <see cref="Instance"/>.
    /// </summary>
    public abstract class AppInitialization<T> : AppInitialization
        where T : AppInitialization<T>
    {
        protected AppInitialization(IssueReporter issueReporter)
            : base(issueReporter)
        {
        }

        public new static T Instance => AppInitialization.Instance as T;
    }
}
