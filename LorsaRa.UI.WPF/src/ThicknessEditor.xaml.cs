/*
 * Code-behind of a user control that edits a Thickness held in its DataContext through four text
 * boxes. Once loaded, it binds each box's Text to one side. DataContext is made two-way by
 * default, and OnThicknessUpdated reassigns DataContext to itself after each data transfer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
    public partial class ThicknessEditor : System.Windows.Controls.UserControl
    {
        static ThicknessEditor()
        {
            DataContextProperty.AddOwner(typeof(ThicknessEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        }

        public ThicknessEditor()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Helper.SetValueBinding(_top, TextBox.TextProperty, "Top");
            Helper.SetValueBinding(_left, TextBox.TextProperty, "Left");
            Helper.SetValueBinding(_right, TextBox.TextProperty, "Right");
            Helper.SetValueBinding(_bottom, TextBox.TextProperty, "Bottom");
        }

        private void OnThicknessUpdated(object sender, DataTransferEventArgs args)
        {
            DataContext = DataContext;
        }
    }
}
