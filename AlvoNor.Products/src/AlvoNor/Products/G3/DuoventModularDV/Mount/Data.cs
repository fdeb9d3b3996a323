/*
 * Describes a mount damper whose outer size comes from named entries of a universal shape
 * description and which has one rectangular port region, on either its input or its output side. A
 * persisted swap flag chooses the side. UpdatePortRegions reads the same shape entries as the size
 * properties. Serialize and the Activator write the flag out and read it back.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using D2 = LorsaRa.Math.LinearAlgebra.Geometry.D2;

namespace AlvoNor.Products.G3.DuoventModularDV.Mount;

public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
{
    public new UniversalShapeDescription ShapeDescription
    {
        get { return base.ShapeDescription as UniversalShapeDescription; }
        set { base.ShapeDescription = value; }
    }
    public override double Depth => ShapeDescription["H"];
    /// <summary>
    /// Height and width add 0.02 to the shape's D and E entries, so E = 0.5 gives a Width of 0.52;
    /// Depth takes H unchanged.
    /// </summary>
    public override double Height => ShapeDescription["D"]+0.02  ;
    public override double Width => ShapeDescription["E"] + 0.02;

    private bool _inputOutputSwapped;

    public bool InputOutputSwapped
    {
        get { return _inputOutputSwapped; }
        // SetValue is passed whether the new value differs from the stored one, so assigning the
        // current value is reported as no change.
        set { SetValue("InputOutputSwapped", _inputOutputSwapped != value, value, ref _inputOutputSwapped); }
    }
    public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
    {

        var shapeDescription = ShapeDescription;
        // Leaves both regions untouched when the shape or either port is missing.
        if (shapeDescription == null || Air == null || Air.InputPortData == null || Air.OutputPortData == null)
            return;

        var w = shapeDescription["E"];
        var h = shapeDescription["D"];

        // Only one port gets a region, sized E by D without the 0.02 that Width and Height add;
        // the other port's region is cleared to null.
        if (this.InputOutputSwapped)
        {
            Air.OutputPortData.Region = null;
            Air.InputPortData.Region = new D2.Rectangle(w, h);
        
        }
        else
        {
            Air.InputPortData.Region = null;
            Air.OutputPortData.Region = new D2.Rectangle(w, h);
        }
    }



    public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
                
            data.AddValueType(InputOutputSwapped, "InputOutputSwapped");
        }

    public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
    {
        public override object CreateObject(IDeserializationData data) => new Data();
        public override void FillProperties(IDeserializationData data, object item)
        {
            base.FillProperties(data, item);
            var d = item as Data;
                
            // Sets the field directly instead of going through the setter; the flag is false when
            // the data does not contain it.
            d._inputOutputSwapped = data.GetPropertyValue("InputOutputSwapped", false);
        }
    }
}
