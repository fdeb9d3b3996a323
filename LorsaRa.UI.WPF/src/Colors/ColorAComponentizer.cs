/*
 * Edits the alpha channel of a color as a single component: the constructor registers one alpha
 * component and a multi-value converter tied to this instance, while ColorWithoutA holds the base
 * color that the alpha value is combined with. Any change to ColorWithoutA recomputes the color
 * and redraws the gradient of that one component.
 */
#region Using Directives

using System.Windows;
using System.Windows.Media;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Colors;

public class ColorAComponentizer : ColorComponentizer {

    #region Fields

    public static DependencyProperty ColorWithoutAProperty = DependencyProperty.Register(nameof(ColorWithoutA), typeof(System.Windows.Media.Color), typeof(ColorAComponentizer), new FrameworkPropertyMetadata(System.Windows.Media.Colors.White, OnColorWithoutAChanged));

    #endregion Fields

    #region Constructor

    /// <summary>
    /// Erzeugt eine neue Instanz vom Typ <see cref="ColorAComponentizer"/>.
    /// </summary>
    public ColorAComponentizer() {
        Header = "A";
        HasDependentComponents = true;
        ColorComponentCollection components = new ColorComponentCollection(1);
        components.Add(new ColorComponent(LorsaRa.Common.Colors.AColor.AComponent));
        ColorComponents = components;
        // The converter reads and writes ColorWithoutA through this reference to the
        // componentizer.
        ColorComponentsConverter = new ColorAComponentsConverter(this);
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Gets/Sets the color without alpha channel.
    /// </summary>
    public Color ColorWithoutA {
        get => (Color)GetValue(ColorWithoutAProperty);
        set => SetValue(ColorWithoutAProperty, value);
    }

    private static void OnColorWithoutAChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        var colorAComponentizer = (ColorAComponentizer)d;

        colorAComponentizer.UpdateColor();
        // Index 0 is valid because the constructor adds exactly one component.
        colorAComponentizer.ColorComponents[0].UpdateGradientStops();
    }

    #endregion Properties
}
