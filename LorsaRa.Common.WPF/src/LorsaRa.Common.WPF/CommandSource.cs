using System.Windows;
using System.Windows.Input;

namespace LorsaRa.Common.WPF
{
    /// <summary>
    /// A command with its parameter and target, e.g. one action of an actions menu.
    /// </summary>
    public class CommandSource : ICommandSource
    {
        public CommandSource(ICommand command, object commandParameter = null, IInputElement commandTarget = null)
        {
            Command = command;
            CommandParameter = commandParameter;
            CommandTarget = commandTarget;
        }

        public ICommand Command { get; }

        public object CommandParameter { get; }

        public IInputElement CommandTarget { get; }
    }
}
