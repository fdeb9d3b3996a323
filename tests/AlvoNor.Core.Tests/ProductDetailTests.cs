/*
 * Opens ProductDetailViewModel for a catalogue RME in the winter context, setting the context
 * before the model. It expects exactly three characteristics: one FANselect pressure curve at
 * state 1.0 and two fan noises. The unit's Kv, filter and formula curves must stay out, and noises
 * found twice must be listed once.
 */
using PressureCharacteristic = LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic;
using NoiseCharacteristic = LorsaRa.Physics.Noises.Characteristics.ICharacteristic;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ProductDetailTests
    {
        [Fact]
        public void ProductDetail_ShowsTheFanCurveOfACatalogueUnitButNotItsKvFilterAndFormulaCurves_AndItsFanNoisesOnce()
        {
            var catalogue = Startup.Open();
            // Options are set before the query so that the horizontal summer-winter RME is found.
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var unit = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RME 500/250 F7 H1");

            var detail = new ProductDetailViewModel { ContextId = Contexts.WinterContextId, Model = unit };

            var fan = Assert.Single(detail.Characteristics.OfType<CharacteristicStateData<PressureCharacteristic>>());
            Assert.IsType<AlvoNor.Products.FANselect.PressureCharacteristic>(fan.Characteristic);
            // State 1.0 is the curve at nominal speed.
            Assert.Equal(1.0, fan.State);
            // the fan's in-duct and casing noise, each once though found twice
            Assert.Equal(2, detail.Characteristics.OfType<CharacteristicStateData<NoiseCharacteristic>>().Count());
            // Three is the one pressure curve plus the two noises, so nothing else is shown.
            Assert.Equal(3, detail.Characteristics.Count());
        }
    }
}
