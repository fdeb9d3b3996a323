/*
 * Sets up and tears down the application's process-wide state: string resources, unit qualities,
 * property metadata, settings serializers, the product data source, rendering and navigation
 * services. The static constructor creates the local data folders, the instance constructor fixes
 * the product database path, and the base class then drives OnInit, OnInitUI, OnMainPageLoaded and
 * finally Clear. OnInit and Clear mirror each other: settings parsed at start are serialized back
 * at exit, the process service started at start is stopped, and the e-mail subscription is
 * released. Licence and role checks run after the main page loads, and a coil licence file is
 * fetched and installed with elevation once server data has finished downloading.
 */
using LorsaRa.Common;
using LorsaRa.Common.Bugs;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Factories;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI;
using LorsaRa.Common.ServerTools;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.WPF;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.Functions.Interpolations;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Physics.Flows.Characteristics.HxDiagram;
using LorsaRa.Physics.Noises;
using AlvoNor.Core.WPF.Project;
using Microsoft.Extensions.DependencyInjection;
using SharpDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// Extends the generic application-initialization base with this application's setup;
    /// CallStaticConstructors reaches the running object through the base's static Instance and
    /// does its contextual checks only when that object is of this class.
    /// </summary>
    public class AlvoNorInitialization : AppInitialization<AlvoNorInitialization>
    {
        /// <summary>
        /// Static but assigned in the instance constructor, so ProductDataSourcePath and
        /// OpenDataSource see null until the first instance exists; each new instance writes the
        /// same value again.
        /// </summary>
        private static string _productDataSourcePath;

        public AlvoNorInitialization(IssueReporter issueReporter) : base(issueReporter)
        {
            // Plain concatenation appends the relative part to the application folder; a folder of
            // C:\Apps\Tool gives C:\Apps\Tool\Data\Products.db.
            _productDataSourcePath = ApplicationInfo.Instance.Folder + @"\Data\Products.db";
        }

        /// <summary>
        /// The type initializer runs once, before any static member is used or the first instance
        /// is created, so the local data folders exist before settings or recent files are touched.
        /// </summary>
        static AlvoNorInitialization()
        {
            InitAppDirectories();
        }

        /// <summary>
        /// Picks the web address from the current culture's two-letter language code: "en" and "sk"
        /// each have their own page, and every other language falls back to the general site. For
        /// example, culture en-GB yields "en" and the English homepage, while de-DE yields "de" and
        /// falls through to the default.
        /// </summary>
        public string AlvoNorWebUri
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                if (culture.TwoLetterISOLanguageName == "en")
                {
                    return @"https://www.vendor-site.example/web/en/homepage";
                }
                else if (culture.TwoLetterISOLanguageName == "sk")
                {
                    return @"https://sk.vendor-site.example";
                }
                else return @"https://www.vendor-site.example";
            }
        }
        /// <summary>
        /// Fixed mailto link; unlike the web address it is the same for every culture.
        /// </summary>
        public string AlvoNorEmailUri
        {
            get { return @"mailto:software@vendor-site.example"; }
        }

        #region Properties

        /// <summary>
        /// Created in OnInit; OnInitUI, Clear, OnMainPageLoaded and InitDocumentFactory all
        /// dereference it, so they depend on OnInit having run first.
        /// </summary>
        public ProjectsViewModel ProjectsViewModel { get; private set; }
        /// <summary>
        /// Start page
        /// </summary>
        public WelcomePage WelcomePage { get; private set; }

        /// <summary>
        /// Exposes the path set by the constructor; OpenDataSource reads the product file from
        /// here.
        /// </summary>
        public static string ProductDataSourcePath => _productDataSourcePath;
        #endregion

        #region Methods

        /// <summary>
        /// Forces all property registrations first, because reading the product file needs the
        /// dynamic properties and their types initialized; then builds a compressed XML source on
        /// the product path and wraps it in a DataSource. OnInit calls it only when
        /// DataSource.Instance is still null.
        /// </summary>
        IDataSource OpenDataSource()
        {
            CallStaticConstructors();
            // The write format is set to XML; the file name is assigned on the next line, before
            // the source is wrapped.
            var compressedDataSource = new CompressedXmlDataSource(CompressedXmlDataSource.WriteFormat.XML, null);
            compressedDataSource.FileName = ProductDataSourcePath;
            return new DataSource(compressedDataSource);
        }

        /// <summary>
        /// Closes the source only when it implements IDataSourceClosable; a null or non-closable
        /// source is left as is. The result is true in every case, so it tells the caller nothing
        /// about whether anything was closed.
        /// </summary>
        bool CloseDataSource(IDataSource dataSource)
        {
            if (dataSource is IDataSourceClosable disposable)
            {
                disposable.Close();
            }
            return true;
        }

        /// <summary>
        /// Dereferences ProjectsViewModel, so OnInit must have created it before this runs; the
        /// e-mail subscription made here is removed again in Clear.
        /// </summary>
        public override void OnInitUI()
        {
            base.OnInitUI();
            InitRenderWindowFactory(); //has to be run in UIthread
            ProjectsViewModel.EmailPrepared += OnProjectsViewModelEmailPrepared;
        }

        /// <summary>
        /// Reports an unhandled exception by navigating to an error page that holds it; when
        /// NavigationService.Current is null, for example before OnInit sets it, the
        /// null-conditional call shows nothing.
        /// </summary>
        public override void ShowUnhandledException(Exception exception)
        {
            NavigationService.Current?.NavigateTo(new ApplicationErrorViewModel(exception));
        }

        /// <summary>
        /// Order matters throughout: resource sets come first so every ResourceValue&lt;string&gt;
        /// created later can resolve; application-settings groups are declared before the stored
        /// settings string is read; the navigation service and ProjectsViewModel exist before the
        /// welcome page and document factory use them; and qualities and property metadata are
        /// configured before the data source is opened and queried.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            InitResources();
            // The handler stays attached until server data has finished downloading and then
            // detaches itself, so the licence-file check runs at most once per run.
            DeploymentManager.Instance.PropertyChanged += OnDeploymentManagerPropertyChanged;
            InitApplicationSettings();
            // Registers a named factory, so code that asks the factory helper for a WebClient gets
            // one created by DeploymentManager through the delegate.
            LorsaRa.Common.Factories.Helper.Register<WebClient>(new DelegateFactory<WebClient>("WebClientFactory", ()=> DeploymentManager.Instance.CreateWebClient()));
            // Parses the settings text that the last Clear wrote into SerializedUserSettings and
            // saved through Settings.Default; the next call looks up its "ApplicationSettings"
            // entry among the parsed user settings.
            ParseUserSettings(LorsaRa.UI.WPF.Properties.Settings.Default.SerializedUserSettings);
            ReadApplicationSettingsString();
            // Loads the stored user settings into DeploymentManager; Clear writes them back with
            // StoreSettings before saving.
            LorsaRa.Common.UserSettings.Helper.LoadUserSettings(DeploymentManager.Instance);
            LorsaRa.UI.WPF.Helper.InitAppInfo();
            // A fresh navigation service becomes current here; ShowUnhandledException, the login
            // flow and every message box go through NavigationService.Current, and Clear removes
            // it again.
            LorsaRa.Common.MVVM.NavigationService.InitCurent(new LorsaRa.Common.MVVM.NavigationService());

            LorsaRa.Modelling.Materials.CurveDashStyles.Init(10, 3);
            ProjectsViewModel = new ProjectsViewModel();
            WelcomePage = new WelcomePage(ProjectsViewModel);
            // The header image is chosen by the two-letter language code of the culture held by
            // CultureSelector, e.g. "en" for en-US, not by CultureInfo.CurrentCulture as the web
            // address is.
            WelcomePage.HeaderImageSource = AlvoNor.Core.WelcomePage.CreateVentiCADHeaderImageSource(LorsaRa.Common.CultureSelector.Instance.Culture.TwoLetterISOLanguageName);

            // One measurement object is shared by 2D and 3D text nodes through their static slots;
            // Clear disposes it through those same slots when it is disposable.
            var textMeasurement = new LorsaRa.Modelling.WPF.Scene.TextMeasurement("Calibri");
            TextNode<Vector3>.TextMeasurement = textMeasurement;
            TextNode<Vector2>.TextMeasurement = textMeasurement;

            // Qualities and property metadata are configured before the data source is opened, and
            // InitDocumentFactory needs the ProjectsViewModel created above.
            InitUris();
            InitInfoKeys();
            InitQualities();
            InitProperties();
            InitPropertiesWPF();
            InitDocumentFactory();

            // Skips opening when a data source is already installed, so the product file is opened
            // at most once here.
            if (DataSource.Instance == null)
            {
                OpenDataSource();
            }

            // The diagram list holds exactly two entries: a formula-based diagram constructed with
            // 100000 and the first graph diagram stored in the data source. First throws
            // InvalidOperationException when the data source holds no GraphHxDiagram, which aborts
            // OnInit.
            var provider = Provider.Instance;
            provider.Diagrams = new IHxDiagram[] { new FormulaHxDiagram(100000), DataSource.Instance.Query<GraphHxDiagram>().First() };
            // The provider is written back through the static Instance setter after its diagram
            // list has been replaced.
            Provider.Instance = provider;

            // Reports offer a single page size, ISO A4.
            LorsaRa.Common.Reports.ReportSettingsData.SupportedPageSizes = new LorsaRa.Common.Reports.PageSizeWithName[] { new LorsaRa.Common.Reports.PageSizeWithName(LorsaRa.Common.Reports.PageMediaSizeName.ISOA4) };

            // The process service is resolved from the provider filled by InitServices and
            // started; Clear calls StopProcess at shutdown.
            ServiceProvider.GetService<IProcessService>().StartProcess();

            // Runs last, after user settings and DeploymentManager data have been loaded, so the
            // login button text reflects them.
            ProjectsViewModel.UpdateLoginButtonText();
        }

        /// <summary>
        /// Registers, per physical quantity, the units offered for input and the unit used for
        /// display. Multiply with a prefix list yields the prefixed variants of a unit, e.g. Meter
        /// with kilo and milli for lengths and Gram with kilo for masses; frequencies take Hertz
        /// with every prefix plus revolutions per second and per minute, concatenated into one
        /// array.
        /// </summary>
        public void InitQualities()
        {
            var kilo = new[] { Prefixes.Kilo };
            var kiloMilli = new[] { Prefixes.Kilo, Prefixes.Milli };

            var lengths = Base.Meter.Multiply(kiloMilli);
            var masses = Base.Gram.Multiply(kilo);
            var temperatures = new[] { Derived.Celsius };
            var currents = Base.Ampere.Multiply(kiloMilli);
            var voltages = Derived.Volt.Multiply(kilo);
            var frequencies = Derived.Hertz.Multiply(Prefixes.All).Concat(Derived.RevolutionsPerSecond, Units.RevolutionsPerMinute).ToArray();
            var pressures = new[] { Derived.Pascal };
            var pressureDifferences = Units.MeterOfWaterGauge.Difference();
            var powers = Derived.Watt.Multiply(kilo);
            var volumeFlows = new[] { Units.CubicMeterPerHour };

            ContextToQualities.Add(Quantities.Length, lengths);
            ContextToQualities.Add(Quantities.Mass, masses);
            ContextToQualities.Add(Quantities.Temperature, temperatures);
            ContextToQualities.Add(Quantities.ElectricCurrent, currents);
            ContextToQualities.Add(Quantities.Voltage, voltages);
            ContextToQualities.Add(Quantities.Frequency, frequencies);
            ContextToQualities.Add(Quantities.Pressure, pressures);
            ContextToQualities.Add(Quantities.Power, powers);
            ContextToQualities.Add(Quantities.VolumeFlow, volumeFlows);

            // Display units are picked separately from the input lists: length is shown in
            // millimetres (Meter times milli), power in kilowatts, mass in kilograms, temperature
            // in degrees Celsius and volume flow in cubic metres per hour.
            ContextToDisplayQuality.Add(Quantities.Temperature, Derived.Celsius);
            ContextToDisplayQuality.Add(Quantities.VolumeFlow, Units.CubicMeterPerHour);
            ContextToDisplayQuality.Add(Quantities.Mass, Base.Kilogram);
            ContextToDisplayQuality.Add(Quantities.Frequency, Derived.Hertz);
            ContextToDisplayQuality.Add(Quantities.Power, Derived.Watt.Multiply(Prefixes.Kilo));
            ContextToDisplayQuality.Add(Quantities.Length, Base.Meter.Multiply(Prefixes.Milli));

            // Relabels the depth property with the "Length" resource text wherever its metadata
            // name is shown.
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.DepthProperty.Metadata, new ResourceValue<string>("Length"));
        }

        /// <summary>
        /// Shutdown works in dependency order: settings are gathered and saved while
        /// DeploymentManager, ApplicationSettings and the writer are still alive; only then is the
        /// base cleared, followed by closing the data source, disposing rendering objects and the
        /// navigation service, stopping the process service and releasing the e-mail subscription.
        /// ApplicationSettings is emptied last, after it has already been serialized.
        /// </summary>
        public override void Clear()
        {
            LorsaRa.UI.WPF.Helper.StoreCultureSelectorData();
            LorsaRa.UI.WPF.Reports.ReportViewViewModel.ClearAvailablePrinters();
            LorsaRa.Common.UserSettings.Helper.StoreSettings(DeploymentManager.Instance);
            // Must precede SerializeUserSettings: it puts the application-settings string into
            // UserSettings, which the next line turns into the text saved to Settings.Default and
            // parsed again by OnInit at the next start.
            StoreApplicationSettingsString();
            string serializedUserSettings = SerializeUserSettings();
            LorsaRa.UI.WPF.Properties.Settings.Default.SerializedUserSettings = serializedUserSettings;
            LorsaRa.UI.WPF.Properties.Settings.Default.Save();
            base.Clear();
            // Closes whatever DataSource.Instance holds at this point; a null instance passes
            // through CloseDataSource without effect.
            CloseDataSource(DataSource.Instance);

            // Both static slots are checked; when the shared object from OnInit is still in both,
            // Dispose reaches it through each of them.
            if (TextNode<Vector3>.TextMeasurement is IDisposable disposableTN3) { disposableTN3.Dispose(); }
            if (TextNode<Vector2>.TextMeasurement is IDisposable disposableTN2) { disposableTN2.Dispose(); }
            // Releases the D3D9 state set up by InitRenderWindowFactory, after the text
            // measurement that may depend on it has been disposed.
            D3D9Helper.Clear();
            NavigationService.ClearCurrent();

            ServiceProvider.GetService<IProcessService>().StopProcess();
            // Empties the backup directory at a normal exit, after the process service has been
            // stopped.
            DeploymentManager.Instance.ClearBackupDirectory();

            ProjectsViewModel.EmailPrepared -= OnProjectsViewModelEmailPrepared;

            ApplicationSettings.Instance.Clear();
        }

        public IProcessService ProcessService { get; set; }

        /// <summary>
        /// Both services are registered as transient, so every resolution creates a new object; the
        /// connector registered here is what OnServiceProviderChanged resolves into the service
        /// helper.
        /// </summary>
        public override void InitServices(ServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<IProcessService, ProcessService>();
            serviceCollection.AddTransient<AlvoNor.Service.Common.IServiceConnector, ServiceConnector>();
        }

        /// <summary>
        /// Touches a long list of static property fields; reading a static field makes the runtime
        /// run its class's type initializer, so each registration exists before product data is
        /// read. Any field still null aborts with an exception. It then runs every type initializer
        /// in the assemblies of a few marker types and, when the running initialization object is
        /// of this class, checks that the listed dynamic properties exist for each calculation
        /// context.
        /// </summary>
        public static void CallStaticConstructors()
        {
            if (LorsaRa.Products.HVAC.Components.Recuperator.Specification.HasBypassProperty == null
             || LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassIProperty == null
             || LorsaRa.Physics.Flows.Helper.VolumeFlowProperty == null
             || LorsaRa.Physics.Flows.Connections.Helper.ValidFlowProperty == null
             || LorsaRa.Physics.Noises.Helper.AmbienceNoiseProperty == null
             || LorsaRa.Products.Connections.Helper.CanBeTransformedProperty == null
             || LorsaRa.Math.Connections.RegionConnectionReactor.RegionProperty == null
             || LorsaRa.Products.Helper.RatedCurrentProperty == null
             || LorsaRa.Products.Electrical.Components.Actuator.Specification.HasReturnSpringProperty == null
             || AlvoNor.Products.Helper.RecuperatorTypeProperty == null
             || AlvoNor.Core.OemBat.CharacteristicBase.PatternProperty == null
             || LorsaRa.Math.Helper.IsDifferenceProperty == null
             || SceneNode<Vector2>.IsGeneratedProperty == null
             || SceneNode<Vector3>.IsGeneratedProperty == null
             || TextNode<Vector2>.MaterialProperty == null
             || TextNode<Vector3>.MaterialProperty == null
             || LorsaRa.Physics.Noises.Characteristics.Processor.NoiseStateProperty == null
             || LorsaRa.Physics.Flows.Characteristics.DirectEvaporation.Processor.DirectEvaporationStateProperty == null
             || LorsaRa.Physics.Flows.Characteristics.Cooling.Water.AirProcessor.WaterCoolingStateProperty == null
             || LorsaRa.Physics.Flows.Characteristics.Heating.Water.AirProcessor.WaterHeatingStateProperty == null
             || LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradientProperty == null
             || LorsaRa.Common.Connections.ConnectionPort.NameProperty == null
             || LorsaRa.Products.HVAC.Components.Recuperator.Data.AirInletProperty == null
             || LorsaRa.Products.HVAC.Components.Data.ShapeDescriptionProperty == null
             || LorsaRa.Products.Specifications.Flows.PressureData.PressureCharacteristicProperty == null
             || LorsaRa.Products.Specifications.ConnectionData.ProcessorsProperty == null
             || LorsaRa.Products.Specifications.PortData.RegionProperty == null
             || LorsaRa.Products.Specifications.PortData.RegionProperty == null
             || LorsaRa.Physics.Flows.Characteristics.GraphCharacteristic.PageProperty == null
             || SplineSetsWithAxesPage.BackgroundOpacityProperty == null
             || XYRangeBase.XRangeProperty == null
             || PlacedSplineSetsWithAxes.OriginProperty == null
             || SplineSetsWithAxes.AllowOutOfRangeProperty == null
             || SplineSetInterpolation.ItemsProperty == null
             || Interpolation.PointsProperty == null
             || LorsaRa.Math.Axis.RangeProperty == null
             || LorsaRa.Products.Product.DoNotCloneSpecificationProperty == null
             || LorsaRa.Data.Item.IdProperty == null
             || LorsaRa.Data.Appearance.NameProperty == null
             || ImageAppearance.UriProperty == null
             || SceneNode<Vector2>.IsGeneratedProperty == null
             || GraphHxDiagram.AtmosphericPressureProperty == null
             || Rectangle<Vector2>.SizeProperty == null
             || Ellipse<Vector2>.SizeProperty == null
             || GeometryWithTransformation<Vector2>.TransformationProperty == null
             || LorsaRa.Common.NamedUri.UriProperty == null
             || LorsaRa.Common.ItemQuantity<LorsaRa.Products.Product, double>.ItemProperty == null
             || AcousticData.NoiseDataProperty == null
             || NoiseData.AcousticPowerProperty == null
             || Noise.TotalNoisePowerProperty == null
             || GeometryWithTransformation<Vector3>.TransformationProperty == null
             || Ellipse<Vector2>.SizeProperty == null
             || Ellipse<Vector3>.SizeProperty == null
             || Rectangle<Vector2>.SizeProperty == null
             || Rectangle<Vector3>.SizeProperty == null
             || PolylineBase<Vector3>.PointsProperty == null
             || PolylineBase<Vector2>.PointsProperty == null
             || TextMaterial<Vector2>.SizeProperty == null
             || TextMaterial<Vector3>.SizeProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cuboid, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.ExtrudedGeometryVector.ExtrudedSurface, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Cylinder, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.CSGeometry, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Ellipse, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Rectangle, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Polyline, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Triangle, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.Polygon, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.PolygonMesh, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.PolylineMesh, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D3.IGeometry, Vector3>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Polyline, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Polygon, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Line, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Ellipse, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.Triangle, Vector2>.GeometryProperty == null
             || GeometryNode<LorsaRa.Math.LinearAlgebra.Geometry.D2.PolylineMesh, Vector2>.GeometryProperty == null
             || LorsaRa.Products.Electrical.Components.Data.ShapeDescriptionProperty == null
             || LorsaRa.Products.Specifications.Flows.PortData.ValidFlowProperty == null
             || LorsaRa.Physics.Flows.Characteristics.Heating.Electric.FormulaCharacteristic.MaximalOutputTemperatureProperty == null
             || LorsaRa.Products.HVAC.Units.Data.ShapeDescriptionProperty == null
             || AlvoNor.Core.Heatex.RecuperationCharacteristic.BypassCodeProperty == null
             || AlvoNor.Products.RV.RecuperationCharacteristic.MaterialProperty == null
             || Helper.DXFExportSceneViewMode == null
             || AlvoNor.Products.ErPData.AcousticPressureProperty == null
             || AlvoNor.Core.Helper.OfferNumberProperty == null
                )
            {
                // A null field means its registration did not happen; the exception stops
                // OpenDataSource before the product data is read against incomplete metadata.
                throw new Exception("Static constructor exception");
            }

            // The types only identify assemblies: every type in the assembly of each one has its
            // type initializer run. RunClassConstructor runs an initializer at most once, so an
            // assembly reached twice is scanned again without running anything twice.
            CallStaticConstricutorUsingReflection(new[] {
                        typeof(AlvoNor.Products.G3.DuoventCompact2018.Specification), typeof(AlvoNor.Products.G3.DuoventCompact2018.Specification),
                        typeof(LorsaRa.Math.Helper), typeof(LorsaRa.Modelling.Helper), typeof(LorsaRa.Physics.Helper)
            });
            // Uses the non-generic Instance with an as-cast, so calling this before an instance
            // exists, or under another initialization class, skips the contextual checks instead
            // of failing.
            AlvoNorInitialization AlvoNorInitialization = LorsaRa.Common.AppInitialization.Instance as AlvoNorInitialization;
            if (AlvoNorInitialization != null)
            {
                AppInitialization<AlvoNorInitialization>.Instance.InitContextualDynamicProperties(
                    LorsaRa.Physics.Flows.Connections.Helper.FlowProperty,
                    AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty,
                    LorsaRa.Products.Helper.ImmediateInputPowerProperty,
                    LorsaRa.Products.Helper.ImmediateRevolutionsProperty,
                    AlvoNor.Products.Helper.ImmediateHumidityEffectivityProperty,
                    AlvoNor.Products.Helper.ImmediateRecuperationEffectivityWithoutCondensationProperty,
                    LorsaRa.Physics.Flows.Helper.StateProperty,
                    LorsaRa.Physics.Flows.Characteristics.Recuperation.Processor.RecuperationStateProperty,
                    LorsaRa.Physics.Flows.Characteristics.Heating.Electric.Processor.ElectricHeatingStateProperty,
                    LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.PressureStateProperty,
                    LorsaRa.Physics.Flows.Characteristics.Helper.PressureGradientProperty,
                    LorsaRa.Physics.Noises.Characteristics.Processor.NoiseStateProperty,
                    AlvoNor.Products.Helper.ImmediateEnergyEfficiencyClassProperty
                    );
            }
        }

        /// <summary>
        /// For each assembly, loads all its types and forces their type initializers. An exception
        /// from GetTypes or from an initializer (the runtime wraps the latter in
        /// TypeInitializationException) is logged and ends that assembly's loop, while the
        /// remaining assemblies are still processed, so one failing initializer does not stop
        /// startup.
        /// </summary>
        private static void CallStaticConstricutorUsingReflection(Type[] assemblySourceTypes)
        {
            foreach (var sourceType in assemblySourceTypes)
            {
                var executingAssembly = Assembly.GetAssembly(sourceType);
                try
                {
                    var types = executingAssembly.GetTypes();
                    foreach (var type in types)
                    {
                        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    }
                }
                catch (Exception ex)
                {
                    LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
                }
            }
        }

        /// <summary>
        /// Adds an initializer delegate that receives a settings reader and registers the
        /// activators and XML parsers needed to rebuild the settings types. The library helper
        /// calls come first; the keyed assignments after them set activators for specific types,
        /// including the generic ValueUserSettings variants.
        /// </summary>
        protected override void InitializeUserSettingsReader()
        {
            base.InitializeUserSettingsReader();
            UserSettingsReader.Initializators.Add(delegate (IReader reader)
            {
                LorsaRa.Common.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Data.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.UI.WPF.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Modelling.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Math.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                LorsaRa.Products.Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                Helper.AddXMLActivators(reader.Version, reader.Activators, reader.XmlParsers);
                // Keys come from Type.ToString, which for a generic type gives the short bracketed
                // form such as "ValueUserSettings`1[System.Boolean]" with its namespace, whereas
                // FullName, used for ProxySettings below, would add assembly-qualified type
                // arguments; for a non-generic type both forms are equal.
                reader.Activators.Add(typeof(ValueUserSettings<IMultiCulture<string>>).ToString(), new ValueUserSettings<IMultiCulture<string>>.Activator());
                reader.Activators.Add(typeof(ValueUserSettings<IList<IContact>>).ToString(), new ValueUserSettings<IList<IContact>>.Activator());
                // Unlike the two Add calls above, these indexer assignments do not require the key
                // to be absent; an assignment to a key that is already present replaces its
                // activator.
                reader.Activators[typeof(ValueUserSettings<Address>).ToString()] = new ValueUserSettings<Address>.Activator();
                reader.Activators[typeof(ValueUserSettings<bool>).ToString()] = new ValueUserSettings<bool>.Activator();
                reader.Activators[typeof(ValueUserSettings<string[]>).ToString()] = new ValueUserSettings<string[]>.Activator();
                reader.Activators[typeof(ValueUserSettings<DateTime>).ToString()] = new ValueUserSettings<DateTime>.Activator();
                reader.Activators[typeof(ValueUserSettings<Uri>).ToString()] = new ValueUserSettings<Uri>.Activator();
                reader.Activators[typeof(ValueUserSettings<string>).ToString()] = new ValueUserSettings<string>.Activator();
                reader.Activators[typeof(ValueUserSettings<int[]>).ToString()] = new ValueUserSettings<int[]>.Activator();
                LorsaRa.Common.XML.Helper.AddListActivator<ApplicationSettings.Item>(reader.Activators);
                LorsaRa.Common.XML.Helper.AddNotifyChangeListActivator<string>(reader.Activators);
                reader.Activators[typeof(ProxySettings).FullName] = new ProxySettings.Activator();
                // Enum parsers let ProxyMode and SharpDX MultisampleType values stored as text be
                // read back; InitializeUserSettingsWriter registers enum writers for the same two
                // types.
                LorsaRa.Common.XML.Helper.AddEnumParser<ProxySettings.ProxyMode>(reader.XmlParsers);
                LorsaRa.Common.XML.Helper.AddEnumParser<MultisampleType>(reader.XmlParsers);
                reader.Activators[typeof(LorsaRa.Modelling.Sharpdx.MultisampleMode).ToString()] = new LorsaRa.Modelling.Sharpdx.MultisampleMode.Activator();
                LorsaRa.Common.XML.Helper.AddArrayActivator<int>(reader.Activators);
                reader.Activators[typeof(LorsaRa.Common.UserSettings.ValueUserSettings<bool>).ToString()] = new LorsaRa.Common.UserSettings.ValueUserSettings<bool>.Activator();
                reader.Activators[typeof(LorsaRa.Common.UserSettings.ValueUserSettings<LorsaRa.Modelling.Sharpdx.MultisampleMode>).ToString()] = new LorsaRa.Common.UserSettings.ValueUserSettings<LorsaRa.Modelling.Sharpdx.MultisampleMode>.Activator();
                reader.Activators[typeof(LorsaRa.Modelling.Sharpdx.MultisampleMode).ToString()] = new LorsaRa.Modelling.Sharpdx.MultisampleMode.Activator();
            });
        }

        /// <summary>
        /// Registers writers for the settings types this application stores: enum writers for
        /// several contact and registration types, ProxyMode and MultisampleType, the library
        /// serializators, and a list serializator for IUserSettings, which lets the IUserSettings
        /// array built by StoreApplicationSettingsString be written. Both
        /// StoreApplicationSettingsString and the settings saved in Clear go through this writer.
        /// </summary>
        protected override void InitializeUserSettingsWriter()
        {
            base.InitializeUserSettingsWriter();
            UserSettingsWriter.AddEnumXmlWriter<VATRegistrationNumber>();
            UserSettingsWriter.AddEnumXmlWriter<CompanyRegistrationNumber>();
            UserSettingsWriter.AddEnumXmlWriter<WebSite>();
            UserSettingsWriter.AddEnumXmlWriter<Email>();
            UserSettingsWriter.AddEnumXmlWriter<PhoneNumber>();
            UserSettingsWriter.AddEnumXmlWriter<Address>();
            UserSettingsWriter.AddEnumXmlWriter<ProxySettings.ProxyMode>();
            LorsaRa.Common.Helper.AddXMLSerializators(UserSettingsWriter);
            LorsaRa.UI.WPF.Helper.AddXMLSerializators(UserSettingsWriter);
            UserSettingsWriter.AddEnumXmlWriter<MultisampleType>();
            LorsaRa.Modelling.Helper.AddXMLSerializators(UserSettingsWriter);
            LorsaRa.Math.Helper.AddXMLSerializators(UserSettingsWriter);
            UserSettingsWriter.AddListSerializator<IUserSettings>();
        }

        /// <summary>
        /// Keeps the static connector in step with the current service provider: it is resolved
        /// again on every change, and a null provider leaves the connector null.
        /// </summary>
        protected override void OnServiceProviderChanged(IServiceProvider newServiceProvider)
        {
            base.OnServiceProviderChanged(newServiceProvider);
            AlvoNor.Service.Common.Helper.Connector = newServiceProvider?.GetService<AlvoNor.Service.Common.IServiceConnector>();
        }

        void InitUris()
        {
        }

        /// <summary>
        /// Adds one document factory that uses a relative XAML template path; ProjectsViewModel
        /// must exist, which OnInit ensures by creating it first.
        /// </summary>
        void InitDocumentFactory()
        {
            ProjectsViewModel.Model.Factories.Add(new DocumentFactory("Report/ProjectTemplate.xaml"));
        }

        /// <summary>
        /// Caps the recent-projects list at 5; OnMainPageLoaded sets this before loading recent
        /// files and handing the list to the welcome page.
        /// </summary>
        void InitProjectsViewModel()
        {
            ProjectsViewModel.Model.RecentMaxCount = 5;
        }

        /// <summary>
        /// Runs once the main page has loaded. The proxy is resolved before anything else that may
        /// reach the network; any exception in the first block ends the method silently and skips
        /// every licence check. Builds whose application name contains "Beta" require a user name
        /// and an online role check and shut down when either fails; other builds start a
        /// background role check that can only refresh the serial id.
        /// </summary>
        public async Task OnMainPageLoaded()
        {
            try
            {
                await DeploymentManager.Instance.ResolveProxy();
                InitProjectsViewModel();
                WelcomePage.RecentProjects = ProjectsViewModel.Model.Recent;
                // Recent files are loaded before the welcome command runs, so that command sees
                // the list set on the page just above.
                LoadRecentFiles();
                // restores the backups of a crashed run and opens the files of the command line
                ProjectsViewModel.ExecuteCommand("OnWelcomePageLoaded");
            }
            catch
            {
                // Any failure above, proxy resolution included, ends the method here without a
                // message and without the login or role checks below.
                return;
            }

            // string.Contains is an ordinal, case-sensitive match, so a lowercase "beta" in the
            // name does not select this branch.
            if (DeploymentManager.Instance.ApplicationName.Contains("Beta"))
            {
                // Asks for a user name only when none is stored; NavigateTo returns a nullable
                // result, and only an explicit true copies the entered name into
                // DeploymentManager.
                if (string.IsNullOrEmpty(DeploymentManager.Instance.UserName))
                {
                    var loginViewModel = new UserLoginViewModel(true);
                    if (NavigationService.Current.NavigateTo(loginViewModel, false) == true)
                    {
                        DeploymentManager.Instance.UserName = loginViewModel.UserName;
                    }
                    // The login view model is cleared whether the dialog was confirmed or not.
                    loginViewModel.Clear();
                }
                // Checked again after the dialog: a cancelled dialog or an empty entry leads to
                // the error box and shutdown.
                if (string.IsNullOrEmpty(DeploymentManager.Instance.UserName))
                {
                    NavigationService.Current.ShowErrorMessageBox(Properties.Resources.UserNameIsEmpty);
                    // Shutdown asks the application to exit; the else branch keeps the role check
                    // from starting in that case.
                    Application.Current.Shutdown();
                }
                else
                {
                    // The request carries the user name, one fixed role name, the current serial
                    // id, the same fixed name as application and the selected culture's language
                    // code.
                    var roleVerificationRequest = new UserRoleData(DeploymentManager.Instance.UserName, new[] { "VentiCAD" }, new[] { DeploymentManager.Instance.SerialId }, "VentiCAD", CultureSelector.Instance.Culture.TwoLetterISOLanguageName);
                    var results = await LorsaRa.Common.ServerTools.Helper.CheckUserRole(roleVerificationRequest, DeploymentManager.Instance?.Proxy);
                    // Only a reply with exactly one result is acted on; null replies or replies of
                    // any other length leave everything unchanged. Valid stores the serial id sent
                    // back, NotLicenced shows an error and shuts down, and any other outcome lets
                    // the application run on.
                    if (results != null && results.Length == 1)
                    {
                        if (results[0].Result == RoleVerificationResult.Valid) DeploymentManager.Instance.SerialId = results[0].SerialId;
                        if (results[0].Result == RoleVerificationResult.NotLicenced)
                        {
                            // The error box comes before the shutdown request, so the user sees
                            // why the application closes.
                            NavigationService.Current.ShowErrorMessageBox(Properties.Resources.NoLicence);
                            Application.Current.Shutdown();
                        }
                    }
                }
            }
            else
            {
                CheckStableVentiCADRole();
            }
        }

        /// <summary>
        /// Compares the installed coil licence file in the application's Service folder with the
        /// checksum the file provider holds for the server copy, and starts a download only when
        /// NeedsToDownloadFile returns true. Without a WPF Application object nothing happens; the
        /// download result is handled by the static callback at the end of the class.
        /// </summary>
        public void CheckDorretixCoilLicenceUpdate()
        {
            var application = Application.Current;
            if (application != null)
            {
                var fileName = "myCoil.acd";
                var licenceFilePath = Path.Combine(ApplicationInfo.Instance.Folder, "Service", fileName);
                // The checksum lookup may return null, in which case null is passed as the
                // checksum to the comparison.
                var licenceFilePathWithCheckSum = DeploymentManager.Instance.FileProvider.GetPathWithCheckSum(Path.Combine("Service", fileName));
                if (DeploymentManager.Instance.FileProvider.NeedsToDownloadFile(licenceFilePath, licenceFilePathWithCheckSum?.CheckSum))
                {
                    DeploymentManager.Instance.FileProvider.DownloadFileAsync(Path.Combine("Service", fileName), OnDorretixLicenceFileDownloaded);
                }
            }
        }

        /// <summary>
        /// async void, so the caller neither waits nor sees errors; every exception is therefore
        /// caught and logged here. Without a stored user name, the application name stripped of its
        /// beta suffix stands in as user, role and application; a single Valid result updates the
        /// serial id and every other outcome is ignored.
        /// </summary>
        async void CheckStableVentiCADRole()
        {
            try
            {
                var designName = DeploymentManager.Instance.ApplicationNameWithoutBetaSufix;
                var roleVerificationRequest = new UserRoleData(DeploymentManager.Instance.UserName ?? designName, new[] { designName }, new[] { DeploymentManager.Instance.SerialId }, designName, CultureSelector.Instance.Culture.TwoLetterISOLanguageName);
                var results = await LorsaRa.Common.ServerTools.Helper.CheckUserRole(roleVerificationRequest, DeploymentManager.Instance?.Proxy);
                if (results != null && results.Length == 1)
                {
                    if (results[0].Result == RoleVerificationResult.Valid) DeploymentManager.Instance.SerialId = results[0].SerialId;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
            }
        }

        /// <summary>
        /// Cancels the closing event unconditionally, so wherever it is attached, a close raised
        /// through that event is vetoed.
        /// </summary>
        void OnMainPageClosing(object sender, CancelEventArgs e) { e.Cancel = true; }

        #region Init


        /// <summary>
        /// Creates the per-user folder under LocalApplicationData, named by the
        /// ApplicationInfo_Name setting, and its Data subfolder; folders that already exist are
        /// left untouched.
        /// </summary>
        static void InitAppDirectories()
        {
            var localDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), LorsaRa.UI.WPF.Properties.Settings.Default.ApplicationInfo_Name);
            if (!Directory.Exists(localDataFolder))
            {
                Directory.CreateDirectory(localDataFolder);
            }
            var dataFolder = Path.Combine(localDataFolder, "Data");
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }
        }

        /// <summary>
        /// Fills the shared info dictionary, which maps an option's text key to the description
        /// shown for it. Keys are enum member names from ToString, so members with equal names in
        /// different enums share one entry: Analog and Digital of both sensor enums land on the
        /// same keys, and since each pair writes the same text the result does not depend on order.
        /// </summary>
        void InitInfoKeys()
        {
            Dictionary<string, object> infoDictionary = AlvoNor.Core.Helper.InfoDictionary;
            // One description object serves both G1G2 and Gm, another both G3G4 and Gs, a third Fm
            // and Fs; each bundles a general text, the particles caught and the recommendations.
            FiltrationClassDescriptionControl.FiltrationClassDescription filtrace1 = new FiltrationClassDescriptionControl.FiltrationClassDescription(Properties.Resources.FC_G_Description, new[] { Properties.Resources.FC_Leafs, Properties.Resources.FC_Insect, Properties.Resources.FC_TextilFibers, Properties.Resources.FC_Sand, Properties.Resources.FC_FlyAsh, Properties.Resources.FC_WaterDrops, Properties.Resources.FC_Hair }, new[] { Properties.Resources.FC_G1G2_Recomendation });
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G1G2.ToString()] = filtrace1;
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.Gm.ToString()] = filtrace1;
            FiltrationClassDescriptionControl.FiltrationClassDescription filtrace2 = new FiltrationClassDescriptionControl.FiltrationClassDescription(Properties.Resources.FC_G_Description, new[] { Properties.Resources.FC_FlowerPollen, Properties.Resources.FC_Pollen, Properties.Resources.FC_Fog }, new[] { Properties.Resources.FC_G3G4_Recomendation, Properties.Resources.FC_G3G4_Recomendation2, Properties.Resources.FC_G3G4_Recomendation3, Properties.Resources.FC_G3G4_Recomendation4 });
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.G3G4.ToString()] = filtrace2;
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.Gs.ToString()] = filtrace2;
            FiltrationClassDescriptionControl.FiltrationClassDescription filtrace5 = new FiltrationClassDescriptionControl.FiltrationClassDescription(Properties.Resources.FC_F_Description, new[] { Properties.Resources.FC_Spores, Properties.Resources.FC_CementDust, Properties.Resources.FC_TheParticlesThatCauseStainsOrDust }, new[] { Properties.Resources.FC_F5_Recomendation, Properties.Resources.FC_F5_Recomendation2 });
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.F5.ToString()] = filtrace5;
            FiltrationClassDescriptionControl.FiltrationClassDescription filtrace7 = new FiltrationClassDescriptionControl.FiltrationClassDescription(Properties.Resources.FC_F_Description, new[] { Properties.Resources.FC_AccumulatedSoot, Properties.Resources.FC_TheSoCalledDustThroughTheLungs, Properties.Resources.FC_PM25Dust, Properties.Resources.FC_CementDust_FineFraction }, new[] { Properties.Resources.FC_F7F8_Recomendation, Properties.Resources.FC_F7F8_Recomendation2, Properties.Resources.FC_F7F8_Recomendation3 });
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.Fm.ToString()] = filtrace7;
            infoDictionary[LorsaRa.Products.HVAC.Components.Filter.FiltrationClasses.Fs.ToString()] = filtrace7;
            infoDictionary[AlvoNor.Products.Helper.RevolutionControl.CAV.ToString()] = Properties.Resources.RegulationCAV_Desription;
            infoDictionary[AlvoNor.Products.Helper.RevolutionControl.VAV.ToString()] = Properties.Resources.RegulationVAV_Description;
            infoDictionary[AlvoNor.Products.Helper.RevolutionControl.COP.ToString()] = Properties.Resources.RegulationCOP_Description;
            infoDictionary[AlvoNor.Products.RegulatorPlacement.TypeC.ToString()] = AlvoNor.Products.Properties.Resources.RegulatorPlacement_C_Description;
            infoDictionary[AlvoNor.Products.RegulatorPlacement.TypeD.ToString()] = AlvoNor.Products.Properties.Resources.RegulatorPlacement_D_Description;
            infoDictionary[AlvoNor.Products.NumberOfControlers.Two.ToString()] = AlvoNor.Products.Properties.Resources.RegulatorPlacement_D_Description;
            infoDictionary[AlvoNor.Products.RegulationMainSystem.ModbusRtu.ToString()] = AlvoNor.Products.Properties.Resources.RegulationMainSystem_ModbusRTU_Description;
            infoDictionary[AlvoNor.Products.RegulationMainSystem.ModbusRtuWithControler.ToString()] = AlvoNor.Products.Properties.Resources.RegulationMainSystem_ModbusRTUWithControler_Description;
            infoDictionary[AlvoNor.Products.RegulationMainSystem.ETHERNET.ToString()] = AlvoNor.Products.Properties.Resources.RegulationMainSystem_Ethernet_Description;
            infoDictionary[AlvoNor.Products.RegulationMainSystem.BACnet.ToString()] = AlvoNor.Products.Properties.Resources.RegulationMainSystem_BACnet_Description;
            infoDictionary[AlvoNor.Products.AirQualitySensor.Analog.ToString()] = AlvoNor.Products.Properties.Resources.SensorIsNotIncluded;
            infoDictionary[AlvoNor.Products.AirQualitySensor.Digital.ToString()] = AlvoNor.Products.Properties.Resources.SensorIsNotIncluded;
            infoDictionary[AlvoNor.Products.AirHumiditySensor.Analog.ToString()] = AlvoNor.Products.Properties.Resources.SensorIsNotIncluded;
            infoDictionary[AlvoNor.Products.AirHumiditySensor.Digital.ToString()] = AlvoNor.Products.Properties.Resources.SensorIsNotIncluded;
            // Unlike the other entries, "Versions" holds the deployment manager's list of
            // available versions rather than a description.
            infoDictionary["Versions"] = DeploymentManager.Instance.AvailableVersions;
        }

        /// <summary>
        /// D3D9Helper.Init runs before the factories receive its creation methods; the 2D and 3D
        /// factories get default implementations, and 2D windows requested under the "Report" key
        /// use the report variant. Clear releases this state with D3D9Helper.Clear.
        /// </summary>
        void InitRenderWindowFactory()
        {
            var renderWindowFactory2 = RenderWindowFactory<Vector2>.Instance;
            var renderWindowFactory3 = RenderWindowFactory<Vector3>.Instance;
            D3D9Helper.Init();
            renderWindowFactory2.DefaultImplementation = D3D9Helper.CreateRenderWindow2D;
            renderWindowFactory3.DefaultImplementation = D3D9Helper.CreateRenderWindow;
            renderWindowFactory2.Implementations["Report"] = D3D9Helper.CreateReportRenderWindow2D;
        }

        /// <summary>
        /// Registers the string resource managers of the libraries with
        /// ResourceValue&lt;string&gt;, so resource keys used by later setup, such as "Length",
        /// "Maker" or "Group_Technical", can be resolved; OnInit calls it right after the base for
        /// that reason.
        /// </summary>
        void InitResources()
        {
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(AlvoNor.Products.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(AlvoNor.Core.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Common.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Data.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Math.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Modelling.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Products.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Products.Electrical.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(AlvoNor.Products.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Physics.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.Physics.WPF.Properties.Resources.ResourceManager);
            LorsaRa.Common.Collections.ResourceValue<string>.AddResourceSet(LorsaRa.UI.WPF.Properties.Resources.ResourceManager);
        }

        /// <summary>
        /// Configures UI metadata of the shared dynamic properties: number formats, binding delays,
        /// display names, groups and their order, read-only and enabled flags, text converters,
        /// validation ranges and spin steps. Entries are keyed by a property's Metadata object, by
        /// the property itself or by its name.
        /// </summary>
        static void InitProperties()
        {
            AlvoNor.Core.Helper.InitProperties();

            // Standard .NET fixed-point formats: "F0" shows 1234.56 as 1235, "F1" as 1234.6 and
            // "F2" as 1234.56, so dimensions and relative humidity show whole numbers, weight and
            // temperature one decimal, and power two.
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.WidthProperty.Metadata] = "F0";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.HeightProperty.Metadata] = "F0";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.DepthProperty.Metadata] = "F0";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.InputPowerProperty.Metadata] = "F2";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.ImmediateInputPowerProperty.Metadata] = "F2";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Products.Helper.WeightProperty.Metadata] = "F1";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Physics.Flows.Helper.TemperatureProperty.Metadata] = "F1";
            LorsaRa.Common.Metadata.NumberFormat[LorsaRa.Physics.Flows.Helper.RelativeHumidityProperty.Metadata] = "F0";

            // The same delay of 250 is applied to the five requested values a user types in on a
            // branch.
            int DEFAULT_BINDING_DELAY = 250;
            LorsaRa.Common.Metadata.BindingDelay[AlvoNor.Core.Project.Branch.ExternPressureLossProperty.Metadata] = DEFAULT_BINDING_DELAY;
            LorsaRa.Common.Metadata.BindingDelay[AlvoNor.Core.Project.Branch.RequestedVolumeFlowProperty.Metadata] = DEFAULT_BINDING_DELAY;
            LorsaRa.Common.Metadata.BindingDelay[AlvoNor.Core.Project.Branch.RequestedOutputTemperatureProperty.Metadata] = DEFAULT_BINDING_DELAY;
            LorsaRa.Common.Metadata.BindingDelay[AlvoNor.Core.Project.Branch.SummerRequestedVolumeFlowProperty.Metadata] = DEFAULT_BINDING_DELAY;
            LorsaRa.Common.Metadata.BindingDelay[AlvoNor.Core.Project.Branch.WinterRequestedVolumeFlowProperty.Metadata] = DEFAULT_BINDING_DELAY;

            // Supplier and customer of a project are shown under the "Maker" and "Investor"
            // resource names.
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Data.Project.Project.SupplierProperty.Metadata, new ResourceValue<string>("Maker"));
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Data.Project.Project.CustomerProperty.Metadata, new ResourceValue<string>("Investor"));

            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.PortsProperty.Metadata, new ResourceValue<string>("PortsName"));
            // When the ports value is cloned, the stored object is treated as an
            // IList<IConnectionPort> and the result of its Clone is used.
            LorsaRa.Products.Helper.PortsProperty.CloneValueMethod = (data) => (data as IList<IConnectionPort>).Clone();
            LorsaRa.Products.Helper.InitProperties();
            LorsaRa.Products.Electrical.Helper.InitProperties();

            // Nominal revolutions and nominal and immediate power are relabelled with their own
            // resource names, after the library helpers above have run.
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.RevolutionsProperty.Metadata, new ResourceValue<string>("NominalRevolutions"));
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.InputPowerProperty.Metadata, new ResourceValue<string>("NominalOutputPower"));
            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.ImmediateInputPowerProperty.Metadata, new ResourceValue<string>("ImmediateOutputPower"));

            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Data.ItemWithNameDescription.DescriptionProperty.Metadata, new ResourceValue<string>("Memo"));

            // One ResourceValue instance is shared by all technical properties; DataSheetsUris
            // gets int.MaxValue in the property map, the highest index possible.
            var Group = LorsaRa.Common.Metadata.Group;
            var propertyGroup = new ResourceValue<string>("Group_Technical");
            Group.SetValue(LorsaRa.Products.Helper.DataSheetsUrisProperty.Metadata, propertyGroup);
            PropertiesGroupNameComparer.Instance.PropertyMap[LorsaRa.Products.Helper.DataSheetsUrisProperty.Name] = int.MaxValue;
            Group.SetValue(LorsaRa.Products.Helper.WeightProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.InputPowerProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.RevolutionsProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.ImmediateInputPowerProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.ImmediateRevolutionsProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.RatedCurrentProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.RatedVoltageProperty.Metadata, propertyGroup);
            Group.SetValue(LorsaRa.Products.Helper.VoltageFrequencyProperty.Metadata, propertyGroup);
            Group.SetValue(AlvoNor.Products.Helper.PoleCountProperty.Metadata, propertyGroup);

            // The three computed effectivity values form their own "Computation" group, which the
            // group order map below indexes at -6.
            Group.SetValue(AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty.Metadata, new ResourceValue<string>("Computation"));
            Group.SetValue(AlvoNor.Products.Helper.ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata, new ResourceValue<string>("Computation"));
            Group.SetValue(AlvoNor.Products.Helper.ImmediateHumidityEffectivityProperty.Metadata, new ResourceValue<string>("Computation"));

            LorsaRa.Common.Metadata.Name.SetValue(LorsaRa.Products.Helper.PortsProperty.Metadata, new ResourceValue<string>("PortsName"));
            // Ports are put into the dimensions group, here assigned the resource string itself
            // rather than a ResourceValue.
            Group[LorsaRa.Products.Helper.PortsProperty.Metadata] = LorsaRa.Common.Properties.Resources.Group_Dimensions;

            // Group order indices: General gets the smallest (-11) and Summer the largest (-1);
            // Dimensions and Computation share -6, so these two cannot be told apart by index.
            IDictionary<string, int> groupMap = PropertiesGroupNameComparer.Instance.GroupOrderMap;
            groupMap[LorsaRa.Common.Properties.Resources.Group_General] = -11;
            groupMap[LorsaRa.Common.Properties.Resources.Group_Technical] = -10;
            groupMap[LorsaRa.Common.Properties.Resources.Group_Settings] = -9;
            groupMap[AlvoNor.Products.Properties.Resources.Group_Construction] = -8;
            groupMap[AlvoNor.Products.Properties.Resources.MARSystem] = -7;
            groupMap[LorsaRa.Common.Properties.Resources.Group_Dimensions] = -6;
            groupMap[Properties.Resources.Computation] = -6;
            groupMap[AlvoNor.Products.Properties.Resources.Inlet] = -5;
            groupMap[AlvoNor.Products.Properties.Resources.Outlet] = -4;
            groupMap[Properties.Resources.RequestedValues] = -3;
            groupMap[Properties.Resources.Winter] = -2;
            groupMap[Properties.Resources.Summer] = -1;

            // Immediate input power is displayed in kilowatts, the same unit InitQualities sets as
            // the display unit for power.
            LorsaRa.Common.Metadata.DisplayQuality[LorsaRa.Products.Helper.ImmediateInputPowerProperty.Metadata] = Derived.Watt.Multiply(Prefixes.Kilo);

            // Property indices, keyed by property name. Equal values occur, e.g. Height and "Name"
            // both -2 and Depth and "Description" both -1, and such properties get the same index.
            Dictionary<string, int> map = PropertiesGroupNameComparer.Instance.PropertyMap;
            map["Condensation"] = 10;
            map["FluidType"] = 1;
            map[AlvoNor.Products.Helper.GlycolConcentrationProperty.Name] = 2;
            map["WaterTemperatureData"] = 3;
            map["HumidityData"] = 4;

            map[LorsaRa.Products.Helper.WidthProperty.Name] = -3;
            map[LorsaRa.Products.Helper.HeightProperty.Name] = -2;
            map[LorsaRa.Products.Helper.DepthProperty.Name] = -1;
            map[LorsaRa.Products.Helper.PortsProperty.Name] = -5;
            map["Name"] = -2;
            map["Description"] = -1;
            map["FlangeConnectorProperty0"] = -4;
            map["FlangeConnectorProperty1"] = -3;
            map["FlangeConnectorProperty2"] = -2;
            map["FlangeConnectorProperty3"] = -1;
            map[AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty.Name] = 1;
            map[AlvoNor.Products.Helper.ImmediateRecuperationEffectivityWithoutCondensationProperty.Name] = 2;
            map[AlvoNor.Products.Helper.ImmediateHumidityEffectivityProperty.Name] = 3;
            // The SFP and ErP entries use int.MaxValue minus 10, 9, 8 and 7 to stay after ordinary
            // small indices; the custom computation entry also uses int.MaxValue - 8, equal to the
            // static efficiency entry. Subtracting from int.MaxValue keeps every value inside the
            // int range.
            map[AlvoNor.Products.Helper.SFPProperty.Name] = int.MaxValue - 10;
            map[AlvoNor.Products.Helper.SFPClassProperty.Name] = int.MaxValue - 9;
            map[AlvoNor.Products.Helper.ERPStaticEfficiencyProperty.Name] = int.MaxValue - 8;
            map[AlvoNor.Products.Helper.ERPClass2015Property.Name] = int.MaxValue - 7;
            map[AlvoNor.Core.Report.ProductData.BaseItem.CustomComputationProperty.Name] = int.MaxValue - 8;
            map[AlvoNor.Products.Helper.RatedHeatingPowerProperty.Name] = 1;
            map[AlvoNor.Products.Helper.RatedCoolingPowerProperty.Name] = 2;
            map[AlvoNor.Products.Helper.OperatingHeatingCurrentProperty.Name] = 3;
            map[AlvoNor.Products.Helper.OperatingCoolingCurrentProperty.Name] = 4;
            map[AlvoNor.Products.Helper.TotalMinimalHeatingPowerProperty.Name] = 5;
            map[AlvoNor.Products.Helper.TotalNominalHeatingPowerProperty.Name] = 6;
            map[AlvoNor.Products.Helper.TotalMaximalHeatingPowerProperty.Name] = 7;
            map[AlvoNor.Products.Helper.TotalMinimalCoolingPowerProperty.Name] = 8;
            map[AlvoNor.Products.Helper.TotalNominalCoolingPowerProperty.Name] = 9;
            map[AlvoNor.Products.Helper.TotalMaximalCoolingPowerProperty.Name] = 10;
            map[AlvoNor.Products.Helper.RecomendedBreakerCurrentProperty.Name] = 11;
            map[AlvoNor.Products.Helper.PowerCableTypeProperty.Name] = 12;
            map[AlvoNor.Products.Helper.GasConnectionProperty.Name] = 13;
            map[AlvoNor.Products.Helper.LiquidConnectionProperty.Name] = 14;

            // SetIndex registers by property object rather than by name; these negative indices
            // put the inlet damper (-12) ahead of the prefilter, inlet filter, heater and cooler.
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.HasInletDamperProperty, -12);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.UsePrefilterProperty, -11);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.InletFilterProperty, -10);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.HeaterProperty, -9);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.CoolerProperty, -8);

            // int.MaxValue gives the bypass the highest index possible; the reversible direct
            // evaporator sits two below at int.MaxValue - 2.
            PropertiesGroupNameComparer.Instance.SetIndex(LorsaRa.Products.HVAC.Units.Recuperator.Specification.HasBypassProperty, int.MaxValue);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.DirectEvaporatorIsReversibleProperty.Instance, int.MaxValue - 2);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.HasOutletDamperProperty, -10);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G3.DuoventCompact2018.Specification.ExhaustFilterProperty, -8);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.HasAirMixingProperty.Property, 2);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.HasCirculationProperty.Property, 3);

            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.ExteriorDesignProperty.Property, -3);
            PropertiesGroupNameComparer.Instance.SetIndex(LorsaRa.Products.HVAC.Units.Recuperator.Specification.RoofProperty, -2);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.ConstructionProperty, 2);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.ConstructionDesignProperty, 3);
            // Control-system properties count up from int.MinValue: the regulator at int.MinValue,
            // its placement at +1, revolution control at +2, sensors from +4. The air-quality
            // sensor power and the desired CO2 concentration share +5, as do humidity sensor power
            // and desired relative humidity at +7.
            PropertiesGroupNameComparer.Instance.SetIndex(LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty, int.MinValue);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.RegulatorPlacementProperty.Property, int.MinValue + 1);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.G9.DIGIREG.Specification.RevolutionControlTypeProperty, int.MinValue + 2);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.AirQualitySensorProperty.Property, int.MinValue + 4);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.AirQualitySensorPowerProperty.Property, int.MinValue + 5);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.DesiredCO2ConcentrationProperty.Property, int.MinValue + 5);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.AirHumiditySensorProperty.Property, int.MinValue + 6);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.AirHumiditySensorPowerProperty.Property, int.MinValue + 7);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.DesiredRelativeHumidityProperty.Property, int.MinValue + 7);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.MinimalPowerInAutoModeProperty.Property, int.MinValue + 8);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.HygieneMinimumProperty.Property, int.MinValue + 9);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.NumberOfControlersProperty.Property, int.MinValue + 10);
            PropertiesGroupNameComparer.Instance.SetIndex(AlvoNor.Products.Helper.RegulationMainSystemProperty.Property, int.MinValue + 11);

            // Read-only flags mark values the user may see but not edit: filter class and content
            // here, dimensions, power and electrical data below.
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassIProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.FilterContentProperty.Metadata] = true;
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[AlvoNor.Products.Helper.FilterContentProperty.Metadata] = new DelegateConverter(v => (v as IList<string>)?.ToText());
            // The switch matches boxed int values only: 1 to 4 give the resource texts, while any
            // other number, a value of another numeric type such as a boxed long, or null gives an
            // empty string.
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[AlvoNor.Products.Helper.NumberOfCircuitsProperty.Metadata] = new DelegateConverter(delegate(object v) {
                switch(v)
                {
                    case 1:
                        return AlvoNor.Core.Properties.Resources.NumberOfCircuits_One;
                    case 2:
                        return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Two;
                    case 3:
                        return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Three;
                    case 4:
                        return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Four;
                }
                return string.Empty;
            });
            // These assignments put the regulator in the MARSystem group, the bypass in Inlet and
            // the roof in Construction, using the resource strings directly.
            Group[LorsaRa.Products.HVAC.Units.Specification.RegulatorProperty.Metadata] = AlvoNor.Products.Properties.Resources.MARSystem;
            Group[LorsaRa.Products.HVAC.Units.Recuperator.Specification.HasBypassProperty.Metadata] = AlvoNor.Products.Properties.Resources.Inlet;
            Group[LorsaRa.Products.HVAC.Units.Recuperator.Specification.RoofProperty.Metadata] = AlvoNor.Products.Properties.Resources.Group_Construction;

            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.WeightProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.DataSheetsUrisProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.WidthProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.HeightProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.DepthProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.InputPowerProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.PortsProperty.Metadata] = true;

            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.RevolutionsProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.TorqueProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.ImmediateInputPowerProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.ImmediateRecuperationEffectivityProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.ImmediateHumidityEffectivityProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.ImmediateRecuperationEffectivityWithoutCondensationProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.ImmediateRevolutionsProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.VoltageFrequencyProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.RatedVoltageProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.RatedCurrentProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Helper.IPCodeProperty.Metadata] = true;

            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlModeProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Electrical.Components.Actuator.Specification.HasReturnSpringProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Electrical.Components.Actuator.Specification.MaxValveAreaProperty.Metadata] = true;

            LorsaRa.Common.Metadata.IsReadOnly[LorsaRa.Products.Product.TypeProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.RecuperatorTypeProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.WaterPortDescriptionProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.CondensateDrainProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.PositionProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.MainCurrentProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.MainBreakerTypeProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.HeatingSectionsProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.HeaterPowerProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.HeaterVoltageProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.HeaterCurrentProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.FanCurrentProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.InletFanVoltageProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.InletFanPowerProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.OutletFanVoltageProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.OutletFanPowerProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.SSRHeaterCurrentProperty.Metadata] = true;
            LorsaRa.Common.Metadata.IsReadOnly[AlvoNor.Products.Helper.SSRHeaterCountProperty.Metadata] = true;


            // These are disabled rather than read-only: registration numbers, item id, memo and
            // producer.
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Data.Company.CompanyRegistrationNumberProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Data.Company.VATRegistrationNumberProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Data.Item.IdProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Products.Helper.MemoProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Products.Helper.ProducerProperty.Metadata] = false;
            LorsaRa.Common.Metadata.IsEnabled[LorsaRa.Data.Item.IdProperty.Metadata] = false;

            // Range validation for user input: glycol concentration, hygiene minimum and desired
            // relative humidity 0 to 100, sensor powers and minimal auto-mode power 0 to 50,
            // desired CO2 concentration 400 to 2000; the remaining arguments are passed
            // identically to every rule.
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.GlycolConcentrationProperty.Metadata] = new RangeValidationRule<double>(0, 100, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.HygieneMinimumProperty.Metadata] = new RangeValidationRule<double>(0, 100, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.AirHumiditySensorPowerProperty.Metadata] = new RangeValidationRule<double>(0, 50, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.AirQualitySensorPowerProperty.Metadata] = new RangeValidationRule<double>(0, 50, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.DesiredRelativeHumidityProperty.Metadata] = new RangeValidationRule<double>(0, 100, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.DesiredCO2ConcentrationProperty.Metadata] = new RangeValidationRule<double>(400, 2000, true, true, null, null);
            LorsaRa.Common.WPF.Metadata.ValidationRule[AlvoNor.Products.Helper.MinimalPowerInAutoModeProperty.Metadata] = new RangeValidationRule<double>(0, 50, true, true, null, null);

            // The two texts are passed in order, open/close first and continuous second.
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlModeProperty.Metadata] = EnumToTextConverter.Create<LorsaRa.Products.Electrical.Components.Actuator.Specification.ControlMode>(new[] {
                LorsaRa.Products.Electrical.Properties.Resources.ActuatorControlModeOpenClose,
                LorsaRa.Products.Electrical.Properties.Resources.ActuatorControlModeContinuous
            });
            // Boolean properties are shown as text through the shared BoolToTextConverter; the
            // water mixing valve design converter is created from its enum type.
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[LorsaRa.Products.Electrical.Components.Actuator.Specification.HasReturnSpringProperty.Metadata] = BoolToTextConverter.Instance;
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[AlvoNor.Products.Helper.ERPClass2015Property.Metadata] = BoolToTextConverter.Instance;
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification.IsReversibleProperty.Metadata] = BoolToTextConverter.Instance;
            LorsaRa.UI.WPF.PropertyDefinitions.Metadata.ToTextConverter[AlvoNor.Products.Helper.WaterMixingValveDesignProperty.Metadata] = EnumToTextConverter.Create(typeof(AlvoNor.Products.WaterMixingValveDesign));


            // Spin steps: temperatures move by 1, relative humidities by 5.0 and the extern
            // pressure loss by 50.0 per step, while the requested volume flow uses the fractional
            // step set here.
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.RequestedVolumeFlowProperty.Metadata] = 0.027777777777777776;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.SummerRequestedTemperatureProperty.Metadata] = 1;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.WinterRequestedTemperatureProperty.Metadata] = 1;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.WinterInletInputTemperatureProperty.Metadata] = 1;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.SummerInletInputTemperatureProperty.Metadata] = 1;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.WinterInletInputRelativeHumidityProperty.Metadata] = 5.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.SummerInletInputRelativeHumidityProperty.Metadata] = 5.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Core.Helper.ExternPressureLossProperty.Metadata] = 50.0;
        }

        /// <summary>
        /// Spin steps for the water-temperature, hygiene, evaporation, condensation and glycol
        /// inputs are 1.0. The transport module's first three property columns share the table
        /// width in star proportions 0.5 : 0.3 : 0.2, i.e. half, three tenths and a fifth of the
        /// space left to them; TransportModule.Properties must hold at least three entries, or the
        /// indexing throws.
        /// </summary>
        void InitPropertiesWPF()
        {
            LorsaRa.Common.Metadata.StepChange[WaterTemperatureDataViewModel.InputTemperatureIProperty.Metadata] = 1.0;
            LorsaRa.Common.Metadata.StepChange[WaterTemperatureDataViewModel.TemperatureDifferenceIProperty.Metadata] = 1.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Products.Helper.HygieneMinimumProperty.Metadata] = 1.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Products.Helper.EvaporationTemperatureProperty.Metadata] = 1.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Products.Helper.CondensationTemperatureProperty.Metadata] = 1.0;
            LorsaRa.Common.Metadata.StepChange[AlvoNor.Products.Helper.GlycolConcentrationProperty.Metadata] = 1.0;
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[AlvoNor.Core.Report.TransportModule.Properties[0].Metadata] = new GridLength(0.5, GridUnitType.Star);
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[AlvoNor.Core.Report.TransportModule.Properties[1].Metadata] = new GridLength(0.3, GridUnitType.Star);
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[AlvoNor.Core.Report.TransportModule.Properties[2].Metadata] = new GridLength(0.2, GridUnitType.Star);
        }

        /// <summary>
        /// Checks every given property against the five calculation contexts: summer and winter
        /// with and without recuperation, plus winter without recuperation and direct evaporation.
        /// CallStaticConstructors passes 13 properties, so 65 ForContext lookups run, and the first
        /// null throws and aborts the data-source opening.
        /// </summary>
        private void InitContextualDynamicProperties(params DynamicProperty[] properties)
        {
            string[] contexts = new[]
            {
                Contexts.SummerContextId,
                Contexts.WinterContextId,
                Contexts.SummerWithoutRecuperationContextId,
                Contexts.WinterWithoutRecuperationContextId,
                Contexts.WinterWithoutRecuperationAndDirectEvaporationId
            };
            // The outer loop runs over contexts, so a property missing in the summer context
            // throws before any winter context is tried.
            foreach (var context in contexts)
            {
                foreach (var property in properties)
                {
                    if (property.ForContext(context) == null)
                    {
                        throw new Exception("Static constructor exception");
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the recent-project list in Recent.db inside a folder named after
        /// DeploymentManager.ApplicationName under LocalApplicationData, creating the folder when
        /// needed, and hands the writable source to the view model's asynchronous loader; its
        /// result is not awaited here.
        /// </summary>
        void LoadRecentFiles()
        {
            var appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DeploymentManager.Instance.ApplicationName);
            if (!Directory.Exists(appDataFolder)) Directory.CreateDirectory(appDataFolder);
            IDataSourceWritable writableDataSource = LorsaRa.Data.Project.ProjectsViewModel.CreateXMLRecentFileDataSource(Path.Combine(appDataFolder, "Recent.db"));
            ProjectsViewModel.LoadRecentFilesAsync(writableDataSource);
        }

        /// <summary>
        /// Declares the "Main" settings group with the default request values, input conditions and
        /// backup options; these are what StoreApplicationSettingsString serializes at exit.
        /// </summary>
        void InitApplicationSettings()
        {
            ApplicationSettings.Instance.AddGroup("Main", LorsaRa.Common.Properties.Resources.Group_General);
            ApplicationSettings.Instance.AddProperties("Main", new DynamicProperty[]{
                AlvoNor.Core.Helper.WinterRequestedTemperatureProperty, AlvoNor.Core.Helper.SummerRequestedTemperatureProperty, AlvoNor.Core.Helper.RequestedVolumeFlowProperty,
                AlvoNor.Core.Helper.WinterInletInputTemperatureProperty, AlvoNor.Core.Helper.SummerInletInputTemperatureProperty, AlvoNor.Core.Helper.WinterInletInputRelativeHumidityProperty,
                AlvoNor.Core.Helper.SummerInletInputRelativeHumidityProperty, AlvoNor.Core.Helper.ExternPressureLossProperty,
                AlvoNor.Core.Helper.PersistentBackupsFolderProperty, AlvoNor.Core.Helper.PersistentBackupDelayProperty
            });
        }

        /// <summary>
        /// Sends the e-mail prepared by the projects view model: it gets an SMTP client from the
        /// initialization singleton, attaches the file named in the data, sends synchronously and
        /// confirms with a message box. The using blocks dispose client and message, and any
        /// failure, from building the message to sending it, is logged and reported with an error
        /// box instead of escaping the event.
        /// </summary>
        void OnProjectsViewModelEmailPrepared(object sender, ValueEventArgs<ProjectsViewModel.EmailData> e)
        {
            try
            {
                var emailData = e.Value;
                using (var smtp = AppInitialization.Instance.CreateSmtpClient())
                {
                    using (var mail = new MailMessage(emailData.From, emailData.To, emailData.Subject
                        , emailData.Body))
                    {
                        // The attachment is created from the path in emailData.Attachment; a
                        // problem with that file surfaces as an exception that the catch below
                        // handles.
                        mail.Attachments.Add(new Attachment(emailData.Attachment));
                        smtp.Send(mail);
                    }
                }
                NavigationService.Current.ShowMessageBox(new MessageBoxData(Properties.Resources.SendingEmailSucceded, ApplicationInfo.Instance.Name, LorsaRa.Common.MVVM.BradazaMessageBoxButton.Ok, LorsaRa.Common.MVVM.BradazaMessageBoxImage.Information, LorsaRa.Common.MVVM.BradazaMessageBoxResult.None));
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
                NavigationService.Current.ShowErrorMessageBox(Properties.Resources.SendingEmailFailed);
            }
        }

        #region Startup settings 1 (stored to appsettings global file)
        /// <summary>
        /// Serializes ApplicationSettings to XML text with the configured writer and stores it as a
        /// single ValueUserSettings&lt;string&gt; named "Settings" under the "ApplicationSettings"
        /// key, replacing any earlier entry; Clear calls it before the user settings are
        /// serialized.
        /// </summary>
        void StoreApplicationSettingsString()
        {
            var appSettingsString = LorsaRa.Common.XML.Helper.SerializeToString(ApplicationSettings.Instance, UserSettingsWriter);
            UserSettings["ApplicationSettings"] = new IUserSettings[]{
                new ValueUserSettings<string>("Settings", appSettingsString)
            };
        }

        /// <summary>
        /// Reverses StoreApplicationSettingsString: takes the first entry stored under
        /// "ApplicationSettings" and, if it is a ValueUserSettings&lt;string&gt;, feeds its XML
        /// through UserSettingsReader. A missing key, an empty list or an entry of another type
        /// leaves the current settings unchanged.
        /// </summary>
        void ReadApplicationSettingsString()
        {
            IEnumerable<IUserSettings> userSettings;
            if (UserSettings.TryGetValue("ApplicationSettings", out userSettings))
            {
                var settings = userSettings.FirstOrDefault() as ValueUserSettings<string>;
                if (settings != null)
                {
                    using (var reader = new XmlTextReader(new StringReader(settings.Value)))
                    {
                        // DTD processing is prohibited and no resolver is set, so the settings
                        // text cannot pull in document type definitions or external resources
                        // while it is parsed.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.XmlResolver = null;
                        // Read comes before Deserialize; the activators and parsers added in
                        // InitializeUserSettingsReader are what the reader has for rebuilding the
                        // settings types.
                        UserSettingsReader.Read(reader);
                        UserSettingsReader.Deserialize();
                    }
                }
            }
        }
        #endregion

        #endregion StareUp

        void InitBugReporting()
        {
        }

        #endregion properties

        /// <summary>
        /// Reacts only to ServerDataState changes that reach DownloadComplete; it detaches before
        /// starting the licence check, so later changes cannot repeat it.
        /// </summary>
        private void OnDeploymentManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeploymentManager.ServerDataState))
            {
                if (DeploymentManager.Instance.ServerDataState == ServerDataState.DownloadComplete)
                {
                    DeploymentManager.Instance.PropertyChanged -= OnDeploymentManagerPropertyChanged;
                    CheckDorretixCoilLicenceUpdate();
                }
            }
        }

        /// <summary>
        /// Download callback for the coil licence file; its work is queued with BeginInvoke on
        /// Dispatcher.CurrentDispatcher, the dispatcher of the thread running the callback. A
        /// failed download only shows an error, while a successful one informs the user and then
        /// copies the file into the application's Service folder through an elevated cmd copy.
        /// </summary>
        private static void OnDorretixLicenceFileDownloaded(string fileName, bool success)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(() =>
            {
                if (success == false)
                {
                    NavigationService.Current.ShowErrorMessageBox(Properties.Resources.DorretixCoilLicenceFileDownloadFailed);
                    return;
                }

                NavigationService.Current.ShowMessageBox(Properties.Resources.DorretixCoilLicenceReadyToInstall, ApplicationInfo.Instance.Name, BradazaMessageBoxButton.Ok, BradazaMessageBoxImage.Information, BradazaMessageBoxResult.Ok);
                try
                {
                    // The source is the downloaded copy's full path from the file provider, and
                    // the target is the Service folder location that the update check compares
                    // against.
                    var licenceFilePath = DeploymentManager.Instance.FileProvider.GetFullPath(fileName);
                    var installedFilePath = Path.Combine(ApplicationInfo.Instance.Folder, "Service", fileName);
                    // A double quote in either path would end the quoted arguments early, so such
                    // paths stop the installation silently.
                    if (licenceFilePath?.Contains('"') == true || installedFilePath.Contains('"'))
                    {
                        return;
                    }
                    // Verb "runas" with UseShellExecute asks Windows to run the command elevated,
                    // which shows a consent prompt; /C makes cmd exit after the copy.
                    ProcessStartInfo licenceInstaller = new ProcessStartInfo()
                    {
                        FileName = "cmd.exe",
                        Arguments = "/C copy \"" + licenceFilePath + "\" \"" + installedFilePath + "\"",
                        UseShellExecute = true,
                        Verb = "runas"
                    };
                    // Process.Start returns without waiting for the copy to finish; if the user
                    // declines elevation it throws, typically a Win32Exception, which the catch
                    // logs.
                    Process.Start(licenceInstaller);
                }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.AddException(ex);
                }
            });
        }
    }


}
