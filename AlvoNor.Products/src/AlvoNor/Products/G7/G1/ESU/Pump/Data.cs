/*
 * Pump data for the ESU unit that reports no dimensions: every size is -1 and there is no shape
 * description.
 */
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G7.G1.ESU.Pump
{
	public class Data : LorsaRa.Products.HVAC.Components.Pump.Data
	{
		public override double Width
		{
			get
			{
				return -1;
			}
		}

		public override double Depth
		{
			get
			{
				return -1;
			}
		}

		public override double Height
		{
			get
			{
				return -1;
			}
		}

		/// <exclude />
		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return null;
		}

		/// <exclude />
		public class Activator : LorsaRa.Products.HVAC.Components.Pump.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
