/*
 * Observable list of ColorComponent items that keeps each item's Parent in line with the
 * ColorComponentizer the list belongs to. Until Init supplies that owner, the list raises no
 * collection-changed events and leaves Parent alone. Afterwards, removed or replaced items are
 * detached and added, replaced or reset items are attached, before the base event goes out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


using LorsaRa.Common.Colors;
using System.Collections;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorComponentCollection : ObservableCollection<ColorComponent> {

        public ColorComponentCollection()
            : base() {
        }
        public ColorComponentCollection(int capacity)
            : base(new List<ColorComponent>(capacity)) { }

        /// <summary>
        /// Linear search by Name that returns the first match, or null when no component has that
        /// name.
        /// </summary>
        public ColorComponent this[string name] {
            get {
                foreach (ColorComponent component in this)
                    if (component.Name == name)
                        return component;
                return null;
            }
        }

        private ColorComponentizer _parent;
        /// <summary>
        /// Stores the owner and then raises Reset, so the override below sets Parent on every item
        /// already in the list.
        /// </summary>
        internal void Init(ColorComponentizer parent){
            _parent = parent;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void ClearItems() {
            // The items are copied before the base clear because the Reset raised by clearing runs
            // while Items is already empty, so the old items could not be reached there to detach
            // them.
            List<ColorComponent> oldItems = new List<ColorComponent>(Items);
            base.ClearItems();
            if (_parent == null) return;
            foreach (ColorComponent colorComponentModel in oldItems) {
                colorComponentModel.Parent = null;
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            // Without an owner, this returns before base.OnCollectionChanged, so no
            // CollectionChanged reaches listeners before Init.
            if (_parent == null) return;
            IList changedItems = null;
            switch (e.Action) {
                // Outgoing items, from both Remove and Replace, lose their parent first.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    changedItems = e.OldItems;
                    break;
            }
            if (changedItems != null) {
                foreach (ColorComponent colorComponentModel in changedItems) {
                    colorComponentModel.Parent = null;
                }
            }
            changedItems = null;
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    changedItems = e.NewItems;
                    break;
                // Reset carries no item list, so every current item is attached again. Move
                // matches no case and changes no Parent.
                case NotifyCollectionChangedAction.Reset:
                    changedItems = (IList)Items;
                    break;
            }
            if (changedItems != null) {
                foreach (ColorComponent colorComponentModel in changedItems) {
                    colorComponentModel.Parent = _parent;
                }
            }
            base.OnCollectionChanged(e);
        }
    }

}
