/*
 * Reports which direct evaporator circuit counts a specification allows.
 */
namespace AlvoNor.Products
{
  public interface ISpecificationWithValidDirectEvaporatorCircuitCounts
  {
    int[] ValidDirectEvaporatorCircuitCounts { get; }
  }
}
