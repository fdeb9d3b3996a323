using System.ComponentModel;
using System.Globalization;

namespace LorsaRa.Common
{
    /// <summary>
    /// Null checks, conversions and flag operations on values of any type.
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>True when the value is null (a null reference or an empty nullable).</summary>
        public static bool IsNull(object value) => value is null;

        /// <summary>True when the value is null.</summary>
        public static bool IsNull<T>(this T value) => value is null;

        /// <summary>True when the value is not null.</summary>
        public static bool IsNotNull<T>(this T value) => value is not null;

        /// <summary>True when <paramref name="value"/> is an enum value of a [Flags] type.</summary>
        public static bool IsFlags(Enum value)
        {
            return value != null && value.GetType().IsDefined(typeof(FlagsAttribute), false);
        }

        /// <summary>True when <paramref name="flagsValue"/> has every bit of <paramref name="flag"/> set.</summary>
        public static bool IsSet(object flagsValue, object flag)
        {
            if (flagsValue is null || flag is null)
            {
                return false;
            }
            ulong v = Convert.ToUInt64(flagsValue, CultureInfo.InvariantCulture);
            ulong f = Convert.ToUInt64(flag, CultureInfo.InvariantCulture);
            return f == 0 ? v == 0 : (v & f) == f;
        }

        /// <summary>
        /// Returns <paramref name="flagsValue"/> with the bits of <paramref name="flag"/> set or
        /// cleared, of the type of <paramref name="flagsValue"/>.
        /// </summary>
        public static object Set(object flagsValue, object flag, bool set)
        {
            ValidationHelper.ValidateNonNullArgument(flagsValue, nameof(flagsValue));
            ulong v = Convert.ToUInt64(flagsValue, CultureInfo.InvariantCulture);
            ulong f = flag is null ? 0 : Convert.ToUInt64(flag, CultureInfo.InvariantCulture);
            v = set ? v | f : v & ~f;
            Type type = flagsValue.GetType();
            return type.IsEnum ? Enum.ToObject(type, v) : Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// <see cref="ConvertTo(object, Type)"/> to <typeparamref name="T"/>.
        /// </summary>
        public static T ConvertTo<T>(this object value)
        {
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// True when values of <paramref name="from"/> convert to <paramref name="to"/> as
        /// <see cref="ConvertTo(object, Type)"/> does it (assignment, enum, type converters).
        /// </summary>
        public static bool CanConvertTo(this Type from, Type to)
        {
            ValidationHelper.ValidateNonNullArgument(from, nameof(from));
            ValidationHelper.ValidateNonNullArgument(to, nameof(to));
            Type target = Nullable.GetUnderlyingType(to) ?? to;
            return to.IsAssignableFrom(from)
                || (target.IsEnum && (from == typeof(string) || from.IsPrimitive))
                || TypeDescriptor.GetConverter(target).CanConvertFrom(from)
                || TypeDescriptor.GetConverter(from).CanConvertTo(target);
        }

        /// <summary>
        /// The type, its base types up to <see cref="object"/>, then its interfaces: the order in
        /// which something registered per type is looked for.
        /// </summary>
        public static IEnumerable<Type> Types(this Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                yield return t;
            }
            if (type != null)
            {
                foreach (Type i in type.GetInterfaces())
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="type"/>: assignable values pass
        /// unchanged, then enums, type converters and <see cref="IConvertible"/> are tried.
        /// </summary>
        public static object ConvertTo(object value, Type type)
        {
            return ConvertTo(value, type, null, null, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts <paramref name="value"/> to <paramref name="type"/> with the given culture; a
        /// null value gives the default of <paramref name="type"/>.
        /// </summary>
        public static object ConvertTo(object value, Type type, ITypeDescriptorContext context, object parameter, CultureInfo culture)
        {
            ValidationHelper.ValidateNonNullArgument(type, nameof(type));
            culture ??= CultureInfo.CurrentCulture;
            if (value is null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                if (value is string s)
                {
                    return Enum.Parse(target, s, true);
                }
                return Enum.ToObject(target, value);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(context, value.GetType()))
            {
                return converter.ConvertFrom(context, culture, value);
            }
            TypeConverter sourceConverter = TypeDescriptor.GetConverter(value.GetType());
            if (sourceConverter.CanConvertTo(context, target))
            {
                return sourceConverter.ConvertTo(context, culture, value, target);
            }
            return Convert.ChangeType(value, target, culture);
        }
    }
}
