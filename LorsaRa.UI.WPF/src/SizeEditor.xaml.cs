/*
 * Edits a two-component size held in DataContext through two text boxes and two check boxes that
 * mark a component as unconstrained. The constructor binds the protected SizeWidth and SizeHeight
 * properties to the DataContext's Width and Height. Any change to those, or to
 * UnconstrainedSizeComponentValue, re-derives both check boxes and refreshes the text boxes.
 * Checking a box writes UnconstrainedSizeComponentValue into its component, which flows back to
 * DataContext through the two-way binding. The text boxes get their bindings only on Loaded, after
 * InitializeComponent has created them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Interaction logic for SizeEditor.xaml
    /// </summary>
    public partial class SizeEditor : UserControl
    {
        public static readonly DependencyProperty AllowUnconstrainedSizeProperty =
            DependencyProperty.Register("AllowUnconstrainedSize", typeof(bool), typeof(SizeEditor));

        public static readonly DependencyProperty UnconstrainedSizeComponentValueProperty =
            DependencyProperty.Register("UnconstrainedSizeComponentValue", typeof(object), typeof(SizeEditor),
                new UIPropertyMetadata(OnUnconstrainedSizeComponentValueChanged));

        protected static readonly DependencyProperty SizeWidthProperty =
            DependencyProperty.Register("SizeWidth", typeof(object), typeof(SizeEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSizeChanged));

        protected static readonly DependencyProperty SizeHeightProperty =
            DependencyProperty.Register("SizeHeight", typeof(object), typeof(SizeEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSizeChanged));

        static SizeEditor()
        {
            // Re-registers DataContext for this type as two-way by default, so a binding placed on
            // this control's DataContext can carry assignments back to its source.
            DataContextProperty.AddOwner(typeof(SizeEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

        public SizeEditor()
        {
            var widthBinding = new Binding("Width");
            widthBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            SetBinding(SizeWidthProperty, widthBinding);
            var heightBinding = new Binding("Height");
            heightBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            SetBinding(SizeHeightProperty, heightBinding);
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        public bool AllowUnconstrainedSize
        {
            get { return (bool)GetValue(AllowUnconstrainedSizeProperty); }
            set { SetValue(AllowUnconstrainedSizeProperty, value); }
        }

        public object UnconstrainedSizeComponentValue
        {
            get { return GetValue(UnconstrainedSizeComponentValueProperty); }
            set { SetValue(UnconstrainedSizeComponentValueProperty, value); }
        }

        protected object SizeWidth
        {
            get { return GetValue(SizeWidthProperty); }
            set { SetValue(SizeWidthProperty, value); }
        }

        protected object SizeHeight
        {
            get { return GetValue(SizeHeightProperty); }
            set { SetValue(SizeHeightProperty, value); }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Helper.SetValueBinding(_width, TextBox.TextProperty, "Width");
            Helper.SetValueBinding(_height, TextBox.TextProperty, "Height");
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SizeEditor;
            // A box is checked only when unconstrained sizes are allowed and the component equals
            // the marker value; object.Equals also treats two nulls as equal, so a null width
            // matches a null marker.
            control._unconstrainedWidth.IsChecked = (control.AllowUnconstrainedSize && Equals(control.SizeWidth, control.UnconstrainedSizeComponentValue));
            control._unconstrainedHeight.IsChecked = (control.AllowUnconstrainedSize && Equals(control.SizeHeight, control.UnconstrainedSizeComponentValue));
            // Re-reads the text boxes from their sources; the null-conditional covers the time
            // before OnLoaded has given them bindings.
            control._width.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            control._height.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
        }

        private static void OnUnconstrainedSizeComponentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A new marker value can change which components count as unconstrained, so both boxes
            // are recomputed the same way as for a size change.
            OnSizeChanged(d, e);
        }

        private void OnSizeUpdated(object sender, DataTransferEventArgs args)
        {
            // Pulls Width and Height from DataContext into SizeWidth and SizeHeight, which runs
            // OnSizeChanged when either value differs and so re-syncs the check boxes.
            GetBindingExpression(SizeWidthProperty).UpdateTarget();
            GetBindingExpression(SizeHeightProperty).UpdateTarget();
            DataContext = DataContext;
        }

        private void OnUnconstrainedSizeComponentChecked(object sender, RoutedEventArgs e)
        {
            // Only a checked box, with unconstrained sizes allowed, changes the size; unchecking
            // leaves the component as it is.
            if (!AllowUnconstrainedSize)
                return;

            BindingExpression bindingExpression = null;
            if (sender == _unconstrainedWidth && _unconstrainedWidth.IsChecked.Value)
            {
                // SizeWidth binds two-way to DataContext.Width, so this also writes the marker
                // into the source; e.g. checking the width box with marker M makes Width equal M
                // and leaves Height untouched.
                SizeWidth = UnconstrainedSizeComponentValue;
                bindingExpression = _width.GetBindingExpression(TextBox.TextProperty);
            }
            else if (sender == _unconstrainedHeight && _unconstrainedHeight.IsChecked.Value)
            {
                SizeHeight = UnconstrainedSizeComponentValue;
                bindingExpression = _height.GetBindingExpression(TextBox.TextProperty);
            }
            // Then the matching text box's binding is pushed to its source; when neither branch
            // ran there is nothing to update.
            bindingExpression?.UpdateSource();
        }
    }
}
