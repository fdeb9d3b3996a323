/*
 * Holds the IDEO 450 regulator's data, a fixed set of valid regulator states created with each
 * instance.
 */
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.IDEO450.Regulator
{
    public class Data : LorsaRa.Products.Regulators.Data
    {
        private EnumerableContainment<double> _validStates;

        public Data()
        {
            // Ascending order matters: the regulator Specification.ComputeState walks these states
            // in order and picks the first one that gives enough pressure.
            _validStates = new EnumerableContainment<double>(new double[] { 0.1, 0.4, 0.8, 1 });
        }

        public EnumerableContainment<double> ValidStates => _validStates;

        /// <summary>
        /// Represents an activator for <see cref="Data"/>.
        /// </summary>
        public new class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
