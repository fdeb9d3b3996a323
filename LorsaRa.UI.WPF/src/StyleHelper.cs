/*
 * Extension helpers for WPF styles: a lazily built style that applies a shared validation error
 * template, and helpers that put a style on top of a base style. BaseOn sets BasedOn in place when
 * it can, otherwise copies the style into a new one built on the base, using MergeWith, which
 * flattens the style's own BasedOn chain.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF
{
    public static class StyleHelper
    {
        private static Style _validationErrorStyle;

        public static Style ValidationErrorStyle
        {
            get
            {
                // Built on the first read once an Application exists, then cached; without an
                // Application the property returns null and tries again on the next read.
                // FindResource throws when the key is missing, and a resource that isn't a
                // ControlTemplate yields a null template.
                if (_validationErrorStyle == null && Application.Current != null)
                {
                    _validationErrorStyle = new Style(typeof(FrameworkElement));
                    ControlTemplate errorTemplate = Application.Current.FindResource(new ComponentResourceKey(typeof(StyleHelper), "ErrorTemplate")) as ControlTemplate;
                    _validationErrorStyle.Setters.Add(new Setter(Validation.ErrorTemplateProperty, errorTemplate));
                }

                return _validationErrorStyle;
            }
        }

        public static Style BaseOn(this Style style, Style styleBase, bool exceptionWhenStyleBaseIsNull)
        {
            if (style == null)
            {
                throw new ArgumentNullException("style");
            }

            if (styleBase == null)
            {
                if (exceptionWhenStyleBaseIsNull)
                {
                    throw new ArgumentNullException("styleBase");
                }

                return style;
            }

            // A sealed style can't be changed and an existing BasedOn would be overwritten, so the
            // style is copied into a new style on styleBase, and the copy is returned instead of
            // the argument.
            if (style.IsSealed || style.BasedOn != null)
            {
                Style newStyle = new Style(style.TargetType, styleBase);
                MergeWith(style, newStyle);
                style = newStyle;
            }
            else
            {
                style.BasedOn = styleBase;
            }

            return style;
        }

        public static void MergeWith(this Style fromStyle, Style toStyle)
        {
            if (fromStyle == null)
            {
                throw new ArgumentNullException("fromStyle");
            }

            if (toStyle == null)
            {
                throw new ArgumentNullException("toStyle");
            }

            // Recursing first copies the base chain before this style, so base setters come before
            // derived ones; e.g. for C based on B, the target gets B's setters and then C's.
            if (fromStyle.BasedOn != null)
            {
                MergeWith(fromStyle.BasedOn, toStyle);
            }

            if (toStyle.Resources == null)
                toStyle.Resources = fromStyle.Resources;
            else
                toStyle.Resources.MergedDictionaries.Add(fromStyle.Resources);

            foreach (var setter in fromStyle.Setters)
            {
                toStyle.Setters.Add(setter);
            }

            foreach (var trigger in fromStyle.Triggers)
            {
                toStyle.Triggers.Add(trigger);
            }
        }
    }
}
