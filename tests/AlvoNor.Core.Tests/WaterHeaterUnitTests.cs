using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.Factories;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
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
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), "RMW 500/250 F7 H1", 400, true);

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

        [Fact]
        public void RmwRegulatedByItsM1Vx_TakesNewWaterTemperaturesForItsHeater_AndComputesItsWaterFlowAnew()
        {
            // the program registers its dispatcher for the notification timers (a mixing valve replaced to fit the new flow)
            if (!FactoryProvider.Instance.FactoriesFor(typeof(ISynchronizeInvoke), false).Any())
            {
                FactoryProvider.Instance.Register(typeof(ISynchronizeInvoke), new DelegateFactory<ISynchronizeInvoke>("None", () => null));
            }
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), "RMW 500/250 F7 H1", 380, true);
            // Add regulation offers the free catalogue regulators the unit accepts and gives it a clone of the chosen M1-Vx
            var specification = (ISpecificationWithRegulator)unit.HVACUnit.Specification;
            var m1 = Startup.Catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "M1-Vx" && p.Specification is ISpecificationBase r && r.RegulatedProduct == null && specification.IsValidRegulator(r));
            specification.Regulator = m1.CloneWithContext(new CloningContext(false));
            RmeUnit.WaitForFlow(unit);
            Assert.Equal("RMW 500/250 F7 DVAV H1", unit.HVACUnit.Type.Current);
            var heater = Assert.Single(unit.ReportItems.OfType<WaterHeaterData>());
            double flow = heater.WaterVolumeFlow;

            // 60 °C with a 15 K drop, as AlvoNor.Core.WPF's editor of the heater's water temperatures assigns them
            var editor = new WaterTemperatureDataViewModel { Model = heater.WaterTemperatureData, SubtractDifference = true };
            editor.InputTemperature = 333.15;
            editor.TemperatureDifference = 15;
            heater.WaterTemperatureData = editor.Model;
            RmeUnit.WaitForFlow(unit);

            Assert.Equal(new WaterTemperatureData(333.15, 318.15), heater.WaterTemperatureData);
            Assert.Equal(unit.AirInletBranch.RequestedOutputTemperature, unit.AirInletBranch.OutputTemperature, 1);
            // the same heat carried by a smaller drop: more water
            Assert.True(heater.WaterVolumeFlow > flow);
        }
    }
}
