/*
 * Fan regulator data holding the fixed set of speed states 0.50, 0.75 and 1, created per instance
 * in the constructor and exposed read-only through ValidStates.
 */
using LorsaRa.Common.Containments;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.RADB.Regulator.Fan
{
    public class Data : LorsaRa.Products.Regulators.Data
    {
        #region Data Members

        private EnumerableContainment<double> _validStates;

        #endregion

        #region Public Constructors
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public Data()
        {
            // Ascending order matters: the fan regulator specification's ComputeState takes the
            // first state whose pressure exceeds the request and otherwise falls back to the last,
            // 1.
            _validStates = new EnumerableContainment<double>(new double[] { 0.50, 0.75, 1 });
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Represents the different possible states this regulator has.
        /// </summary>
        public EnumerableContainment<double> ValidStates => _validStates;

        #endregion
    }
}
