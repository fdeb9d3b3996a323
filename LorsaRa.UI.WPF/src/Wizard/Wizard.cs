/*
 * A ViewHost control that shows an IWizardData view model and adds keyboard shortcuts. Setting the
 * view model gives it a callback that reports validation errors in this control's visual tree.
 * PreviewKeyDown records the current page, and KeyUp acts only if that page is unchanged: Escape
 * cancels when going back is impossible, and Return finishes when going next is impossible.
 * CommandsFilterConverter removes the combined navigation commands from displayed lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.UI.WPF.MVVM;

namespace LorsaRa.UI.WPF.Wizard
{
 public class Wizard : ViewHost
 {
  public IWizardData Data
  {
   get
   {
    return (IWizardData)GetValue(ViewModelProperty);
   }

   set
   {
    SetValue(ViewModelProperty, value);
   }
  }

  /// <summary>
  /// The default template is looked up in Application.Current's resources when the type is first
  /// initialized. The application and that resource key must therefore exist before any Wizard is
  /// created.
  /// </summary>
  public static readonly DependencyProperty WizardControlTemplateProperty =
   DependencyProperty.Register("WizardControlTemplate", typeof(DataTemplate), typeof(Wizard),
    new PropertyMetadata(System.Windows.Application.Current.FindResource(new ComponentResourceKey(typeof(Wizard), "DefaultWizardControlTemplate"))));

  public DataTemplate WizardControlTemplate
  {
   get
   {
    return (DataTemplate)GetValue(WizardControlTemplateProperty);
   }

   set
   {
    SetValue(WizardControlTemplateProperty, value);
   }
  }

  static Wizard()
  {
   DefaultStyleKeyProperty.OverrideMetadata(typeof(Wizard), new FrameworkPropertyMetadata(typeof(Wizard)));
  }

  public Wizard()
  {
   PreviewKeyDown += OnPreviewKeyDown;
   KeyUp += OnKeyUp;
  }

  protected override void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
  {
   base.OnViewModelChanged(e);

   // Detaching the callback from the old data stops it from holding this control and from
   // reporting this control's errors.
   if (e.OldValue is IWizardData)
   {
    (e.OldValue as IWizardData).GetHasValidationErrors = null;
   }
   if (e.NewValue is IWizardData)
   {
    (e.NewValue as IWizardData).GetHasValidationErrors = () => Helper.HasValidationErrors(this);
   }
  }

  protected override void OnCommandManagerRequerySuggested(object sender, EventArgs e)
  {
   base.OnCommandManagerRequerySuggested(sender, e);
   // Also refreshes the CanExecute state of the current page's commands, since that page is a
   // separate view model.
   FireCommandsCanExecuteChanged(Data?.CurrentPage as IViewModel);
  }

  private void OnKeyUp(object sender, KeyEventArgs e)
  {
   IWizardData data = Data;
   IViewModel vm = ViewModel;

   if (TypeHelper.IsNull(data))
   {
    _currentData = null;
    base.OnKeyUp(e);
    return;
   }

   base.OnKeyUp(e);

   // A key press that changed the page, such as Return on a Next button, must not also finish or
   // cancel on the page it led to.
   if (_currentData != data.CurrentPage)
   {
    _currentData = null;
    return;
   }

   _currentData = null;
   if (e.Key == Key.Escape)
   {
    if (!data.CanGoBack() && vm.CanExecuteCommand("Cancel"))
    {
     vm.ExecuteCommand("Cancel");
     return;
    }
   }
   else if (e.Key == Key.Return)
   {
    TextBoxBase textbox = e.OriginalSource as TextBoxBase;
    // A multi-line text box needs Return for new lines, so pressing Return there does not trigger
    // Finish.
    if (textbox != null && textbox.AcceptsReturn)
    {
     return;
    }

    if (!data.CanGoNext() && vm.CanExecuteCommand("Finish"))
    {
     vm.ExecuteCommand("Finish");
    }
   }
  }

  private void OnPreviewKeyDown(object sender, KeyEventArgs e)
  {
   IWizardData data = Data;
   if (TypeHelper.IsNull(data))
   {
    return;
   }

   _currentData = data.CurrentPage;
  }

  private object _currentData;

  public class CommandsFilterConverter : IValueConverter
  {
   public static CommandsFilterConverter Instance = new CommandsFilterConverter();

   public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
   {
    // A value that is not a command list leaves the target unchanged, and an empty list gives
    // null.
    if (!(value is IEnumerable<ICommand>))
    {
     return Binding.DoNothing;
    }

    IEnumerable<ICommand> commands = value as IEnumerable<ICommand>;
    if (commands == null || commands.Count() == 0) return null;
    return commands.Where(c => !ShouldFilterCommand(c)).ToArray();
   }

   public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
   {
    throw new NotSupportedException();
   }

   private bool ShouldFilterCommand(ICommand c)
   {
    if (c is null)
    {
     return false;
    }

    if (c is RoutedCommand)
    {
     string filterName = (c as RoutedCommand).Name;
     return ShouldFilterByName(filterName);
    }

    if (c is IName)
    {
     string filterName = (c as IName).Name;
     return ShouldFilterByName(filterName);
    }

    if (c is INameDescription)
    {
     string filterName = (c as INameDescription).Name;
     return ShouldFilterByName(filterName);
    }

    // A command whose name cannot be read makes the converter throw instead of passing the command
    // through.
    throw new InvalidOperationException("Can not recognize command type.");

   }

   private bool ShouldFilterByName(string name)
   {
    return name == "GoNextOrFinish" || name == "GoBackOrCancel";
   }
  }
 }
}
