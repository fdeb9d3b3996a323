/*
 * Describes a rotational recuperator with no dimensions of its own. It passes through the air
 * inlet's recuperation characteristic and provides no shape description.
 */
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using Type = LorsaRa.Products.HVAC.Components.Recuperator.Type;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Recuperator
{
	public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
	{
		#region settings
		/// <summary>
		/// All three dimensions return -1.
		/// </summary>
		public override double Depth => -1;
		public override double Height => -1;
		public override double Width => -1;
		public override Type Type => Type.Rotational;

		/// <summary>
		/// Null when AirInlet is null. The specification's SealingProperty path reaches this
		/// property by name.
		/// </summary>
		public ICharacteristic RecuperationCharacteristic => AirInlet?.RecuperationCharacteristic;
        #endregion

        public ShapeDescription CreateShapeDescription()
        {
	        return null;
        }
		
		#region Activator

		public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}

		#endregion
	}
}
