/*
 * Hosts a color editor whose Color is shared with ColorPad and binds two-way by default. Each
 * change raises the bubbling ColorChanged event. When the only selector is the color list, a
 * change also closes the enclosing Popup. Setting the attached IsSelectorsContainer property to
 * true on an ItemsControl in the picker's template turns each factory in ColorSelectorsList into a
 * control. Each control is wrapped in a tab or headered item, and its color is bound to that
 * ItemsControl's DataContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Windows.Data;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorPicker : Control
    {
        #region Dependency properties

        /// <summary>
        /// Reading ColorPad.ColorProperty here runs ColorPad's static constructor first, so the
        /// property is already registered when AddOwner is called. The callback is the static
        /// OnColorChanged overload, the only one that matches PropertyChangedCallback.
        /// </summary>
        public static DependencyProperty ColorProperty = 
            ColorPad.ColorProperty.AddOwner(
            typeof(ColorPicker), new FrameworkPropertyMetadata(System.Windows.Media.Colors.White,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        public static DependencyProperty DropDownModeProperty;

        public static readonly DependencyProperty 
            IsSelectorsContainerProperty = DependencyProperty.RegisterAttached("IsSelectorsContainer", typeof(bool),
            typeof(ColorPicker), new PropertyMetadata(false, OnIsSelectorsContainerChanged));

        public static readonly DependencyProperty ColorSelectorsListProperty;
        public static readonly DependencyProperty ShowAlphaEditorProperty;

        #endregion

        #region Routed events

        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        #endregion

        #region Constructors

        static ColorPicker()
        {
            DropDownModeProperty = DependencyProperty.Register(nameof(DropDownMode),
                typeof(bool), typeof(ColorPicker),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender));

            // Registered with no default value, so the collection stays null until the instance
            // constructor assigns one.
            ColorSelectorsListProperty = DependencyProperty.Register(nameof(ColorSelectorsList),
                typeof(ObservableCollection<IColorPickerSelectorFactory>), typeof(ColorPicker));

            ShowAlphaEditorProperty = DependencyProperty.Register(nameof(ShowAlphaEditor),
                typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker),
                new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPicker" /> class.
        /// </summary>
        public ColorPicker()
            : base()
        {
            // Gives each picker its own collection. This must come before InitColorSelectors,
            // which adds to it.
            ColorSelectorsList = new ObservableCollection<IColorPickerSelectorFactory>();
            InitColorSelectors();
        }

        #endregion

        #region Properties

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public bool DropDownMode
        {
            get { return (bool)GetValue(DropDownModeProperty); }
            set { SetValue(DropDownModeProperty, value); }
        }

        public ObservableCollection<IColorPickerSelectorFactory> ColorSelectorsList
        {
            get { return (ObservableCollection<IColorPickerSelectorFactory>)GetValue(ColorSelectorsListProperty); }
            set { SetValue(ColorSelectorsListProperty, value); }
        }

        public IList ColorSelectors { get => ColorSelectorsList; }

        public bool ShowAlphaEditor 
        {
            get { return (bool)GetValue(ShowAlphaEditorProperty); }
            set { SetValue(ShowAlphaEditorProperty, value); } 
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Called from the static property callback with the old and new values. An override that
        /// does not call the base raises no ColorChanged event.
        /// </summary>
        protected virtual void OnColorChanged(Color oldValue, Color newValue)
        {
            RoutedPropertyChangedEventArgs<Color> myRoutedPropertyChangedEventArgs =
                new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue, ColorChangedEvent);
            RaiseEvent(myRoutedPropertyChangedEventArgs);
        }

        public event RoutedPropertyChangedEventHandler<Color> ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the default color list selector, with a header looked up under the resource key
        /// "Colors". Overrides can add to or replace this list. A count of exactly one drives the
        /// popup-closing rule in the color callback.
        /// </summary>
        protected virtual void InitColorSelectors()
        {
            ColorListSelectorFactory myColorListFactory = new ColorListSelectorFactory();
            myColorListFactory.Header = Common.Collections.ResourceValue<string>.GetValue(nameof(Colors));
            ColorSelectorsList.Add(myColorListFactory);
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Raises ColorChanged first. It then closes a parent Popup only when ColorSelectorsList
        /// holds exactly one ColorListSelectorFactory; with more selectors, or none, the popup
        /// stays open.
        /// </summary>
        private static async void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker myPicker = d as ColorPicker;
            myPicker.OnColorChanged((Color)e.OldValue, (Color)e.NewValue);

            if (myPicker.ColorSelectorsList != null &&
                myPicker.ColorSelectorsList.Count == 1 &&
                myPicker.ColorSelectorsList[0] is ColorListSelectorFactory)
            {
                // In statndard ColorPicker mode (with only one color list selector),
                // use SelectionChanged event of ColorList to close dropdown Popup
                Popup myParentPopup = Helper.FindParent<Popup>(myPicker);
                if (myParentPopup != null)
                {
                    // The await resumes on the UI thread after 100 ms, so the popup closes after
                    // the property-change callback has returned, not inside it.
                    await Task.Delay(100);
                    myParentPopup.IsOpen = false;
                }
            }
        }

        private static void OnIsSelectorsContainerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            /*
             * Dynamically create content of registered ItemsControl
             */
            ItemsControl myItemsControl = d as ItemsControl;
            // Acts only when the property is set to true on an ItemsControl. A false value or any
            // other element type is ignored.
            if (myItemsControl == null || !(bool)e.NewValue)
                return;

            // The ItemsControl must sit in a ColorPicker's control template, found through
            // TemplatedParent. The picker must also hold at least one selector factory.
            ColorPicker myColorPicker = myItemsControl.TemplatedParent as ColorPicker;
            if (myColorPicker == null || myColorPicker.ColorSelectorsList == null || myColorPicker.ColorSelectorsList.Count == 0)
                return;

            bool myIsTabControl = myItemsControl is TabControl;

            Control myContainer;
            HeaderedContentControl myItem;

            // One TwoWay binding to the ItemsControl's own DataContext is applied to every created
            // selector. A selector that changes the color writes it there, and the other bound
            // selectors receive it.
            Binding myBinding = new Binding("DataContext");
            myBinding.Mode = BindingMode.TwoWay;
            myBinding.Source = myItemsControl;

            foreach (IColorPickerSelectorFactory mySelectorFactory in myColorPicker.ColorSelectorsList)
            {
                myContainer = mySelectorFactory.Create();
                // Binds whichever property the factory names as the color carrier, so each
                // selector type can expose its own.
                BindingOperations.SetBinding(myContainer, mySelectorFactory.ColorProperty, myBinding);

                if (myIsTabControl)
                    myItem = new TabItem();
                else
                    myItem = new HeaderedContentControl();

                myItem.Header = mySelectorFactory.Header;
                myItem.Content = myContainer;
                // The wrapper is kept out of keyboard tab order.
                myItem.IsTabStop = false;

                myItemsControl.Items.Add(myItem);
            }
        }

        public static bool GetIsSelectorsContainer(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectorsContainerProperty);
        }

        public static void SetIsSelectorsContainer(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectorsContainerProperty, value);
        }

        #endregion
    }
}
