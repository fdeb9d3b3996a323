/*
 * Orders products for sorting. Products with a specification come before those without,
 * recuperator specifications come first, then other unit specifications, then specification name,
 * and finally the product's current type string. Each step returns as soon as it finds a
 * difference.
 */
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Units.Recuperator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Core;

public class SpecificationTypeComparer : IComparer<Product>
{
    private SpecificationTypeComparer()
    {
    }

    public int Compare(Product x, Product y)
    {
        var xs = x.Specification;
        var ys = y.Specification;

        // A product with a null specification sorts after one with a specification; if both are
        // null, they count as equal.
        var c = CompareReferences(xs, ys);

        // When both specifications are null, c is 0 and the products count as equal without
        // further checks.
        if(c != 0 || xs == null)
        {
            return c;
        }

        c = CompareAsUnits<LorsaRa.Products.HVAC.Units.Recuperator.Specification>(xs, ys);
        if(c != 0)
        {
            return c;
        }

        c = CompareAsUnits<LorsaRa.Products.HVAC.Units.Specification>(xs, ys);
        if(c != 0)
        {
            return c;
        }

        c = xs.Name.CompareTo(ys.Name);

        if(c != 0)
        {
            return c;
        }

        var xSpecificationType = x.Type.CurrentOrDefault();
        var ySpecificationType = y.Type.CurrentOrDefault();

        return string.Compare(xSpecificationType, ySpecificationType);
    }

    private int CompareReferences(LorsaRa.Products.Specifications.ISpecification x, LorsaRa.Products.Specifications.ISpecification y)
    {
        if(x == null)
        {
            return y == null ? 0 : 1;
        }

        if(y == null)
        {
            return -1;
        }

        return 0;
    }

    private int CompareAsUnits<T>(LorsaRa.Products.Specifications.ISpecification x, LorsaRa.Products.Specifications.ISpecification y)
    {
        // Ranks a match of T first. If x is T and y is not, false.CompareTo(true) gives -1, so x
        // sorts earlier; equal matches give 0.
        var xu = x is T;
        var yu = y is T;
        return yu.CompareTo(xu);
    }

    /// <summary>
    /// The constructor is private, so this shared instance is the only way to obtain the comparer.
    /// </summary>
    public static SpecificationTypeComparer Instance = new();
}
