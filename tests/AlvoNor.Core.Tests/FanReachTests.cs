/*
 * Uses the running service from ServiceProcess to size an RMW unit's fan. A request beyond the
 * fan's curve must leave the inlet branch and the heater's air flow invalid, with a warning naming
 * the heater. A request within reach must clear both.
 */
using LorsaRa.Common.Collections;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Service.Tests;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class FanReachTests : IClassFixture<ServiceProcess>
    {
        public FanReachTests(ServiceProcess service)
        {
            // The connector is static, so every test class in this collection shares the one set
            // last.
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void FanAskedBeyondItsReach_LeavesTheBranchInvalidWithAWarning_UntilAskedWithinIt()
        {
            var unit = RmeUnit.AddTo(Project.Project.CreateInitialized(), "RMW 500/250 F7 H1", 400, true);
            var inlet = unit.AirInletBranch;
            var heater = Assert.Single(unit.ReportItems.OfType<WaterHeaterData>());
            bool FlowWarning() => unit.Warnings.OfType<IMultiCulture<string>>().Any(w => w.Current?.Contains(heater.Text) == true);

            // 900 Pa at 80 m³/h: no point of the fan's curve, which starts at the unit's 150 m³/h
            inlet.RequestedVolumeFlow = 80 / 3600.0;
            inlet.ExternPressureLoss = 900;
            // The flow is computed asynchronously, so the results are only read after it has
            // settled.
            RmeUnit.WaitForFlow(unit);

            Assert.False(inlet.OutputIsValid);
            Assert.False(heater.IsAirFlowValid);
            Assert.True(FlowWarning());

            // 300 m³/h at 100 Pa lies inside the fan's reach.
            inlet.RequestedVolumeFlow = 300 / 3600.0;
            inlet.ExternPressureLoss = 100;
            RmeUnit.WaitForFlow(unit);

            Assert.True(inlet.OutputIsValid);
            Assert.False(FlowWarning());
        }
    }
}
