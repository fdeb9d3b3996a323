/*
 * A templated control that holds two sets of command sources, normal Actions and TopActions, along
 * with a header and its formatting properties. It exposes three read-only flags that tell its
 * template whether any of those actions can currently execute. Assigning Actions or TopActions
 * calls UpdateHasEnabledActions, which recomputes all three flags. Assigning TopAction does the
 * same by first replacing TopActions. Nothing here listens for a command's CanExecuteChanged, so
 * after a command's state changes the flags stay stale until UpdateHasEnabledActions is called
 * again.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.WPF;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
  /// <summary>
  /// Represents the actions control.
  /// </summary>
  [TemplatePart(Name = "Header", Type = typeof(ContentPresenter))]
  public class ActionsControl : Control
  {
    #region Definitions

    #region Static members

    /// <summary>
    /// Normal actions. Assigning a different collection reruns the flag update, but adding or
    /// removing items in the same collection instance raises no property change and leaves the
    /// flags as they were.
    /// </summary>
    public static readonly DependencyProperty ActionsProperty =
      DependencyProperty.Register(
        nameof (Actions),
        typeof (IEnumerable<ICommandSource>),
        typeof (ActionsControl),
        new UIPropertyMetadata(OnActionsChanged)
      );

    /// <summary>
    /// Top actions, checked separately from Actions so the template can tell which group has
    /// something enabled. OnTopActionChanged also writes this property.
    /// </summary>
    public static readonly DependencyProperty TopActionsProperty =
      DependencyProperty.Register(
        nameof (TopActions),
        typeof (IEnumerable<ICommandSource>),
        typeof (ActionsControl),
        new UIPropertyMetadata(OnTopActionsChanged)
      );

    /// <summary>
    /// A single top action. Its change callback overwrites TopActions with this value passed
    /// through ToEnumerable, or with null when the value is null. Setting TopActions directly later
    /// does not update this property.
    /// </summary>
    public static readonly DependencyProperty TopActionProperty =
      DependencyProperty.Register(
        nameof (TopAction),
        typeof (ICommandSource),
        typeof (ActionsControl),
        new UIPropertyMetadata(OnTopActionChanged)
      );

    public static readonly DependencyProperty HeaderProperty =
      DependencyProperty.Register(
        nameof (Header),
        typeof (object),
        typeof (ActionsControl)
      );

    public static readonly DependencyProperty HeaderTemplateProperty =
      DependencyProperty.Register(
        nameof (HeaderTemplate),
        typeof (DataTemplate),
        typeof (ActionsControl)
      );

    public static readonly DependencyProperty HeaderStringFormarProperty =
      DependencyProperty.Register(
        nameof (HeaderStringFormar),
        typeof (string),
        typeof (ActionsControl)
      );

    public static readonly DependencyProperty HeaderTemplateSelectorProperty =
      DependencyProperty.Register(
        nameof (HeaderTemplateSelector),
        typeof (DataTemplateSelector),
        typeof (ActionsControl)
      );

    /// <summary>
    /// This is the public handle of a read-only property, assigned from its key in the static
    /// constructor. Only code holding the private key can set the value, which keeps the flag
    /// computed by this class alone.
    /// </summary>
    public static readonly DependencyProperty HasEnabledActionsProperty;
    private static readonly DependencyPropertyKey HasEnabledActionsPropertyKey =
      DependencyProperty.RegisterReadOnly(
        nameof (HasEnabledActions),
        typeof (bool),
        typeof (ActionsControl),
        null
      );

    public static readonly DependencyProperty HasEnabledTopActionsProperty;
    private static readonly DependencyPropertyKey HasEnabledTopActionsPropertyKey =
      DependencyProperty.RegisterReadOnly(
        nameof (HasEnabledTopActions),
        typeof (bool),
        typeof (ActionsControl),
        null
      );

    public static readonly DependencyProperty HasEnabledNormalActionsProperty;
    private static readonly DependencyPropertyKey HasEnabledNormalActionsPropertyKey =
      DependencyProperty.RegisterReadOnly(
        nameof (HasEnabledNormalActions),
        typeof (bool),
        typeof (ActionsControl),
        null
      );

    /// <summary>
    /// This flag defaults to false and is only stored here for the template or style to read.
    /// </summary>
    public static readonly DependencyProperty ShowIfNoEnabledActionsProperty =
      DependencyProperty.Register(
        nameof (ShowIfNoEnabledActions),
        typeof (bool),
        typeof (ActionsControl)
      );

    #endregion

    #endregion

    #region Constructors

    static ActionsControl()
    {
      // Points the default style lookup at this type, so the control's look comes from a theme
      // style keyed by ActionsControl.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof (ActionsControl),
        new FrameworkPropertyMetadata(typeof (ActionsControl))
      );

      // These assignments are safe here because static field initializers run before the static
      // constructor body, so all three keys are already registered.
      HasEnabledActionsProperty = HasEnabledActionsPropertyKey.DependencyProperty;
      HasEnabledTopActionsProperty = HasEnabledTopActionsPropertyKey.DependencyProperty;
      HasEnabledNormalActionsProperty = HasEnabledNormalActionsPropertyKey.DependencyProperty;
    }

    #endregion

    #region Properties

    public IEnumerable<ICommandSource> Actions
    {
      get => (IEnumerable<ICommandSource>) GetValue(ActionsProperty);
      set => SetValue(ActionsProperty, value);
    }

    public IEnumerable<ICommandSource> TopActions
    {
      get => (IEnumerable<ICommandSource>) GetValue(TopActionsProperty);
      set => SetValue(TopActionsProperty, value);
    }

    public ICommandSource TopAction
    {
      get => (ICommandSource) GetValue(TopActionProperty);
      set => SetValue(TopActionProperty, value);
    }

    public object Header
    {
      get => GetValue(HeaderProperty);
      set => SetValue(HeaderProperty, value);
    }

    public DataTemplate HeaderTemplate
    {
      get => (DataTemplate) GetValue(HeaderTemplateProperty);
      set => SetValue(HeaderTemplateProperty, value);
    }

    public string HeaderStringFormar
    {
      get => (string) GetValue(HeaderStringFormarProperty);
      set => SetValue(HeaderStringFormarProperty, value);
    }

    public DataTemplateSelector HeaderTemplateSelector
    {
      get => (DataTemplateSelector) GetValue(HeaderTemplateSelectorProperty);
      set => SetValue(HeaderTemplateSelectorProperty, value);
    }

    public bool HasEnabledActions
    {
      get => (bool) GetValue(HasEnabledActionsProperty);
      private set => SetValue(HasEnabledActionsPropertyKey, value);
    }

    public bool HasEnabledTopActions
    {
      get => (bool) GetValue(HasEnabledTopActionsProperty);
      private set => SetValue(HasEnabledTopActionsPropertyKey, value);
    }

    public bool HasEnabledNormalActions
    {
      get => (bool) GetValue(HasEnabledNormalActionsProperty);
      private set => SetValue(HasEnabledNormalActionsPropertyKey, value);
    }

    public bool ShowIfNoEnabledActions
    {
      get => (bool) GetValue(ShowIfNoEnabledActionsProperty);
      set => SetValue(ShowIfNoEnabledActionsProperty, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// This method asks Helper.CanExecute about each action, and Any stops at the first one that
    /// answers true. For example, if Actions holds one executable command and TopActions is null,
    /// the result is HasEnabledActions true, HasEnabledNormalActions true and HasEnabledTopActions
    /// false.
    /// </summary>
    public void UpdateHasEnabledActions()
    {
      // While the control is disabled the flags keep their last values rather than being cleared.
      // Nothing in this class reruns the update when IsEnabled changes back.
      if (!IsEnabled)
        return;

      var normalActions = Actions;
      var topActions = TopActions;
      bool topEnabled = false;
      bool normalEnabled = false;

      // A null collection counts as having no enabled action, and so does an empty one, since Any
      // returns false.
      if (normalActions != null)
        normalEnabled = normalActions.Any(a => LorsaRa.Common.WPF.Helper.CanExecute(a));
      if (topActions != null)
        topEnabled = topActions.Any(a => LorsaRa.Common.WPF.Helper.CanExecute(a));

      HasEnabledActions = topEnabled || normalEnabled;
      HasEnabledTopActions = topEnabled;
      HasEnabledNormalActions = normalEnabled;
    }

    private static void OnActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ActionsControl).UpdateHasEnabledActions();
    }

    private static void OnTopActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as ActionsControl).UpdateHasEnabledActions();
    }

    private static void OnTopActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // When this sets TopActions, OnTopActionsChanged runs in turn, so the flags are refreshed
      // without an explicit call.
      ActionsControl control = d as ActionsControl;
      ICommandSource value = e.NewValue as ICommandSource;
      control.TopActions = value?.ToEnumerable();
    }

    #endregion
  }
}
