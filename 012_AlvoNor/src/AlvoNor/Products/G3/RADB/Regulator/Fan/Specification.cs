using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.RADB.Regulator.Fan
{
    /// <summary>
    /// Represents the specification of a fan regulator
    /// </summary>
    public class Specification : LorsaRa.Products.Regulators.Specification, IFanRegulator
    {
        #region Public Properties

        /// <summary>
        /// Returns the data object associated with this entry
        /// </summary>
        public new Data Data { get => base.Data as Data; set => base.Data = value; }

        public override IContainment<double> ValidStates => Data.ValidStates;

        /// <summary>
        /// Each valid state maps to a label: 1 gives V1, 0.75 gives V2 and 0.50 gives V3. Any other
        /// value returns null, and the comparison is exact floating point equality.
        /// </summary>
        public override INameDescription GetStateName(double state)
        {

            if (state == 1)
            {
                return new NameDescription("V1");
            }

            else if (state == 0.75)
            {
                return new NameDescription("V2");
            }

            else if (state == 0.50)
            {
                return new NameDescription("V3");
            }          
            return null;
        }

        #endregion
    }
}
