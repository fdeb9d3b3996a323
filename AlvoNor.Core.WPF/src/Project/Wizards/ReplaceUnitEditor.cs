using System.Windows;
using System.Windows.Controls;

namespace AlvoNor.Core.WPF.Project.Wizards.ReplaceUnitWizard
{
    /// <summary>
    /// The editor of the replace unit dialog. Its look is the default style in Themes/Generic.xaml.
    /// </summary>
    public class Editor : Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data),
            typeof(Core.Project.Wizards.ReplaceUnitViewModel), typeof(Editor));

        static Editor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Editor), new FrameworkPropertyMetadata(typeof(Editor)));
        }

        public Core.Project.Wizards.ReplaceUnitViewModel Data
        {
            get => (Core.Project.Wizards.ReplaceUnitViewModel)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
