/*
 * Holds the size and port data of a mount damper. Its width and height come from shape keys E and
 * D of a UniversalShapeDescription, each plus 0.02, and its depth comes from key H. The
 * InputOutputSwapped flag decides which air port gets a rectangular E×D region. The flag is
 * serialized and restored by the nested Activator.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products.HVAC.Components;


namespace AlvoNor.Products.G3.DuoventCompactRV2018.Mount
{
	public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
	{
		#region ShapeDescription

        /// <summary>
        /// The "as" cast yields null if the base holds another shape type. Depth, Height and Width
        /// index it without a check, so they need a UniversalShapeDescription to be set.
        /// </summary>
        public new UniversalShapeDescription ShapeDescription
		{
			get { return base.ShapeDescription as UniversalShapeDescription; }
			set { base.ShapeDescription = value; }
		}

		public override double Depth
		{
			get { return ShapeDescription["H"]; }
		}

		public override double Height
		{
			// Example: D = 0.5 gives a height of 0.52. Width adds the same 0.02 to E.
			get { return ShapeDescription["D"] + .02; }
		}

		public override double Width
		{
			get { return ShapeDescription["E"] + .02; }
		}

		#endregion
		#region properties

		public bool InputOutputSwapped
        {
            get { return _inputOutputSwapped; }
            // SetValue is told whether the value really changed, alongside the new value and the
            // backing field.
            set { SetValue("InputOutputSwapped", _inputOutputSwapped != value, value, ref _inputOutputSwapped); }
        }

		#endregion

		#region ports

		public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
		{
            var shape = ShapeDescription;

            // Leaves both regions untouched when the shape or either port's data is missing.
            if (shape == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            var width = shape["E"];
			var height = shape["D"];

            // Exactly one port gets the E×D rectangle and the other is cleared, so swapping the
            // flag moves the opening.
            if (InputOutputSwapped)
            {
                Air.OutputPortData.Region = null;
                Air.InputPortData.Region = new Rectangle(width, height);
                
            }
            else
            {
                Air.InputPortData.Region = null;
                Air.OutputPortData.Region = new Rectangle(width, height);
            }
		}

		#endregion

		#region serialization

		public override void Serialize(ISerializationData data)
		{
			base.Serialize(data);

			data.AddValueType(InputOutputSwapped, "InputOutputSwapped");
		}
		
		public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			/// <summary>
			/// Writes the backing field directly, bypassing SetValue. A stored file without the
			/// entry yields false.
			/// </summary>
			public override void FillProperties(IDeserializationData data, object item)
			{
				base.FillProperties(data, item);

				(item as Data)._inputOutputSwapped = data.GetPropertyValue<bool>("InputOutputSwapped", false);
			}
		}

		#endregion

		#region internal

		private bool _inputOutputSwapped;

		#endregion
	}
}
