using LorsaRa.Common;
using LorsaRa.Products;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products;
using AlvoNor.Service.Tests;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// A catalogue unit with a water heater, its DBCoils coil computed by the running
    /// AlvoNor.Service.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class WaterHeaterUnitTests : IClassFixture<ServiceProcess>
    {
        public WaterHeaterUnitTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void CatalogueRmwUnit_HeatsItsInletBranchWithTheFirstWaterTemperaturesItsHeaterOffers()
        {
            var catalogue = Startup.Open();
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.WaterHeater = true;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var project = Project.Project.CreateInitialized();
            var selected = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RMW 500/250 F7 H1");
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            project.SetupUnitBranchData(unit, 400 / 3600.0, 100, 295.15, 293.15, 400 / 3600.0, 100);
            project.Products.Add(unit);
            RmeUnit.WaitForFlow(unit);

            var inlet = Assert.Single(unit.Branches);
            var heater = Assert.Single(unit.ReportItems.OfType<WaterHeaterData>());
            string winter = unit.CurrentContext;
            // 80/60 °C, the first pair the catalogue's heater offers, is the unit's water-side drop
            Assert.Equal(new WaterTemperatureData(353.15, 333.15), heater.WaterTemperatureData);
            Assert.Equal(heater.WaterTemperatureData, unit.GetWaterTemperatureData(heater.Value, winter, LorsaRa.Physics.Flows.Helper.WaterFlowConditionTag));
            // the coil heats 400 m³/h from -12 °C to the requested 22 °C: about 4.6 kW
            Assert.Equal(inlet.RequestedOutputTemperature, inlet.OutputTemperature, 1);
            Assert.InRange(heater.Value.ImmediateInputPower(winter), 4000.0, 5500.0);
            Assert.True(heater.WaterVolumeFlow > 0);
        }
    }
}
