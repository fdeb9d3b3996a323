using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common
{
    /// <summary>
    /// Cloning, swapping, rounding and the XML registrations of this assembly's types.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>Meters per WPF point (1/96 inch).</summary>
        public const double WPFPointToMeter = 0.0254 / 96.0;

        /// <summary>WPF points (1/96 inch) per meter.</summary>
        public const double MeterToWPFPoint = 96.0 / 0.0254;

        /// <summary>The numeric CLR types.</summary>
        public static readonly Type[] NumberTypes =
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
        };

        /// <summary>True for a numeric type (or a nullable numeric type).</summary>
        public static bool IsNumber(Type type)
        {
            if (type == null)
            {
                return false;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            return Array.IndexOf(NumberTypes, type) >= 0;
        }

        /// <summary>
        /// A copy of <paramref name="value"/> made for <paramref name="context"/>: objects that
        /// clone with a context do so, other cloneable objects are cloned, the rest are returned
        /// as they are; null stays null.
        /// </summary>
        public static T CloneWithContext<T>(this T value, object context)
        {
            switch (value)
            {
                case null:
                    return default;
                case NotifyPropertyChange notifyPropertyChange:
                    return (T)notifyPropertyChange.Clone(context);
                case ICloneable cloneable:
                    return (T)cloneable.Clone();
                default:
                    return value;
            }
        }

        /// <summary>
        /// A copy of <paramref name="value"/>, or <paramref name="defaultValue"/> when the value is null.
        /// </summary>
        public static T CloneOrDefault<T>(this T value, T defaultValue = default)
        {
            if (value is null)
            {
                return defaultValue;
            }
            return CloneWithContext(value, null);
        }

        /// <summary><paramref name="value"/> as a <typeparamref name="T"/>; the default when it is none.</summary>
        public static T As<T>(this object value) => value is T t ? t : default;

        /// <summary><paramref name="value"/> as a <typeparamref name="T"/>; <paramref name="defaultValue"/> when it is none.</summary>
        public static T AsOrValue<T>(this object value, T defaultValue) => value is T t ? t : defaultValue;

        /// <summary>
        /// <paramref name="value"/> formatted with <paramref name="format"/>; a number is first
        /// rounded to the decimals the format shows (away from zero), so that halves do not
        /// round to even.
        /// </summary>
        public static string FormatWithRounding(this IFormattable value, string format, System.Globalization.CultureInfo culture = null)
        {
            culture ??= System.Globalization.CultureInfo.CurrentCulture;
            if (value == null)
            {
                return null;
            }
            if (format != null && format.Length > 1 && "FfNnPp".IndexOf(format[0]) >= 0 && int.TryParse(format.Substring(1), out int decimals)
                && (value is double || value is float || value is decimal))
            {
                double d = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                if (char.ToUpperInvariant(format[0]) == 'P')
                {
                    d = System.Math.Round(d * 100.0, decimals, MidpointRounding.AwayFromZero) / 100.0;
                }
                else
                {
                    d = System.Math.Round(d, decimals, MidpointRounding.AwayFromZero);
                }
                return d.ToString(format, culture);
            }
            return value.ToString(format, culture);
        }

        /// <summary>
        /// An identifier made from two: their bytes added one by one (modulo 256), e.g. the id of
        /// a port of one product made from the product's id and the port's id.
        /// </summary>
        public static Guid Add(this Guid a, Guid b)
        {
            byte[] x = a.ToByteArray();
            byte[] y = b.ToByteArray();
            for (int i = 0; i < x.Length; i++)
            {
                x[i] = unchecked((byte)(x[i] + y[i]));
            }
            return new Guid(x);
        }

        /// <summary>Swaps two variables.</summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            (a, b) = (b, a);
        }

        /// <summary>Runs <paramref name="action"/> on <paramref name="value"/> and returns the value.</summary>
        public static T Do<T>(this T value, Action<T> action)
        {
            action?.Invoke(value);
            return value;
        }

        /// <summary>Disposes the object in <paramref name="disposable"/> and sets the variable to null.</summary>
        public static void DisposeAndClear<T>(ref T disposable)
            where T : class, IDisposable
        {
            var d = disposable;
            disposable = null;
            d?.Dispose();
        }

        /// <summary>The nearest multiple of <paramref name="multiple"/>.</summary>
        public static double RoundToMultiple(double value, double multiple)
        {
            return multiple == 0 ? value : System.Math.Round(value / multiple) * multiple;
        }

        /// <summary>The smallest multiple of <paramref name="multiple"/> not below <paramref name="value"/>.</summary>
        public static double CeilingToMultiple(double value, double multiple)
        {
            return multiple == 0 ? value : System.Math.Ceiling(value / multiple) * multiple;
        }

        /// <summary>
        /// The quality a property's value is stored in and the one it is shown in, for
        /// <paramref name="owner"/> in <paramref name="context"/>: the display quality is the
        /// one set in the metadata, else the application's display quality of the quality's
        /// quantity, else the quality itself.
        /// </summary>
        public static void GetQualityAndDisplayQuality(MetadataCollection metadata, object owner, string context, out Qualities.IQuality quality, out Qualities.IQuality displayQuality)
        {
            quality = Metadata.Quality.GetValue(metadata, owner, context);
            displayQuality = Metadata.DisplayQuality.GetValue(metadata, owner, context);
            if (displayQuality == null && quality is IHaveContext<Guid> haveContext && haveContext.Context != null)
            {
                AppInitialization.Instance?.ContextToDisplayQuality.TryGetValue(haveContext.Context, out displayQuality);
            }
            displayQuality ??= quality;
        }

        #region XML

        /// <summary>Registers the activators of this assembly's types with a reader.</summary>
        public static void AddXMLActivators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            activators[typeof(DynamicProperties).ToString()] = new DynamicProperties.Activator();
            activators[typeof(MultiCulture<string>).ToString()] = new MultiCulture<string>.Activator();
            activators[typeof(InvariantValue<string>).ToString()] = new InvariantValue<string>.Activator();
            activators[typeof(ResourceValue<string>).ToString()] = new ResourceValue<string>.Activator();
            activators[typeof(Context<string>).ToString()] = new Context<string>.Activator();
            activators[typeof(Context<Guid>).ToString()] = new Context<Guid>.Activator();
            activators[typeof(MultiCultureContext<string>).ToString()] = new MultiCultureContext<string>.Activator();
            activators[typeof(MultiCultureContext<Guid>).ToString()] = new MultiCultureContext<Guid>.Activator();
            activators[typeof(EnableableContext<string>).ToString()] = new EnableableContext<string>.Activator();
            activators[typeof(Containments.Interval<double>).ToString()] = new Containments.Interval<double>.Activator();
            activators[typeof(Containments.DoubleInterval).ToString()] = new Containments.DoubleInterval.Activator();
            activators[typeof(Containments.EnumerableContainment<double>).ToString()] = new Containments.EnumerableContainment<double>.Activator();
            activators[typeof(Containments.DoubleToleranceContainment).ToString()] = new Containments.DoubleToleranceContainment.Activator();
            activators[typeof(Qualities.Quality<double>).ToString()] = new Qualities.Quality<double>.Activator();
            activators[typeof(ServerTools.ApplicationVersion).ToString()] = new ServerTools.ApplicationVersion.Activator();
            XML.Helper.AddNotifyChangeListActivator<IContext<string>>(activators);
            XML.Helper.AddNotifyChangeListWithCurrentActivator<IContext<string>>(activators);
            XML.Helper.AddArrayActivator<IContext<string>>(activators);
            XML.Helper.AddArrayActivator<IMultiCulture<string>>(activators);
        }

        /// <summary>Registers the writers of this assembly's types with a writer.</summary>
        public static void AddXMLSerializators(IWriter writer)
        {
            XML.Helper.AddNotifyChangeListSerializator<IContext<string>>(writer);
            XML.Helper.AddNotifyChangeListWithCurrentSerializator<IContext<string>>(writer);
        }

        /// <summary>
        /// Registers activators of the collections of basic types (numbers, strings, booleans,
        /// dates, GUIDs) with a reader. Their single values need no registration.
        /// </summary>
        public static void AddXMLBasicTypeDeserializators(int version, IDictionary<string, IObjectActivator> activators, IDictionary<string, IXmlParser> parsers)
        {
            foreach (Type type in BasicTypes)
            {
                XML.Helper.AddBasicCollectionActivators(type, activators);
            }
        }

        /// <summary>Registers the writers of the collections of basic types with a writer.</summary>
        public static void AddXMLBasicTypeSerializators(IWriter writer)
        {
            foreach (Type type in BasicTypes)
            {
                XML.Helper.AddBasicCollectionSerializators(type, writer);
            }
        }

        private static readonly Type[] BasicTypes = NumberTypes.Concat(new[] { typeof(string), typeof(bool), typeof(DateTime), typeof(Guid) }).ToArray();

        #endregion
    }
}
