using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using LorsaRa.Common.Collections;

namespace LorsaRa.Common.WPF.Converters
{
    /// <summary>
    /// Shows the values of an enumeration as texts; a value without a text shows as its name.
    /// </summary>
    public class EnumToTextConverter : IValueConverter
    {
        private readonly Type _enumType;
        private readonly Dictionary<object, object> _texts;
        private readonly object _defaultText;

        private EnumToTextConverter(Type enumType, Dictionary<object, object> texts, object defaultText)
        {
            _enumType = enumType;
            _texts = texts;
            _defaultText = defaultText;
        }

        /// <summary>
        /// The texts are the resources named "{type name}_{value name}", e.g. "OutputColor_Color";
        /// a value without one shows as its name.
        /// </summary>
        public static EnumToTextConverter Create(Type enumType)
        {
            return Create(enumType, name => new ResourceValue<string>(name), null);
        }

        /// <summary><paramref name="texts"/> are the texts of the values of <typeparamref name="T"/> in their order.</summary>
        public static EnumToTextConverter Create<T>(params object[] texts) where T : struct, Enum
        {
            ValidationHelper.ValidateNonNullArgument(texts, nameof(texts));
            var values = Enum.GetValues(typeof(T));
            var map = new Dictionary<object, object>();
            for (int i = 0; i < values.Length && i < texts.Length; i++)
            {
                map[values.GetValue(i)] = texts[i];
            }
            return new EnumToTextConverter(typeof(T), map, null);
        }

        /// <summary>
        /// The text of each value is made by <paramref name="textOfName"/> from the name
        /// "{type name}_{value name}"; a value not defined in <typeparamref name="T"/> gets the
        /// text of <paramref name="defaultName"/>.
        /// </summary>
        public static EnumToTextConverter Create<T>(Func<string, object> textOfName, string defaultName) where T : struct, Enum
        {
            return Create(typeof(T), textOfName, defaultName);
        }

        private static EnumToTextConverter Create(Type enumType, Func<string, object> textOfName, string defaultName)
        {
            ValidationHelper.ValidateNonNullArgument(enumType, nameof(enumType));
            ValidationHelper.ValidateNonNullArgument(textOfName, nameof(textOfName));
            var map = new Dictionary<object, object>();
            foreach (var value in Enum.GetValues(enumType))
            {
                map[value] = textOfName($"{enumType.Name}_{value}");
            }
            return new EnumToTextConverter(enumType, map, defaultName == null ? null : textOfName(defaultName));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != _enumType)
            {
                return value;
            }
            object text;
            if (!_texts.TryGetValue(value, out text))
            {
                text = _defaultText;
            }
            text = text is IMultiCulture<string> multiCulture ? multiCulture.Current : text?.ToString();
            return string.IsNullOrEmpty((string)text) ? value.ToString() : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (var pair in _texts)
            {
                if (Equals(Convert(pair.Key, targetType, parameter, culture), value))
                {
                    return pair.Key;
                }
            }
            return Binding.DoNothing;
        }
    }
}
