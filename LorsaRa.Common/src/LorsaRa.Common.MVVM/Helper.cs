/*
 * Extension methods that add the standard dialog commands OK, Cancel, Add, Remove and Close to a
 * CommandsCollection. Each one checks the collection, calls its Add overload for an Action with a
 * fixed command name and a display text from Resources, and returns the new RelayCommand.
 */
using System;
using LorsaRa.Common.Properties;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// The standard commands of dialogs.
    /// </summary>
    public static class Helper
    {
        public static RelayCommand AddOKCommand(this CommandsCollection commands, Action execute, Func<bool> canExecute = null)
        {
            // Checked first, because an extension method can be called on a null collection.
            ValidationHelper.ValidateNonNullArgument(commands, nameof(commands));
            // The fixed name is what CommandsCollection.FirstOrDefault and Remove(string) look up,
            // so it stays the same in every culture while the text follows the resources.
            return commands.Add(execute, canExecute, "OK", Resources.OK);
        }

        public static RelayCommand AddCancelCommand(this CommandsCollection commands, Action execute, Func<bool> canExecute = null)
        {
            ValidationHelper.ValidateNonNullArgument(commands, nameof(commands));
            return commands.Add(execute, canExecute, "Cancel", Resources.Cancel);
        }

        public static RelayCommand AddAddCommand(this CommandsCollection commands, Action execute, Func<bool> canExecute = null)
        {
            ValidationHelper.ValidateNonNullArgument(commands, nameof(commands));
            return commands.Add(execute, canExecute, "Add", Resources.Add);
        }

        public static RelayCommand AddRemoveCommand(this CommandsCollection commands, Action execute, Func<bool> canExecute = null)
        {
            ValidationHelper.ValidateNonNullArgument(commands, nameof(commands));
            return commands.Add(execute, canExecute, "Remove", Resources.Remove);
        }

        public static RelayCommand AddCloseCommand(this CommandsCollection commands, Action execute, Func<bool> canExecute = null)
        {
            ValidationHelper.ValidateNonNullArgument(commands, nameof(commands));
            return commands.Add(execute, canExecute, "Close", Resources.Close);
        }
    }
}
