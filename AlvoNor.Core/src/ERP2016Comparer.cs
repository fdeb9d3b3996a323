/*
 * Orders products so that those whose specification type is in the ERP-satisfying set come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Products;
using ISpecification = LorsaRa.Products.Specifications.ISpecification;

namespace AlvoNor.Core
{
    public class ERP2016Comparer : IComparer<Product>
    {
        public static ERP2016Comparer Instance = new ERP2016Comparer();
        
        private ERP2016Comparer()
        {
            
        }
        /// <summary>
        /// Booleans compare false before true, so comparing y against x reverses the order. A
        /// satisfying x against a non-satisfying y gives -1, which places x first. A missing
        /// specification makes the pair equal.
        /// </summary>
        public int Compare(Product x, Product y)
        {
            ISpecification xSpec = x.Specification;
            ISpecification ySpec = y.Specification;

            if (xSpec == null || ySpec == null)
                return 0;

            Boolean xIsSatisfying = AlvoNor.Products.Helper.ERPSatisfyingTypes.Contains(xSpec.GetType());
            Boolean ySatisfying = AlvoNor.Products.Helper.ERPSatisfyingTypes.Contains(ySpec.GetType());
            return ySatisfying.CompareTo(xIsSatisfying);
        }
    }
}
