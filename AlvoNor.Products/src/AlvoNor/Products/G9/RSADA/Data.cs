/*
 * Empty compound data type for the RSADA regulator, adding nothing to CompoundData.
 */
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.RSADA
{
    public class Data : CompoundData
    {
    }
}
