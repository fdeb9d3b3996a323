using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Properties;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A wizard over a list of pages with a current one. Finish closes it with true, Cancel with
    /// false; validation errors of the view block Next and Finish.
    /// </summary>
    public abstract class SimpleWizardDataBase : SimpleViewModelBase<object>, IWizardData
    {
        #region Fields

        private readonly NotifyChangeListWithCurrent<object> _pages;

        #endregion

        #region Constructors

        protected SimpleWizardDataBase(object model)
            : base(model)
        {
            _pages = new NotifyChangeListWithCurrent<object>(autoRemoveDestroyedItems: true);
            _pages.PropertyChanged += OnPagesPropertyChanged;
        }

        #endregion

        #region Properties

        public object CurrentPage => _pages.Current;

        public Func<bool> GetHasValidationErrors { get; set; }

        /// <summary>
        /// The commands a view shows; the keyboard ones are left out.
        /// </summary>
        public IEnumerable<System.Windows.Input.ICommand> VisibleCommands => Commands.Where(c => !(c.Name == "GoBackOrCancel" || c.Name == "GoNextOrFinish"));

        protected NotifyChangeListWithCurrent<object> Pages => _pages;

        #endregion

        #region Methods

        public virtual bool CanFinish()
        {
            return GetHasValidationErrors == null || !GetHasValidationErrors();
        }

        public virtual void Finish()
        {
            NavigateBack(true);
        }

        public virtual bool CanCancel()
        {
            return true;
        }

        public virtual void Cancel()
        {
            NavigateBack(false);
        }

        public virtual bool CanGoBack()
        {
            return _pages.CurrentIndex > 0;
        }

        public virtual void GoBack()
        {
            _pages.CurrentIndex = _pages.CurrentIndex - 1;
        }

        public virtual bool CanGoNext()
        {
            if (GetHasValidationErrors != null && GetHasValidationErrors())
            {
                return false;
            }
            return _pages.CurrentIndex < _pages.Count - 1;
        }

        public virtual void GoNext()
        {
            _pages.CurrentIndex = _pages.CurrentIndex + 1;
        }

        public bool CanGoNextOrFinish()
        {
            return CanGoNext() || CanFinish();
        }

        public bool CanGoBackOrCancel()
        {
            return CanGoBack() || CanCancel();
        }

        /// <summary>
        /// Goes back when it can, else cancels when it can.
        /// </summary>
        public void GoBackOrCancel()
        {
            if (CanGoBack())
            {
                ExecuteCommand("GoBack");
            }
            else if (CanCancel())
            {
                ExecuteCommand("Cancel");
            }
        }

        /// <summary>
        /// Goes on when it can, else finishes when it can.
        /// </summary>
        public void GoNextOrFinish()
        {
            if (CanGoNext())
            {
                ExecuteCommand("GoNext");
            }
            else if (CanFinish())
            {
                ExecuteCommand("Finish");
            }
        }

        /// <summary>
        /// Clears the pages that are view models (not the wizard itself) and removes them.
        /// </summary>
        public override void Clear()
        {
            foreach (var page in _pages.ToArray())
            {
                if (page is IViewModel viewModel && !ReferenceEquals(page, this))
                {
                    viewModel.Clear();
                }
            }
            _pages.PropertyChanged -= OnPagesPropertyChanged;
            _pages.Clear();
            GetHasValidationErrors = null;
            base.Clear();
        }

        protected override void InitCommands()
        {
            Commands.Add(Cancel, CanCancel, "Cancel", Resources.Cancel);
            Commands.Add(GoBack, CanGoBack, "GoBack", Resources.BackButton);
            Commands.Add(GoNext, CanGoNext, "GoNext", Resources.NextButton);
            Commands.Add(Finish, CanFinish, "Finish", Resources.Finish);
            Commands.Add(GoBackOrCancel, CanGoBackOrCancel, "GoBackOrCancel", "GoBackOrCancel");
            Commands.Add(GoNextOrFinish, CanGoNextOrFinish, "GoNextOrFinish", "GoNextOrFinish");
        }

        /// <summary>
        /// A change of the current page is raised as a change of <see cref="CurrentPage"/>.
        /// </summary>
        private void OnPagesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NotifyChangeListWithCurrent<object>.Current))
            {
                var args = e as LorsaRa.Common.Events.PropertyChangedEventArgs;
                OnPropertyChanged(nameof(CurrentPage), args?.NewValue, args?.OldValue);
                Commands.FireCanExecuteChanged();
            }
        }

        #endregion
    }
}
