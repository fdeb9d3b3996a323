/*
 * Wraps a writable interval model for editing: two commands toggle whether the lower and upper
 * bounds are included, and FromValue and ToValue mirror the model's bounds through one-way
 * bindings that pass through ValueConverter. Assigning ValueConverter rebuilds both bindings, and
 * derived classes can override UpdateBindings to insert their own conversion.
 */
#region Using Directives

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.UI.WPF.MVVM;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Containments;

/// <summary>
/// Stellt die Editierfähigen Werte und Eigenchaften zum Bearbeiten eines Intervalls.
/// </summary>
public class IntervalEditorViewModel<T> : ViewModelBase<IIntervalWritable<T>> {
    /// <summary>
    /// The indexer finds the command by the name it was registered under in InitCommands, so these
    /// strings must match the nameof values used there.
    /// </summary>
    public ICommand IncludingFromCommand { get => this["IncludingFromCommand"]; }

    public ICommand IncludingToCommand { get => this["IncludingToCommand"]; }

    public IValueConverter ValueConverter {
        get => (IValueConverter) GetValue(ValueConverterProperty);
        set => SetValue(ValueConverterProperty, value);
    }

    public object FromValue {
        get => GetValue(FromValueProperty);
        set => SetValue(FromValueProperty, value);
    }

    public object ToValue {
        get => GetValue(ToValueProperty);
        set => SetValue(ToValueProperty, value);
    }

    /// Initialisiert alle erforderlichen <see cref="ICommand"/>s.
    protected override void InitCommands() {
        // Each command flips its flag on the model and is enabled only while a model is present;
        // both share the same resource label.
        Commands.Add(
           () => Model.IncludingFrom = !Model.IncludingFrom,
           () => HasModel,
           nameof(IncludingFromCommand),
           ResourceValue<string>.GetValue("IntervalEditor_Including"));

        Commands.Add(
            () => Model.IncludingTo = !Model.IncludingTo,
            () => HasModel,
            nameof(IncludingToCommand),
            ResourceValue<string>.GetValue("IntervalEditor_Including"));
    }

    /// <summary>
    /// The converter parameter is true for the lower bound and false for the upper one, so a shared
    /// converter can tell the ends apart; the bindings are one-way, so FromValue and ToValue never
    /// write to the model.
    /// </summary>
    protected virtual void UpdateBindings() {
        BindingOperations.SetBinding(
            this,
            ToValueProperty,
            new Binding($"Model.ToValue") {
                Converter = ValueConverter,
                ConverterParameter = false,
                Source = this,
                Mode = BindingMode.OneWay
            });

        BindingOperations.SetBinding(
            this,
            FromValueProperty,
            new Binding($"Model.FromValue") {
                Converter = ValueConverter,
                ConverterParameter = true,
                Source = this,
                Mode = BindingMode.OneWay
            });
    }

    private static void OnValueConverterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as IntervalEditorViewModel<T>).UpdateBindings();
    }

    /// <summary>
    /// Registered with OnValueConverterChanged, so every new converter, including null, replaces
    /// both bindings.
    /// </summary>
    public static DependencyProperty ValueConverterProperty = DependencyProperty.Register("ValueConverter", typeof(IValueConverter), typeof(IntervalEditorViewModel<T>), new PropertyMetadata(OnValueConverterChanged));
    public static readonly DependencyProperty FromValueProperty = DependencyProperty.Register("FromValue", typeof(object), typeof(IntervalEditorViewModel<T>));
    public static readonly DependencyProperty ToValueProperty = DependencyProperty.Register("ToValue", typeof(object), typeof(IntervalEditorViewModel<T>));
}
