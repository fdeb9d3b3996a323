/*
 * EASY220 actuator data. Deserializing it creates a fresh instance, and it reports -1 for height,
 * width and depth. Port regions are switched off: no property change requests an update, and
 * UpdatePortRegions does nothing.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.EASY220.Actuator
{
	public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
	{
		public class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Data();
		    }
		}

		public override double Height => -1D;
		public override double Width => -1D;
		public override double Depth => -1D;

		/// <summary>
		/// Because this returns false for every property name, a property change never triggers a
		/// port-region update through this check.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return false;
		}

        public override void UpdatePortRegions()
        {
        }
    }
}
