using System;

namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// The exponents of the SI base units a quantity is made of, e.g. m³/s is length³·time⁻¹.
    /// Units convert into each other only when their dimensions are equal.
    /// </summary>
    public readonly struct Dimension : IEquatable<Dimension>
    {
        #region Construction

        public Dimension(int length, int mass, int time, int current = 0, int temperature = 0)
        {
            Length = length;
            Mass = mass;
            Time = time;
            Current = current;
            Temperature = temperature;
        }

        #endregion

        #region Properties

        /// <summary>A pure number (ratio, efficiency, relative humidity).</summary>
        public static readonly Dimension None = new Dimension(0, 0, 0);

        /// <summary>Exponent of the metre.</summary>
        public int Length { get; }

        /// <summary>Exponent of the kilogram.</summary>
        public int Mass { get; }

        /// <summary>Exponent of the second.</summary>
        public int Time { get; }

        /// <summary>Exponent of the ampere.</summary>
        public int Current { get; }

        /// <summary>Exponent of the kelvin.</summary>
        public int Temperature { get; }

        #endregion

        #region Methods

        public static Dimension operator /(Dimension a, Dimension b)
        {
            return new Dimension(a.Length - b.Length, a.Mass - b.Mass, a.Time - b.Time, a.Current - b.Current, a.Temperature - b.Temperature);
        }

        public static bool operator ==(Dimension a, Dimension b) => a.Equals(b);

        public static bool operator !=(Dimension a, Dimension b) => !a.Equals(b);

        public bool Equals(Dimension other)
        {
            return Length == other.Length && Mass == other.Mass && Time == other.Time && Current == other.Current && Temperature == other.Temperature;
        }

        public override bool Equals(object obj) => obj is Dimension other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Length, Mass, Time, Current, Temperature);

        /// <summary>E.g. "m^3 s^-1".</summary>
        public override string ToString()
        {
            var parts = new System.Collections.Generic.List<string>();
            Append(parts, "m", Length);
            Append(parts, "kg", Mass);
            Append(parts, "s", Time);
            Append(parts, "A", Current);
            Append(parts, "K", Temperature);
            return parts.Count == 0 ? "1" : string.Join(" ", parts);
        }

        private static void Append(System.Collections.Generic.List<string> parts, string symbol, int exponent)
        {
            if (exponent == 1)
            {
                parts.Add(symbol);
            }
            else if (exponent != 0)
            {
                parts.Add(symbol + "^" + exponent);
            }
        }

        #endregion
    }
}
