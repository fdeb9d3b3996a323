/*
 * EASY220 fan data. Deserializing it creates a fresh instance, width, height and depth are fixed
 * at -1, and its shape-description method returns null.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Specifications;

#endregion

namespace AlvoNor.Products.G3.EASY220.Fan
{
	public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Data();
		    }
		}

		/// <summary>
		/// All three dimension properties return the same constant, whatever state the instance
		/// holds.
		/// </summary>
		public override double Width => -1D;
		public override double Height => -1D;
		public override double Depth => -1D;

		public ShapeDescription CreateShapeDescription()
		{
			return null;
		}
	}
}
