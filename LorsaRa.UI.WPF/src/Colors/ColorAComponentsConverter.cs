/*
 * Splits a color into an alpha factor and its base color, and joins them again, for a
 * multi-binding: Convert scales the parent's ColorWithoutA by the first bound value, and
 * ConvertBack stores the opaque part back on the parent and returns the alpha as the only
 * component.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Colors;

public class ColorAComponentsConverter : IMultiValueConverter {

    #region Fields

    private ColorAComponentizer _parent;
    private object[] _components = new object[1];

    #endregion Fields

    #region Constructor

    /// <summary>
    /// Erzeugt eine neue Instanz vom Typ <see cref="ColorAComponentsConverter"/>.
    /// </summary>
    internal ColorAComponentsConverter(ColorAComponentizer parent) {
        _parent = parent;
    }

    #endregion Constructor

    #region Properties

    public ColorAComponentizer Parent {
        get => _parent;
    }

    #endregion Properties

    #region Methods

    /// <inheritdoc/>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
        Color color = Parent.ColorWithoutA;
        // Multiplies rather than replaces alpha; since ConvertBack stores the base with ScA 1.0,
        // the result then equals the bound value, e.g. 1.0 × 0.25 gives 0.25.
        color.ScA *= System.Convert.ToSingle(values[0]);
        return color;
    }

    /// <inheritdoc/>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
        Color c = (Color) value;
    	// Every call returns this same one-slot array, so its content changes on each ConvertBack.
    	_components[0] = c.ScA;
    	c.ScA = 1.0f;
        // Setting this fires the parent's change callback, which recomputes the color and its
        // gradient stops.
        Parent.ColorWithoutA = c;

        return _components;
    }

    #endregion Methods
}
