/*
 * Defines fixed physical quantities as contexts, each with a set id and an invariant name. It also
 * creates further quantities on demand, both for differences of a quantity and for quotient
 * dimensions. Derived quantities are cached in concurrent dictionaries keyed by the base
 * quantity's id or by the dimension, so repeated requests return the same context object. Their
 * ids come from Helper.CreateId, applied to a text built from the base id or from the dimension.
 */
using System;
using System.Collections.Concurrent;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// The physical quantities, used as the context of a quality: the units offered for a value
    /// and its default display unit are looked up by its quantity.
    /// </summary>
    public static class Quantities
    {
        #region Fields

        /// <summary>
        /// Each id is parsed from fixed text when the type is initialized, so it is the same in
        /// every run.
        /// </summary>
        public static readonly IContext<Guid> Length = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0001", "Length");
        public static readonly IContext<Guid> Mass = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0002", "Mass");
        public static readonly IContext<Guid> Temperature = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0003", "Temperature");
        public static readonly IContext<Guid> TemperatureDifference = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0004", "TemperatureDifference");
        public static readonly IContext<Guid> ElectricCurrent = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0005", "ElectricCurrent");
        public static readonly IContext<Guid> Voltage = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0006", "Voltage");
        public static readonly IContext<Guid> Frequency = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0007", "Frequency");
        public static readonly IContext<Guid> Pressure = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0008", "Pressure");
        public static readonly IContext<Guid> PressureDifference = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0009", "PressureDifference");
        public static readonly IContext<Guid> Power = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000A", "Power");
        public static readonly IContext<Guid> VolumeFlow = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000B", "VolumeFlow");
        public static readonly IContext<Guid> MassFlow = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000C", "MassFlow");
        public static readonly IContext<Guid> Velocity = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000D", "Velocity");
        public static readonly IContext<Guid> RelativeHumidity = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000E", "RelativeHumidity");
        public static readonly IContext<Guid> Efficiency = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A000F", "Efficiency");
        public static readonly IContext<Guid> Concentration = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0010", "Concentration");
        public static readonly IContext<Guid> HumidityRatio = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0011", "HumidityRatio");
        public static readonly IContext<Guid> SpecificEnthalpy = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0012", "SpecificEnthalpy");
        public static readonly IContext<Guid> SoundLevel = Create("6C0B4A52-3C0E-4E4B-9B8E-0A1F6E6A0013", "SoundLevel");

        /// <summary>
        /// Maps a quantity's id to its difference quantity; it is seeded in the static constructor
        /// and filled lazily by DifferenceOf.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, IContext<Guid>> _differences = new ConcurrentDictionary<Guid, IContext<Guid>>();
        /// <summary>
        /// Holds one quantity per dimension, so dimensions that compare equal share a single
        /// context; lookups rely on Dimension's equality and hash code.
        /// </summary>
        private static readonly ConcurrentDictionary<Dimension, IContext<Guid>> _quotients = new ConcurrentDictionary<Dimension, IContext<Guid>>();

        #endregion

        #region Methods

        /// <summary>
        /// Static field initializers run before this constructor, so Temperature and the difference
        /// quantities already exist here. Seeding them makes DifferenceOf return these predefined
        /// differences instead of creating new ones.
        /// </summary>
        static Quantities()
        {
            _differences[Temperature.Id] = TemperatureDifference;
            _differences[Pressure.Id] = PressureDifference;
        }

        /// <summary>
        /// The quantity of differences of <paramref name="context"/>, e.g. Temperature gives
        /// TemperatureDifference. A difference of a difference is the same quantity.
        /// </summary>
        internal static IContext<Guid> DifferenceOf(IContext<Guid> context)
        {
            ValidationHelper.ValidateNonNullArgument(context, nameof(context));

            if (context.Id == TemperatureDifference.Id || context.Id == PressureDifference.Id)
            {
                return context;
            }
            // For example, Mass gives a new quantity named MassDifference, whose id is derived
            // from the text difference| followed by Mass's id; a null name gives just Difference.
            // GetOrAdd keeps one entry per base id, though under a race the factory may run twice
            // and only one result is stored.
            return _differences.GetOrAdd(context.Id, id => Create(Helper.CreateId("difference|" + context.Id), context.Name?.Current + "Difference"));
        }

        /// <summary>
        /// The quantity shared by all quotient units of <paramref name="dimension"/>, e.g. every
        /// unit made as W / (m³/s).
        /// </summary>
        internal static IContext<Guid> Of(Dimension dimension)
        {
            // The dimension's text supplies both the seed for the id and the name, so two equal
            // dimensions with different text would still share the first cached entry.
            return _quotients.GetOrAdd(dimension, d => Create(Helper.CreateId("quotient|" + d), d.ToString()));
        }

        private static IContext<Guid> Create(string id, string name)
        {
            // Guid.Parse throws FormatException on malformed text, which here would fail the type
            // initializer.
            return Create(Guid.Parse(id), name);
        }

        private static IContext<Guid> Create(Guid id, string name)
        {
            // The name is wrapped in an InvariantValue<string> and placed, together with the id,
            // in a MultiCultureContext.
            return new MultiCultureContext<Guid>(id, new InvariantValue<string>(name));
        }

        #endregion
    }
}
