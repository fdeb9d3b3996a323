/*
 * View model for a selection window. The list passed in is the set of chosen items, and Source
 * optionally holds the items that can be offered. Commands registered in InitCommands add or
 * remove one item, clear the selection or fill it from Source, and each is guarded by a
 * can-execute check. OK and Cancel close the window with a true or false result. A change of
 * Source empties the current selection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using CommunityToolkit.Mvvm.Input;

namespace LorsaRa.UI.WPF
{
    public class SelectorViewModel<T> : WindowViewModelBase<IList<T>>
    {
        public SelectorViewModel(IList<T> selection, IEnumerable<T> source = null)
            : base(selection)
        {
            ValidationHelper.ValidateNonNullArgument(selection);
            this._source = source;
        }

        protected override void InitCommands()
        {
            // Each command is registered with a name and with a label read from string resources
            // under the same key.
            Commands.Add(new Action<T>(Clear), (item) => CanClear(item), "Clear", ResourceValue<string>.GetValue("Clear"));
            Commands.Add(new Action(ClearSelection), () => CanClearSelection(), "ClearSelection", ResourceValue<string>.GetValue("ClearSelection"));
            Commands.Add(new Action<T>(Select), (item) => CanSelect(item), "Select", ResourceValue<string>.GetValue("Select"));
            Commands.Add(new Action(SelectAll), () => CanSelectAll(), "SelectAll", ResourceValue<string>.GetValue("SelectAll"));
            LorsaRa.Common.MVVM.Helper.AddOKCommand(Commands, () => OK(), () => CanOK());
            LorsaRa.Common.MVVM.Helper.AddCancelCommand(Commands, () => Cancel());
        }

        public IEnumerable<T> Source
        {
            get { return _source; }
            set { SetValue<IEnumerable<T>>("Source", _source != value, value, ref _source, false); }
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            // Clearing here drops choices made against the previous source.
            if (propertyName == nameof(Source))
            {
                if (Model?.Count > 0)
                    Model.Clear();
            }
        }

        private void Cancel()
        {
            NavigateBack(false);
        }

        private bool CanClear(T obj)
        {
            return !(Model == null || obj == null);
        }

        private bool CanClearSelection()
        {
            return !(Model == null);
        }

        private bool CanOK()
        {
            // OK stays disabled until at least one item is chosen. A null Model also gives false,
            // because a null count compared with 0 is false.
            return Model?.Count > 0;
        }

        private bool CanSelect(T obj)
        {
            return !(Model == null || obj == null);
        }

        private bool CanSelectAll()
        {
            return !(Model == null || Source == null);
        }

        private void Clear(T obj)
        {
            ValidationHelper.ValidateNonNullArgument(obj);

            if (Model != null && Model.Contains(obj))
                Model.Remove(obj);
        }

        private void ClearSelection()
        {
            if (Model?.Count > 0)
                Model.Clear();
        }

        private void OK()
        {
            NavigateBack(true);
        }

        private void Select(T obj)
        {
            ValidationHelper.ValidateNonNullArgument(obj);

            // The Contains check prevents duplicates: selecting the same item twice leaves a
            // single entry.
            if (Model != null && !Model.Contains(obj))
                Model.Add(obj);
        }

        private void SelectAll()
        {
            // Replaces rather than extends the selection: with Model [b] and Source [a, b, c], the
            // result is [a, b, c] in source order.
            if (Model == null)
                return;
            if (Model.Any())
                Model.Clear();
            if(Source?.Any() == true)
                foreach (T item in Source)
                    Model.Add(item);
        }

        private IEnumerable<T> _source;
    }
}
