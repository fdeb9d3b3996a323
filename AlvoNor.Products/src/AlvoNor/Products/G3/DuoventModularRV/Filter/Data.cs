/*
 * Filter data that reports -1 for depth, height and width and returns no shape description; the
 * Activator creates this type on deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularRV.Filter;

public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
{
    #region Properties

    public override double Depth => -1;

    public override double Height => -1;

    public override double Width => -1;
    #endregion

    #region Methods
    public ShapeDescription CreateShapeDescription()
    {
        return null;
    }
    #endregion

    public class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }
}
