/*
 * Supplies a damper's outer size and its two air-port shapes from a shape description whose
 * entries are read by letter. Depth, Height and Width are each one entry plus a fixed margin.
 * UpdatePortRegions gives one port an ellipse built from "D1" and the other a rectangle of "E" by
 * "D". InputOutputSwapped decides which port gets which shape. Serialize writes the flag and the
 * nested Activator reads it back, setting the field directly.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components;
using System;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Common.Collections;

namespace AlvoNor.Products.G3.DuoventCompactRVTOP.DUO_DV_PRO
{
    public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
    {
        /// <summary>
        /// Holds the swap flag; the Activator assigns it directly while loading, so no SetValue
        /// call happens then.
        /// </summary>
        bool _inputOutputSwapped;

        /// <summary>
        /// Typed view of the base shape description; if the base holds another kind of description
        /// this returns null, and the size getters below would then throw when they index it.
        /// </summary>
        public new UniversalShapeDescription ShapeDescription { get => base.ShapeDescription as UniversalShapeDescription; set => base.ShapeDescription = value; }

        public override double Depth
        {
            get
            {
                // Depth adds 0.1 to "L", so an L of 0.5 gives a depth of 0.6; Height and Width
                // below add 0.02 instead.
                return this.ShapeDescription["L"] + .1;
            }
        }

        public override double Height
        {
            get
            {
                return this.ShapeDescription["D"] + .02;
            }
        }

        public override double Width
        {
            get
            {
                return this.ShapeDescription["E"] + .02;
            }
        }

        public bool InputOutputSwapped
        {
            get
            {
                return _inputOutputSwapped;
            }
            set
            {
                // The changed flag is computed from the field before SetValue receives it by
                // reference, so the comparison is against the old value.
                base.SetValue(nameof(InputOutputSwapped), _inputOutputSwapped != value, value, ref _inputOutputSwapped);
            }
        }

        public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
        {
            var shapeDesctiption = this.ShapeDescription;
            // Leaves the existing regions untouched when the shape description or either air port
            // is missing.
            if (shapeDesctiption is null || Air is null || Air.InputPortData is null || Air.OutputPortData is null)
                return;
            var WIDTH = shapeDesctiption["E"];
            var HEIGHT = shapeDesctiption["D"];

            var D1 = shapeDesctiption["D1"];

            // Swapped puts the ellipse on the output and the rectangle on the input; the else
            // branch is the mirror image.
            if (InputOutputSwapped)
            {
                Air.OutputPortData.Region = new Ellipse(D1);
                Air.InputPortData.Region = new Rectangle(WIDTH, HEIGHT);
            }
            else
            {
                Air.InputPortData.Region = new Ellipse(D1);
                Air.OutputPortData.Region = new Rectangle(WIDTH, HEIGHT);
            }
        }

        public override void Serialize(ISerializationData data)
        {
            // Base values are written first, then the flag under the same name that FillProperties
            // reads.
            base.Serialize(data);

            data.AddValueType(this.InputOutputSwapped, nameof(InputOutputSwapped));
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);

                var damperitem = item as Data;
                // A missing flag in older data loads as false, the unswapped layout.
                damperitem._inputOutputSwapped = data.GetPropertyValue(nameof(InputOutputSwapped), false);
            }
        }
    }
}
