/*
 * Implements a toggle button that opens a popup while checked and unchecks itself when that popup
 * closes. The constructor builds the popup once and publishes it through the read-only Popup
 * property. On Loaded, the arrow from DropDownArrowTemplate is placed next to the template's
 * ContentPresenter, PopupContent is moved into the popup, and PopupContent is then bound two-way
 * to the popup's Child. Because the popup does not stay open, a click outside closes it, and
 * OnPopupClosed resets IsChecked so the next click opens it again.
 */
using System;




using System.Windows;

using System.Windows.Controls;

using System.Windows.Controls.Primitives;

using System.Windows.Data;




namespace LorsaRa.UI.WPF {
    public class DropDownButton : ToggleButton {

        public static DependencyProperty ShowDropDownArrowProperty = DependencyProperty.Register("ShowDropDownArrow", typeof(bool), typeof(DropDownButton), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));



        public static DependencyProperty DropDownArrowTemplateProperty = DependencyProperty.Register("DropDownArrowTemplate", typeof(ControlTemplate), typeof(DropDownButton), new FrameworkPropertyMetadata(default(ControlTemplate), FrameworkPropertyMetadataOptions.AffectsRender));



        public static DependencyProperty DropDownArrowPositionProperty = DependencyProperty.Register("DropDownArrowPosition", typeof(Dock), typeof(DropDownButton), new FrameworkPropertyMetadata(Dock.Right, FrameworkPropertyMetadataOptions.AffectsRender));



        public static DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(UIElement), typeof(DropDownButton), new FrameworkPropertyMetadata(default(UIElement), FrameworkPropertyMetadataOptions.AffectsRender));



        /// <summary>
        /// Registered in the static constructor so that it can carry OnPopupPlacementChanged, which
        /// copies each new placement onto the popup; its default of Bottom matches the placement
        /// the constructor gives the popup.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty;



        public static DependencyProperty PopupProperty;



        /// <summary>
        /// Only this class holds the key, so only this class can set Popup; outside code can read
        /// it but cannot assign it.
        /// </summary>
        private static DependencyPropertyKey PopupPropertyKey;



        static DropDownButton() {

            PopupPlacementProperty = DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(DropDownButton), new PropertyMetadata(PlacementMode.Bottom, OnPopupPlacementChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));

            PopupPropertyKey = DependencyProperty.RegisterReadOnly("Popup", typeof(Popup), typeof(DropDownButton), null);

            PopupProperty = PopupPropertyKey.DependencyProperty;

        }



        public DropDownButton() {

            Click += OnDropDownButtonClick;

            // The popup is created per instance and targets this button, so it opens relative to
            // the button.
            var popup = PopupHelper.ToPopup(null, null, false, null, false, true, true);

            popup.Name = "Popup";

            popup.PlacementTarget = this;

            popup.Placement = PlacementMode.Bottom;

            popup.PopupAnimation = PopupAnimation.Slide;

            popup.StaysOpen = false;

            popup.Closed += OnPopupClosed;

            SetValue(PopupPropertyKey, popup);

            Loaded += OnLoaded;

        }



        public bool ShowDropDownArrow {

            get {

                return (bool)GetValue(ShowDropDownArrowProperty);

            }

            set {

                SetValue(ShowDropDownArrowProperty, value);

            }

        }



        public ControlTemplate DropDownArrowTemplate {

            get {

                return (ControlTemplate)GetValue(DropDownArrowTemplateProperty);

            }

            set {

                SetValue(DropDownArrowTemplateProperty, value);

            }

        }



        public Dock DropDownArrowPosition {

            get {

                return (Dock)GetValue(DropDownArrowPositionProperty);

            }

            set {

                SetValue(DropDownArrowPositionProperty, value);

            }

        }



        public Popup Popup {

            get {

                return (Popup)GetValue(PopupProperty);

            }

        }



        public UIElement PopupContent {

            get {

                return (UIElement)GetValue(PopupContentProperty);

            }

            set {

                SetValue(PopupContentProperty, value);

            }

        }



        public PlacementMode PopupPlacement {

            get {

                return (PlacementMode)GetValue(PopupPlacementProperty);

            }

            set {

                SetValue(PopupPlacementProperty, value);

            }

        }



        /// <summary>
        /// The order matters here. Child is set from the PopupContent value assigned before
        /// loading, and only then is PopupContent bound to Child. The binding replaces the local
        /// value with the same object, and any later assignment to PopupContent flows through to
        /// the popup.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {

            AddDropDownArrow();

            Popup.Child = PopupContent;

            SetBinding(PopupContentProperty, new Binding("Child") {

                Source = Popup,

                Mode = BindingMode.TwoWay

            });

        }



        /// <summary>
        /// Leaves the visual tree unchanged and returns when there is no template, no
        /// ContentPresenter is found, the presenter's parent is not a Decorator, or the template's
        /// root is not a FrameworkElement.
        /// </summary>
        private void AddDropDownArrow() {

            if (DropDownArrowTemplate == null) {

                return;

            }



            var content = Helper.FindChild(this, child => child is ContentPresenter) as ContentPresenter;

            if (content == null) {

                return;

            }



            var decorator = content.Parent as Decorator;

            if (decorator == null) {

                return;

            }



            var dropDownArrow = DropDownArrowTemplate.LoadContent() as FrameworkElement;

            if (dropDownArrow == null) {

                return;

            }



            dropDownArrow.Name = "DropDownArrow";

            // Visibility follows ShowDropDownArrow through the bool-to-visibility converter, so
            // hiding the arrow needs no rebuild of the tree.
            dropDownArrow.SetBinding(VisibilityProperty, new Binding("ShowDropDownArrow") {

                Source = this,

                Mode = BindingMode.OneWay,

                Converter = Common.WPF.Converters.BoolToVisibilityConverter.Instance

            });



            // The arrow's dock side follows DropDownArrowPosition; with the default Right, the
            // arrow sits at the right edge and the content fills the rest.
            dropDownArrow.SetBinding(DockPanel.DockProperty, new Binding("DropDownArrowPosition") {

                Source = this,

                Mode = BindingMode.OneWay

            });

            var panel = new DockPanel() { Name = "DockPanel" };

            // Replacing the decorator's child detaches the ContentPresenter first, which is what
            // lets it be added to the panel below, since an element can have only one parent.
            decorator.Child = panel;

            // The arrow is added before the content so that the content is the panel's last child
            // and takes the remaining space under the DockPanel's default last-child fill.
            panel.Children.Add(dropDownArrow);

            panel.Children.Add(content);

        }



        private void OnDropDownButtonClick(object sender, RoutedEventArgs e) {

            // ToggleButton flips IsChecked before it raises Click, so this reads the new state.
            // Checked opens and focuses the popup, and unchecked closes it.
            if (IsChecked.Value) {

                PopupHelper.OpenAndFocus(Popup);

            }

            else {

                Popup.IsOpen = false;

            }

        }



        private void OnPopupClosed(object sender, EventArgs e) {

            // Runs however the popup closes, for example on a click outside it, and keeps the
            // toggle state matching the popup.
            this.IsChecked = false;

        }



        private static void OnPopupPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

            (d as DropDownButton).Popup.Placement = (PlacementMode)e.NewValue;

        }

    }

}
