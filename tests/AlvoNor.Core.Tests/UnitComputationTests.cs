using LorsaRa.Physics.Flows;
using LorsaRa.Products;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class UnitComputationTests
    {
        [Fact]
        public void CatalogueRmUnit_ComputesItsInletBranch_AndRecomputesItWhenTheRequestedFlowChanges()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized());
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
            Assert.Equal(1.0, heaterRegulator.Specification.State(winter));
            double heated = inlet.OutputTemperature;
            Assert.InRange(heated, inlet.InputTemperature + 15, inlet.RequestedOutputTemperature);

            double state = fanRegulator.State(winter);
            inlet.RequestedVolumeFlow = 200 / 3600.0;
            RmeUnit.WaitForFlow(unit);

            Assert.InRange(fanRegulator.State(winter), 0.2, state - 0.05);
            Assert.InRange(FanPressureOverSystem(200 / 3600.0), 0.0, 5.0);
            // the branch's regulated curve follows the turned-down fan, so the branch settles at the
            // requested flow
            Assert.InRange(inlet.GetRegulatedPressureCharacteristic(winter).VolumeFlowToPressureGradient(1.0, 200 / 3600.0) - inlet.ExternPressureLoss, 0.0, 5.0);
            Assert.Equal(200.0, inlet.VolumeFlow * 3600, 5.0);
            // 3 kW heat 200 m³/h beyond 22 °C: the heater is turned down to just reach it
            Assert.InRange(heaterRegulator.Specification.State(winter), 0.5, 0.95);
            Assert.True(inlet.OutputTemperature > heated);
            Assert.Equal(inlet.RequestedOutputTemperature, inlet.OutputTemperature, 0.1);

            // back at 400 m³/h the heater runs at full power again and the air leaves as warm as at first
            inlet.RequestedVolumeFlow = 400 / 3600.0;
            RmeUnit.WaitForFlow(unit);
            Assert.Equal(1.0, heaterRegulator.Specification.State(winter));
            Assert.Equal(heated, inlet.OutputTemperature, 0.01);
        }
    }
}
