/*
 * Exercises unit conversion on stored SI values. It covers conversions within one dimension,
 * rejection of mismatched dimensions, temperature differences without an offset, prefixed and
 * quotient units built at run time, and a qualified value that validates against its unit and
 * converts when the unit changes.
 */
using System;
using LorsaRa.Common.Qualities;

namespace LorsaRa.Common.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void Convert_StoredSIValues_GivesDisplayUnits()
        {
            // 1 m³/s over the 3600 s of an hour gives 3600 m³/h, 293.15 K less the 273.15 offset
            // gives 20 °C, and 2500 W with the kilo prefix gives 2.5 kW.
            Assert.Equal(3600.0, Qualities.Helper.Convert(1.0, SI.Derived.CubicMeterPerSecond, Units.CubicMeterPerHour), 9);
            Assert.Equal(20.0, Qualities.Helper.Convert(293.15, SI.Base.Kelvin, SI.Derived.Celsius), 9);
            Assert.Equal(2.5, 2500.0.Convert(SI.Derived.Watt, SI.Derived.Watt.Multiply(SI.Prefixes.Kilo)), 9);
        }

        [Fact]
        public void Convert_DifferentDimensions_Throws()
        {
            Assert.Throws<InvalidOperationException>(() => Qualities.Helper.Convert(1.0, SI.Derived.Pascal, SI.Derived.CubicMeterPerSecond));
        }

        [Fact]
        public void Difference_TemperatureDifference_HasNoOffsetAndOwnQuantity()
        {
            // A difference carries scale only, so a 5 K difference is a 5 °C difference. Negative
            // values lie inside the unit's range, but NaN does not.
            Assert.Equal(5.0, Qualities.Helper.Convert(5.0, SI.Derived.KelvinDifference, SI.Derived.CelsiusDifference), 9);
            Assert.Equal(Quantities.TemperatureDifference, SI.Derived.CelsiusDifference.Context);
            Assert.False(SI.Derived.KelvinDifference.Contains(double.NaN));
            Assert.True(SI.Derived.KelvinDifference.Contains(-5.0));
        }

        [Fact]
        public void Multiply_SameUnitMadeTwice_IsEqual_AndListHoldsUnitFirst()
        {
            // The result lists the plain unit first and then one unit per prefix in the given
            // order, so index 2 is the milli unit. A separately built milli unit compares equal to
            // it, and 1.5 m becomes 1500 mm.
            var units = SI.Base.Meter.Multiply(new[] { SI.Prefixes.Kilo, SI.Prefixes.Milli });

            Assert.Equal(new[] { "m", "km", "mm" }, Array.ConvertAll(units, u => u.Shortcut));
            Assert.Equal(SI.Base.Meter.Multiply(SI.Prefixes.Milli), units[2]);
            Assert.Equal(1500.0, Qualities.Helper.Convert(1.5, SI.Base.Meter, units[2]), 9);
        }

        [Fact]
        public void Divide_QuotientsMadeSeparately_ConvertIntoEachOther()
        {
            var kilogramPerMeter = SI.Base.Kilogram.Divide(SI.Base.Meter);
            var gramPerMeter = SI.Base.Gram.Divide(SI.Base.Meter);

            // 0.5 kg/m is 500 g/m, so quotients built from different numerators still share a
            // dimension and convert into each other.
            Assert.Equal(500.0, Qualities.Helper.Convert(0.5, kilogramPerMeter, gramPerMeter), 9);
            Assert.Equal("g/m", gramPerMeter.Shortcut);
        }

        [Fact]
        public void QualifiedValue_RejectsValueOutsideUnit_AndConvertsOnNewUnit()
        {
            // -300 °C is below -273.15 °C, so construction throws. Setting a new unit on 0 °C
            // converts the stored value to 273.15 K instead of just relabelling it.
            Assert.Throws<ArgumentOutOfRangeException>(() => new QualifiedValue<double>(-300.0, SI.Derived.Celsius));

            var value = new QualifiedValue<double>(0.0, SI.Derived.Celsius);
            value.Quality = SI.Base.Kelvin;

            Assert.Equal(273.15, value.Value, 9);
        }
    }
}
