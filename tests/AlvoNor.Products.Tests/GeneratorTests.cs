using LorsaRa.Products;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Regulator products that 012's product generators make for the catalogue (006 DataSource
    /// runs G9.Universal.Generator on loading).
    /// </summary>
    public class GeneratorTests
    {
        [Fact]
        public void UniversalGeneratorMakesOneRegulatorSetWithItsFanAndHeaterRegulators()
        {
            var products = new List<Product>();

            new G9.Universal.Generator(new TestProducts.Catalogue()).GenerateProducts(products);

            var regulator = Assert.Single(products);
            var data = Assert.IsType<G9.Universal.Specification>(regulator.Specification).Data;
            Assert.IsType<G9.Universal.Fan.Specification>(data.InletFanRegulator.Specification);
            Assert.IsType<G9.Universal.ElectricHeater.Specification>(data.ElectricHeaterRegulator.Specification);
            Assert.Contains(data.InletFanRegulator, regulator.Content.Select(c => c.Item));
        }
    }
}
