/*
 * A WPF control whose only state is a GraphCharacteristic held in a dependency property. Its look
 * comes from the default style keyed to this type, so its visual tree is defined in a theme
 * resource dictionary rather than in code.
 */
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;

namespace LorsaRa.Physics.WPF.GraphCharacteristics.Recuperation;

public class FlowRecuperationEffectivityGraphCharacteristicEditor : Control
{
    /// <summary>
    /// Registered without metadata, so the value defaults to null and a change runs no callback.
    /// </summary>
    public static readonly DependencyProperty CharacteristicProperty =
        DependencyProperty.Register("Characteristic", typeof(GraphCharacteristic), typeof(FlowRecuperationEffectivityGraphCharacteristicEditor));

    static FlowRecuperationEffectivityGraphCharacteristicEditor()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowRecuperationEffectivityGraphCharacteristicEditor), new FrameworkPropertyMetadata(typeof(FlowRecuperationEffectivityGraphCharacteristicEditor)));
    }

    public GraphCharacteristic Characteristic
    {
        set { SetValue(CharacteristicProperty, value); }
        get { return (GraphCharacteristic)GetValue(CharacteristicProperty); }
    }
}
