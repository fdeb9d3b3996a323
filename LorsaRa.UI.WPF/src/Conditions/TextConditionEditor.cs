#region Using Directives

using System.Windows;
using System.Windows.Controls;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Conditions;

/// <summary>
/// Editor zum Prüfen von Texten.
/// </summary>
public class TextConditionEditor : Control {
    public static readonly DependencyProperty ConditionProperty;
    public static readonly DependencyProperty SimpleUIProperty;

    static TextConditionEditor() {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TextConditionEditor), new FrameworkPropertyMetadata(typeof(TextConditionEditor)));

        // The editor holds only the condition and the simple-view flag; all editing happens in the
        // default style, so any logic lives in the template bindings.
        ConditionProperty = DependencyProperty.Register(nameof(Condition), typeof(TextCondition), typeof(TextConditionEditor));
        SimpleUIProperty = DependencyProperty.Register(nameof(SimpleUI), typeof(bool), typeof(TextConditionEditor));
    }

    /// <summary>
    /// The control itself is not a tab stop, so keyboard focus goes straight to the inputs inside
    /// its template.
    /// </summary>
    public TextConditionEditor() {
        IsTabStop = false;
    }

    /// <summary>
    /// Gets/sets the condition which is modified by the TextConditionEditor.
    /// </summary>
    public TextCondition Condition {
        get => (TextCondition) GetValue(ConditionProperty);
        set => SetValue(ConditionProperty, value);
    }

    /// <summary>
    /// Legt einen Wert fest, der angibt, ob die einfache Ansicht genutzt wird.
    /// </summary>
    public bool SimpleUI {
        get => (bool) GetValue(SimpleUIProperty);
        set => SetValue(SimpleUIProperty, value);
    }
}
