using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularRV
{
  partial class Specification
  {
    /// <summary>
    /// Specification activator.
    /// </summary>
    public class Activator : LorsaRa.Products.HVAC.Units.Recuperator.Specification.Activator
    {
      #region IActivator

      /// <summary>
      /// Creates the object.
      /// </summary>
      /// <param name="data">The data.</param>
      /// <returns>The created object.</returns>
      public override object CreateObject(IDeserializationData data)
      {
        // A missing UnitSize produces size 0, for which no lookup table has an entry.
        return new Specification(data.GetPropertyValue<int>("UnitSize", 0));
      }

      /// <summary>
      /// Fills the properties.
      /// </summary>
      /// <param name="data">The data.</param>
      /// <param name="item">The item.</param>
      public override void FillProperties(IDeserializationData data, object item)
      {
        // The damper flag is restored straight into the field, so no setter logic or change
        // notification runs.
        base.FillProperties(data, item);
        (item as Specification)._flangeConfiguration = (TypeOfFlangeConfiguration)data.GetPropertyValue("FlangeConfiguration");
        (item as Specification)._hasDamper = data.GetPropertyValue<bool>("HasDamper", false);
      }
      #endregion IActivator
    }
  }
}
