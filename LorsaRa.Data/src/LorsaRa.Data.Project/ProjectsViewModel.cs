using System.Collections.Specialized;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorsaRa.Common;
using LorsaRa.Common.Documents;
using LorsaRa.Common.MVVM;

namespace LorsaRa.Data.Project
{
    /// <summary>
    /// The view model of the open projects: the document commands of
    /// <see cref="DocumentsViewModel"/>, one project view model per open document, the window
    /// title, the files of the command line and of a second start of the program, and the recent
    /// files kept in a data source.
    /// </summary>
    public abstract class ProjectsViewModel : DocumentsViewModel, IViewModel
    {
        #region Fields

        private readonly Dictionary<IDocument, IViewModel> _projectViewModels = new Dictionary<IDocument, IViewModel>();
        private IDocument _current;
        private IViewModel _currentProjectViewModel;
        private IDataSourceWritable _recentFilesDataSource;

        #endregion

        #region Constructors

        protected ProjectsViewModel()
        {
            Model.CollectionChanged += OnDocumentsChanged;
            ((INotifyPropertyChanged)Model).PropertyChanged += OnDocumentsPropertyChanged;
            WeakReferenceMessenger.Default.Register<ProjectsViewModel, NewAppInstanceLaunchedMessage>(this, (r, m) => r.OpenFiles(m.Arguments));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The program's name, after the file name of the current project when one is open.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                string name = ApplicationInfo.Instance.Name;
                IDocument current = Model.Current;
                if (current == null)
                {
                    return name;
                }
                return $"{GetFileName(current)} - {name}";
            }
        }

        /// <summary>
        /// The view model of the current project, made by <see cref="CreateProjectViewModel"/> when
        /// the project first becomes current.
        /// </summary>
        public IViewModel CurrentProjectViewModel => _currentProjectViewModel;

        #endregion

        #region Methods

        /// <summary>
        /// Makes the view model of a project document.
        /// </summary>
        public abstract IViewModel CreateProjectViewModel(IDocument document);

        /// <summary>
        /// The name of the document's file, or the document's name when it has no file.
        /// </summary>
        public static string GetFileName(IDocument document)
        {
            if (document == null)
            {
                return null;
            }
            return document.Uri != null ? Path.GetFileName(document.Uri.LocalPath) : document.Name;
        }

        /// <summary>
        /// A data source of recent files kept in the compressed XML file <paramref name="fileName"/>.
        /// </summary>
        public static IDataSourceWritable CreateXMLRecentFileDataSource(string fileName)
        {
            CompressedXmlDataSource dataSource = new CompressedXmlDataSource(CompressedXmlDataSource.WriteFormat.XML, fileName);
            dataSource.Reader.Initializators.Add(reader =>
            {
                LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers);
                reader.Activators[typeof(RecentFile).ToString()] = new RecentFile.Activator();
            });
            return dataSource;
        }

        /// <summary>
        /// Opens the project files given on the program's command line.
        /// </summary>
        public void ProcessCommandLine()
        {
            OpenFiles(ApplicationInfo.Instance.Arguments);
        }

        /// <summary>
        /// Reads the recent files from <paramref name="dataSource"/> into the documents' recent
        /// files, newest first, and from then on writes them back to it whenever they change.
        /// </summary>
        public async Task LoadRecentFilesAsync(IDataSourceWritable dataSource)
        {
            ValidationHelper.ValidateNonNullArgument(dataSource, nameof(dataSource));
            RecentFile[] files = await Task.Run(() => dataSource.Query<RecentFile>().OrderByDescending(f => f.LastAccess).ToArray());

            Model.Recent.CollectionChanged -= OnRecentChanged;
            _recentFilesDataSource = dataSource;
            Model.Recent.Clear();
            foreach (RecentFile file in files.Take(Model.RecentMaxCount))
            {
                Model.Recent.Add(file);
            }
            Model.Recent.CollectionChanged += OnRecentChanged;
        }

        public override void Clear()
        {
            WeakReferenceMessenger.Default.Unregister<NewAppInstanceLaunchedMessage>(this);
            Model.CollectionChanged -= OnDocumentsChanged;
            ((INotifyPropertyChanged)Model).PropertyChanged -= OnDocumentsPropertyChanged;
            Model.Recent.CollectionChanged -= OnRecentChanged;
            SetCurrent(null);

            foreach (IViewModel viewModel in _projectViewModels.Values)
            {
                viewModel.Clear();
            }
            _projectViewModels.Clear();
            base.Clear();
        }

        /// <summary>
        /// Opens those of <paramref name="arguments"/> that are existing files of a registered
        /// document type; a failure is logged and shown, as the Open command does.
        /// </summary>
        private void OpenFiles(IEnumerable<string> arguments)
        {
            Uri[] uris = arguments
                .Where(a => !string.IsNullOrWhiteSpace(a) && File.Exists(a))
                .Select(a => new Uri(Path.GetFullPath(a)))
                .Where(u => Model.FindFactory(u) != null)
                .ToArray();

            if (uris.Length > 0)
            {
                try
                {
                    Model.Open(false, uris);
                }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.AddException(ex);
                    NavigationService.Current?.ShowErrorMessageBox(LorsaRa.Common.Properties.Resources.Documents_OpenFailed);
                }
            }
        }

        private void OnRecentChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                _recentFilesDataSource?.Write(Model.Recent.ToArray());
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
            }
        }

        private void OnDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IDocument document in _projectViewModels.Keys.Where(d => !Model.Contains(d)).ToArray())
            {
                _projectViewModels[document].Clear();
                _projectViewModels.Remove(document);
            }
        }

        private void OnDocumentsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Documents.Current))
            {
                SetCurrent(Model.Current);
            }
        }

        private void OnCurrentDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IDocument.Name) || e.PropertyName == nameof(IDocument.Uri))
            {
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        private void SetCurrent(IDocument document)
        {
            if (_current != null)
            {
                _current.PropertyChanged -= OnCurrentDocumentPropertyChanged;
            }
            _current = document;

            IViewModel viewModel = null;
            if (document != null)
            {
                document.PropertyChanged += OnCurrentDocumentPropertyChanged;
                if (!_projectViewModels.TryGetValue(document, out viewModel))
                {
                    viewModel = CreateProjectViewModel(document);
                    _projectViewModels[document] = viewModel;
                }
            }

            IViewModel oldViewModel = _currentProjectViewModel;
            _currentProjectViewModel = viewModel;
            OnPropertyChanged(nameof(CurrentProjectViewModel), viewModel, oldViewModel);
            OnPropertyChanged(nameof(WindowTitle));
        }

        #endregion
    }
}
