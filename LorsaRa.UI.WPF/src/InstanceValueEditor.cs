/*
 * Edits a single object value: a ContentPresenter template part named "Editor" shows the value,
 * and an actions strip beside it offers commands. Once initialized, a known ValueType pulls
 * factories from FactoryProvider. Each factory becomes a "set" command that creates an object and
 * assigns it to Value, and a remove command sets Value to null. Changes to Value, ValueType or
 * InstanceFactories are ignored before initialization. OnApplyTemplate wires the presenter and
 * builds the actions. While Value is null, a set action exists and no EditorTemplate is given, the
 * presenter shows a button for that action instead of the value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Factories;
using LorsaRa.Common.WPF;
using LorsaRa.Common.WPF.Converters;
using LorsaRa.Data;
using ComparisonHelper = LorsaRa.Common.ComparisonHelper;
using CommandBindingCollection = System.Windows.Input.CommandBindingCollection;

namespace LorsaRa.UI.WPF;

/// <summary>
/// The template must supply this part; OnApplyTemplate dereferences it without a null check.
/// </summary>
[TemplatePart(Name = "Editor", Type = typeof(ContentPresenter))]
public class InstanceValueEditor : Control
{
    public static readonly DependencyProperty ValueProperty;
    public static readonly DependencyProperty ValueTypeProperty;

    public static readonly DependencyProperty InstanceFactoriesProperty;
    public static readonly DependencyProperty InstanceActionsProperty;
    public static readonly DependencyProperty TopInstanceActionsProperty;

    public static readonly DependencyProperty ShowInstanceActionsProperty;
    public static readonly DependencyProperty CanRemoveValueProperty;

    public static readonly DependencyProperty EditorTemplateProperty;
    public static readonly DependencyProperty EditorTemplateSelectorProperty;

    /// <summary>
    /// Set in OnApplyTemplate; until then SetupDirectInstanceActions does nothing and returns null.
    /// </summary>
    private ContentPresenter? _editorPresenter;
    /// <summary>
    /// Created lazily by AddActionsControl, at most once per control.
    /// </summary>
    private ActionsControl? _actionsControl;
    /// <summary>
    /// Last action list computed by SetupInstanceActions, after excluding the top actions.
    /// </summary>
    private IEnumerable<ICommandSource>? _allActions;

    static InstanceValueEditor()
    {
        // Value binds two-way by default, so assignments made by the set and remove commands flow
        // back to the bound source.
        ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(InstanceValueEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnValueChanged));
        ValueTypeProperty = DependencyProperty.Register(nameof(ValueType), typeof(Type),
            typeof(InstanceValueEditor),
            new FrameworkPropertyMetadata(null, OnValueTypeChanged));
        InstanceFactoriesProperty = DependencyProperty.Register(nameof(InstanceFactories),
            typeof(IEnumerable<IFactory>),
            typeof(InstanceValueEditor), new UIPropertyMetadata(OnInstanceFactoriesChanged));
        InstanceActionsProperty = DependencyProperty.Register(nameof(InstanceActions),
            typeof(IEnumerable<ICommandSource>), typeof(InstanceValueEditor));
        TopInstanceActionsProperty = DependencyProperty.Register(nameof(TopInstanceActions),
            typeof(IEnumerable<ICommandSource>), typeof(InstanceValueEditor));
        ShowInstanceActionsProperty = DependencyProperty.Register(nameof(ShowInstanceActions), typeof(bool),
            typeof(InstanceValueEditor), new PropertyMetadata(true));
        CanRemoveValueProperty = DependencyProperty.Register(nameof(CanRemoveValue), typeof(bool),
            typeof(InstanceValueEditor), new UIPropertyMetadata(false));
        EditorTemplateProperty = DependencyProperty.Register(nameof(EditorTemplate), typeof(DataTemplate),
            typeof(InstanceValueEditor));
        // By default the editor content is chosen by a contextual selector for
        // ValueControl.EditorContext.
        EditorTemplateSelectorProperty = DependencyProperty.Register(nameof(EditorTemplateSelector),
            typeof(DataTemplateSelector),
            typeof(InstanceValueEditor),
            new UIPropertyMetadata(ContextualDataTemplateSelector.Instances[ValueControl.EditorContext, true]));
        DefaultStyleKeyProperty.OverrideMetadata(typeof(InstanceValueEditor),
            new FrameworkPropertyMetadata(typeof(InstanceValueEditor)));

        // Class-level registration, so the remove gesture and its handlers apply to every
        // instance; the handlers receive the control as sender.
        CommandHelper.RegisterInputGesturesFor<InstanceValueEditor>(CommandHelper.RemoveCommand);
        CommandHelper.RegisterFor<InstanceValueEditor>(
            new CommandBinding(CommandHelper.RemoveCommand, OnRemoveInstance, OnCanRemoveInstance));
    }

    public InstanceValueEditor()
    {
        // Each instance gets its own remove source targeted at itself; SetupInstanceActions later
        // uses this list to drop the remove command from InstanceActions.
        TopInstanceActions =
        [
            LorsaRa.Common.WPF.Helper.ToSource(CommandHelper.RemoveCommand, targetElem: this)
        ];
    }

    public object? Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public Type? ValueType
    {
        get => GetValue(ValueTypeProperty) as Type;
        set => SetValue(ValueTypeProperty, value);
    }

    public IEnumerable<IFactory>? InstanceFactories
    {
        get => (IEnumerable<IFactory>?)GetValue(InstanceFactoriesProperty);
        set => SetValue(InstanceFactoriesProperty, value);
    }

    public IEnumerable<ICommandSource>? InstanceActions
    {
        get => (IEnumerable<ICommandSource>?)GetValue(InstanceActionsProperty);
        private set => SetValue(InstanceActionsProperty, value);
    }

    public IEnumerable<ICommandSource>? TopInstanceActions
    {
        get => (IEnumerable<ICommandSource>?)GetValue(TopInstanceActionsProperty);
        private set => SetValue(TopInstanceActionsProperty, value);
    }

    public bool ShowInstanceActions
    {
        get => (bool)GetValue(ShowInstanceActionsProperty);
        set => SetValue(ShowInstanceActionsProperty, value);
    }

    public bool CanRemoveValue
    {
        get => (bool)GetValue(CanRemoveValueProperty);
        set => SetValue(CanRemoveValueProperty, value);
    }

    public DataTemplate? EditorTemplate
    {
        get => (DataTemplate?)GetValue(EditorTemplateProperty);
        set => SetValue(EditorTemplateProperty, value);
    }

    public DataTemplateSelector? EditorTemplateSelector
    {
        get => (DataTemplateSelector?)GetValue(EditorTemplateSelectorProperty);
        set => SetValue(EditorTemplateSelectorProperty, value);
    }

    public ContentPresenter? EditorPresenter => _editorPresenter;

    /// <summary>
    /// Builds a DataTemplate whose root is an editor with Value bound through ValueControl's
    /// assigning binding; for example CreateTemplate&lt;string&gt;() yields editors with ValueType
    /// typeof(string) and removal allowed.
    /// </summary>
    public static DataTemplate CreateTemplate<T>(DataTemplate? editorTemplate = null, bool canRemoveValue = true)
    {
        var factory = new FrameworkElementFactory(typeof(InstanceValueEditor));
        factory.SetBinding(ValueProperty,
            ValueControl.CreateAssigningEditorBinding());

        factory.SetValue(EditorTemplateProperty, editorTemplate);
        factory.SetValue(CanRemoveValueProperty, canRemoveValue);
        factory.SetValue(ValueTypeProperty, typeof(T));
        return new DataTemplate { VisualTree = factory };
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // A template without a ContentPresenter named "Editor" makes the following lines throw.
        _editorPresenter = GetTemplateChild("Editor") as ContentPresenter;
        _editorPresenter!.SetBinding(ContentPresenter.ContentTemplateProperty,
            new Binding { Source = this, Path = new PropertyPath(EditorTemplateProperty) });
        _editorPresenter!.SetBinding(ContentPresenter.ContentTemplateSelectorProperty,
            new Binding { Source = this, Path = new PropertyPath(EditorTemplateSelectorProperty) });
        // Runs after the presenter exists so the set-instance button can replace the content if
        // Value is still null.
        UpdateInstanceActionsFromValueType();
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        // Loads factories here rather than in the ValueType callback, which is skipped until the
        // control is initialized.
        UpdateInstanceFactoriesFromValueType();
    }

    /// <summary>
    /// Places the strip in column 1 of the first Grid found under this control, so the template
    /// must contain a Grid with a second column.
    /// </summary>
    private void AddActionsControl()
    {
        _actionsControl = new ActionsControl();
        _actionsControl.SetBinding(ActionsControl.TopActionsProperty,
            new Binding { Source = this, Path = new PropertyPath(TopInstanceActionsProperty) });
        _actionsControl.SetBinding(ActionsControl.ActionsProperty,
            new Binding { Source = this, Path = new PropertyPath(InstanceActionsProperty) });
        // ShowInstanceActions drives both enabling and visibility of the strip.
        _actionsControl.SetBinding(IsEnabledProperty,
            new Binding { Source = this, Path = new PropertyPath(ShowInstanceActionsProperty) });
        _actionsControl.SetBinding(VisibilityProperty,
            new Binding
            {
                Source = this, Path = new PropertyPath(ShowInstanceActionsProperty),
                Converter = BoolToVisibilityConverter.Instance
            });
        Grid.SetColumn(_actionsControl, 1);
        var grid = this.FindChild<Grid>()!;
        grid.Children.Add(_actionsControl);
    }

    private void SetupInstanceActions(IEnumerable<IFactory>? instanceFactories)
    {
        IEnumerable<CommandSource> allActions = LorsaRa.Common.Collections.Helper.ToEnumerable(
            LorsaRa.Common.WPF.Helper.ToSource(CommandHelper.RemoveCommand, targetElem: this));
        // Drops bindings from any earlier call whose command carries SetCommand's name, so
        // repeated calls do not pile up set bindings.
        LorsaRa.Common.Collections.Helper.Remove(CommandBindings,
            cb => (cb as CommandBinding)!.Command is RoutedCommand rc &&
                  rc.Name == CommandHelper.SetCommand.Name);
        if (instanceFactories != null)
        {
            // With one factory the shared SetCommand is used. With several, each gets its own
            // command labelled with SetCommand's text plus the factory name; each keeps
            // SetCommand's name so the removal above and SetupDirectInstanceActions still match
            // it.
            bool oneAdd = instanceFactories.Count() == 1;
            // Each source carries its factory f, which OnCanSetInstance and OnSetInstance read as
            // the command parameter.
            CommandSource[] setFactoryActions = instanceFactories
                .Select(f => LorsaRa.Common.WPF.Helper.ToSource(
                    oneAdd ? CommandHelper.SetCommand : new RoutedUICommandEx(
                        $"{CommandHelper.SetCommand.Text}: {f.Name}",
                        f.Description, CommandHelper.SetCommand.Name,
                        CommandHelper.SetCommand.OwnerType), f, this)).ToArray();
            LorsaRa.Common.Collections.Helper.AddItems(CommandBindings, setFactoryActions.Select(a =>
                new CommandBinding(a.Command!, OnSetInstance, OnCanSetInstance)));
            allActions = allActions.Concat(setFactoryActions);
        }
        if (TopInstanceActions != null)
        {
            // Actions are matched by RoutedCommand name; a non-routed command never matches. The
            // remove source built above is thus dropped because the constructor already put it in
            // TopInstanceActions.
            _allActions = allActions.Except(TopInstanceActions,
                ComparisonHelper.ToEqualityComparer<ICommandSource>((a, b) =>
                    {
                        RoutedCommand? ra = a.Command as RoutedCommand;
                        RoutedCommand? rb = b.Command as RoutedCommand;
                        if (ra == null || rb == null) return false;
                        return string.Equals(ra.Name, rb.Name);
                    },
                    cs => cs.Command!.GetHashCode())).ToArray();
        }
        else
        {
            _allActions = allActions.ToArray();
        }
        // An action shown as the in-place button is left out of the strip to avoid listing it
        // twice.
        ICommandSource? directInstanceAction = SetupDirectInstanceActions(_allActions);
        if (directInstanceAction == null)
        {
            InstanceActions = _allActions;
        }
        else
        {
            InstanceActions = _allActions.Except(directInstanceAction).ToArray();
        }
    }

    /// <summary>
    /// Returns the action rendered inside the presenter, or null when the presenter keeps showing
    /// Value.
    /// </summary>
    private ICommandSource? SetupDirectInstanceActions(IEnumerable<ICommandSource>? instanceActions)
    {
        if (_editorPresenter == null) return null;
        ICommandSource? setInstanceAction = null;
        if (instanceActions != null)
        {
            // Only a RoutedUICommandEx with SetCommand's name counts, and only the first such
            // action is used.
            setInstanceAction = instanceActions.FirstOrDefault(a =>
                (a.Command as RoutedUICommandEx)?.Name == CommandHelper.SetCommand.Name);
        }
        if (setInstanceAction != null && Value == null && EditorTemplate == null)
        {
            // The Value binding is cleared first; otherwise it would overwrite the button placed
            // in Content.
            BindingOperations.ClearBinding(_editorPresenter, ContentPresenter.ContentProperty);
            Button button = new Button { Style = RoutedUICommandEx.ButtonIconStyle, BorderBrush = null, Background = Brushes.Transparent };
            CommandHelper.SetCommandSource(button, setInstanceAction);
            _editorPresenter.Content = button;
            _editorPresenter.Visibility = Visibility.Visible;
            return setInstanceAction;
        }
        // restore binding if needed
        if (!BindingOperations.IsDataBound(_editorPresenter, ContentPresenter.ContentProperty))
        {
            _editorPresenter.ClearValue(ContentPresenter.ContentProperty);
            _editorPresenter.SetBinding(ContentPresenter.ContentProperty,
                new Binding { Source = this, Path = new PropertyPath(ValueProperty), Mode = BindingMode.TwoWay });
        }
        return null;
    }

    /// <summary>
    /// Without a ValueType nothing is built. The strip is added only once, only when
    /// ShowInstanceActions is true and some action exists; later changes act on it through its
    /// bindings.
    /// </summary>
    private void UpdateInstanceActionsFromValueType()
    {
        if (ValueType == null) return;
        SetupInstanceActions(InstanceFactories);
        if (_actionsControl == null && ShowInstanceActions)
        {
            if (!InstanceActions.IsNullOrEmpty() || !TopInstanceActions.IsNullOrEmpty())
            {
                AddActionsControl();
            }
        }
    }

    private void UpdateInstanceFactoriesFromValueType()
    {
        Type? type = ValueType;
        if (type == null) return;
        // Assigning InstanceFactories raises OnInstanceFactoriesChanged, which rebuilds the
        // actions.
        InstanceFactories = FactoryProvider.Instance.FactoriesFor(type).ToArray();
    }

    /// <summary>
    /// Rebuilding on each Value change switches the presenter between the set button and the value
    /// editor; the strip then refreshes its enabled state.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        InstanceValueEditor vc = (d as InstanceValueEditor)!;
        if (!vc.IsInitialized) return;
        vc.UpdateInstanceActionsFromValueType();
        vc._actionsControl?.UpdateHasEnabledActions();
    }

    /// <summary>
    /// Refetches factories for the new type; the resulting InstanceFactories change then rebuilds
    /// the actions.
    /// </summary>
    private static void OnValueTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        InstanceValueEditor vc = (d as InstanceValueEditor)!;
        if (!vc.IsInitialized) return;
        vc.UpdateInstanceFactoriesFromValueType();
    }

    private static void OnInstanceFactoriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        InstanceValueEditor vc = (d as InstanceValueEditor)!;
        if (!vc.IsInitialized) return;
        // Uses the new value directly; a non-enumerable value becomes null and leaves only the
        // remove action.
        IEnumerable<IFactory>? factories = e.NewValue as IEnumerable<IFactory>;
        vc.SetupInstanceActions(factories);
    }

    private static void OnCanSetInstance(object sender, CanExecuteRoutedEventArgs e)
    {
        // Disabled unless the parameter is a factory that reports it can create an object.
        e.CanExecute = e.Parameter is IFactory && (e.Parameter as IFactory)!.CanCreateObject;
        e.Handled = true;
    }

    private static void OnSetInstance(object sender, ExecutedRoutedEventArgs e)
    {
        InstanceValueEditor? gsc = sender as InstanceValueEditor;
        IFactory? factory = e.Parameter as IFactory;
        object instance;
        try
        {
            // A throwing factory is swallowed: the event is marked handled and Value stays as it
            // was.
            instance = factory!.CreateObject();
        }
        catch (Exception)
        {
            e.Handled = true;
            return;
        }
        gsc!.Value = instance;
        // Moves focus to the presenter, which now shows the new value through its restored
        // binding.
        gsc._editorPresenter!.Focus();
        e.Handled = true;
    }

    private static void OnCanRemoveInstance(object sender, CanExecuteRoutedEventArgs e)
    {
        var vc = sender as InstanceValueEditor;
        // Removal needs both permission and a value; with Value null the command is disabled.
        e.CanExecute = vc!.CanRemoveValue && vc.Value != null;
        e.Handled = true;
    }

    private static void OnRemoveInstance(object sender, ExecutedRoutedEventArgs e)
    {
        InstanceValueEditor? vc = sender as InstanceValueEditor;
        // With no value the event is left unhandled and nothing changes.
        if (vc!.Value == null) return;
        vc.Value = null!;
        e.Handled = true;
    }
}
