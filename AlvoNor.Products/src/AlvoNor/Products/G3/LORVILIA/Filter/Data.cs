/*
 * Filter data for this line that inherits the shared filter data and overrides depth, height and
 * width to a constant -1.0, with a nested activator that builds new instances on deserialization.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using AlvoNor.Products.G3.LORVILIA.Filter;

namespace AlvoNor.Products.G3.LORVILIA.Filter
{
	public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
	{
		#region Model3D-Data 

		public override double Depth { get { return -1.0; } }
		public override double Height { get { return -1.0; } }
		public override double Width { get { return -1.0; } }

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
		{
			#region IActivator Members

			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			#endregion
		}
	}
}
