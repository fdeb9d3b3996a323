/*
 * EASY220 recuperator data. Deserializing it creates a fresh instance, and it always reports the
 * CounterFlow type. Height, width and depth are fixed at -1, and its shape-description method
 * returns null.
 */
#region Using Directives

using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

#endregion

namespace AlvoNor.Products.G3.EASY220.Recuperator
{
	public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
		{
		    public override object CreateObject(IDeserializationData data)
		    {
		        return new Data();
		    }
		}

		/// <summary>
		/// Through the using alias, Type here is the Recuperator Type enum, so every instance
		/// reports CounterFlow.
		/// </summary>
		public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type => Type.CounterFlow;

		public override double Height => -1D;
		public override double Width => -1D;
		public override double Depth => -1D;

		public ShapeDescription CreateShapeDescription()
		{
			return null;
		}
	}
}
