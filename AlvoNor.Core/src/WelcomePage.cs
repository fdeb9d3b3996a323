/*
 * Backs the start page. It holds the recent-project list, the header image URI and an enabled
 * flag, and offers New and Open commands that forward to the commands of the same names on the
 * DocumentsViewModel passed in. Both commands can run only while IsEnabled is true, and the
 * constructor sets it to true.
 */
namespace AlvoNor.Core
{
    using LorsaRa.Common;
    using LorsaRa.Common.Documents;
    using LorsaRa.Common.MVVM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class WelcomePage : SimpleViewModelBase<object>
    {
        #region Member

        private bool _isEnabled;
        private IEnumerable<RecentFile> _recentProjects;
        private DocumentsViewModel _documents;
        private Uri _headerImageSource;

        #endregion

        #region Constructor

        public WelcomePage(DocumentsViewModel documents)
        {
            ValidationHelper.ValidateNonNullArgument(documents, "documents");
            _documents = documents;
            _isEnabled = true;
        }
        #endregion

        #region Public

        public IEnumerable<RecentFile> RecentProjects
        {
            get { return _recentProjects; }
            set
            {
                // Changes are detected by reference, so assigning the same collection instance
                // after changing its contents is passed to SetValue as unchanged.
                base.SetValue("RecentProjects", !object.ReferenceEquals(_recentProjects, value), value, ref _recentProjects, true);
            }
        }

        public Uri HeaderImageSource
        {
            get { return _headerImageSource; }
            set
            {
                base.SetValue("HeaderImageSource", _headerImageSource != value, value, ref _headerImageSource, true);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                base.SetValue("IsEnabled", !(_isEnabled == value), value, ref _isEnabled, true);
            }
        }

		
        /// <summary>
        /// Builds a pack URI to the application image resource named after the language shortcut;
        /// for "de" it points at WelcomePageHeader_de.png in the Images folder.
        /// </summary>
        public static Uri CreateVentiCADHeaderImageSource(string languageShortcut)
        {
            return new Uri($"pack://application:,,,/Images/WelcomePageHeader_{languageShortcut}.png");
        }

        /// <summary>
        /// Gives the same URI form as the method above for a given shortcut.
        /// </summary>
        public static Uri CreateUniventHeaderImageSource(string languageShortcut)
        {
            return new Uri($"pack://application:,,,/Images/WelcomePageHeader_{languageShortcut}.png");
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Registers the commands under the names New and Open with the shared document command
        /// captions; their can-execute handlers just return IsEnabled.
        /// </summary>
        protected override void InitCommands()
        {
            Commands.Add<object>(OnNew, OnCanNew, "New", LorsaRa.Common.Properties.Resources.UIDocuments_NewCommand);
            Commands.Add<object>(OnOpen, OnCanOpen, "Open", LorsaRa.Common.Properties.Resources.UIDocuments_OpenCommand);
        }

        #endregion

		#region Private

        private bool OnCanOpen(object parameter)
        {
            return IsEnabled;
        }

        /// <summary>
        /// Looks up the documents' Open command by name and passes the parameter through; if no
        /// such command exists, nothing happens.
        /// </summary>
        private void OnOpen(object parameter)
        {
            var validateCommand = _documents.Commands.FirstOrDefault("Open");
            if (validateCommand != null)
            {
                validateCommand.Execute(parameter);
            }
        }

        private bool OnCanNew(object parameter)
        {
            return IsEnabled;
        }

        /// <summary>
        /// Forwards to the documents' New command in the same way OnOpen forwards to Open.
        /// </summary>
        private void OnNew(object parameter)
        {
            var validateCommand = _documents.Commands.FirstOrDefault("New");
            if (validateCommand != null)
            {
                validateCommand.Execute(parameter);
            }
        }

        #endregion
    }
}
