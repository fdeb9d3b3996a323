/*
 * A WPF control that edits the noise table of a noise characteristic. It copies the
 * characteristic's NoiseDirectionTag into its own property and writes edits of that property back.
 * It handles the shared Add and Remove commands by inserting a zero noise at StateToAdd, or by
 * deleting the noise whose state arrives as the command parameter. After each change it sets
 * Characteristic to null and back, because the instance itself is unchanged and would raise no
 * property change.
 */
using LorsaRa.Physics.Noises.Characteristics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorsaRa.Physics.WPF.GraphCharacteristics.Noise;

/// <summary>
/// Represents the editor of noises in noise characteristics.
/// </summary>
public class Editor : Control
{
    /// <summary>
    /// Defines the <see cref="Noises.Characteristics.Characteristic"/> property.
    /// </summary>
    public static readonly DependencyProperty CharacteristicProperty = DependencyProperty.Register(nameof(Characteristic), typeof(Characteristic), typeof(Editor), new PropertyMetadata(OnCharacteristicChanged));

    /// <summary>
    /// Defines the <see cref="StateToAdd"/> property.
    /// </summary>
    public static readonly DependencyProperty StateToAddProperty = DependencyProperty.Register(nameof(StateToAdd), typeof(double), typeof(Editor), new UIPropertyMetadata(1.0));

    /// <summary>
    /// Defines the <see cref="NoiseDirectionTag"/> property.
    /// </summary>
    public static readonly DependencyProperty NoiseDirectionTagProperty = DependencyProperty.Register(nameof(NoiseDirectionTag), typeof(string), typeof(Editor), new PropertyMetadata(OnNoiseDirectionTagChanged));

    /// <summary>
    /// Gets or sets the noise <see cref="Characteristic"/>.
    /// </summary>
    public Characteristic? Characteristic
    {
        get => GetValue(CharacteristicProperty) as Characteristic;
        set => SetValue(CharacteristicProperty, value);
    }

    /// <summary>
    /// Gets or sets a state which should be added as the <see cref="Noise"/> key.
    /// </summary>
    public double StateToAdd
    {
        get => (double)GetValue(StateToAddProperty);
        set => SetValue(StateToAddProperty, value);
    }

    /// <summary>
    /// Gets or sets a noise <see cref="Characteristic.NoiseDirectionTag"/> for editation.
    /// </summary>
    public string NoiseDirectionTag
    {
        get => (string)GetValue(NoiseDirectionTagProperty);
        set => SetValue(NoiseDirectionTagProperty, value);
    }

    static Editor()
    {
        // Points the default style key at Editor, so the control's template comes from a theme
        // style keyed on this type.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Editor), new FrameworkPropertyMetadata(typeof(Editor)));
    }

    public Editor()
    {
        // Add is guarded by OnCanAdd. Remove has no guard of its own and checks its parameter
        // inside OnRemove instead.
        CommandBindings.Add(new CommandBinding(UI.WPF.CommandHelper.AddCommand, OnAdd, OnCanAdd));
        CommandBindings.Add(new CommandBinding(UI.WPF.CommandHelper.RemoveCommand, OnRemove));
    }

    private static void OnNoiseDirectionTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Editor)!.OnNoiseDirectionTagChanged(e);
    }

    private static void OnCharacteristicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as Editor)!.OnCharacteristicChanged(e);
    }

    private void OnCharacteristicChanged(DependencyPropertyChangedEventArgs e)
    {
        var newCharacteristic = e.NewValue as Characteristic;
        // Setting the tag runs OnNoiseDirectionTagChanged. During the null step of a refresh that
        // handler finds no characteristic and writes nothing; on restore it writes the
        // characteristic's own tag back, so the stored tag survives the refresh.
        NoiseDirectionTag = newCharacteristic?.NoiseDirectionTag;
    }

    private void OnNoiseDirectionTagChanged(DependencyPropertyChangedEventArgs e)
    {
        // A tag edited while no characteristic is assigned stays only on the control and is
        // replaced by the next characteristic's tag.
        var characteristic = Characteristic;
        if (characteristic != null)
        {
            characteristic.NoiseDirectionTag = e.NewValue as string;
        }
    }

    private void OnAdd(object sender, ExecutedRoutedEventArgs e)
    {
        // Characteristic is non-null here because OnCanAdd disables the command when it or its
        // Noises is null, and that check also keeps a duplicate state out.
        Characteristic!.Noises.Add(StateToAdd, Physics.Noises.Helper.ZeroNoise);

        // Refresh ui.
        var c = Characteristic;
        // The detour through null makes WPF report two changes, so bindings on Characteristic
        // re-read the edited table.
        Characteristic = null;
        Characteristic = c;
    }

    private void OnRemove(object sender, ExecutedRoutedEventArgs e)
    {
        // A parameter that is not a boxed double leaves the table unchanged and skips the refresh.
        if (e.Parameter is double state)
        {
            Characteristic!.Noises.Remove(state);

            // Refresh ui.
            var c = Characteristic;
            Characteristic = null;
            Characteristic = c;
        }
    }

    private void OnCanAdd(object sender, CanExecuteRoutedEventArgs e)
    {
        // Example: with keys 0.5 and 1.0, a StateToAdd of 1.0 gives false and 2.0 gives true; a
        // NaN state is always rejected.
        e.CanExecute = !(Characteristic?.Noises == null || Characteristic.Noises.ContainsKey(StateToAdd) || double.IsNaN(StateToAdd));
    }
}
