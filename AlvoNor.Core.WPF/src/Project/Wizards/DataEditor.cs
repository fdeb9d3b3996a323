using System.Windows;
using System.Windows.Controls;

namespace AlvoNor.Core.WPF.Project.Wizards.NewProductWizard
{
    /// <summary>
    /// The editor of the add component dialog (components, flange connectors, mixing valves,
    /// regulation, antivibration couplings). Its look is the default style in Themes/Generic.xaml.
    /// </summary>
    public class DataEditor : Control
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data),
            typeof(Core.Project.Wizards.NewComponentViewModel), typeof(DataEditor));

        static DataEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataEditor), new FrameworkPropertyMetadata(typeof(DataEditor)));
        }

        public Core.Project.Wizards.NewComponentViewModel Data
        {
            get => (Core.Project.Wizards.NewComponentViewModel)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
