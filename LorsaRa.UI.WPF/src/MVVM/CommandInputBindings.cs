/*
 * Keeps one shared map from command name to keyboard or mouse gestures and turns it into display
 * text. The AddInputGesture overloads fill the map, and Helper.SetInputBinding reads it through
 * GetInputGestures. FormatShortcuts joins a command's gestures using one StringBuilder that every
 * call reuses. FormatInfoText never reads the map. It gets shortcut text only through the
 * GetCommandShortCut delegate.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;

namespace LorsaRa.UI.WPF.MVVM
{
    public class CommandInputBindings
    {
        // Public 
        public Func<string, string>? GetCommandShortCut = null;

        // Private
        private StringBuilder _stringBuilder;
        /// <summary>
        /// Keys use the default string comparer, so command names match by exact case.
        /// </summary>
        private Dictionary<string, InputGestureCollection> _commandGestures;
        /// <summary>
        /// The constructor is private, so the static Instance is the only object of this type.
        /// </summary>
        private CommandInputBindings()
        {
            _commandGestures = new Dictionary<string, InputGestureCollection>();
            _stringBuilder = new StringBuilder();
        }

        // Methods
        public void AddInputGesture(string commandName, InputGesture gesture)
        {
            // The collection is created on the first gesture for a name. Later gestures are
            // appended, and duplicates are kept.
            if (!_commandGestures.TryGetValue(commandName, out InputGestureCollection? collection))
            {
                collection = new InputGestureCollection();
                _commandGestures[commandName] = collection;
            }
            collection.Add(gesture);
        }

        public void AddInputGesture(string commandName, params InputGesture[] gestures)
        {
            if (!_commandGestures.TryGetValue(commandName, out var gestureCollection))
            {
                gestureCollection = new InputGestureCollection();
                _commandGestures[commandName] = gestureCollection;
            }
            gestureCollection.AddRange(gestures);
        }

        public void AddInputGesture(string commandName, InputGestureCollection gestures)
        {
            if (!_commandGestures.TryGetValue(commandName, out var gestureCollection))
            {
                gestureCollection = new InputGestureCollection();
                _commandGestures[commandName] = gestureCollection;
            }
            gestureCollection.AddRange(gestures);
        }

        public void ClearAllGestures()
        {
            _commandGestures.Clear();
        }

        public void ClearGestures(string commandName)
        {
            // This drops the whole entry, so GetInputGestures returns null afterwards, not an
            // empty collection.
            _commandGestures.Remove(commandName);
        }

        public InputGestureCollection? GetInputGestures(string commandName)
        {
            _commandGestures.TryGetValue(commandName, out var gestureCollection);
            return gestureCollection;
        }

        public string? FormatShortcuts(string? commandName)
        {
            // A null or empty name gives null, and a known name with no gestures gives an empty
            // string.
            if (string.IsNullOrEmpty(commandName))
                return null;
            _commandGestures.TryGetValue(commandName, out var gestures);
            if (gestures.IsNullOrEmpty())
                return string.Empty;

            // A single gesture is returned directly, without going through the builder.
            if (gestures.Count == 1)
                return gestures[0].GetGestureText();
            _stringBuilder.Clear();
            string text;
            for (int i = 0; i < gestures.Count; i++)
            {
                text = gestures[i].GetGestureText();
                // The delimiter is added only once text is present, so it never comes first.
                // Gesture texts "A" and "B" give "A | B".
                if (_stringBuilder.Length > 0)
                    _stringBuilder.Append(ShortcutsDelimiter);
                _stringBuilder.Append(text);
            }
            return _stringBuilder.ToString();
        }

        public string FormatInfoText(string? commandName, string? commandText, string? commandDescription)
        {
            string? shortcutsText = null;
            if (GetCommandShortCut != null)
                shortcutsText = GetCommandShortCut(commandName);
            // Example: text "Save", shortcuts "Ctrl+S" and description "Stores it" give "Save
            // (Ctrl+S)\nStores it". Without a description the result is "Save (Ctrl+S)".
            if (!string.IsNullOrEmpty(shortcutsText))
            {
                if (!string.IsNullOrEmpty(commandDescription))
                    return $"{commandText} ({shortcutsText})\n{commandDescription}";
                return $"{commandText} ({shortcutsText})"; 
            }
            if (!string.IsNullOrEmpty(commandDescription))
                return $"{commandText}\n{commandDescription}";
            return commandText;
        }

        // Public static.
        public static CommandInputBindings Instance = new CommandInputBindings();
        /// <summary>
        /// This is static and mutable, and it applies to every later FormatShortcuts call.
        /// </summary>
        public static string ShortcutsDelimiter = " | ";
    }
}
