/*
 * Adds nothing to the base filter specification except a null 3D appearance factory, so the EHR140
 * filter gets no 3D model. Its activator creates an empty Specification for deserialization to
 * populate, and the filter otherwise relies on the inherited behaviour of
 * LorsaRa.Products.HVAC.Components.Filter.Specification.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Filter;
using Properties = LorsaRa.Common.Properties;
using AlvoNor.Products.Properties;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR140.Filter
{
  /// <summary>
  /// Represents the specification (configuration of all element components) of a G3 EHR140 Filter
  /// </summary>
  public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification
  {
    #region - Construction -

    #endregion

    #region - Public Properties -
    #endregion

    #region - Methods -
    #endregion

    protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
    {
      // Null here means no appearance factory and no 3D model for the filter.
      return null;
    }

    #region - Activator -

    public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
    {
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }
    }

    #endregion
  }
}
