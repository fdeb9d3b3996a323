/*
 * A base view model whose Model is a dependency property that XAML can bind to. Setting Model
 * records whether the value is an M, calls the virtual OnModelChanged and asks the attached
 * ViewHost to push the model into its own binding. Commands is built on first access through the
 * abstract InitCommands, and the ExecuteCommand helpers look commands up by name. Focus and
 * NavigateBack only raise events for a subscribed ViewHost to act on, and Clear removes the
 * commands and host and marks the instance cleared.
 */
using LorsaRa.Common.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LorsaRa.UI.WPF.MVVM
{
  using LorsaRa.Common.Events;
  using System.Linq;

  /// <summary>
  /// ViewModel base class with the <see cref="Model"/> DependencyProperty that can be used in XAML.
  /// </summary>
  /// <typeparam name="M">Type of the <see cref="Model"/>.</typeparam>
  public abstract class ViewModelBase<M> : DependencyObject, IWeakEventListener, INotifyPropertyChanged, IViewModelWithViewHost, IViewModel
  {
    #region Ctor

    /// <summary>
    /// Each closed ViewModelBase&lt;M&gt; runs this once and registers its own Model, typed as M,
    /// and ViewHost properties.
    /// </summary>
    static ViewModelBase()
    {
      ModelProperty = DependencyProperty.Register(nameof(Model), typeof(M), typeof(ViewModelBase<M>),
        new PropertyMetadata(OnModelChanged));

      ViewHostProperty = DependencyProperty.Register(nameof(ViewHost), typeof(ViewHost), typeof(ViewModelBase<M>),
        new PropertyMetadata(null, OnViewHostChanged));
    }

    /// <summary>
    /// When AddToGlobalList is overridden to true, the instance joins Helper.ViewModels. The
    /// virtual property is read here before any derived constructor body has run, so an override
    /// should not depend on derived fields.
    /// </summary>
    public ViewModelBase()
    {
      if (AddToGlobalList)
      {
        Helper.ViewModels.Add(this);
      }
      NavigationConfiguration = new NavigationConfiguration();
    }

    #endregion

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler FocusRequested;
    public event EventHandler<ValueEventArgs<bool?>> NavigateBackRequested;

    #endregion

    #region IsCleared property

    public bool IsCleared
    {
      get => _isCleared;
    }

    #endregion

    #region Model property
    public static readonly DependencyProperty ModelProperty;
    public M Model
    {
      get => (M)GetValue(ModelProperty);
      set => SetValue(ModelProperty, value);
    }

    #endregion

    #region HasModel property

    public bool HasModel
    {
      get => _hasModel;
    }

    #endregion

    #region Commands

    /// <summary>
    /// InitCommands runs after _commands is assigned, so it can fill Commands without recursing.
    /// After ClearCommands the same collection stays, and InitCommands is not called again.
    /// </summary>
    public CommandsCollection Commands
    {
      get
      {
        if (_commands == null)
        {
          _commands = new CommandsCollection();
          InitCommands();
        }
        return _commands;
      }
    }
    protected abstract void InitCommands();

    #endregion

    #region ViewHost

    public static readonly DependencyProperty ViewHostProperty;

    /// <summary>
    /// Gets the <see cref="MVVM.ViewHost"/> instance that ContentControl this ViewModel instance.
    /// </summary>
    public ViewHost ViewHost
    {
      get => (ViewHost)GetValue(ViewHostProperty);
      set => SetValue(ViewHostProperty, value);
    }

    #endregion

    #region AddToGlobalList

    /// <summary>
    /// Gets a value indicating whether this ViewModel instance should be added to the static <see cref="MVVM.Helper.ViewModels"/> observable collection.
    /// </summary>
    public virtual bool AddToGlobalList
    {
      get => false;
    }

    #endregion

    #region NavigationConfiguration

    /// <summary>
    /// Configuration for navigation.
    /// </summary>
    public NavigationConfiguration NavigationConfiguration { get; }

    #endregion

    #region Properties - IViewModel interface

    /// <summary>
    /// A value that is not an M, null included, sets Model to default(M) instead of throwing.
    /// </summary>
    object IViewModel.Model
    {
      get => Model;
      set
      {
        if (value is M)
        {
          Model = (M)value;
        }
        else
        {
          Model = default(M);
        }
      }
    }

    /// <summary>
    /// ViewHost.ViewModelChanged sets and resets this back-reference; any value that is not a
    /// ViewHost becomes null.
    /// </summary>
    object IViewModelWithViewHost.ViewHost
    {
      get => ViewHost;
      set => ViewHost = value as ViewHost;
    }

    #endregion

    #region Methods - IViewModel interface 

    /// <summary>
    /// Unknown names, and commands that cannot execute with this parameter, are ignored without
    /// error.
    /// </summary>
    public void ExecuteCommand(string name, object parameter = null)
    {
      var relayCommand = Commands.FirstOrDefault(name);
      if (relayCommand == null)
      {
        return;
      }
      if (relayCommand.CanExecute(parameter))
      {
        relayCommand.Execute(parameter);
      }
    }

    /// <summary>
    /// A missing or non-executable command gives an already completed task, so callers can await
    /// the result without a null check.
    /// </summary>
    public Task ExecuteCommandTask(string name, object parameter = null)
    {
      var relayCommand = Commands.FirstOrDefault(name);
      if (relayCommand == null)
      {
        return Task.CompletedTask;
      }
      if (relayCommand.CanExecute(parameter))
      {
        return relayCommand.ExecuteTask(parameter);
      }
      return Task.CompletedTask;
    }

    public bool CanExecuteCommand(string name, object parameter = null)
    {
      var relayCommand = Commands.FirstOrDefault(name);
      return relayCommand != null ? relayCommand.CanExecute(parameter) : false;
    }

    /// <summary>
    /// Weak event handler interface function.
    /// Empty implementation.
    /// </summary>
    /// <param name="managerType">The PropertyChangedEventManager.</param>
    /// <param name="sender">"The instance of the observed class".</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs"/> with the property name.</param>
    /// <returns>true.</returns>
    public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      return true;
    }

    /// <summary>
    /// Clears the <see cref="ViewHost"/>, the <see cref="Commands"/> and sets the property <see cref="IsCleared"/> to true.
    /// </summary>
    public virtual void Clear()
    {
      // Removal mirrors the add in the constructor, and _isCleared is set only after the commands
      // and the host reference are dropped.
      if (AddToGlobalList)
      {
        Helper.ViewModels.Remove(this);
      }
      ClearCommands();
      ViewHost = null;
      _isCleared = true;
    }

    public void Focus()
    {
      FocusRequested?.Invoke(this, EventArgs.Empty);
    }

    public void NavigateBack(bool? result = null)
    {
      NavigateBackRequested?.Invoke(this, new ValueEventArgs<bool?>(result));
    }
    #endregion

    #region Methods - virtual 

    /// <summary>
    /// The library's PropertyChangedEventArgs carries newValue and oldValue besides the name.
    /// ViewHost's weak listener reacts to the name "Model".
    /// </summary>
    protected virtual void NotifyPropertyChanged(string propertyName, object oldValue = null, object newValue = null)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new LorsaRa.Common.Events.PropertyChangedEventArgs(propertyName, newValue, oldValue));
      }
    }

    #endregion

    #region Methods - virtual Event methods

    protected virtual void OnModelChanged(DependencyPropertyChangedEventArgs e)
    {
    }

    protected virtual void OnViewHostChanged(DependencyPropertyChangedEventArgs e)
    {
    }
    #endregion

    #region Methods - Protected 

    /// <summary>
    /// Uses the same name lookup as the ExecuteCommand helpers.
    /// </summary>
    protected IRelayCommand this[string commandName]
    {
      get => Commands.FirstOrDefault(commandName);
    }

    protected void ClearCommands()
    {
      if (_commands != null)
      {
        _commands.Clear();
      }
    }
    #endregion

    #region Methods - Private

    /// <summary>
    /// _hasModel becomes false for null or a value that is not an M. The derived OnModelChanged
    /// runs before the host is told, so the host's refresh sees any state the override sets.
    /// </summary>
    private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ViewModelBase<M>)._hasModel = e.NewValue is M;
      (d as ViewModelBase<M>).OnModelChanged(e);
      (d as ViewModelBase<M>).ViewHost?.SetModelFromViewModel();
    }

    private static void OnViewHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ViewModelBase<M>).OnViewHostChanged(e);
    }

    #endregion

    #region Fields
    /// <summary>
    /// Stays null until Commands is first read, and ClearCommands does nothing in that case.
    /// </summary>
    private CommandsCollection _commands;
    private bool _hasModel;
    private bool _isCleared;
    #endregion
  }
}
