using System.Linq;
using LorsaRa.Common.Containments;

namespace LorsaRa.Math.Functions
{
    /// <summary>
    /// A function of one variable.
    /// </summary>
    public interface IFunction1<TX, TY>
    {
        /// <summary>The value at <paramref name="x"/>.</summary>
        TY Evaluate(TX x);

        /// <summary>Where the function is defined.</summary>
        IContainment<TX> Domain { get; }
    }

    /// <summary>
    /// A polynomial c0 + c1·x + c2·x² + … with the coefficients in rising order.
    /// </summary>
    public class Polynomial : IFunction1<double, double>
    {
        public Polynomial(params double[] coefficients)
        {
            Coefficients = coefficients.ToArray();
        }

        public double[] Coefficients { get; }

        /// <summary>Defined everywhere.</summary>
        public IContainment<double> Domain => DoubleInterval.Full;

        /// <summary>Horner's scheme.</summary>
        public double Evaluate(double x)
        {
            double result = 0;
            for (int i = Coefficients.Length - 1; i >= 0; i--)
            {
                result = result * x + Coefficients[i];
            }
            return result;
        }
    }
}
