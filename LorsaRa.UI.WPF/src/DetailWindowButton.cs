/*
 * Abstract base for a control that offers set and clear actions. Its constructor binds
 * CommandHelper's SetCommand and ClearCommand to four abstract handlers that subclasses implement.
 * It also exposes two style properties, both defaulting to RoutedUICommandEx.ButtonIconStyle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
	public abstract class DetailWindowButton : Control
	{
		public static readonly DependencyProperty SetButtonStyleProperty =
			DependencyProperty.Register("SetButtonStyle", typeof(Style), typeof(DetailWindowButton), new PropertyMetadata(RoutedUICommandEx.ButtonIconStyle));
		public static readonly DependencyProperty ClearButtonStyleProperty =
			DependencyProperty.Register("ClearButtonStyle", typeof(Style), typeof(DetailWindowButton), new PropertyMetadata(RoutedUICommandEx.ButtonIconStyle));

		static DetailWindowButton()
		{
			// Subclasses that do not override this metadata also use the default style keyed by
			// DetailWindowButton.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DetailWindowButton), new FrameworkPropertyMetadata(typeof(DetailWindowButton)));
		}

		public DetailWindowButton()
		{
			// The control itself is skipped when moving focus with Tab.
			IsTabStop = false;
			// The bindings sit on this control, so the commands are handled here only when they
			// are routed from this control or its descendants.
			CommandBindings.Add(new CommandBinding(CommandHelper.ClearCommand, OnClear, OnCanClear));
			CommandBindings.Add(new CommandBinding(CommandHelper.SetCommand, OnSet, OnCanSet));
		}

		public Style SetButtonStyle
		{
			get 
			{ 
				return (Style)GetValue(SetButtonStyleProperty); 
			}
			set 
			{ 
				SetValue(SetButtonStyleProperty, value);
			}
		}

		public Style ClearButtonStyle
		{
			get
			{
				return (Style)GetValue(ClearButtonStyleProperty);
			}
			set
			{
				SetValue(ClearButtonStyleProperty, value);
			}
		}

		protected abstract void OnCanSet(object sender, CanExecuteRoutedEventArgs e);
		protected abstract void OnSet(object sender, ExecutedRoutedEventArgs e);
		protected abstract void OnCanClear(object sender, CanExecuteRoutedEventArgs e);
		protected abstract void OnClear(object sender, ExecutedRoutedEventArgs e);
	}
}
