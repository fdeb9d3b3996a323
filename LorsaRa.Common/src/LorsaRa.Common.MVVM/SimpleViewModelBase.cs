using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaRa.Common.Events;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A view model of a model of type <typeparamref name="M"/>, with commands made on first use.
    /// It is the non-visual twin of the views' ViewModelBase.
    /// </summary>
    public abstract class SimpleViewModelBase<M> : NotifyPropertyChange, IViewModelWithViewHost, IViewModel
    {
        #region Fields

        private M _model;
        private CommandsCollection _commands;
        private object _viewHost;
        private bool _isCleared;

        #endregion

        #region Constructors

        protected SimpleViewModelBase()
        {
            NavigationConfiguration = new NavigationConfiguration();
        }

        protected SimpleViewModelBase(M model) : this()
        {
            _model = model;
        }

        #endregion

        #region Events

        public event EventHandler FocusRequested;
        public event EventHandler<ValueEventArgs<bool?>> NavigateBackRequested;

        #endregion

        #region Properties

        public M Model
        {
            get => _model;
            set
            {
                if (EqualityComparer<M>.Default.Equals(_model, value))
                {
                    return;
                }
                M oldValue = _model;
                _model = value;
                OnModelChanged(value, oldValue);
                OnPropertyChanged(nameof(Model), value, oldValue);
            }
        }

        public bool HasModel => _model != null;

        /// <summary>
        /// Commands are created on first access; <see cref="InitCommands"/> fills the new
        /// collection once.
        /// </summary>
        public CommandsCollection Commands
        {
            get
            {
                if (_commands == null)
                {
                    _commands = new CommandsCollection();
                    InitCommands();
                }
                return _commands;
            }
        }

        public NavigationConfiguration NavigationConfiguration { get; }

        public object ViewHost
        {
            get => _viewHost;
            set => SetValue(nameof(ViewHost), !ReferenceEquals(_viewHost, value), value, ref _viewHost, false);
        }

        public bool IsCleared => _isCleared;

        object IViewModel.Model
        {
            get => Model;
            // A value that is not an M, null included, resets Model to default(M).
            set => Model = value is M model ? model : default(M);
        }

        #endregion

        #region Methods

        public void ExecuteCommand(string name, object parameter = null)
        {
            var command = Commands.FirstOrDefault(name);
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        public Task ExecuteCommandTask(string name, object parameter = null)
        {
            var command = Commands.FirstOrDefault(name);
            if (command != null && command.CanExecute(parameter))
            {
                return command.ExecuteTask(parameter);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// An unknown command name returns false.
        /// </summary>
        public bool CanExecuteCommand(string name, object parameter = null)
        {
            var command = Commands.FirstOrDefault(name);
            return command != null && command.CanExecute(parameter);
        }

        /// <summary>
        /// Clears the commands and the view host and marks the view model as cleared.
        /// </summary>
        public virtual void Clear()
        {
            _commands?.Clear();
            ViewHost = null;
            _isCleared = true;
        }

        /// <summary>
        /// Called when the view of the view model is unloaded.
        /// </summary>
        public virtual void Unload()
        {
        }

        public void Focus()
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }

        public void NavigateBack(bool? isSuccessful = null)
        {
            NavigateBackRequested?.Invoke(this, new ValueEventArgs<bool?>(isSuccessful));
        }

        protected abstract void InitCommands();

        protected virtual void OnModelChanged(M newValue, M oldValue)
        {
        }

        #endregion
    }
}
