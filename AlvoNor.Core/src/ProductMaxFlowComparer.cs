/*
 * Orders products by ascending maximum volume flow from a MaxVolumeFlowProperty, where a product
 * with no value counts as 0.0.
 */
using System.Collections.Generic;

using LorsaRa.Products;

using AlvoNor.Products;

namespace AlvoNor.Core
{
    public class ProductMaxFlowComparer : IComparer<Product>
    {
		public int Compare(Product x, Product y)
		{
			var maxFlowOfX = (double)_property[x, 0.0];
			var maxFlowOfY = (double)_property[y, 0.0];
			return maxFlowOfX.CompareTo(maxFlowOfY);
		}

		private MaxVolumeFlowProperty _property = new MaxVolumeFlowProperty();
	}
}
