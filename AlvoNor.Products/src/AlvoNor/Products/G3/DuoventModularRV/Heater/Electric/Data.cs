/*
 * Electric-heater data that reports -1 for width, height and depth and returns no shape
 * description; the Activator creates this type on deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularRV.Heater.Electric;

public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
{
    #region Properties

    public override double Width => -1;

    public override double Height => -1;

    public override double Depth => -1;
    #endregion

    #region Methods
    public ShapeDescription CreateShapeDescription()
    {
        return null;
    }
    #endregion

    public class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }
}
