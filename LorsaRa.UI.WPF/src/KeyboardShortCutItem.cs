namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// A command with its text, its group and the keyboard shortcut assigned to it (the invariant
    /// text of a key gesture, e.g. "Ctrl+S"; null when none).
    /// </summary>
    public class KeyboardShortCutItem
    {
        public KeyboardShortCutItem(string commandName, string commandText, string group, string shortCut)
        {
            CommandName = commandName;
            CommandText = commandText;
            Group = group;
            ShortCut = shortCut;
        }

        /// <summary>Name of the command.</summary>
        public string CommandName { get; }

        /// <summary>Text of the command shown to the user.</summary>
        public string CommandText { get; set; }

        /// <summary>Group the command is listed in.</summary>
        public string Group { get; set; }

        /// <summary>The shortcut; an item with another shortcut is a new item.</summary>
        public string ShortCut { get; }

        public override string ToString() => CommandText ?? CommandName;
    }
}
