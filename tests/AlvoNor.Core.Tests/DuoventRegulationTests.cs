using LorsaRa.Common;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products.Regulators;
using AlvoNor.Service.Tests;
using Product = LorsaRa.Products.Product;
using Recuperator = LorsaRa.Products.HVAC.Components.Recuperator.Specification;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// The Duovent 80, whose fans and electric heater take only the DIGIREG regulators the
    /// catalogue gives them, its exchanger computed by the running AlvoNor.Service.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class DuoventRegulationTests : IClassFixture<ServiceProcess>
    {
        public DuoventRegulationTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Theory]
        [InlineData("Duovent-DI 80 1H")] // the catalogue unit
        [InlineData("Duovent-DI 80 1V BP")] // its generated variant
        public void Duovent80_RunsAtItsRequestedFlows_AndItsHeaterMakesUpWhatItsRecuperatorLeavesShort(string type)
        {
            // as the wizard adds a recuperation unit: 2200 m³/h at 180 Pa in, 2050 m³/h at 120 Pa out, 20 °C in winter
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), p => p.Type?.Current == type,
                o => { o.UnitType = AlvoNor.Products.UnitType.Recuperation; o.HorizontalConstruction = o.VerticalConstruction = o.ElectricHeater = true; }, 2200, 180, 2050, 120, 293.15);
            unit.CurrentContext = Contexts.WinterContextId;
            var inlet = unit.AirInletBranch;
            var recuperated = inlet.Connections.Select(c => c.Owner).OfType<Recuperator>().First().Ports[1];
            var heater = unit.AllComponents.First(p => p.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);
            double HeaterPower() => heater.Value<double>(LorsaRa.Products.Helper.ImmediateInputPowerProperty.ForContext(Contexts.WinterContextId));

            // unregulated: 4831 and 5358 m³/h, 36.9 °C
            Assert.InRange(inlet.VolumeFlow * 3600, 2200 * 0.97, 2200 * 1.03);
            Assert.InRange(unit.AirOutletBranch.VolumeFlow * 3600, 2050 * 0.97, 2050 * 1.03);
            // the recuperator alone reaches 20 °C
            Assert.True(recuperated.GetTemperature(Contexts.WinterContextId) >= 293.15);
            Assert.Equal(0, HeaterPower());

            inlet.RequestedOutputTemperature = 301.15;
            RmeUnit.WaitForFlow(unit);
            Assert.True(recuperated.GetTemperature(Contexts.WinterContextId) < 300);
            Assert.Equal(301.15, inlet.OutputTemperature, 1);
            Assert.InRange(HeaterPower(), 1000, 23000);
        }

        [Fact]
        public void DuoventCompactDv500_AddRegulationOffersItsDigiregSet_WhoseFanRegulatorsRunItAtItsRequestedFlows()
        {
            // the catalogue's Duovent Compact DV 500 as the wizard adds it (it gets the universal controller)
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), p => p.Specification is AlvoNor.Products.G3.DuoventCompact2018.Specification s && s.Data.Cooler == null,
                o => { o.UnitType = AlvoNor.Products.UnitType.Recuperation; o.HorizontalConstruction = true; }, 300, 100, 300, 100, 293.15);

            // what AlvoNor.Core.WPF's Add regulation offers: the free regulators the unit accepts, the universal controller left out
            var specification = (ISpecificationWithRegulator)unit.HVACUnit.Specification;
            var set = Assert.Single(Startup.Catalogue.Query<Product>().AsEnumerable(), p => p.Specification is ISpecificationBase r && r.RegulatedProduct == null
                && specification.IsValidRegulator(r) && !(r is AlvoNor.Products.G9.Universal.Specification));
            Assert.Equal("M1-Vx", set.Type.Current);
            specification.Regulator = set.CloneWithContext(new CloningContext(false));
            RmeUnit.WaitForFlow(unit);

            var digireg = (AlvoNor.Products.G9.DIGIREG.Specification)specification.Regulator.Specification;
            Assert.Equal("Duovent Compact DV 500 G4/G4 DVAV AP", unit.HVACUnit.Type.Current);
            Assert.Same(digireg.Data.InletFanRegulator, unit.AirInletBranch.FanSpecification.Regulator);
            Assert.Same(digireg.Data.ExhaustFanRegulator, unit.AirOutletBranch.FanSpecification.Regulator);

            // flows the released universal controller's states (set for 300 m³/h) do not give: each fan turned by its own regulator
            unit.SynchronizeBranchFlows = false;
            unit.AirInletBranch.RequestedVolumeFlow = 400 / 3600.0;
            unit.AirOutletBranch.RequestedVolumeFlow = 250 / 3600.0;
            RmeUnit.WaitForFlow(unit);
            Assert.InRange(unit.AirInletBranch.VolumeFlow * 3600, 400 * 0.97, 400 * 1.03);
            Assert.InRange(unit.AirOutletBranch.VolumeFlow * 3600, 250 * 0.97, 250 * 1.03);
            double State(Product regulator) => ((LorsaRa.Products.Specifications.Specification)regulator.Specification).State(unit.CurrentContext);
            Assert.InRange(State(digireg.Data.ExhaustFanRegulator), 0.1, State(digireg.Data.InletFanRegulator) - 0.05);
        }
    }
}
