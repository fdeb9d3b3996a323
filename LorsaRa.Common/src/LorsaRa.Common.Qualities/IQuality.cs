using System;
using LorsaRa.Common.Contexts;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// A unit in which a value is given, e.g. m³/s, kPa or °C.
    /// </summary>
    public interface IQuality
    {
        /// <summary>Identity of the unit; two qualities with the same id are the same unit.</summary>
        Guid Id { get; }

        /// <summary>Name of the unit, e.g. "kilowatt".</summary>
        string Name { get; }

        /// <summary>Symbol shown after a value, e.g. "kW".</summary>
        string Shortcut { get; }
    }

    /// <summary>
    /// A unit for values of type <typeparamref name="T"/>. Every value converts through the
    /// coherent SI unit of its <see cref="Dimension"/>.
    /// </summary>
    public interface IQuality<T> : IQuality
    {
        /// <summary>The physical quantity the unit measures, e.g. <see cref="Quantities.Length"/>.</summary>
        IContext<Guid> Context { get; }

        /// <summary>The dimension; only units of the same dimension convert into each other.</summary>
        Dimension Dimension { get; }

        /// <summary>True when <paramref name="value"/> is a valid value in this unit.</summary>
        bool Contains(T value);

        /// <summary>Converts a value in this unit to the coherent SI unit.</summary>
        T ToBase(T value);

        /// <summary>Converts a value in the coherent SI unit to this unit.</summary>
        T FromBase(T value);
    }
}
