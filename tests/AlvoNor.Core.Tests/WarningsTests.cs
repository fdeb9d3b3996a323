using LorsaRa.Common.Collections;

namespace AlvoNor.Core.Tests
{
    [Collection(StartupCollection.Name)]
    public class WarningsTests
    {
        [Fact]
        public void ElectricHeaterShortOfTheRequestedTemperature_GivesAWarningThatGoesWhenNoHeatingIsRequested()
        {
            var unit = RmeUnit.AddTo(AlvoNor.Core.Project.Project.CreateInitialized());
            var inlet = Assert.Single(unit.Branches);
            bool HeatingWarning() => unit.Warnings.OfType<ResourceValue<string>>().Any(w => w.Name == "Heating_RequestedTemperatureWasNotReached");

            // 3 kW heats 400 m³/h from -12 °C to well under the requested 22 °C
            Assert.True(HeatingWarning());
            Assert.DoesNotContain(unit.Warnings.OfType<ResourceValue<string>>(), w => w.Name == "AddDamperWarning" || w.Name == "OutputTemperatureOffLimits");

            // a target under the -12 °C inlet asks for cooling, and the unit has no cooler to warn
            // about: the queued recalculation rebuilds the warnings
            inlet.RequestedOutputTemperature = 255.15;
            RmeUnit.WaitForFlow(unit);

            Assert.False(HeatingWarning());
        }
    }
}
