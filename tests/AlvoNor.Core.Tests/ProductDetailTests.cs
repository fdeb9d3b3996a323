using PressureCharacteristic = LorsaRa.Physics.Flows.Characteristics.Pressure.ICharacteristic;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class ProductDetailTests
    {
        [Fact]
        public void ProductDetail_ShowsTheFanCurveOfACatalogueUnitButNotItsKvFilterAndFormulaCurves()
        {
            var catalogue = Startup.Open();
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var unit = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RME 500/250 F7 H1");

            var detail = new ProductDetailViewModel { ContextId = Contexts.WinterContextId, Model = unit };

            var fan = Assert.IsType<CharacteristicStateData<PressureCharacteristic>>(Assert.Single(detail.Characteristics));
            Assert.IsType<AlvoNor.Products.FANselect.PressureCharacteristic>(fan.Characteristic);
            Assert.Equal(1.0, fan.State);
        }
    }
}
