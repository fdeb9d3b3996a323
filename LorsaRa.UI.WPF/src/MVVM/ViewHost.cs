/*
 * Hosts a view model as its own Content and keeps view and view model wired together. Assigning
 * ViewModel moves the command input bindings, the weak FocusRequested, NavigateBackRequested and
 * PropertyChanged subscriptions, and the view model's ViewHost back-reference from the old value
 * to the new one. It also registers the parent window's Closing handler again. While loaded, the
 * host forwards CommandManager.RequerySuggested to the view model's commands, and a "Model"
 * property change reaches DoReceiveWeakEvent and is pushed into Helper.ModelProperty. With
 * AutoClearViewModel set, a replaced view model is cleared, and leaving the visual tree drops the
 * view model and template.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF.MVVM
{
  using LorsaRa.Common;
  using LorsaRa.Common.Events;
  using System;
  using System.Windows.Data;
  using System.Windows.Navigation;

  /// <summary>
  /// Selects a <see cref="ViewModel"/>'s view from the resources and applies it to <see cref="ContentControl.Content"/>. 
  /// The <see cref="ViewModel"/>'s commands are automatically connected with the view item's InputBindings.
  /// </summary>
  public class ViewHost : ContentControl, IWeakEventListener
  {
    #region Ctor

    /// <summary>
    /// ViewModel and ViewResourceKey get change callbacks. AutoClearViewModel's callback copies its
    /// value into _autoClearViewModel.
    /// </summary>
    static ViewHost()
    {
      AutoClearViewModelProperty =
        DependencyProperty.Register(nameof(AutoClearViewModel), typeof(bool), typeof(ViewHost),
        new PropertyMetadata(false, OnAutoClearViewModelChanged));

      // Defaults to true, so focus that lands on the host is moved on with a Down traversal
      // request (see OnGotFocus).
      TraverseFocusDownProperty =
        DependencyProperty.Register(nameof(TraverseFocusDown), typeof(bool), typeof(ViewHost),
        new PropertyMetadata(true));

      ViewModelProperty =
        DependencyProperty.Register(nameof(ViewModel), typeof(IViewModel), typeof(ViewHost),
        new PropertyMetadata(OnViewModelChanged));

      ViewResourceKeyProperty =
        DependencyProperty.Register(nameof(ViewResourceKey), typeof(object), typeof(ViewHost),
        new PropertyMetadata(OnViewResourceKeyChanged));
    }

    /// <summary>
    /// The host itself is not a tab stop. Loaded can fire more than once, so the lambda removes its
    /// RequerySuggested handler before adding it to avoid a double subscription. Unloaded removes
    /// the handler, so an unloaded host gets no more refreshes from the static event.
    /// </summary>
    public ViewHost()
    {
      IsTabStop = false;
      SnapsToDevicePixels = false;
      UseLayoutRounding = true;

      // OnViewHostLoaded unsubscribes itself, so from this path the window Closing handler is
      // registered on the first load only.
      Loaded += OnViewHostLoaded;
      Loaded += (s, e) =>
      {
        CommandManager.RequerySuggested -= OnCommandManagerRequerySuggested;
        CommandManager.RequerySuggested += OnCommandManagerRequerySuggested;
      };
      Unloaded += (s, e) =>
      {
        CommandManager.RequerySuggested -= OnCommandManagerRequerySuggested;
      };
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the Loaded and Unloaded handlers exist
    /// before the view model's change callback runs.
    /// </summary>
    public ViewHost(IViewModel viewModel) : this()
    {
      ViewModel = viewModel;
    }

    #endregion

    #region AutoClearViewModel Property 

    public static readonly DependencyProperty AutoClearViewModelProperty;

    public bool AutoClearViewModel
    {
      get => (bool)GetValue(AutoClearViewModelProperty);
      set => SetValue(AutoClearViewModelProperty, value);
    }

    #endregion

    #region TraverseFocusDown Property 

    public static readonly DependencyProperty TraverseFocusDownProperty;

    public bool TraverseFocusDown
    {
      get => (bool)GetValue(TraverseFocusDownProperty);
      set => SetValue(TraverseFocusDownProperty, value);
    }

    #endregion

    #region ViewModel Property

    public static readonly DependencyProperty ViewModelProperty;

    public IViewModel ViewModel
    {
      get => (IViewModel)GetValue(ViewModelProperty);
      set => SetValue(ViewModelProperty, value);
    }

    #endregion

    #region ViewResourceKey property

    public static readonly DependencyProperty ViewResourceKeyProperty;

    public object ViewResourceKey
    {
      get => GetValue(ViewResourceKeyProperty);
      set => SetValue(ViewResourceKeyProperty, value);
    }

    #endregion

    #region Methods - Public

    /// <summary>
    /// Returns the model only when ViewModel is a ViewModelBase&lt;M&gt; for exactly this M. A view
    /// model for another model type, or no view model, yields default(M), e.g. null for a reference
    /// type.
    /// </summary>
    public M GetModel<M>()
    {
      var viewModel = ViewModel as ViewModelBase<M>;
      if (viewModel != null)
      {
        return viewModel.Model;
      }
      return default(M);
    }

    /// <summary>
    /// Called by PropertyChangedEventManager for the listener added in ViewModelChanged. Returning
    /// true reports the event as handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      DoReceiveWeakEvent(managerType, sender, e);
      return true;
    }

    /// <summary>
    /// Clears the InputBindings and binds again with the current <see cref="ViewModel"/>.
    /// </summary>
    public void ResetInputBindings()
    {
      // Clearing first removes every input binding, including any added elsewhere, before
      // Helper.SetInputBindings is called with the current view model's Commands.
      InputBindings.Clear();
      if (ViewModel == null)
      {
        return;
      }
      Helper.SetInputBindings(this, ViewModel.Commands);
    }

    #endregion

    #region Methods - Virtual

    protected virtual void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Only a change whose SinglePropertyName is "Model" is acted on here. Other view-model
    /// property notifications are ignored unless an override handles them.
    /// </summary>
    protected virtual void DoReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if (e.SinglePropertyName() == nameof(ViewModel.Model))
      {
        SetModelFromViewModel();
      }
    }

    #endregion

    #region Methods - Event methods

    /// <summary>
    /// Each subscription made for the new view model is undone for the old one, so a replaced view
    /// model no longer drives this host's bindings, focus, navigation or model push. The
    /// IViewModelWithViewHost back-reference moves after that, and the virtual OnViewModelChanged
    /// runs once all wiring is in place.
    /// </summary>
    private void ViewModelChanged(DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue is IViewModel)
      {
        var model = e.OldValue as IViewModel;
        Helper.RemoveInputBindings(this, model.Commands);
        WeakEventManager<IViewModel, EventArgs>.RemoveHandler(model, "FocusRequested", OnViewModelFocusRequested);
        WeakEventManager<IViewModel, ValueEventArgs<bool?>>.RemoveHandler(model, "NavigateBackRequested", OnViewModelNavigateBackRequested);
        if (model is INotifyPropertyChanged)
        {
          // An empty property name listens to changes of all properties, which DoReceiveWeakEvent
          // then filters.
          PropertyChangedEventManager.RemoveListener(model as INotifyPropertyChanged, this, string.Empty);
        }
      }
      if (e.NewValue is IViewModel)
      {
        var model = e.NewValue as IViewModel;
        Helper.SetInputBindings(this, model.Commands);
        WeakEventManager<IViewModel, EventArgs>.AddHandler(model, "FocusRequested", OnViewModelFocusRequested);
        WeakEventManager<IViewModel, ValueEventArgs<bool?>>.AddHandler(model, "NavigateBackRequested", OnViewModelNavigateBackRequested);
        if (model is INotifyPropertyChanged)
        {
          PropertyChangedEventManager.AddListener(model as INotifyPropertyChanged, this, string.Empty);
        }
      }

      var oldContext = e.OldValue as IViewModelWithViewHost;
      if (oldContext != null)
      {
        oldContext.ViewHost = null;
      }
      var newContext = e.NewValue as IViewModelWithViewHost;
      if (newContext != null)
      {
        newContext.ViewHost = this;
      }
      OnViewModelChanged(e);
    }

    private void OnViewModelFocusRequested(object sender, EventArgs e)
    {
      Focus();
    }

    /// <summary>
    /// The view model's WindowClosingCommand decides. If it cannot execute with these event args,
    /// closing is cancelled; otherwise it runs and may set Cancel itself. Once closing goes ahead
    /// the handler detaches from the window, while a cancelled close keeps it attached for the next
    /// attempt.
    /// </summary>
    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
      var command = (ViewModel as IViewModelWithWindowClosingCommand)?.WindowClosingCommand;
      if (command != null)
      {
        if (!command.CanExecute(e))
        {
          e.Cancel = true;
        }
        else
        {
          command.Execute(e);
        }
      }
      if (!e.Cancel)
      {
        (sender as Window).Closing -= OnWindowClosing;
      }
    }
    #endregion    

    #region Methods - Static 

    /// <summary>
    /// After wiring and Content, the order is: remove any Closing handler from the parent window,
    /// clear the old view model when AutoClearViewModel is set, then register the handler again for
    /// the new view model.
    /// </summary>
    private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var self = d as ViewHost;
      // must be after ViewModel is set, because else the OnModelChanged is called first
      self.ViewModelChanged(e);
      self.Content = e.NewValue;
      if (self._windowClosingRegistered)
      {
        var wnd = self.FindParent<Window>();
        if (wnd != null)
        {
          wnd.Closing -= self.OnWindowClosing;
        }
        self._windowClosingRegistered = false;
      }
      // _autoClearViewModel follows AutoClearViewModel through its change callback, so this read
      // reflects the current setting.
      if (self._autoClearViewModel && e.OldValue is IViewModel)
      {
        (e.OldValue as IViewModel).Clear();
      }
      self.RegisterWindowClosingHandler();
    }

    private static void OnAutoClearViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = (d as ViewHost);
      control._autoClearViewModel = (bool)e.NewValue;
    }

    /// <summary>
    /// A null key leaves the current ContentTemplate in place. A missing key is logged, any other
    /// failure is swallowed, and a resource that is not a DataTemplate sets the template to null.
    /// </summary>
    private static void OnViewResourceKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (e.NewValue != null)
      {
        try
        {
          (d as ViewHost).ContentTemplate = Application.Current.FindResource(e.NewValue) as DataTemplate;
        }
        catch (ResourceReferenceKeyNotFoundException rEx)
        {
          ApplicationLog.Instance.AddException(rEx);
        }
        catch
        {
        }
      }
    }
    #endregion



    /// <summary>
    /// SetCurrentValue writes ViewModel.Model, or null without a view model, into
    /// Helper.ModelProperty and keeps any binding on that property. UpdateSource then pushes the
    /// value through that binding to its source, if a binding exists.
    /// </summary>
    internal void SetModelFromViewModel()
    {
      //Don't ask me why, but this is the only working solution I found for the Binding ViewModel.Model in xaml
      SetCurrentValue(Helper.ModelProperty, ViewModel?.Model);
      var bindingExpr = BindingOperations.GetBindingExpressionBase(this, Helper.ModelProperty);
      bindingExpr?.UpdateSource();
    }

    /// <summary>
    /// With TraverseFocusDown set, focus reaching the host is passed on by a Down traversal request
    /// instead of staying on the host.
    /// </summary>
    protected override void OnGotFocus(RoutedEventArgs e)
    {
      base.OnGotFocus(e);
      if (TraverseFocusDown)
      {
        MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
      }
    }

    /// <summary>
    /// CommandManager raises RequerySuggested when command state may have changed. This asks the
    /// current view model's Commands to fire CanExecuteChanged.
    /// </summary>
    protected virtual void OnCommandManagerRequerySuggested(object sender, EventArgs e)
    {
      FireCommandsCanExecuteChanged(ViewModel);
    }

    /// <summary>
    /// Raises the IsEnabledChanged event on the ViewModel.Commands collections.
    /// </summary>
    protected void FireCommandsCanExecuteChanged(IViewModel viewModel)
    {
      if (viewModel == null)
      {
        return;
      }
      viewModel.Commands.FireCanExecuteChanged();
    }

    /// <summary>
    /// Detaching from a parent (old parent present, no new one) with AutoClearViewModel set drops
    /// the view model, which the ViewModel change callback then clears, and removes the template.
    /// </summary>
    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
      base.OnVisualParentChanged(oldParent);
      if (_autoClearViewModel &&
          oldParent != null &&
          VisualParent == null)
      {
        ViewModel = null;
        ContentTemplate = null;
      }
    }

    private void OnViewHostLoaded(object sender, RoutedEventArgs e)
    {
      Loaded -= OnViewHostLoaded;
      RegisterWindowClosingHandler();
    }

    /// <summary>
    /// Registers only when the view model has a WindowClosingCommand and FindParent finds a Window.
    /// Removing before adding keeps a single subscription when this runs both on load and on a
    /// view-model change.
    /// </summary>
    private void RegisterWindowClosingHandler()
    {
      if ((ViewModel as IViewModelWithWindowClosingCommand)?.WindowClosingCommand == null)
      {
        return;
      }
      var wnd = this.FindParent<Window>();
      if (wnd != null)
      {
        wnd.Closing -= OnWindowClosing;
        wnd.Closing += OnWindowClosing;
        _windowClosingRegistered = true;
      }
    }

    /// <summary>
    /// The sender's NavigationType picks the route. ParentWindowDialog and ParentWindow close the
    /// window or popup with the result; any other type goes back through the navigation service.
    /// </summary>
    private void OnViewModelNavigateBackRequested(object sender, ValueEventArgs<bool?> e)
    {
      var navType = (sender as IViewModel).NavigationConfiguration.NavigationType;
      if (navType == NavigationType.ParentWindowDialog ||
          navType == NavigationType.ParentWindow)
      {
        CloseParentWindowOrPopup(e.Value);
      }
      else
      {
        GoBack();
      }
    }

    #region Methods - Private 

    /// <summary>
    /// A Popup found by FindParent is closed only when CloseParentWindow returns false, and result
    /// is not used in that case.
    /// </summary>
    private void CloseParentWindowOrPopup(bool? result)
    {
      if (!this.CloseParentWindow(result))
      {
        var popup = this.FindParent<Popup>();
        if (popup != null)
        {
          popup.IsOpen = false;
        }
      }
    }

    /// <summary>
    /// Nothing happens when GetNavigationService returns null, as it does for a host outside
    /// navigation content.
    /// </summary>
    private void GoBack()
    {
      var navigationService = NavigationService.GetNavigationService(this);
      navigationService?.GoBack();
    }
    #endregion

    #region Fields

    /// <summary>
    /// Copy of AutoClearViewModel, read in the ViewModel change callback and in
    /// OnVisualParentChanged.
    /// </summary>
    private bool _autoClearViewModel;
    /// <summary>
    /// Set once a Closing handler is attached, so the next view-model change knows to detach it
    /// from the window.
    /// </summary>
    private bool _windowClosingRegistered;
    #endregion
  }
}
