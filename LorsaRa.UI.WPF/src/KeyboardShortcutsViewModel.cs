/*
 * Lets a user pick a command from a list of keyboard shortcut items, capture a new key combination
 * and assign it, with a warning about other commands that already use it. Selecting an item copies
 * its shortcut into CurrentShortCut. Any change of CurrentShortCut, whether from the selection or
 * from a captured key release, recomputes Warning from the other items in Model. Assign clears the
 * combination from conflicting items and stores it on the selected item by replacing items in
 * Model with new instances. The static FillShorcutData merges a saved shortcut list with the
 * default command list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF
{
    public class KeyboardShortcutsViewModel : SimpleViewModelBase<NotifyChangeList<KeyboardShortCutItem>>
    {
        private KeyboardShortCutItem _selectedItem;
        private Predicate<object> _itemsFilter;
        private string _commandTextFilter;
        private string _warning;
        private string _currentShortCut;
        /// <summary>
        /// These keys are ignored when released on their own, so letting go of a modifier after a
        /// combination keeps the captured shortcut.
        /// </summary>
        private static HashSet<Key> _ignoredKeys;
        /// <summary>
        /// Formats captured gestures as culture-invariant strings, the same form that is compared
        /// with each item's ShortCut.
        /// </summary>
        private static KeyGestureConverter _converter;

        static KeyboardShortcutsViewModel()
        {
            _converter = new KeyGestureConverter();
            _ignoredKeys = new HashSet<Key>();
            _ignoredKeys.Add(Key.LeftAlt);
            _ignoredKeys.Add(Key.RightAlt);
            _ignoredKeys.Add(Key.LeftCtrl);
            _ignoredKeys.Add(Key.RightCtrl);
            _ignoredKeys.Add(Key.LeftShift);
            _ignoredKeys.Add(Key.RightShift);
            _ignoredKeys.Add(Key.LWin);
            _ignoredKeys.Add(Key.RWin);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="KeyboardShortcutsViewModel"/>.
        /// </summary>
        public KeyboardShortcutsViewModel()
        {
            _selectedItem = null;
        }

        /// <summary>
        /// Получает или задает выбранный пункт меню.
        /// </summary>
        public KeyboardShortCutItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SetValue(nameof(SelectedItem), _selectedItem != value, value, ref _selectedItem, true);
            }
        }

        /// <summary>
        /// Получает или задает текущую клавишную комбинацию.
        /// </summary>
        public string CurrentShortCut
        {
            get
            {
                return _currentShortCut;
            }
            set
            {
                // Holds the combination being edited, which is not yet stored on any item; every
                // change re-runs the conflict check in DoOnPropertyChanged.
                SetValue(nameof(CurrentShortCut), _currentShortCut != value, value, ref _currentShortCut, true);
            }
        }

        /// <summary>
        /// Получает или задает текст фильтра по имени команды.
        /// </summary>
        public string CommandTextFilter
        {
            get { return _commandTextFilter; }
            set { SetValue(nameof(CommandTextFilter), (_commandTextFilter != value), value, ref _commandTextFilter, true); }
        }

        /// <summary>
        /// Фильтр для пунктов меню для поиска по имени команды.
        /// </summary>
        public Predicate<object> ItemsFilter
        {
            get { return _itemsFilter; }
            set { SetValue(nameof(ItemsFilter), value, ref _itemsFilter, true); }
        }

        /// <summary>
        /// Получает предупреждение при наличии конкурирующих клавишных комбинаций.
        /// </summary>
        public string Warning
        {
            get
            {
                return _warning;
            }
            private set
            {
                SetValue(nameof(Warning), (_warning != value), value, ref _warning, true);
            }
        }

        /// <summary>
        /// Назначает быстросменные клавиши.
        /// </summary>
        /// <param name="storedKeyboardShortcuts">Сохраненные быстросменные клавиши.</param>
        /// <param name="defaultKeyboardShortcuts">Быстросменные клавиши по умолчанию.</param>
        public static void FillShorcutData(List<KeyboardShortCutItem> storedKeyboardShortcuts, List<KeyboardShortCutItem> defaultKeyboardShortcuts)
        {
            ValidationHelper.ValidateNonNullArgument(storedKeyboardShortcuts, nameof(storedKeyboardShortcuts));
            ValidationHelper.ValidateNonNullArgument(defaultKeyboardShortcuts, nameof(defaultKeyboardShortcuts));
            // Walks backwards so that RemoveAt does not shift entries still to be checked; stored
            // entries whose CommandName is absent from the defaults are dropped.
            for (int i = storedKeyboardShortcuts.Count - 1; i >= 0; i--)
            {
                if (!defaultKeyboardShortcuts.Any(c => (c.CommandName == storedKeyboardShortcuts[i].CommandName)))
                {
                    storedKeyboardShortcuts.RemoveAt(i);
                }
            }
            // A default command updates the Group and CommandText of the first stored entry with
            // its CommandName and keeps that entry's ShortCut; when no entry matches, the default
            // itself is appended. Example: stored {A with Ctrl+A, X} and defaults {A, B} end as {A
            // with Ctrl+A and default text, B}.
            foreach (var sourceCommand in defaultKeyboardShortcuts)
            {
                bool found = false;
                for (int i = 0; i < storedKeyboardShortcuts.Count; i++)
                {
                    if (storedKeyboardShortcuts[i].CommandName == sourceCommand.CommandName)
                    {
                        storedKeyboardShortcuts[i].Group = sourceCommand.Group;
                        storedKeyboardShortcuts[i].CommandText = sourceCommand.CommandText;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    storedKeyboardShortcuts.Add(sourceCommand);
                }    
            }
        }

        #region Methods - Protected

        protected override void InitCommands()
        {
            Commands.Add(OnAssign, OnCanAssign, "Assign", ResourceValue<string>.GetValue("Set"));
            Commands.Add<KeyEventArgs>(OnKeyUp, (Predicate<KeyEventArgs>)null, "KeyUp", "KeyUp");
            Commands.Add<KeyEventArgs>(OnPreviewKeyDown, (Predicate<KeyEventArgs>)null, "PreviewKeyDown", "PreviewKeyDown");
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            if (propertyName == nameof(SelectedItem))
            {
                // Clearing the selection sets CurrentShortCut to null, which also clears Warning.
                CurrentShortCut = SelectedItem?.ShortCut;
            }
            else if (propertyName == nameof(CommandTextFilter))
            {
                if (string.IsNullOrEmpty(CommandTextFilter))
                {
                    ItemsFilter = null;
                }
                else
                {
                    // Matches items whose CommandText contains the filter text, ignoring case; for
                    // example, filter sav keeps Save As. The filter text is read each time the
                    // predicate runs.
                    ItemsFilter = new Predicate<object>((object i) =>
                    {
                        string text = (i is KeyboardShortCutItem) ? (i as KeyboardShortCutItem).CommandText : null;
                        if (string.IsNullOrEmpty(text))
                        {
                            return false;
                        }
                        return text.IndexOf(CommandTextFilter, StringComparison.OrdinalIgnoreCase) >= 0;
                    });
                }
            }
            else if (propertyName == nameof(CurrentShortCut))
            {
                int[] indexesWithSameShortCut = null;
                // Without a model or a combination the index array stays null and Warning is
                // cleared.
                if ((Model != null) && (!string.IsNullOrEmpty(CurrentShortCut)))
                {
                    int selectedItemIndex = Model.IndexOf(SelectedItem);
                    // Collects the indexes of items with the same ShortCut, minus the selected
                    // item's own index. Example: items 0 and 3 share the combination and 3 is
                    // selected, so [0] remains and the warning names item 0's CommandText; several
                    // names are joined by commas.
                    indexesWithSameShortCut = Model.IndexesOf(i => i.ShortCut == CurrentShortCut).Except(selectedItemIndex).ToArray();
                }
                if (!indexesWithSameShortCut.IsNullOrEmpty())
                {
                    string commandTexts = indexesWithSameShortCut.Select(i => Model[i].CommandText).ToText(null, ",");
                    Warning = ResourceValue<string>.GetValue("KeyboardShortcutIsUsed") + " " + commandTexts;
                }
                else
                {
                    Warning = null;
                }
            }    
        }

        private void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key press is marked handled so the focused control does not act on keys typed
            // while a shortcut is captured; the combination is read on KeyUp.
            e.Handled = true;
        }

        private void OnKeyUp(KeyEventArgs e)
        {
            if (_ignoredKeys.Contains(e.Key) || _ignoredKeys.Contains(e.SystemKey))
            {
                return;
            }
            try
            {
                // While Alt is held, WPF reports Key.System in Key and the actual key in
                // SystemKey, so SystemKey is used whenever it is set.
                if (e.SystemKey != Key.None)
                {
                    CurrentShortCut = _converter.ConvertToInvariantString(new KeyGesture(e.SystemKey, e.KeyboardDevice.Modifiers));
                }
                else if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    CurrentShortCut = _converter.ConvertToInvariantString(new KeyGesture(e.Key, e.KeyboardDevice.Modifiers));
                }
                else
                {
                    CurrentShortCut = _converter.ConvertToInvariantString(new KeyGesture(e.Key));
                }
            }
            catch
            {
                // KeyGesture rejects some keys and combinations by throwing; any failure clears
                // the combination.
                CurrentShortCut = null;
            }
        }

        private void OnAssign()
        {
            // The loop below skips the selected item, so this index stays valid for the
            // replacement afterwards.
            int selectedItemIndex = Model.IndexOf(SelectedItem);
            for (int i = 0; i < Model.Count; i++)
            {
                // Other items holding the same combination are replaced by copies with a null
                // shortcut, which leaves the combination on one command.
                if ((Model[i] != SelectedItem) && (Model[i].ShortCut == CurrentShortCut))
                {
                    Model[i] = new KeyboardShortCutItem(Model[i].CommandName, Model[i].CommandText, Model[i].Group, null);
                }
            }
            Model[selectedItemIndex] = new KeyboardShortCutItem(SelectedItem.CommandName, SelectedItem.CommandText, SelectedItem.Group, CurrentShortCut);
            // SelectedItem is pointed at the new instance because the replaced one is no longer in
            // Model, and later IndexOf calls would not find it.
            SelectedItem = Model[selectedItemIndex];
        }

        /// <summary>
        /// Assign needs a model, a selection, and a combination that differs from the one already
        /// stored on the selected item.
        /// </summary>
        private bool OnCanAssign()
        {
            if ((Model == null) || (SelectedItem == null))
            {
                return false;
            }
            if (SelectedItem.ShortCut == CurrentShortCut)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
