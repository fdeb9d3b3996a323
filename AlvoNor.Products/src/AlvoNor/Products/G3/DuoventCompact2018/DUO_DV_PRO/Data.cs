/*
 * Describes a damper-style component whose outer size and port cross-sections come from named
 * lengths in a universal shape description. Depth, Height and Width add fixed margins to the
 * lengths L, D and E. UpdatePortRegions gives one air port an ellipse built from D1 and the other
 * an E by D rectangle, and InputOutputSwapped decides which port is which. Serialize writes that
 * flag, and the nested Activator reads it back, defaulting to false.
 */
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.DuoventCompact2018.DUO_DV_PRO
{
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        #region Private fields
        private bool _inputOutputSwapped;
        #endregion

        #region Public properties
        /// <summary>
        /// Hides the base property with a typed view; the as-cast yields null when the stored
        /// description is of another shape type, so callers must check for null.
        /// </summary>
        public new UniversalShapeDescription ShapeDescription
        {
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        /// <summary>
        /// The depth margin is 0.1 and the height and width margins are 0.020; for example, L = 0.5
        /// gives a depth of 0.6.
        /// </summary>
        public override double Depth => ShapeDescription["L"] + 0.1;
        public override double Height => ShapeDescription["D"] + 0.020;
        public override double Width => ShapeDescription["E"] + 0.020;

        public bool InputOutputSwapped
        {
            get { return _inputOutputSwapped; }
            // The changed test compares against the field before SetValue writes it, so it must
            // stay inside this call.
            set { SetValue(nameof(InputOutputSwapped), _inputOutputSwapped != value, value, ref _inputOutputSwapped); }
        }
        #endregion

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var SD = ShapeDescription;
            // Leaves the existing port regions untouched when the shape or either port is missing.
            if (SD == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
                return;

            var E = SD["E"];
            var D = SD["D"];
            var D1 = SD["D1"];

            // When swapped, the ellipse goes to the output port and the rectangle to the input
            // port; the early return skips the default assignment below.
            if (InputOutputSwapped)
            {
                Air.OutputPortData.Region = new Ellipse(D1);
                Air.InputPortData.Region = new Rectangle(E, D);
                return;
            }

            Air.InputPortData.Region = new Ellipse(D1);
            Air.OutputPortData.Region = new Rectangle(E, D);
        }

        #region Implementation of ISerialization
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(InputOutputSwapped, nameof(InputOutputSwapped));
        }
        #endregion

        public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            /// <summary>
            /// Writes the backing field directly rather than the property setter, and uses the same
            /// key that Serialize writes; the cast throws if the item is not this Data type.
            /// </summary>
            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                (item as Data)._inputOutputSwapped = data.GetPropertyValue(nameof(InputOutputSwapped), false);
            }
        }
    }
}
