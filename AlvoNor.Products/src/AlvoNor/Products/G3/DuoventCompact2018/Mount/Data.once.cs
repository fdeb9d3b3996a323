/*
 * Damper data for a mount whose size and single port rectangle come from a universal shape
 * description, with E and D as the port width and height and H as the depth. A swap flag decides
 * whether the rectangle goes on the input port or the output port, and the other port's region is
 * cleared. Serialize writes the flag and the nested Activator reads it back.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components;

namespace AlvoNor.Products.G3.DuoventCompact2018.Mount
{
    using LorsaRa.Products.HVAC.Components.Damper;

    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        private bool _inputOutputSwapped;

        public new UniversalShapeDescription ShapeDescription {
            get => base.ShapeDescription as UniversalShapeDescription;
            set => base.ShapeDescription = value;
        }

        public override double Depth => this.ShapeDescription["H"];

        /// <summary>
        /// Height is D plus 0.02, while UpdatePortRegions uses bare D for the port, so D = 0.5
        /// gives a Height of 0.52 around a 0.5 port; Width treats E the same way.
        /// </summary>
        public override double Height => this.ShapeDescription["D"] + 0.02;

        public override double Width => this.ShapeDescription["E"] + 0.02;

        public bool InputOutputSwapped {
            get => _inputOutputSwapped;
            // SetValue gets whether the value changed, the new value and the backing field to
            // write.
            set => SetValue(nameof(InputOutputSwapped), _inputOutputSwapped != value,
                value, ref _inputOutputSwapped);
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            UniversalShapeDescription shapeDescription = this.ShapeDescription;
            // Both regions stay untouched when the shape is not a UniversalShapeDescription (the
            // cast gives null) or when either port is missing.
            if (shapeDescription is null || Air is null || Air.InputPortData is null ||
                Air.OutputPortData is null)
            {
                return;
            }

            double width = shapeDescription["E"];
            double height = shapeDescription["D"];

            if (this.InputOutputSwapped)
            {
                Air.OutputPortData.Region = null;
                Air.InputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(width, height);
            }
            else
            {
                Air.InputPortData.Region = null;
                Air.OutputPortData.Region = new LorsaRa.Math.LinearAlgebra.Geometry.D2.Rectangle(width, height);
            }
        }
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            data.AddValueType(InputOutputSwapped, nameof(InputOutputSwapped));
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first; the flag is then set on the field, bypassing
                // the setter's SetValue call, and defaults to false when absent.
                base.FillProperties(data, item);

                (item as Data)._inputOutputSwapped = data.GetPropertyValue(nameof(InputOutputSwapped), false);
            }
        }

    }
}
