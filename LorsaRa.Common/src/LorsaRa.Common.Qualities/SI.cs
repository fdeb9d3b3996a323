using System;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// The SI units the program uses: <see cref="Base"/> units, <see cref="Derived"/> units and
    /// the decimal <see cref="Prefixes"/>. Values are stored in these units; other units are made
    /// from them, e.g. <c>SI.Derived.Watt.Multiply(SI.Prefixes.Kilo)</c> is kW.
    /// </summary>
    public static class SI
    {
        #region Base

        /// <summary>
        /// SI base units (and the gram, from which the prefixed mass units are made).
        /// </summary>
        public static class Base
        {
            public static readonly Quality<double> Meter = Create("01", "metre", "m", Quantities.Length, new Dimension(1, 0, 0));
            public static readonly Quality<double> Gram = Create("03", "gram", "g", Quantities.Mass, new Dimension(0, 1, 0), 1E-3);
            /// <summary>g · kilo: the same unit as <c>Gram.Multiply(Prefixes.Kilo)</c>.</summary>
            public static readonly Quality<double> Kilogram = Gram.Multiply(Prefixes.Kilo);
            public static readonly Quality<double> Kelvin = Create("04", "kelvin", "K", Quantities.Temperature, new Dimension(0, 0, 0, 0, 1), minValue: 0.0);
            public static readonly Quality<double> Ampere = Create("05", "ampere", "A", Quantities.ElectricCurrent, new Dimension(0, 0, 0, 1));
        }

        #endregion

        #region Derived

        /// <summary>
        /// Units derived from the base units, including °C and the ratios shown in percent.
        /// </summary>
        public static class Derived
        {
            public static readonly Quality<double> CubicMeterPerSecond = Create("11", "cubic metre per second", "m³/s", Quantities.VolumeFlow, new Dimension(3, 0, -1));
            public static readonly Quality<double> Pascal = Create("12", "pascal", "Pa", Quantities.Pressure, new Dimension(-1, 1, -2));
            public static readonly Quality<double> PascalDifference = Pascal.Difference();
            public static readonly Quality<double> Watt = Create("13", "watt", "W", Quantities.Power, new Dimension(2, 1, -3));
            public static readonly Quality<double> Volt = Create("14", "volt", "V", Quantities.Voltage, new Dimension(2, 1, -3, -1));
            public static readonly Quality<double> Hertz = Create("15", "hertz", "Hz", Quantities.Frequency, new Dimension(0, 0, -1));
            public static readonly Quality<double> RevolutionsPerSecond = Create("16", "revolutions per second", "1/s", Quantities.Frequency, new Dimension(0, 0, -1));
            public static readonly Quality<double> MeterPerSecond = Create("17", "metre per second", "m/s", Quantities.Velocity, new Dimension(1, 0, -1));
            /// <summary>K = °C + 273.15; nothing lies below absolute zero.</summary>
            public static readonly Quality<double> Celsius = Create("18", "degree Celsius", "°C", Quantities.Temperature, new Dimension(0, 0, 0, 0, 1), 1.0, 273.15, 0.0);
            public static readonly Quality<double> KelvinDifference = Base.Kelvin.Difference();
            public static readonly Quality<double> CelsiusDifference = Celsius.Difference();
            /// <summary>Relative humidity in percent, 0 to 100.</summary>
            public static readonly Quality<double> RelativeHumidity = Create("19", "relative humidity", "%", Quantities.RelativeHumidity, Dimension.None, 1E-2, 0.0, 0.0, 1.0);
            /// <summary>Efficiencies and other ratios in percent.</summary>
            public static readonly Quality<double> Effectivity = Create("1A", "percent", "%", Quantities.Efficiency, Dimension.None, 1E-2);
            /// <summary>Volume concentration in percent, 0 to 100.</summary>
            public static readonly Quality<double> Concentration = Create("1B", "percent by volume", "%", Quantities.Concentration, Dimension.None, 1E-2, 0.0, 0.0, 1.0);
        }

        #endregion

        #region Prefixes

        /// <summary>
        /// Decimal prefixes.
        /// </summary>
        public static class Prefixes
        {
            public static readonly Prefix Milli = new Prefix("milli", "m", 1E-3);
            public static readonly Prefix Kilo = new Prefix("kilo", "k", 1E3);
            public static readonly Prefix Mega = new Prefix("mega", "M", 1E6);

            /// <summary>All prefixes, smallest first.</summary>
            public static readonly Prefix[] All = { Milli, Kilo, Mega };
        }

        #endregion

        #region Methods

        /// <param name="id">Last digits of the fixed id of the unit.</param>
        internal static Quality<double> Create(string id, string name, string shortcut, LorsaRa.Common.Contexts.IContext<Guid> context, Dimension dimension,
            double factor = 1.0, double offset = 0.0, double minValue = double.NegativeInfinity, double maxValue = double.PositiveInfinity)
        {
            return new Quality<double>(Guid.Parse("8E5C1F00-0000-4000-8000-0000000000" + id), name, shortcut, context, dimension, factor, offset, minValue, maxValue);
        }

        #endregion
    }
}
