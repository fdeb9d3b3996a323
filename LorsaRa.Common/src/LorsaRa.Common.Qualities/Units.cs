namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// Units outside the SI that the program shows or stores, e.g. m³/h for air flows.
    /// </summary>
    public static class Units
    {
        public static readonly Quality<double> CubicMeterPerHour = SI.Create("21", "cubic metre per hour", "m³/h", Quantities.VolumeFlow, new Dimension(3, 0, -1), 1.0 / 3600.0);
        public static readonly Quality<double> KilogramPerSecond = SI.Create("22", "kilogram per second", "kg/s", Quantities.MassFlow, new Dimension(0, 1, -1));
        public static readonly Quality<double> KilogramPerHour = SI.Create("23", "kilogram per hour", "kg/h", Quantities.MassFlow, new Dimension(0, 1, -1), 1.0 / 3600.0);
        /// <summary>Water content of air, g of water per kg of dry air.</summary>
        public static readonly Quality<double> GramPerKilogram = SI.Create("24", "gram per kilogram", "g/kg", Quantities.HumidityRatio, Dimension.None, 1E-3, 0.0, 0.0);
        /// <summary>Specific enthalpy.</summary>
        public static readonly Quality<double> KiloJoulePerKilogram = SI.Create("25", "kilojoule per kilogram", "kJ/kg", Quantities.SpecificEnthalpy, new Dimension(2, 0, -2), 1E3);
        public static readonly Quality<double> RevolutionsPerMinute = SI.Create("26", "revolutions per minute", "rpm", Quantities.Frequency, new Dimension(0, 0, -1), 1.0 / 60.0);
        /// <summary>Metre of water gauge, 1 mWG = 9806.65 Pa.</summary>
        public static readonly Quality<double> MeterOfWaterGauge = SI.Create("27", "metre of water gauge", "mWG", Quantities.Pressure, new Dimension(-1, 1, -2), 9806.65);
        /// <summary>Volume concentration in parts per million, e.g. of CO₂ in air.</summary>
        public static readonly Quality<double> ContentVolume = SI.Create("28", "parts per million", "ppm", Quantities.Concentration, Dimension.None, 1E-6, 0.0, 0.0, 1.0);
        /// <summary>A-weighted sound level.</summary>
        public static readonly Quality<double> DeciBell_A = SI.Create("29", "decibel A-weighted", "dB(A)", Quantities.SoundLevel, Dimension.None);
    }
}
