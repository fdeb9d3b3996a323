namespace LorsaRa.Products.HVAC.Components.Recuperator
{
  /// <summary>
  /// Types of the recuperators.
  /// </summary>
  public enum Type
  { 
    CrossPlate,
    CounterFlow,
    Rotational,
    RotoCondensation,
    CrossFlow = CrossPlate,
    Rotating = Rotational,
    PartialCounterFlow = Rotational
  }
}
