/*
 * Extends the base projects view model with periodic document backups, report printing, a help
 * file, login and logout, and sending the current project by e-mail. Two DispatcherTimers feed
 * SaveBackups. A fixed five-minute timer writes to the deployment backup directory. An optional
 * timer takes its interval and folder from application settings and is rebuilt on every settings
 * change. Both write each changed document under one backup file name, which is generated once by
 * GenerateBackupFileName and stored on the project. On the first welcome page load, command-line
 * files are processed and leftover backup files are reopened. Clear detaches from the singletons
 * and stops both timers.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Documents;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Reports;
using LorsaRa.Common.ServerTools;
using LorsaRa.Common.WPF;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core;
using AlvoNor.Core.Project;
using AlvoNor.Core.WPF;
using AlvoNor.Core.WPF.Report;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using ReportViewViewModel = AlvoNor.Core.WPF.Report.ReportViewViewModel;

namespace AlvoNor.Core.WPF.Project
{
    public class ProjectsViewModel : LorsaRa.Data.Project.ProjectsViewModel
    {
        /// <summary>
        /// Fixed five-minute backup timer into the deployment backup directory; set to null by
        /// Clear, after which BackupTimeSpan reports TimeSpan.MaxValue.
        /// </summary>
        private DispatcherTimer _projectBackupTimer;
        /// <summary>
        /// Created lazily by SetupPersistentBackupTimer only while the configured delay is
        /// positive; null when the delay is zero or negative, or after Clear.
        /// </summary>
        private DispatcherTimer _projectPersistentBackupTimer; 
        /// <summary>
        /// Makes OnWelcomePageLoaded do its command-line and backup recovery work only once per
        /// instance, however often the page loads.
        /// </summary>
        private bool _welcomePageLoaded = false;

        /// <summary>
        /// Both singletons outlive this view model, so the subscriptions made here keep it
        /// reachable until Clear removes them. When DeploymentManager.Instance is null no handler
        /// is attached, and Clear makes the same null check before detaching.
        /// </summary>
        public ProjectsViewModel()
        {
            // Set backup timer that save documents changes
            _projectBackupTimer = new DispatcherTimer();
            // Arguments are days, hours, minutes, seconds and milliseconds, so the interval is 5
            // minutes.
            _projectBackupTimer.Interval = new TimeSpan(0, 0, 5, 0, 0);
            _projectBackupTimer.Tick += OnBackupTimerTick;
            _projectBackupTimer.Start();

            // Applies the persistent-backup settings as they are at construction; later changes
            // arrive through OnApplicationSettingsPropertyChanged.
            SetupPersistentBackupTimer();

            ApplicationSettings.Instance.PropertyChanged += OnApplicationSettingsPropertyChanged;

            if (DeploymentManager.Instance != null)
                DeploymentManager.Instance.PropertyChanged += OnDeploymentManagerPropertyChanged;
        }

        /// <summary>
        /// Event raised when user click on toolbar button Sent data to DTB 
        /// </summary>
        public event EventHandler<ValueEventArgs<EmailData>> EmailPrepared;

        /// <summary>
        /// TimeSpan.MaxValue means the timer no longer exists. Setting a value then has no effect,
        /// because nothing recreates this timer after Clear.
        /// </summary>
        public TimeSpan BackupTimeSpan
        {
            get
            {
                if (_projectBackupTimer == null)
                {
                    return TimeSpan.MaxValue;
                }
                else
                {
                    return _projectBackupTimer.Interval;
                }
            }
            set
            {
                if (_projectBackupTimer != null)
                {
                    _projectBackupTimer.Interval = value;
                }
            }
        }

        /// <summary>
        /// The interval set here lasts only until the next settings change, because
        /// SetupPersistentBackupTimer overwrites it with the configured delay. After the timer is
        /// removed the getter returns TimeSpan.MaxValue and the setter has no effect.
        /// </summary>
        public TimeSpan PersistentBackupTimeSpan
        {
            get
            {
                if (_projectPersistentBackupTimer == null)
                {
                    return TimeSpan.MaxValue;
                }
                else
                {
                    return _projectPersistentBackupTimer.Interval;
                }
            }
            set
            {
                if (_projectPersistentBackupTimer != null)
                {
                    _projectPersistentBackupTimer.Interval = value;
                }
            }
        }

        private string _loginButtonText;
        /// <summary>
        /// Bound text of the login button, recomputed by UpdateLoginButtonText from the current
        /// user name and hover state.
        /// </summary>
        public string LoginButtonText
        {
            get { return _loginButtonText; }
            set { SetValue(nameof(LoginButtonText), _loginButtonText != value, value, ref _loginButtonText); }
        }

        /// <summary>
        /// Driven by the OnMouseEnter and OnMouseLeave commands. DoOnPropertyChanged recomputes
        /// LoginButtonText when this property is reported as changed, so hovering swaps the user
        /// name for the logout text.
        /// </summary>
        private bool _isMouseOverButton;
        public bool IsMouseOverButton
        {
            get { return _isMouseOverButton; }
            set { SetValue(nameof(IsMouseOverButton), _isMouseOverButton != value, value, ref _isMouseOverButton); }
        }

        public override void Clear()
        {
            base.Clear();

            // Detaching here stops settings changes from rebuilding a timer on a view model that
            // has been cleared.
            ApplicationSettings.Instance.PropertyChanged -= OnApplicationSettingsPropertyChanged;

            if (DeploymentManager.Instance != null)
                DeploymentManager.Instance.PropertyChanged -= OnDeploymentManagerPropertyChanged;

            if (_projectBackupTimer != null)
            {
                _projectBackupTimer.Stop();
                _projectBackupTimer.Tick -= OnBackupTimerTick;
                // Nulling the field also makes BackupTimeSpan return TimeSpan.MaxValue and ignore
                // writes from then on.
                _projectBackupTimer = null;
            }

            if (_projectPersistentBackupTimer != null)
            {
                _projectPersistentBackupTimer.Stop();
                _projectPersistentBackupTimer.Tick -= OnPersistentBackupTimerTick;
                _projectPersistentBackupTimer = null;
            }
        }

        /// <summary>
        /// Three outcomes. With no user name the button shows the login text. With a user and the
        /// mouse over the button it shows the logout text. With a user and no hover it shows the
        /// user name.
        /// </summary>
        public void UpdateLoginButtonText()
        {
            LoginButtonText = string.IsNullOrEmpty(DeploymentManager.Instance.UserName)
                ? LorsaRa.Common.Properties.Resources.Login
                : IsMouseOverButton
                    ? LorsaRa.Common.Properties.Resources.Logout
                    : DeploymentManager.Instance.UserName;
        }

        public override IViewModel CreateProjectViewModel(IDocument document)
        {
            // If the document data is not this project type, the view model is still created but
            // its Model is null.
            return new ProjectViewModel { Model = document.Data as AlvoNor.Core.Project.Project };
        }

        /// <summary>
        /// Returns null only for a null document; otherwise it always returns a file name ending in
        /// ".edv" that does not exist in any of the given folders at the time of the call.
        /// </summary>
        public static string GenerateBackupFileName(IDocument document, params string[] folders)
        {
            if (document == null)
            {
                return null;
            }

            // The document name is preferred; the project's current name is used only when the
            // document name is null or empty.
            string filename = document.Name;
            if (string.IsNullOrEmpty(filename))
                filename = (document.Data as AlvoNor.Core.Project.Project)?.Name?.Current;

            // create file name if project name is empty
            if (string.IsNullOrEmpty(filename))
            {
                // With neither name available, the resource text for a new project plus ".edv"
                // becomes the base name, for example "<NewProject>.edv".
                filename = LorsaRa.Common.Properties.Resources.NewProject + ".edv";
            }
            else if (!filename.EndsWith(".edv"))
            {
                // The suffix test is case-sensitive, so "Hall.EDV" becomes "Hall.EDV.edv".
                filename += ".edv";
            }

            // Removes the four characters of ".edv". For example, "Hall.edv" gives the base
            // "Hall", so the candidates tried are "Hall.edv", then "Hall_2.edv", then
            // "Hall_3.edv".
            string name = filename.Substring(0, filename.Length - 4);

            // check if file name already exists
            int index = 2;
            // The loop probes the folders until a name free in all of them is found, so an existing
            // backup file of another project is never overwritten. The check and the later write are
            // separate steps, so the name is only free at the moment of the check.
            while (folders.Any(folder => !string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, filename))))
            {
                // Null or empty folders are skipped by the test above. With no usable folder the
                // first candidate is returned unchanged.
                filename = $"{name}_{index++}.edv";
            }

            return filename;
        }

        /// <summary>
        /// Commands are registered under string keys. OnLoginLogout looks up "Login" and "Logout"
        /// by those exact keys, so renaming a key here breaks that lookup.
        /// </summary>
        protected override void InitCommands()
        {
            base.InitCommands();

            Commands.Add<object>(OnPrint, OnCanPrint, "Print", LorsaRa.UI.WPF.Properties.Resources.ReportPrint_PrintCommand);
            Commands.Add<object>(OnHelp, null, "Help", LorsaRa.UI.WPF.Properties.Resources.CommandHelper_HelpCommand);
            // The method name serves as both the command key and its display text, so the view has
            // to bind to it by that name.
            Commands.Add(OnWelcomePageLoaded, null, nameof(OnWelcomePageLoaded), nameof(OnWelcomePageLoaded));
            Commands.Add(OnSendToDTB, OnCanSendToDTB, "SendToDTB", Core.Properties.Resources.SendToDTB);
            Commands.Add(OnLoginLogout, null, "LoginLogout", null);
            Commands.Add(OnLogin, OnCanLogin, "Login", LorsaRa.Common.Properties.Resources.Login);
            Commands.Add(OnLogout, OnCanLogout, "Logout", LorsaRa.Common.Properties.Resources.Logout);
            Commands.Add(OnMouseEnter, null, nameof(OnMouseEnter), null);
            Commands.Add(OnMouseLeave, null, nameof(OnMouseLeave), null);
            Commands.Add(OnSettings, null, "Settings", LorsaRa.Common.Properties.Resources.Group_Settings);
        }

        /// <summary>
        /// The base handling runs first, then a hover change updates the button text.
        /// </summary>
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(IsMouseOverButton))
                UpdateLoginButtonText();
        }

        /// <summary>
        /// Every settings property change, related or not, runs SetupPersistentBackupTimer. Because
        /// that stops and restarts the timer, frequent settings edits keep pushing the next
        /// persistent backup further out.
        /// </summary>
        private void OnApplicationSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupPersistentBackupTimer();
        }

        /// <summary>
        /// The help file path is the application folder, the fixed prefix and the two-letter code
        /// of the current culture, so "de-DE" picks the file ending in "de.pdf". There is no
        /// fallback language; a missing file shows the open-failed error instead.
        /// </summary>
        private void OnHelp(object parameter)
        {
            string file = ApplicationInfo.Instance.Folder + @"\Data\VentiCAD_";
            file += System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            file += ".pdf";

            if (!File.Exists(file))
            {
                NavigationService.Current.ShowErrorMessageBox(LorsaRa.Common.Properties.Resources.Documents_OpenFailed);
                return;
            }

            // UseShellExecute makes the operating system open the PDF with its associated viewer
            // rather than trying to run it as a program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
        }

        private bool OnCanPrint(object parameter)
        {
            return Model != null && Model.Current?.Data is Core.Project.Project;
        }

        /// <summary>
        /// Printing has two phases. It first waits for any running data-file downloads to finish,
        /// showing a cancellable background task. It then builds the report for the current project
        /// and navigates to the report view. Cancelling the wait abandons the print.
        /// </summary>
        private async void OnPrint(object parameter)
        {
            // wait for files download
            if (DeploymentManager.Instance.FileProvider.IsDownloadingFiles())
            {
                var tokenSource = new CancellationTokenSource();
                // The task is created here but not started. It is passed by ref to
                // BackgroundTaskViewModel.Create together with the background and main-thread
                // schedulers. The loop polls the download state every 250 ms.
                var task = new Task(
                    () =>
                    {
                        while (DeploymentManager.Instance.FileProvider.IsDownloadingFiles())
                        {
                            Thread.Sleep(250);

                            if (tokenSource.Token.IsCancellationRequested)
                            {
                                // Throwing here makes the awaited task end as cancelled, so the
                                // print does not proceed.
                                tokenSource.Token.ThrowIfCancellationRequested();
                            }
                        }
                    }, tokenSource.Token);

                var taskmodel = BackgroundTaskViewModel.Create(ref task, ApplicationInfo.Instance.Name, Core.Properties.Resources.DownloadingDataFiles, tokenSource, AppInitialization<AlvoNorInitialization>.Instance.BackgroundTaskScheduler, AppInitialization<AlvoNorInitialization>.Instance.MainThreadTaskScheduler);
                NavigationService.Current.NavigateTo(taskmodel, false);
                try
                {
                    await task;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }

            // The factory comes from the application-wide ProjectsViewModel, not necessarily this
            // instance. Without a DocumentFactory the print ends silently.
            var factory = AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel.Model.Factories.OfType<DocumentFactory>().FirstOrDefault();
            if (factory == null)
            {
                return;
            }

            // Model.Current may have changed while waiting, so the document and its project are
            // checked again here.
            IDocument document = Model.Current;
            if (!(document?.Data is Core.Project.Project))
            {
                return;
            }
            LorsaRa.UI.WPF.Reports.Report report = factory.CreateReport(document);
            if (report == null)
            {
                return;
            }

            var project = document.Data as Core.Project.Project;

            // update all project report's html context
            project.UpdateReportContent();

            // The print job is named after the current document's file name, computed by the base
            // class's GetFileName.
            ReportViewViewModel view = new ReportViewViewModel { JobDescription = GetFileName(Model.Current) };
            view.ReportSettings = project.ReportSettings;
            view.Model = project;
            view.Report = report;
            // XPS is the only export offered in this view.
            view.Exports.Add(new LorsaRa.UI.WPF.Reports.XpsReportExport());

            NavigationService.Current.NavigateTo(view, false);
        }

        private void OnWelcomePageLoaded()
        {
            // process file names on the command line only on the first run
            if (!_welcomePageLoaded)
            {
                _welcomePageLoaded = true;
                // Command-line files are processed before backups are reopened, so both sets end
                // up open in that order.
                ProcessCommandLine();
                OpenProjectsFromBackupFolder();
            }
        }

        /// <summary>
        /// Any failure while listing or opening backups is only logged, and startup continues
        /// without recovered documents.
        /// </summary>
        private void OpenProjectsFromBackupFolder()
        {
            try
            {
                // first process backup files
                if (Directory.Exists(DeploymentManager.Instance.BackupDirectory))
                {
                    // Every file in the backup directory is taken, whatever its extension. A
                    // single warning is shown, then all files are opened in one Model.Open call.
                    string[] files = Directory.EnumerateFiles(DeploymentManager.Instance.BackupDirectory).ToArray();
                    if (files.Length > 0)
                    {
                        NavigationService.Current.ShowMessageBox(AlvoNor.Core.Properties.Resources.BackupFilesFound, ApplicationInfo.Instance.Name, BradazaMessageBoxButton.OK, BradazaMessageBoxImage.Warning);
                        var folder = files.Select(file => new Uri(file)).ToArray();
                        Model.Open(true, folder);
                    }
                }
            }
            catch (Exception error)
            {
                ApplicationLog.Instance.AddException(error);
            }
        }

        private bool OnCanSendToDTB()
        {
            // A null role value counts as no role. OnDeploymentManagerPropertyChanged re-evaluates
            // this when the role changes.
            return Model.Current != null && (DeploymentManager.Instance.UserHasAlvonorRole ?? false);
        }
        /// <summary>
        /// Offers to save an unsaved or new document, then builds a plain-text summary of the
        /// project. It raises EmailPrepared with the saved project file as the attachment. If the
        /// user declines to save a new document it has no Uri, and the method returns without
        /// sending. A changed but previously saved document is sent as its last saved file.
        /// </summary>
        private void OnSendToDTB()
        {
            IDocument document = Model.Current;

            // document should be saved
            if (document.IsChanged || document.IsNew)
            {
                MessageBoxData question = new MessageBoxData(
                    string.Format(LorsaRa.Common.Properties.Resources.UIDocuments_ShouldSaveChangesBeforeCloseFormat, document.Name ?? string.Empty),
                    ApplicationInfo.Instance.Name,
                    BradazaMessageBoxButton.YesNo,
                    BradazaMessageBoxImage.Question);
                if (NavigationService.Current.ShowMessageBox(question) == BradazaMessageBoxResult.Yes)
                {
                    // Saving goes through the shared Save command, so this follows whatever save
                    // flow that command defines, including the case where the user backs out.
                    ExecuteCommand(Core.WPF.Commands.CommonCommands.Save);
                }
            }

            // document should have been saved, so URI could not be null
            if (document.Uri == null)
                return;

            var project = document.Data as AlvoNor.Core.Project.Project;
            // An empty user e-mail falls back to the fixed sender address.
            string from = DeploymentManager.Instance.UserEmail;
            if (string.IsNullOrEmpty(from))
                from = "code@vendor.example";
            StringBuilder strBuilder = new StringBuilder();
            // The body text uses fixed labels that do not depend on the current UI culture.
            strBuilder.AppendLine($"Zasláno od uživatele: {DeploymentManager.Instance.UserName}");

            strBuilder.AppendLine("Vlastnosti projektu:");
            strBuilder.AppendLine($"Číslo nabídky: {project.Value<string>(Core.Helper.OfferNumberProperty)}");
            strBuilder.AppendLine($"Název: {project.Name?.Current}");
            strBuilder.AppendLine($"Popis: {project.Description?.Current}");
            strBuilder.AppendLine($"Poznámka: {project.Memo?.Current}");
            strBuilder.AppendLine($"Datum: {project.Date.ToShortDateString()}");
            strBuilder.AppendLine();

            strBuilder.AppendLine("Zhotovitel:");
            strBuilder.AppendLine($"Společnost: {(project.Supplier as LorsaRa.Data.Company)?.Name?.Current}");
            strBuilder.AppendLine();

            strBuilder.AppendLine($"Lokalita: {project.Location?.Name}");
            strBuilder.AppendLine();

            // Products are numbered from 1, so Products[0] is listed as device 1. A product with
            // an HVAC unit shows its type. Otherwise it shows all component types joined by "\n",
            // not by the Environment.NewLine that AppendLine uses.
            for (int i = 0; i < project.Products.Count; i++)
            {
                var product = project.Products[i];
                if (project.Products[i].HVACUnit != null)
                {
                    strBuilder.AppendLine($"Zařízení {i+1}: {project.Products[i].HVACUnit.Type}");
                }
                else
                {
                    strBuilder.AppendLine($"Zařízení {i+1}: {project.Products[i].AllComponents.ToText(x => x.Type?.Current, "\n")}");
                }
                
                // The supply-side section lists required and achieved volume flow and the required
                // temperature. The external pressure pair appears only when the branch has a fan
                // pressure characteristic. The required pressure is formatted from
                // ExternPressureLoss rather than read through GetPropertyValue.
                if (product.AirInletBranch != null)
                {
                    var requiredVolumeFlow = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.RequestedVolumeFlowProperty, product.AirInletBranch, null, false);
                    var actualVolumeFlow = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.VolumeFlowProperty, product.AirInletBranch);
                    var requiredPressure = LorsaRa.UI.WPF.PropertyDefinitions.Helper.FormatValue(product.AirInletBranch.ExternPressureLoss, Branch.ExternPressureLossProperty.Metadata, product.AirInletBranch);
                    var actualPressure = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.OutputPressureProperty, product.AirInletBranch);
                    var requiredTemperature = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.RequestedOutputTemperatureProperty, product.AirInletBranch);
                    strBuilder.AppendLine();
                    strBuilder.AppendLine("Požadované / dosažené hodnoty - přívod");
                    strBuilder.AppendLine($"Objemový průtok: {requiredVolumeFlow} / {actualVolumeFlow}");
                    if (product.AirInletBranch.FanPressureCharacteristic != null)
                    {
                        strBuilder.AppendLine($"Externí tlak: {requiredPressure} / {actualPressure}");
                    }
                    strBuilder.AppendLine($"Požadovaná teplota: {requiredTemperature}");
                }

                // The exhaust side lists the same values as the supply side, except that it has no
                // temperature line.
                if (product.AirOutletBranch != null)
                {
                    var requiredVolumeFlow = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.RequestedVolumeFlowProperty, product.AirOutletBranch, null, false);
                    var actualVolumeFlow = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.VolumeFlowProperty, product.AirOutletBranch);
                    var requiredPressure = LorsaRa.UI.WPF.PropertyDefinitions.Helper.FormatValue(product.AirOutletBranch.ExternPressureLoss, Branch.ExternPressureLossProperty.Metadata, product.AirOutletBranch);
                    var actualPressure = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(Branch.OutputPressureProperty, product.AirOutletBranch);
                    strBuilder.AppendLine();
                    strBuilder.AppendLine("Požadované / dosažené hodnoty - odvod");
                    strBuilder.AppendLine($"Objemový průtok: {requiredVolumeFlow} / {actualVolumeFlow}");
                    if (product.AirOutletBranch.FanPressureCharacteristic != null)
                    {
                        strBuilder.AppendLine($"Externí tlak: {requiredPressure} / {actualPressure}");
                    }
                }

                strBuilder.AppendLine();

                // The test is an exact string comparison against the current resource text of the
                // warning. A warning stored in another language would not match and would be
                // reported as compliant.
                if (product.Warnings.Any(w => w.Current == Core.Properties.Resources.ERPLimitWarning2018))
                {
                    strBuilder.AppendLine("Nevyhovuje požadavkům nařízení EK 1253 / 2014, ErP 2018");
                }
                else
                {
                    strBuilder.AppendLine("Vyhovuje požadavkům nařízení EK 1253 / 2014, ErP 2018");
                
                }
                strBuilder.AppendLine();
                strBuilder.AppendLine();
            }


            // setup data
            var data = new EmailData
            {
                From = from,
                To = "sales@customer.example",
                Subject = "VentiCAD projekt",
                Body = strBuilder.ToString(),
                Attachment = document.Uri.LocalPath,
            };

            // notify view model - the main view should use it to send the data
            EmailPrepared?.Invoke(this, new ValueEventArgs<EmailData>(data));
        }

        private void OnBackupTimerTick(object sender, EventArgs e)
        {
            // The deployment backup directory is read on each tick, so a changed directory is used
            // from the next tick onward.
            SaveBackups(DeploymentManager.Instance.BackupDirectory);
        }

        private void OnPersistentBackupTimerTick(object sender, EventArgs e)
        {
            // The folder setting is read on each tick, so changing the folder takes effect without
            // rebuilding the timer.
            SaveBackups(ApplicationSettings.Instance.GetValue<string>(Core.Helper.PersistentBackupsFolderProperty));
        }

        /// <summary>
        /// Nothing happens without a model or a folder name. A folder that cannot be created aborts
        /// the whole run after logging. Per-document failures are logged and the loop moves on.
        /// Only changed documents are backed up, and a document whose data is not a project fails
        /// inside the try and is logged.
        /// </summary>
        private void SaveBackups(string backupFolder)
        {
            if (Model == null || string.IsNullOrEmpty(backupFolder))
                return;

            // create folder if needed
            try
            {
                if (!Directory.Exists(backupFolder))
                    Directory.CreateDirectory(backupFolder);
            }
            catch (Exception error)
            {
                ApplicationLog.Instance.AddException(error);
                return;
            }

            foreach (var item in Model)
            {
                if (item.IsChanged)
                {
                    var project = item.Data as AlvoNor.Core.Project.Project;

                    try
                    {
                        // update backup filename
                        string filename = project.Value<string>(Core.Helper.BackupFileNameProperty);
                        // The name is generated once and stored on the project. Later ticks in
                        // either folder reuse it and overwrite the earlier backup of the same
                        // document rather than creating new files.
                        if (string.IsNullOrEmpty(filename))
                        {
                            // Both backup folders keep the one stored name, so it must be free in both.
                            filename = GenerateBackupFileName(item, DeploymentManager.Instance.BackupDirectory, ApplicationSettings.Instance.GetValue<string>(Core.Helper.PersistentBackupsFolderProperty));
                            project.SetValueFast(Core.Helper.BackupFileNameProperty, filename);
                        }

                        // backup document
                        Uri file = new Uri(Path.Combine(backupFolder, filename));
                        // Writing the file is left to the document's own factory.
                        item.Factory.Backup(item, file);
                    }
                    catch (Exception error)
                    {
                        ApplicationLog.Instance.AddException(error);
                    }
                }
            }
        }

        private void OnLoginLogout()
        {
            // The choice depends on the Login command's CanExecute, which is true only while no
            // user name is set.
            if (CanExecuteCommand("Login"))
            {
                ExecuteCommand("Login");
            }
            else
            {
                ExecuteCommand("Logout");
            }
        }

        private bool OnCanLogout()
        {
            return !string.IsNullOrEmpty(DeploymentManager.Instance.UserName);
        }

        private void OnLogout()
        {
            // Only the user name is cleared; the stored e-mail stays until the next successful
            // login overwrites it.
            DeploymentManager.Instance.UserName = null;
            UpdateLoginButtonText();
        }

        private bool OnCanLogin()
        {
            return string.IsNullOrEmpty(DeploymentManager.Instance.UserName);
        }

        /// <summary>
        /// The result handler is detached as soon as NavigateTo returns, so a login result raised
        /// after that point is not applied. The button text is recomputed afterwards from whatever
        /// user name is then set.
        /// </summary>
        private void OnLogin()
        {
            // login
            UserLoginViewModel login = new UserLoginViewModel(true);
            login.UserLoginProccessed += OnUserLoginProccessed;

            NavigationService.Current.NavigateTo(login, true);

            login.UserLoginProccessed -= OnUserLoginProccessed;

            // update login button  text
            UpdateLoginButtonText();
        }

        private void OnMouseEnter()
        {
            IsMouseOverButton = true;
        }

        private void OnMouseLeave()
        {
            IsMouseOverButton = false;
        }

        private void OnSettings()
        {
            // The editor works on the data returned by GetDataForEditor rather than on the
            // settings instance itself.
            ApplicationSettingsViewModel settings = new ApplicationSettingsViewModel();
            settings.Model = ApplicationSettings.Instance.GetDataForEditor();
            NavigationService.Current.NavigateTo(settings, true);
        }

        private void OnUserLoginProccessed(object sender, ValueEventArgs<UserLoginResult> e)
        {
            var result = e.Value;
            // A null result leaves the current user name and e-mail unchanged.
            if( result == null )
            {
                return;
            }

            DeploymentManager.Instance.UserName = result.UserName;
            DeploymentManager.Instance.UserEmail = result.Email;
        }

        /// <summary>
        /// Setup persisten backup timer according current settings
        /// </summary>
        private void SetupPersistentBackupTimer()
        {
            // The delay is in seconds, so a setting of 600 gives a backup every 10 minutes. Zero
            // or a negative value removes the timer entirely.
            int delay = ApplicationSettings.Instance.GetValue<int>(Core.Helper.PersistentBackupDelayProperty);
            if (delay > 0)
            {
                if (_projectPersistentBackupTimer == null)
                {
                    _projectPersistentBackupTimer = new DispatcherTimer();
                    _projectPersistentBackupTimer.Tick += OnPersistentBackupTimerTick;
                }

                _projectPersistentBackupTimer.Interval = TimeSpan.FromSeconds(delay);
                // Stopping before starting restarts the countdown even when the interval has not
                // changed.
                _projectPersistentBackupTimer.Stop();
                _projectPersistentBackupTimer.Start();
            }
            else
            {
                if (_projectPersistentBackupTimer != null)
                {
                    _projectPersistentBackupTimer.Stop();
                    _projectPersistentBackupTimer.Tick -= OnPersistentBackupTimerTick;
                    _projectPersistentBackupTimer = null;
                }
            }
        }

        private void OnDeploymentManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only the role change matters here. FireCanExecuteChanged re-runs every command's
                // CanExecute, including OnCanSendToDTB.
                case nameof(DeploymentManager.UserHasAlvonorRole):
                    // we need to update toolbar because the visibility of Send to DTB button
                    Commands.FireCanExecuteChanged();
                    break;
            }
        }

        /// <summary>
        /// Plain data carrier passed to EmailPrepared subscribers. Attachment holds the local file
        /// path of the saved project.
        /// </summary>
        public class EmailData
        {
            public string From { get; set; }
            public string To { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public string Attachment { get; set; }
        }
    }
}
