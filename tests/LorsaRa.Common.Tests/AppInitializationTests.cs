/*
 * Checks the program-wide start-up class: the order of its hooks, user settings written by one
 * instance and read by a fresh one, how bad settings are handled, application settings, and the
 * culture selector. TestInitialization is a subclass that logs each hook into Steps and sets
 * itself as AppInitialization.Instance. Because of that, each new instance replaces the previous
 * one in the static slot that the settings helpers reach. Instance, ApplicationSettings.Instance
 * and CultureSelector.Instance are process-wide, so these tests run in a collection that is not
 * run in parallel, and they undo their changes to shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorsaRa.Common;
using LorsaRa.Common.Bugs;
using LorsaRa.Common.Collections;
using LorsaRa.Common.UserSettings;
using Microsoft.Extensions.DependencyInjection;
using SettingsHelper = LorsaRa.Common.UserSettings.Helper;

namespace LorsaRa.Common.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other collections,
    /// because its tests change process-wide singletons.
    /// </summary>
    [CollectionDefinition("AppInitialization", DisableParallelization = true)]
    public class AppInitializationCollection
    {
    }

    /// <summary>
    /// A program's initialization class as the program writes one.
    /// </summary>
    internal class TestInitialization : AppInitialization<TestInitialization>
    {
        internal interface IGreeter
        {
        }

        internal class Greeter : IGreeter
        {
        }

        /// <summary>
        /// Swallows every issue, so a failure reported during start-up cannot stop a test.
        /// </summary>
        private class NoReporter : IssueReporter
        {
            public override void ReportIssue(Issue issue)
            {
            }
        }

        /// <summary>
        /// storedSettings stands in for the text a program would load from disk. When it is null,
        /// OnInit parses nothing.
        /// </summary>
        public TestInitialization(string storedSettings = null)
            : base(new NoReporter())
        {
            StoredSettings = storedSettings;
            // The last instance constructed wins this static slot. That is why each test
            // constructs and calls Init on the instance it checks.
            AppInitialization.Instance = this;
        }

        public string StoredSettings { get; }

        public List<string> Steps { get; } = new List<string>();

        public string NameSeenInOnInit { get; private set; }

        public IGreeter ServiceSeenInOnInit { get; private set; }

        public string Serialize() => SerializeUserSettings();

        /// <summary>
        /// As the program stores its application settings in the user settings.
        /// </summary>
        public string SerializeApplicationSettings() => LorsaRa.Common.XML.Helper.SerializeToString(ApplicationSettings.Instance, UserSettingsWriter);

        /// <summary>
        /// Reads through the user-settings reader, which InitializeUserSettingsReader has given a
        /// list activator for ApplicationSettings.Item; without that activator the stored item list
        /// could not be rebuilt.
        /// </summary>
        public void ReadApplicationSettings(string serialized) => LorsaRa.Common.XML.Helper.DeserializeFromString(serialized, UserSettingsReader);

        protected override void InitializeUserSettingsReader()
        {
            // The base setup runs first, so the activator added here joins the reader's defaults
            // instead of being replaced by them.
            base.InitializeUserSettingsReader();
            UserSettingsReader.Initializators.Add(reader => LorsaRa.Common.XML.Helper.AddListActivator<ApplicationSettings.Item>(reader.Activators));
            Steps.Add("reader");
        }

        protected override void InitializeUserSettingsWriter()
        {
            base.InitializeUserSettingsWriter();
            Steps.Add("writer");
        }

        public override void InitServices(ServiceCollection serviceCollection)
        {
            Steps.Add("services");
            serviceCollection.AddTransient<IGreeter, Greeter>();
        }

        protected override void OnServiceProviderChanged(IServiceProvider newServiceProvider)
        {
            Steps.Add("provider");
        }

        /// <summary>
        /// Runs last among the hooks: it parses the stored text, then reads the "Main"/"Name" value
        /// and resolves IGreeter. This proves that settings and the service provider are both ready
        /// by the time OnInit runs.
        /// </summary>
        protected override void OnInit()
        {
            Steps.Add("init");
            ParseUserSettings(StoredSettings);
            NameSeenInOnInit = SettingsHelper.GetSettingsValue<string>(TryGetUserSettings("Main"), "Name");
            ServiceSeenInOnInit = ServiceProvider.GetService<IGreeter>();
        }
    }

    [Collection("AppInitialization")]
    public class AppInitializationTests
    {
        /// <summary>
        /// A user-settings owner like a main window. Its Id "MainWindow" is the key its values are
        /// stored under.
        /// </summary>
        private class Window : IHaveUserSettings
        {
            public string Id => "MainWindow";
            public int Width { get; set; }
            public bool Maximized { get; set; }
            public string[] Recent { get; set; }

            public void GetUserSettings(List<IUserSettings> userSettings)
            {
                SettingsHelper.Add(userSettings, "Width", Width);
                SettingsHelper.Add(userSettings, "Maximized", Maximized);
                SettingsHelper.Add(userSettings, "Recent", Recent);
            }

            public void ProcessUserSettings(IEnumerable<IUserSettings> userSettings)
            {
                // Values missing from the stored settings fall back to -1 and false. Recent has no
                // fallback given.
                Width = SettingsHelper.GetSettingsValue(userSettings, "Width", -1);
                Maximized = SettingsHelper.GetSettingsValue(userSettings, "Maximized", false);
                Recent = SettingsHelper.GetSettingsValue<string[]>(userSettings, "Recent");
            }
        }

        [Fact]
        public void Init_RunsReaderWriterServicesThenOnInit_WithSettingsAndServicesReady()
        {
            // The first instance only writes; its serialized text becomes the stored settings of
            // the second instance, as across two program runs.
            var first = new TestInitialization();
            first.Init();
            first.UserSettings["Main"] = new IUserSettings[] { new ValueUserSettings<string>("Name", "Hall") };
            string stored = first.Serialize();

            var second = new TestInitialization(stored);
            second.Init();

            // Expected hook order: reader and writer set up, services registered, provider
            // changed, then OnInit.
            Assert.Equal(new[] { "reader", "writer", "services", "provider", "init" }, second.Steps);
            Assert.Equal("Hall", second.NameSeenInOnInit);
            Assert.IsType<TestInitialization.Greeter>(second.ServiceSeenInOnInit);
            Assert.True(second.IsUserSettingsLoaded());
        }

        [Fact]
        public void UserSettings_StoredToFileAndReadBack_RestoreTheOwner()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".settings");
            try
            {
                var writing = new TestInitialization();
                writing.Init();
                // StoreSettings and LoadUserSettings are given only the window, not an instance,
                // so they work through the current AppInitialization.Instance. That is "writing"
                // here and "reading" after it is constructed.
                SettingsHelper.StoreSettings(new Window { Width = 1280, Maximized = true, Recent = new[] { "a.edv", "b.edv" } });
                File.WriteAllText(file, writing.Serialize());

                var reading = new TestInitialization(File.ReadAllText(file));
                reading.Init();
                var window = new Window();
                SettingsHelper.LoadUserSettings(window);

                Assert.Equal(1280, window.Width);
                Assert.True(window.Maximized);
                Assert.Equal(new[] { "a.edv", "b.edv" }, window.Recent);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>A window origin as the UI stores it: a struct with no parameterless constructor.</summary>
        public struct Origin
        {
            public Origin(double x, double y)
            {
                X = x;
                Y = y;
            }

            public double X { get; set; }

            public double Y { get; set; }
        }

        public enum Mode
        {
            Normal,
            Maximized
        }

        /// <summary>Written, but nothing can build it back.</summary>
        public class Unreadable : LorsaRa.Common.XML.ISerializable
        {
            public Unreadable(int value)
            {
            }

            public void Serialize(LorsaRa.Common.XML.ISerializationData data)
            {
            }
        }

        [Fact]
        public void UserSettings_WindowStateRoundTrips_AndABadSettingLosesOnlyItself()
        {
            var writing = new TestInitialization();
            writing.Init();
            // Four entries under "MainWindow": a struct whose Y is NaN, an enum, a plain object,
            // and a type with no way to rebuild it.
            writing.UserSettings["MainWindow"] = new IUserSettings[]
            {
                new ValueUserSettings<Origin>("Origin", new Origin(10.5, double.NaN)),
                new ValueUserSettings<Mode>("State", Mode.Maximized),
                new ValueUserSettings<object>("Unwritable", new object()),
                new ValueUserSettings<Unreadable>("Unreadable", new Unreadable(1)),
            };

            var reading = new TestInitialization(writing.Serialize());
            reading.Init();
            var stored = reading.TryGetUserSettings("MainWindow");

            Assert.Equal(new Origin(10.5, double.NaN), SettingsHelper.GetSettingsValue(stored, "Origin", default(Origin)));
            Assert.Equal(Mode.Maximized, SettingsHelper.GetSettingsValue(stored, "State", Mode.Normal));
            // Only Origin and State come back; the object entry and the Unreadable entry are lost
            // without taking the other two with them.
            Assert.Equal(2, System.Linq.Enumerable.Count(stored));
        }

        [Fact]
        public void ParseUserSettings_UnreadableText_LeavesNoSettingsButReportsLoaded()
        {
            // Malformed text must not stop Init: no "Main" settings are found, yet
            // UserSettingsLoaded is still raised.
            var initialization = new TestInitialization("<not settings");
            bool loadedRaised = false;
            initialization.UserSettingsLoaded += (s, e) => loadedRaised = true;

            initialization.Init();

            Assert.Null(initialization.TryGetUserSettings("Main"));
            Assert.True(loadedRaised);
        }

        [Fact]
        public void ApplicationSettings_StoredAndReadBack_KeepTheChangedValueOnly()
        {
            // Defaults are 0.5 and "backups". Only the flow is changed before storing, so the
            // read-back checks both the changed value and the one left at its default.
            var flow = DynamicProperty.Register("TestRequestedFlow", typeof(AppInitializationTests), 0.5, true);
            var folder = DynamicProperty.Register("TestBackupFolder", typeof(AppInitializationTests), "backups", true);
            var initialization = new TestInitialization();
            initialization.Init();
            var settings = ApplicationSettings.Instance;
            settings.Clear();
            settings.AddGroup("Main", "General");
            settings.AddProperties("Main", new[] { flow, folder });
            settings.SetValue(flow, 2.25);
            string stored = initialization.SerializeApplicationSettings();

            // Clearing and rebuilding the same group and properties resets both values to their
            // defaults, so 2.25 can only come from the stored text.
            settings.Clear();
            settings.AddGroup("Main", "General");
            settings.AddProperties("Main", new[] { flow, folder });
            initialization.ReadApplicationSettings(stored);

            Assert.Equal(2.25, settings.GetValue<double>(flow));
            Assert.Equal("backups", settings.GetValue<string>(folder));
            // Leaves the shared ApplicationSettings singleton empty for whatever test runs next.
            settings.Clear();
        }

        [Fact]
        public void CultureSelector_ChangeCarriesOldAndNewCulture_AndTemporaryCultureIsUndone()
        {
            var before = System.Globalization.CultureInfo.CurrentCulture;
            CultureSelector.Initialize();
            var selector = CultureSelector.Instance;
            var old = selector.Culture;
            LorsaRa.Common.Events.PropertyChangedEventArgs raised = null;
            selector.PropertyChanged += (s, e) => raised = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
            var slovak = System.Globalization.CultureInfo.GetCultureInfo("sk");
            try
            {
                // Setting the culture must raise PropertyChanged with LorsaRa's event args
                // carrying both the old and the new culture.
                selector.Culture = slovak;

                Assert.Equal(nameof(CultureSelector.Culture), raised.PropertyName);
                Assert.Same(slovak, raised.NewValue);
                Assert.Same(old, raised.OldValue);
                // Disposing the handle from SetTemporaryCulture brings back the culture that was
                // set before it, here Slovak.
                using (selector.SetTemporaryCulture(System.Globalization.CultureInfo.InvariantCulture))
                {
                    Assert.Same(System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CultureInfo.CurrentCulture);
                }
                Assert.Same(slovak, System.Globalization.CultureInfo.CurrentCulture);
            }
            finally
            {
                // Puts back the selector's culture along with the thread and default-thread
                // cultures, so later tests run under the culture they started with.
                selector.Culture = old;
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = null;
                System.Globalization.CultureInfo.CurrentCulture = before;
                System.Globalization.CultureInfo.CurrentUICulture = before;
            }
        }
    }
}
