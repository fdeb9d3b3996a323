using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// A named command of a view model.
    /// </summary>
    public interface IRelayCommand : ICommand, INameDescription
    {
        /// <summary>
        /// The text a view shows for the command.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Runs the command and returns the task it finishes with.
        /// </summary>
        Task ExecuteTask(object parameter);

        /// <summary>
        /// Tells the views that <see cref="ICommand.CanExecute"/> may answer differently now.
        /// </summary>
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A command that calls delegates; its name is the key of its shortcuts and of
    /// <see cref="CommandsCollection.FirstOrDefault(string)"/>.
    /// </summary>
    public abstract class RelayCommandBase : IRelayCommand
    {
        #region Constructors

        protected RelayCommandBase(string name, string text, string description)
        {
            Name = name;
            Text = text;
            Description = description;
        }

        #endregion

        #region Events

        public event EventHandler CanExecuteChanged;

        #endregion

        #region Properties

        public string Name { get; }

        public string Text { get; }

        public string Description { get; }

        #endregion

        #region Methods

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public virtual Task ExecuteTask(object parameter)
        {
            Execute(parameter);
            return Task.CompletedTask;
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }

    /// <summary>
    /// A command without a parameter.
    /// </summary>
    public class RelayCommand : RelayCommandBase
    {
        private readonly Action _execute;
        private readonly Func<Task> _executeAsync;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute, string name, string text, string description = null)
            : base(name, text, description)
        {
            ValidationHelper.ValidateNonNullArgument(execute, nameof(execute));
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// A command that runs asynchronously.
        /// </summary>
        public RelayCommand(Func<Task> execute, Func<bool> canExecute, string name, string text, string description = null)
            : base(name, text, description)
        {
            ValidationHelper.ValidateNonNullArgument(execute, nameof(execute));
            _executeAsync = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// Runs the command; a failure of an asynchronous command is logged.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (_execute != null)
            {
                _execute();
            }
            else
            {
                ExecuteAndLog();
            }
        }

        public override Task ExecuteTask(object parameter)
        {
            if (_execute != null)
            {
                _execute();
                return Task.CompletedTask;
            }
            return _executeAsync();
        }

        private async void ExecuteAndLog()
        {
            try
            {
                await _executeAsync();
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
            }
        }
    }

    /// <summary>
    /// A command whose parameter is a <typeparamref name="T"/>; executing it with a parameter of
    /// another type does nothing.
    /// </summary>
    public class RelayCommand<T> : RelayCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute, string name, string text, string description = null)
            : base(name, text, description)
        {
            ValidationHelper.ValidateNonNullArgument(execute, nameof(execute));
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Without a condition the command can always execute; with one, a parameter that is no
        /// <typeparamref name="T"/> can not.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (_canExecute == null)
            {
                return true;
            }
            return TryConvert(parameter, out T value) && _canExecute(value);
        }

        public override void Execute(object parameter)
        {
            if (TryConvert(parameter, out T value))
            {
                _execute(value);
            }
        }

        private static bool TryConvert(object parameter, out T value)
        {
            if (parameter is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            // A null parameter stands for the default of a reference or nullable type.
            return parameter == null && default(T) == null;
        }
    }
}
