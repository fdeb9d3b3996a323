using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// The commands of a view model, found by name.
    /// </summary>
    public class CommandsCollection : Collection<IRelayCommand>
    {
        #region Methods

        public RelayCommand Add(Action execute, Func<bool> canExecute, string name, string text, string description = null)
        {
            var command = new RelayCommand(execute, canExecute, name, text, description);
            Add(command);
            return command;
        }

        /// <summary>
        /// Adds a command that runs asynchronously; <see cref="IRelayCommand.ExecuteTask"/> returns
        /// its task.
        /// </summary>
        public RelayCommand Add(Func<Task> execute, Func<bool> canExecute, string name, string text, string description = null)
        {
            var command = new RelayCommand(execute, canExecute, name, text, description);
            Add(command);
            return command;
        }

        public RelayCommand<T> Add<T>(Action<T> execute, Predicate<T> canExecute, string name, string text, string description = null)
        {
            var command = new RelayCommand<T>(execute, canExecute, name, text, description);
            Add(command);
            return command;
        }

        /// <summary>
        /// The first command with the name; null when there is none.
        /// </summary>
        public IRelayCommand FirstOrDefault(string name)
        {
            return this.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// Removes the first command with the name; false when there is none.
        /// </summary>
        public bool Remove(string name)
        {
            var command = FirstOrDefault(name);
            return command != null && Remove(command);
        }

        /// <summary>
        /// Tells the views of every command to ask CanExecute again.
        /// </summary>
        public void FireCanExecuteChanged()
        {
            foreach (var command in this.ToArray())
            {
                command.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
