using System;
namespace CoilDesign {

    internal sealed class RoundingHelper {
        
        internal RoundingHelper() {
        }
        
        internal static double Round(double value, double significance) {
            return Round(value, significance, RoundingMode.Nearest);
        }

        internal static double Round(double value, double significance, RoundingMode mode) {
            // With zero significance a nonzero value gives an infinite quotient, which counts as
            // whole, so the value comes back unchanged.
            double a = value / significance;
            // is Multi?
            if (Math.Floor(a) == a) {
                return value;
            }

            switch (mode) {
                case RoundingMode.Floor:
                    // Negative quotients move toward minus infinity, so -1.2 becomes -2.
                    a = Math.Floor(a);
                    break;
                case RoundingMode.Ceiling:
                    // Example: 7.3 at step 0.5 gives 14.6, then 15, then 7.5.
                    a = Math.Ceiling(a);
                    break;
                case RoundingMode.Nearest:
                    // Math.Round rounds halves to even: 2.5 steps gives 2.
                    a = Math.Round(a);
                    break;
            }

            return a * significance;
        }
    }

    /// <summary>
    /// Hashing
    /// </summary>
    internal sealed class FnvHasher {

        /// <summary>
        /// Null text hashes to 0, while empty text hashes to the start value 2166136261, so the two
        /// can be told apart.
        /// </summary>
        internal static uint ComputeHash(string text) {
            uint a = 0;
            if (text != null) {
                a = 2166136261;
                for (int f = 0; f < text.Length; f++) {
                    // XOR comes before multiply, which keeps the FNV-1a order. The product wraps
                    // modulo 2^32.
                    a = (text[f] ^ a) * 16777619;
                }
            }

            return a;
        }
    }

    internal enum RoundingMode : int {
        /// <summary>
        /// Rounds the value to an integral value. If the fractional component of valueToRound is halfway between two integers, one of which is even and the other odd, the even number is returned
        /// </summary>
        Nearest = 0,
        /// <summary>
        /// Rounds the value up to first multiple of significance equal or higher then valueToRound
        /// </summary>
        Ceiling = 1,
        /// <summary>
        /// Rounds the value down to first multiple of significance equal or lower then valueToRound, respecting the Sign
        /// </summary>
        Floor = 2,
    }
}
