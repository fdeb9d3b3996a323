/*
 * Holds the roof's dimensions. Width and height come from shape keys A and B2. Depth is delegated
 * to Model3DFactory.GetRoofDepth, which also needs the roof Specification kept here. That
 * specification is serialized as a reference and restored by the Activator.
 */
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.Roof
{
	public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
	{
	    #region properties

        public new UniversalShapeDescription ShapeDescription
		{
			get { return base.ShapeDescription as UniversalShapeDescription; }
			set { base.ShapeDescription = value; }
		}
		
		/// <summary>
		/// Used by Depth to reach the containing unit. It is stored as a reference, not a copy, in
		/// Serialize.
		/// </summary>
		public Specification Specification { get; set; }

		#endregion

		#region settings

		public override double Width
		{
			get { return ShapeDescription["A"]; }
		}

		public override double Height
		{
			get { return ShapeDescription["B2"]; }
		}

		public override double Depth
		{
            // Depth varies with the container's heater, cooler, air mixing and circulation, not
            // only with the shape.
            get { return Model3DFactory.GetRoofDepth(ShapeDescription, Specification); }
		}

		#endregion

		#region serialization

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.Add(Specification, "Specification", SerializationType.Reference);
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Roof.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			/// <summary>
			/// A stored file without a Specification entry leaves the reference null.
			/// </summary>
			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);

				(item as Data).Specification = data.GetPropertyValue<Specification>("Specification", null);
			}
		}

		#endregion
	}
}
