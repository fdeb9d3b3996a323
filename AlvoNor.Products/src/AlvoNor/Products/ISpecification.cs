/*
 * Extends the platform ISpecification with a single call, UpdateTypeAndPriceListKey, for
 * refreshing those keys. ISpecificationWithConstruction and similar interfaces build on it.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Characteristics.DirectEvaporation;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
  public interface ISpecification : LorsaRa.Products.Specifications.ISpecification
  {
    void UpdateTypeAndPriceListKey();
  }
}
