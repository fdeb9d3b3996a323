using LorsaRa.Common;
using LorsaRa.Physics.Flows;
using LorsaRa.Products;
using Product = LorsaRa.Products.Product;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class UnitComputationTests
    {
        [Fact]
        public void CatalogueRmUnit_ComputesItsInletBranch_AndRecomputesItWhenTheRequestedFlowChanges()
        {
            var catalogue = Startup.Open();
            catalogue.CurrentOptions.UnitType = AlvoNor.Products.UnitType.SummerWinterUnit;
            catalogue.CurrentOptions.HorizontalConstruction = true;
            var project = Project.Project.CreateInitialized();
            var selected = catalogue.Query<Product>().AsEnumerable().First(p => p.Type?.Current == "RME 500/250 F7 H1");
            var unit = project.CreateUnitData(selected.CloneWithContext(new CloningContext(false)), "Unit 1");
            project.SetupUnitBranchData(unit, 400 / 3600.0, 100, 295.15, 293.15, 400 / 3600.0, 100);

            var inlet = Assert.Single(unit.Branches);
            var fanRegulator = (LorsaRa.Products.Specifications.Specification)inlet.FanSpecification.Regulator.Specification;
            var heater = inlet.AllComponents.Single(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);
            var heaterRegulator = ((LorsaRa.Products.Regulators.ISpecificationWithRegulator)heater.Specification).Regulator;
            string winter = unit.CurrentContext;
            // the fan at its regulated speed meets the system curve (the unit's own losses and the
            // extern loss) at the requested flow
            double FanPressureOverSystem(double flow) =>
                inlet.OriginalFanPressureCharacteristic.VolumeFlowToPressureGradient(fanRegulator.State(winter), flow)
                + inlet.GetPressureCharacteristicOfPassiveComponents(winter).VolumeFlowToPressureGradient(1.0, flow) - inlet.ExternPressureLoss;

            Assert.Equal(400 / 3600.0, inlet.VolumeFlow, 9);
            Assert.InRange(fanRegulator.State(winter), 0.2, 0.99);
            Assert.InRange(FanPressureOverSystem(400 / 3600.0), 0.0, 5.0);
            // 3 kW cannot heat 400 m³/h from -12 °C to 22 °C: the heater runs at full power
            Assert.Equal(1.0, heaterRegulator.State(winter));
            double heated = inlet.OutputTemperature;
            Assert.InRange(heated, inlet.InputTemperature + 15, inlet.RequestedOutputTemperature);

            double state = fanRegulator.State(winter);
            inlet.RequestedVolumeFlow = 200 / 3600.0;
            for (int i = 0; i < 100 && unit.WillDistributeFlow; i++)
            {
                Thread.Sleep(100);
            }

            Assert.InRange(fanRegulator.State(winter), 0.2, state - 0.05);
            Assert.InRange(FanPressureOverSystem(200 / 3600.0), 0.0, 5.0);
            // the branch's regulated curve follows the turned-down fan, so the branch settles at the
            // requested flow
            Assert.InRange(inlet.GetRegulatedPressureCharacteristic(winter).VolumeFlowToPressureGradient(1.0, 200 / 3600.0) - inlet.ExternPressureLoss, 0.0, 5.0);
            Assert.Equal(200.0, inlet.VolumeFlow * 3600, 5.0);
        }
    }
}
