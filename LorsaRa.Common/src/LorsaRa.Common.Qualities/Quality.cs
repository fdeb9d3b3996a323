using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// A unit given by its relation to the coherent SI unit of its dimension:
    /// SI value = value · <see cref="Factor"/> + <see cref="Offset"/>. For example m³/h has the
    /// factor 1/3600 (to m³/s), kW the factor 1000 (to W) and °C the offset 273.15 (to K).
    /// Two qualities are equal when their ids are equal.
    /// </summary>
    public class Quality<T> : IQuality<T>, IHaveContext<Guid>, ISerializable where T : INumber<T>
    {
        #region Construction

        /// <param name="minValue">Smallest valid value, in the SI unit (e.g. 0 for absolute temperatures).</param>
        /// <param name="maxValue">Largest valid value, in the SI unit.</param>
        public Quality(Guid id, string name, string shortcut, IContext<Guid> context, Dimension dimension,
            double factor = 1.0, double offset = 0.0,
            double minValue = double.NegativeInfinity, double maxValue = double.PositiveInfinity)
        {
            ValidationHelper.ValidateNonNullArgument(name, nameof(name));
            ValidationHelper.ValidateNonNullArgument(shortcut, nameof(shortcut));
            ValidationHelper.ValidateNonNullArgument(context, nameof(context));
            if (factor == 0.0 || double.IsNaN(factor) || double.IsInfinity(factor))
            {
                throw new ArgumentOutOfRangeException(nameof(factor), factor, "The factor must be finite and not 0.");
            }

            Id = id;
            Name = name;
            Shortcut = shortcut;
            Context = context;
            Dimension = dimension;
            Factor = factor;
            Offset = offset;
            MinValue = minValue;
            MaxValue = maxValue;
        }

        #endregion

        #region Properties

        public Guid Id { get; }

        public string Name { get; }

        public string Shortcut { get; }

        public IContext<Guid> Context { get; }

        public Dimension Dimension { get; }

        /// <summary>Multiplier to the coherent SI unit.</summary>
        public double Factor { get; }

        /// <summary>Added after the multiplication, in the SI unit.</summary>
        public double Offset { get; }

        /// <summary>Smallest valid value, in the SI unit.</summary>
        public double MinValue { get; }

        /// <summary>Largest valid value, in the SI unit.</summary>
        public double MaxValue { get; }

        #endregion

        #region Methods

        public T ToBase(T value)
        {
            return value * T.CreateChecked(Factor) + T.CreateChecked(Offset);
        }

        public T FromBase(T value)
        {
            return (value - T.CreateChecked(Offset)) / T.CreateChecked(Factor);
        }

        /// <summary>
        /// A value is contained when it is a number and lies within the valid range, e.g. -300 °C
        /// is not a temperature.
        /// </summary>
        public bool Contains(T value)
        {
            if (T.IsNaN(value))
            {
                return false;
            }
            var baseValue = double.CreateChecked(ToBase(value));
            return baseValue >= MinValue && baseValue <= MaxValue;
        }

        /// <summary>The unit itself, as callers that name a unit like a type read it (<c>Watt.Instance</c>).</summary>
        public Quality<T> Instance => this;

        /// <summary>
        /// The unit with a prefix, e.g. W · kilo = kW. Name and shortcut default to the prefixed
        /// ones; <paramref name="offset"/> is the offset of the new unit.
        /// </summary>
        public Quality<T> Multiply(Prefix prefix, string name = null, string shortcut = null, double offset = 0.0)
        {
            ValidationHelper.ValidateNonNullArgument(prefix, nameof(prefix));

            var factor = Factor * prefix.Value;
            shortcut = shortcut ?? prefix.Shortcut + Shortcut;
            return new Quality<T>(CreateId(Context, Dimension, factor, offset, shortcut), name ?? prefix.Name + Name, shortcut,
                Context, Dimension, factor, offset, MinValue, MaxValue);
        }

        /// <summary>
        /// This unit followed by the unit with each prefix, e.g. m with [kilo, milli] gives
        /// [m, km, mm]; the list of units offered for one quantity.
        /// </summary>
        public Quality<T>[] Multiply(IEnumerable<Prefix> prefixes)
        {
            ValidationHelper.ValidateNonNullArgument(prefixes, nameof(prefixes));

            var result = new List<Quality<T>> { this };
            foreach (var prefix in prefixes)
            {
                result.Add(Multiply(prefix, null, null, Offset));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The quotient unit, e.g. W / (m³/s) or kg / m. Its quantity is the one shared by all
        /// quotients of that dimension.
        /// </summary>
        public Quality<T> Divide(Quality<T> quality, string name = null, string shortcut = null)
        {
            ValidationHelper.ValidateNonNullArgument(quality, nameof(quality));
            if (Offset != 0.0 || quality.Offset != 0.0)
            {
                throw new InvalidOperationException(string.Format("{0} / {1}: units with an offset cannot be divided.", Shortcut, quality.Shortcut));
            }

            var dimension = Dimension / quality.Dimension;
            var factor = Factor / quality.Factor;
            var context = Quantities.Of(dimension);
            shortcut = shortcut ?? Shortcut + "/" + Bracket(quality.Shortcut);
            return new Quality<T>(CreateId(context, dimension, factor, 0.0, shortcut), name ?? Name + " per " + quality.Name,
                shortcut, context, dimension, factor);
        }

        /// <summary>
        /// The unit for differences of this unit: same factor, no offset and no lower limit, e.g.
        /// °C gives the unit of a temperature difference, in which 5 °C − 3 °C = 2.
        /// </summary>
        public Quality<T> Difference(string name = null, string shortcut = null, double offset = 0.0)
        {
            var context = Quantities.DifferenceOf(Context);
            shortcut = shortcut ?? Shortcut;
            return new Quality<T>(CreateId(context, Dimension, Factor, offset, shortcut), name ?? Name + " difference", shortcut,
                context, Dimension, Factor, offset);
        }

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(Id, nameof(Id));
            data.Add(Name, nameof(Name));
            data.Add(Shortcut, nameof(Shortcut));
            data.AddReferenceType(Context, nameof(Context));
            data.AddValueType(Dimension.Length, "DimensionLength");
            data.AddValueType(Dimension.Mass, "DimensionMass");
            data.AddValueType(Dimension.Time, "DimensionTime");
            data.AddValueType(Dimension.Current, "DimensionCurrent");
            data.AddValueType(Dimension.Temperature, "DimensionTemperature");
            data.AddValueType(Factor, nameof(Factor));
            data.AddValueType(Offset, nameof(Offset));
            data.AddValueType(MinValue, nameof(MinValue));
            data.AddValueType(MaxValue, nameof(MaxValue));
        }

        public override bool Equals(object obj) => obj is IQuality other && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => Shortcut;

        /// <summary>
        /// The same unit made twice (e.g. two calls of W · kilo) gets the same id.
        /// </summary>
        private static Guid CreateId(IContext<Guid> context, Dimension dimension, double factor, double offset, string shortcut)
        {
            return Helper.CreateId(string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2:R}|{3:R}|{4}", context.Id, dimension, factor, offset, shortcut));
        }

        private static string Bracket(string shortcut)
        {
            return shortcut.Contains('/') ? "(" + shortcut + ")" : shortcut;
        }

        #endregion

        #region Nested Types

        /// <summary>Builds a <see cref="Quality{T}"/> back from its stored definition.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                var dimension = new Dimension(data.GetPropertyValue("DimensionLength", 0), data.GetPropertyValue("DimensionMass", 0), data.GetPropertyValue("DimensionTime", 0),
                    data.GetPropertyValue("DimensionCurrent", 0), data.GetPropertyValue("DimensionTemperature", 0));
                return new Quality<T>(data.GetPropertyValue<Guid>(nameof(Id)), data.GetPropertyValue<string>(nameof(Name)), data.GetPropertyValue<string>(nameof(Shortcut)),
                    data.GetPropertyValue<IContext<Guid>>(nameof(Context)), dimension,
                    data.GetPropertyValue(nameof(Factor), 1.0), data.GetPropertyValue(nameof(Offset), 0.0),
                    data.GetPropertyValue(nameof(MinValue), double.NegativeInfinity), data.GetPropertyValue(nameof(MaxValue), double.PositiveInfinity));
            }

            public void FillProperties(IDeserializationData data, object item) => throw new NotSupportedException();
        }

        #endregion
    }
}
