/*
 * Selector factory that creates a ColorComponentizer, or a type derived from it, by reflection and
 * binds it through the shared Color property. The type must be set before Create is called, and a
 * header the caller has not set is taken from the new control.
 */
using System;
using System.Linq;

using LorsaRa.Common.Colors;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorComponentizerSelectorFactory : ColorPickerSelectorFactory<ColorComponentizer> {

        public ColorComponentizerSelectorFactory()
            : base(null, ColorComponentizer.ColorProperty) {
        }
        public ColorComponentizerSelectorFactory(Type type)
            : base(null, ColorComponentizer.ColorProperty) {
            Type = type;
        }

        private Type _type;
        public Type Type {
            get { return _type; }
            set {
                // IsAssignableFrom returns false for null, so null is refused here as well as
                // unrelated types.
                if (!typeof(ColorComponentizer).IsAssignableFrom(value))
                    throw new ArgumentException("Type must be or derived from ColorComponentizer.", "Type");
                _type = value;
            }
        }

        public override Control Create() {
            // The parameterless constructor leaves Type unset, so Create cannot be used until Type
            // is assigned.
            if (Type == null)
                throw new InvalidOperationException("Type cannot be null.");
            // Activator needs a public parameterless constructor on Type, as ColorHSLComponentizer
            // and ColorLabComponentizer have.
            ColorComponentizer componentizer = Activator.CreateInstance(Type) as ColorComponentizer;
            // A header not set on the factory is taken from the componentizer's own Header, for
            // example "HSL".
            if (Header == null)
                Header = componentizer.Header;
            return componentizer;
        }
    }
}
