/*
 * Edits an arbitrary IList through add, remove, clear and move commands that act on Model at the
 * index of SelectedItem. Whenever Model or UseTranslatingItems changes, SetupFromModel rebuilds
 * ItemCollectionValue and its default ItemsView. ItemCollectionValue is either the list itself or
 * an ItemCollection of Item wrappers. When Model raises no collection notifications, each command
 * refreshes the wrappers and the view by hand. Edits of an Item's Data are written back into
 * Model, and _editedItemIndex makes the wrapper collection reuse that same Item rather than create
 * a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.Factories;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Вид редактора перечня параметров локации.
    /// </summary>
    public class ListEditorViewModel : SimpleViewModelBase<IList>
    {
        #region Constructors

        /// <summary>
        /// Both the command panel and the Item wrappers are on by default.
        /// </summary>
        public ListEditorViewModel()
        {
            _showCommands = true;
            _useTranslatingItems = true;
            NavigationConfiguration.NavigationType = NavigationType.ViewHost;
        }

        #endregion

        #region Kit Properties

        /// <summary>
        /// Выбранный элемент списка.
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            // Commands locate this object with Model.IndexOf, so it must be an element of Model,
            // not an Item wrapper; ItemToDataConverter.ConvertBack turns an Item into its Data.
            set { SetValue<object>(nameof(SelectedItem), (_selectedItem != value), value, ref _selectedItem, true); }
        }

        /// <summary>
        /// Генератор элементов.
        /// </summary>
        public IFactory ItemFactory
        {
            get { return _itemFactory; }
            set { SetValue<IFactory>(nameof(ItemFactory), (_itemFactory != value), value, ref _itemFactory, true); }
        }

        /// <summary>
        /// Признак необходимости отображения панели с командами управления списком.
        /// </summary>
        public bool ShowCommands
        {
            get { return _showCommands; }
            set { SetValue<bool>(nameof(ShowCommands), (_showCommands != value), value, ref _showCommands, true); }
        }
        /// <summary>
        /// Признак необходимости трансляции элементов коллекции на один уровень слоя представления
        ///  и замены их на объекты модели <see cref="Item"/>.
        /// </summary>
        public bool UseTranslatingItems
        {
            get { return _useTranslatingItems; }
            // Changing this rebuilds the displayed collection through DoOnPropertyChanged.
            set { SetValue(nameof(UseTranslatingItems), (_useTranslatingItems != value), value, ref _useTranslatingItems, true); }
        }

        /// <summary>
        /// Представление отображаемого списка элементов.
        /// </summary>
        public ICollectionView ItemsView
        {
            // SetupFromModel replaces this view and raises its change notification; it is null
            // while there is no model.
            get { return _itemsView; }
        }

        #endregion

        #region Methods - Protected

        protected override void InitCommands()
        {
            Commands.Add<object>(OnAdd, OnCanAdd, "Add", LorsaRa.Common.Properties.Resources.Add);
            Commands.Add<object>(OnRemove, OnCanRemove, "Remove", LorsaRa.Common.Properties.Resources.Remove);
            Commands.Add(OnRemoveAll, OnCanRemoveAll, "RemoveAll", ResourceValue<string>.GetValue("RemoveAll"));
            Commands.Add(OnUp, OnCanUp, "Up", ResourceValue<string>.GetValue("Up"));
            Commands.Add(OnDown, OnCanDown, "Down", ResourceValue<string>.GetValue("Down"));
            Commands.Add(OnHome, OnCanHome, "Home", ResourceValue<string>.GetValue("ToHome"));
            Commands.Add(OnEnd, OnCanEnd, "End", ResourceValue<string>.GetValue("ToEnd"));
        }

        /// <summary>
        /// Метод выполняет команду добавления элемента в коллекцию.
        /// </summary>
        /// <param name="parameter">Параметр вызова команды.</param>
        protected virtual void OnAdd(object parameter)
        {
            // The new item goes right after the selection; with no selection the index is -1 + 1 =
            // 0, the start of the list. Example: a selection at 2 inserts at 3.
            int selectedItemIndex = SelectedItemIndex + 1;
            object item = null;
            try
            {
                item = ItemFactory.CreateObject();
            }
            catch
            {
                // Any exception from the factory, including a missing factory, leaves the list
                // unchanged.
                return;
            }
            Model.Insert(selectedItemIndex, item);
            // The new element is selected, and after the refresh the view's current position is
            // moved to it.
            SelectedItem = item;
            RefreshView();
            ItemsView.MoveCurrentToPosition(selectedItemIndex);
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды добавления элемента в коллекцию.
        /// </summary>
        /// <param name="parameter">Параметр команды.</param>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanAdd(object parameter)
        {
            // Adding needs a displayed collection and a factory.
            return (ItemCollectionValue != null) && (ItemFactory != null);
        }

        /// <summary>
        /// Метод выполняет команду, смещающую выбранный элемент списка на одну позицию вверх.
        /// </summary>
        protected virtual void OnUp()
        {
            IList itemList = Model;

            int selectedItemIndex = SelectedItemIndex;
            object itemToMove = itemList[selectedItemIndex];
            // Inserting the same object one place higher shifts the original to index+1, which is
            // then removed. Example: [a,b,c] with b at 1 becomes [b,a,b,c], then [b,a,c].
            itemList.Insert(selectedItemIndex - 1, itemToMove);
            itemList.RemoveAt(selectedItemIndex + 1);

            RefreshView();
            ItemsView.MoveCurrentToPosition(selectedItemIndex - 1);
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды, смещающей выбранный элемент списка на одну позицию вверх.
        /// </summary>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanUp()
        {
            // The selection must be present and not the first item.
            return SelectedItemIndex > 0;
        }

        /// <summary>
        /// Метод выполняет команду, смещающую выбранный элемент списка на одну позицию вниз.
        /// </summary>
        protected virtual void OnDown()
        {
            int selectedItemIndex = SelectedItemIndex;

            IList itemList = Model;
            object itemToMove = itemList[selectedItemIndex];
            // Inserting at index+2 places the copy after the next item, and then the original is
            // removed. Example: [a,b,c] with b at 1 becomes [a,b,c,b], then [a,c,b]. OnCanDown
            // keeps index+2 within Count.
            itemList.Insert(selectedItemIndex + 2, itemToMove);
            itemList.RemoveAt(selectedItemIndex);

            RefreshView();
            ItemsView.MoveCurrentToPosition(selectedItemIndex + 1);
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды, смещающей выбранный элемент списка на одну позицию вниз.
        /// </summary>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanDown()
        {
            int selectedItemIndex = SelectedItemIndex;
            if (selectedItemIndex < 0)
            {
                return false;
            }
            IList list = Model;
            // The selected item must be present and must not be the last one.
            return (!list.IsNullOrEmpty()) && (selectedItemIndex < list.Count - 1);
        }

        /// <summary>
        /// Метод выполняет команду, смещающую выбранный элемент списка в начало списка.
        /// </summary>
        protected virtual void OnHome()
        {
            IList itemList = Model;

            int selectedItemIndex = SelectedItemIndex;
            object itemToMove = itemList[selectedItemIndex];
            itemList.Insert(0, itemToMove);
            // After the insert at 0, the original sits at index+1.
            itemList.RemoveAt(selectedItemIndex + 1);

            RefreshView();
            ItemsView.MoveCurrentToFirst();
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды, смещающей выбранный элемент списка в начало списка.
        /// </summary>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanHome()
        {
            return SelectedItemIndex > 0;
        }

        /// <summary>
        /// Метод выполняет команду, смещающую выбранный элемент списка в конец списка.
        /// </summary>
        protected virtual void OnEnd()
        {
            IList itemList = Model;

            int selectedItemIndex = SelectedItemIndex;
            object itemToMove = itemList[selectedItemIndex];
            itemList.Add(itemToMove);
            // Appending leaves earlier indexes untouched, so the original is still at its old
            // index.
            itemList.RemoveAt(selectedItemIndex);

            RefreshView();
            ItemsView.MoveCurrentToLast();
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды, смещающей выбранный элемент списка в конец списка.
        /// </summary>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanEnd()
        {
            if (SelectedItemIndex < 0)
            {
                return false;
            }
            IList list = Model;
            return (!list.IsNullOrEmpty()) && (SelectedItemIndex < list.Count - 1);
        }

        /// <summary>
        /// Метод выполняет команду удаления элемента из коллекции.
        /// </summary>
        /// <param name="parameter">Параметр вызова команды.</param>
        protected virtual void OnRemove(object parameter)
        {
            int selectedItemIndex = -1;
            if (!parameter.IsNull())
            {
                // An item passed as the parameter takes precedence when Model contains it;
                // otherwise the selection is used.
                selectedItemIndex = Model.IndexOf(parameter);
            }
            if (selectedItemIndex < 0)
            {
                selectedItemIndex = SelectedItemIndex;
            }
            // An index outside the list ends the command without changes.
            if ((selectedItemIndex < 0) || (selectedItemIndex >= Model.Count))
            {
                return;
            }
            Model.RemoveAt(selectedItemIndex);
            
            // The item before the removed one becomes selected, or the new first item when index 0
            // was removed. Example: removing index 3 selects index 2.
            selectedItemIndex--;
            if (selectedItemIndex < 0)
            {
                selectedItemIndex = 0;
            }
            // The view is refreshed and repositioned by hand only for a model without change
            // notifications, as in RefreshView.
            if (!ItemsNotifyChange)
            {
                RefreshView();
                ItemsView.MoveCurrentToPosition(selectedItemIndex);
            }
            // After the last remaining element is removed, nothing is left to select and
            // SelectedItem is not reassigned.
            if (selectedItemIndex < Model.Count)
            {
                SelectedItem = Model[selectedItemIndex];
            }
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды удаления элемента из коллекции.
        /// </summary>
        /// <param name="parameter">Параметр команды.</param>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanRemove(object parameter)
        {
            int selectedItemIndex = -1;
            if (!parameter.IsNull())
            {
                selectedItemIndex = Model.IndexOf(parameter);
            }
            if (selectedItemIndex < 0)
            {
                selectedItemIndex = SelectedItemIndex;
            }
            // Resolves the index the same way as OnRemove; returns true when either the parameter
            // or the selection is found in Model.
            return (selectedItemIndex > -1);
        }

        /// <summary>
        /// Метод выполняет команду полного очищения списка.
        /// </summary>
        protected virtual void OnRemoveAll()
        {
            // Clears Model itself, not only the displayed collection.
            Model.Clear();
            RefreshView();
        }

        /// <summary>
        /// Метод возвращает значение, индицирующее возможность выполнения команды полного очищения списка.
        /// </summary>
        /// <returns><c>True</c> - если команда имеется допустимой.</returns>
        protected virtual bool OnCanRemoveAll()
        {
            return (!Model.IsNullOrEmpty());
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);
            // Both the list and the wrapping choice determine ItemCollectionValue, so a change of
            // either one rebuilds it.
            if ((propertyName == nameof(Model)) || (propertyName == nameof(UseTranslatingItems)))
            {
                SetupFromModel(Model);
            }
        }

        /// <summary>
        /// A hook for derived classes that is subscribed to the current ItemsView's
        /// CollectionChanged; it does nothing here.
        /// </summary>
        protected virtual void OnItemsViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion

        #region Methods - Private

        private void SetupFromModel(IList model)
        {
            if (_itemsView != null)
            {
                // Unsubscribes from the previous view first so that view stops calling the hook
                // once it is replaced.
                _itemsView.CollectionChanged -= OnItemsViewCollectionChanged;
            }

            if (model != null)
            {
                ItemCollection items;
                if (UseTranslatingItems)
                {
                    // Wraps the elements of model as Item objects so that edits of Data can be
                    // written back.
                    items = new ItemCollection(this) { Items = model };
                    ItemCollectionValue = items;
                }
                else
                {
                    ItemCollectionValue = model;
                }
            }
            else
            {
                ItemCollectionValue = null;
            }
            // GetDefaultView returns the shared default view of the collection, or null when the
            // collection is null.
            _itemsView = CollectionViewSource.GetDefaultView(ItemCollectionValue);

            if (_itemsView != null)
            {
                _itemsView.CollectionChanged += OnItemsViewCollectionChanged;
            }
            // Notification support is judged on the model, not on the wrapper collection, because
            // the commands change Model directly.
            _itemsNotifyChange = (model is INotifyCollectionChanged);

            if ((model != null) && (model.Count > 0))
            {
                // The first element of the model, not its wrapper, becomes selected; an empty or
                // null model leaves the previous selection in place.
                SelectedItem = model[0];
            }
            // ItemsView has no setter, so its change is announced here.
            OnPropertyChanged(nameof(ItemsView));
        }

        private void RefreshView()
        {
            // With a notifying model nothing is refreshed here; otherwise the wrapper collection
            // refreshes before the view that shows it.
            if (!ItemsNotifyChange)
            {
                if (ItemCollectionValue is ItemCollection)
                {
                    ((ItemCollectionValue as ItemCollection)).Refresh();
                }
                ItemsView.Refresh();
            }
        }

        #endregion

        #region  Properties

        /// <summary>
        /// Holds the collection that ItemsView shows: the Item wrapper collection or Model itself,
        /// or null when there is no model.
        /// </summary>
        protected IList ItemCollectionValue { get; private set; }

        protected bool ItemsNotifyChange
        {
            get { return _itemsNotifyChange; }
        }

        protected int SelectedItemIndex
        {
            get
            {
                if (Model != null)
                {
                    // Returns -1 without a model or when SelectedItem is not in the model; if the
                    // object occurs more than once, commands act on its first occurrence.
                    return Model.IndexOf(SelectedItem);
                }
                else
                {
                    return -1;
                }
            }
        }

        private object _selectedItem;
        private IFactory _itemFactory;
        private ICollectionView _itemsView;
        private bool _itemsNotifyChange;
        private bool _showCommands;
        private bool _useTranslatingItems;

        /// <summary>
        /// Holds the index of the element whose Item is being written back; at all other times it
        /// is -1, and TranslateItem then creates new wrappers.
        /// </summary>
        private int _editedItemIndex = -1;


        #endregion

        #region Nested

        /// <summary>
        /// Преобразует элемент представления в объект модели данных.
        /// </summary>
        public class ItemToDataConverter : IValueConverter
        {
            public static ItemToDataConverter Instance = new ItemToDataConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Item wrappers coming back from the view are unwrapped to their Data, so the
                // source receives the model object; Convert passes values through unchanged.
                if (value is Item)
                {
                    return ((Item)value).Data;
                }
                else
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// Отображает объект, используемый в модели представления.
        /// </summary>
        public class Item : NotifyPropertyChangeSimple
        {
            public Item(ListEditorViewModel viewModel, object data)
            {
                _viewModel = viewModel;
                _data = data;
            }


            /// <summary>
            /// Объект.
            /// </summary>
            public object Data
            {
                get { return _data; }
                set { SetValue<object>(nameof(Data), (_data != value), value, ref _data); }
            }

            /// <summary>
            /// Признак необходимости выделения данного элемента.
            /// </summary>
            public bool IsHighlighted
            {
                get { return _isHighlighted; }
                set { SetValue(nameof(IsHighlighted), (_isHighlighted != value), value, ref _isHighlighted); }
            }

            /// <summary>
            /// Индекс текущего объекта в коллекции.
            /// </summary>
            public int Index
            {
                // Returns the position in the displayed collection, which is used as the model
                // index, or -1 once the wrapper is no longer in it.
                get { return _viewModel.ItemCollectionValue.IndexOf(this); }
            }

            public override string ToString()
            {
                return _data.ToString();
            }

            protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
            {
                base.DoOnPropertyChanged(propertyName, newValue, oldValue);
                if (propertyName == nameof(Data))
                {
                    // If the wrapper collection translates the replaced element, the index set
                    // around the assignment makes TranslateItem return this wrapper instead of a
                    // new Item.
                    int index = Index;
                    if (index >= 0)
                    {
                        _viewModel._editedItemIndex = index;
                        _viewModel.Model[index] = newValue;
                        // Resets the index in case no translation consumed it.
                        _viewModel._editedItemIndex = -1;
                        if (!_viewModel.ItemsNotifyChange)
                        {
                            // Without change notifications from the model, the view is refreshed
                            // here so it shows the new value.
                            _viewModel._itemsView.Refresh();
                        }
                    }
                }
            }

            private object _data;
            private bool _isHighlighted;
            private ListEditorViewModel _viewModel;
        }

        /// <summary>
        /// Коллекция для отобржения.
        /// </summary>
        public class ItemCollection : TranslatingObservableCollection<object, Item>
        {
            public ItemCollection(ListEditorViewModel viewModel)
                : base(null)
            {
                // The view model is required because TranslateItem reads its _editedItemIndex.
                ValidationHelper.ValidateNonNullArgument(viewModel, nameof(viewModel));
                _viewModel = viewModel;
            }

            public override Item TranslateItem(object item)
            {
                // Reuse happens once: the wrapper at the edited index is returned and the index is
                // reset, so later translations create fresh Items. Example: index 2 with Count 5
                // returns this[2], while index 2 with Count 2 falls through to a new Item.
                if ((_viewModel._editedItemIndex >= 0) && (Count > _viewModel._editedItemIndex))
                {
                    Item wrapper = this[_viewModel._editedItemIndex];
                    _viewModel._editedItemIndex = -1;
                    return wrapper;
                }
                else
                {
                    return new Item(_viewModel, item);
                }
            }

            private ListEditorViewModel _viewModel;
        }

        #endregion
    }
}
