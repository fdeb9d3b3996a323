/*
 * EASY220 regulator data. Each instance holds a fixed set of seven regulator states, which the
 * regulator specification exposes and scans when it picks a state.
 */
#region Using Directives

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.EASY220.Regulator
{
	public class Data : LorsaRa.Products.Regulators.Data
	{
		public class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Data();
		    }
		}

		private EnumerableContainment<double> _validStates;

        public Data()
        {
            // The states rise from 0.1 to 1.0 with no 0.6. ComputeState takes the first one that
            // qualifies, so the order of this array decides which state is chosen.
            _validStates = new EnumerableContainment<double>(
                new double[] { 0.1, 0.2, 0.3, 0.4, 0.5, 0.7, 1.0 });
        }

		public LorsaRa.Common.Containments.EnumerableContainment<double> ValidStates => _validStates;
	}
}
