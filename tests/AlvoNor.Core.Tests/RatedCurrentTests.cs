/*
 * Loads the catalogue, flattens every product together with its nested content, and requires each
 * fan and electric heater among them to report a positive rated current.
 */
using LorsaRa.Products;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class RatedCurrentTests
    {
        /// <summary>
        /// This is a pre-order walk: a unit U holding A (which holds A1) and B yields U, A, A1, B.
        /// </summary>
        private static IEnumerable<Product> WithContent(Product product) =>
            product.Content.SelectMany(i => WithContent(i.Item)).Prepend(product);

        [Fact]
        public void EveryCatalogueFanAndElectricHeater_CarriesARatedCurrent()
        {
            var catalogue = Startup.Open();
            var products = catalogue.Query<Product>().AsEnumerable().SelectMany(WithContent).ToList();

            var consumers = products.Where(p => p.Specification is LorsaRa.Products.HVAC.Components.Fan.Specification
                                                || p.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification).ToList();
            // Requiring more than ten consumers keeps Assert.All from passing on a nearly empty
            // set.
            Assert.True(consumers.Count > 10);
            Assert.All(consumers, c => Assert.True(c.RatedCurrent() > 0, c.Type?.Current));
        }
    }
}
