/*
 * Filter specification for the RM line that adds a manipulation space position to the base filter
 * specification. The position is set through SetValue and serialized after the base data. The
 * Activator restores it, with H1 as the fallback value. No 3D factory is provided.
 */
using System;

using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Filter;

namespace AlvoNor.Products.G2.RM.Filter
{
  /// <summary>
  /// Specification of the filter.
  /// </summary>
  public class Specification :
    LorsaRa.Products.HVAC.Components.Filter.Specification
  {
    /// <summary>
    /// Defaults to H1, the zero value, also named Left.
    /// </summary>
    private ManipulationSpacePositions _manipulationSpacePosition;

    public ManipulationSpacePositions ManipulationSpacePosition
    {
      get { return _manipulationSpacePosition; }
      // The changed flag is computed before SetValue runs, so assigning an equal value is passed
      // as unchanged.
      set { SetValue<ManipulationSpacePositions>("ManipulationSpacePosition", _manipulationSpacePosition != value, value, ref _manipulationSpacePosition); }
    }

    /// <summary>
    /// Performs serialization.
    /// </summary>
    /// <param name="data">Data in that the serialization is performed.</param>
    public override void Serialize(ISerializationData data)
    {
      base.Serialize(data);
      // This key must match the one read in FillProperties.
      data.AddValueType(ManipulationSpacePosition, "ManipulationSpacePosition");
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
      // No 3D appearance factory is created for this filter.
      return null;
    }

    #region ObjectActivator
    /// <summary>
    /// Activator of the object.
    /// </summary>
    public new class Activator :
      LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
    {
      /// <summary>
      /// Creates the object.
      /// </summary>
      /// <param name="data"></param>
      /// <returns></returns>
      public override object CreateObject(IDeserializationData data)
      {
        return new Specification();
      }

      public override void FillProperties(IDeserializationData data, object item)
      {
        // Base properties are restored first. The field is then set directly, bypassing SetValue,
        // and H1 is used when no value is stored.
        base.FillProperties(data, item);

        (item as Specification)._manipulationSpacePosition = data.GetPropertyValue<ManipulationSpacePositions>("ManipulationSpacePosition", ManipulationSpacePositions.H1);
      }
    }
    #endregion
  }
}
