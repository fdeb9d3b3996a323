/*
 * Adds a Command dependency property, null by default, to the data-source combo box and its own
 * default style key, so a separate theme style can use Command while all loading and selection
 * behaviour is inherited.
 */
using System.Windows;
using System.Windows.Input;

namespace AlvoNor.Core.WPF
{
    public class ComboBoxWithDataSourceAndButton : ComboBoxWithDataSource
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ComboBoxWithDataSourceAndButton), new PropertyMetadata(null));

        public ICommand Command
        {
            get 
            { 
                return (ICommand)GetValue(CommandProperty);
            }
            set 
            { 
                SetValue(CommandProperty, value); 
            }
        }

        static ComboBoxWithDataSourceAndButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxWithDataSourceAndButton), new FrameworkPropertyMetadata(typeof(ComboBoxWithDataSourceAndButton)));
        }
    }
}
