/*
 * Holds the roof's dimensions and its linked specification. Width, height and depth are read by
 * key from a universal shape description (A2, B2 and L1), so a UniversalShapeDescription must be
 * assigned before they are read. Serialize writes the specification as an attribute after the base
 * data. The activator's FillProperties reads it back under the same name and falls back to null
 * when it is missing.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using System;

namespace AlvoNor.Products.G3.DuoventModularDV.Roof
{
    public class Data : LorsaRa.Products.HVAC.Components.Roof.Data
    {
        public new UniversalShapeDescription ShapeDescription
        {
            // The as-cast gives null when the base description is of some other type.
            get { return base.ShapeDescription as UniversalShapeDescription; }
            set { base.ShapeDescription = value; }
        }

        public Specification Specification
        { get; set; }

        public override double Width
        {
            get
            {
                return ShapeDescription["A2"];
            }
        }

        public override double Height
        {
            get
            {
                return ShapeDescription["B2"];
            }
        }

        public override double Depth
        {
            get
            {
                return ShapeDescription["L1"];
            }
        }



        #region Activator

        public new class Activator : LorsaRa.Products.HVAC.Components.Roof.Data.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Data();
            }

            public override void FillProperties(IDeserializationData data, object item)
            {
                // Base properties are filled first, so the roof keeps everything the base type
                // restores before its own specification is added.
                base.FillProperties(data, item);

                (item as Data).Specification = data.GetPropertyValue<Specification>("Specification", null);
            }
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);

            
            // The name "Specification" must match the key FillProperties reads, or the value is
            // lost on reload.
            data.Add(this.Specification, "Specification", SerializationType.Attribute);
        }
        #endregion
    }
}
