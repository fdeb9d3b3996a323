/*
 * Orders products by the filtration class of their filter specification, using that value's own
 * CompareTo.
 */
namespace AlvoNor.Core
{
	using System.Collections.Generic;
	using LorsaRa.Products;
	using LorsaRa.Products.HVAC.Components.Filter;

	public class FilterComparer : IComparer<Product>
	{
		public int Compare(Product x, Product y)
		{
			var xs = x.Specification as Specification;
			var ys = y.Specification as Specification;

			return xs.FiltrationClass.CompareTo(ys.FiltrationClass);
		}
	}
}
