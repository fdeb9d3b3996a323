using LorsaRa.Common;
using LorsaRa.Physics.Noises;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Project;
using AlvoNor.Core.Project.Wizards;
using AlvoNor.Service.Tests;

namespace AlvoNor.Core.Tests
{
    /// <summary>
    /// Replacing a water-heated unit as AlvoNor.Core.WPF's Replace command does, its coil computed by the
    /// running AlvoNor.Service.
    /// </summary>
    [Collection(StartupCollection.Name)]
    public class ReplacedUnitRegulatorTests : IClassFixture<ServiceProcess>
    {
        public ReplacedUnitRegulatorTests(ServiceProcess service)
        {
            AlvoNor.Service.Common.Helper.Connector = service.Connector;
        }

        [Fact]
        public void ReplacedUnit_GetsARegulator_ReachesTheRequestedFlowAndTemperature_AndReplacingBackDoesNotThrow()
        {
            var project = Project.Project.CreateInitialized();
            var unit = RmeUnit.AddTo(project, "RMW 500/250 F7 H1", 450, true);

            Replace(project, unit, "RMW 800/315 F7 H1");
            var inlet = unit.AirInletBranch;
            Assert.NotNull(((ISpecificationWithRegulator)unit.HVACUnit.Specification).Regulator);
            // the regulated fan's operating point, as the wizard's RMW 800 gets it (without one: 724 m³/h, 36.8 °C)
            Assert.InRange(inlet.VolumeFlow * 3600, 440, 460);
            Assert.Equal(inlet.RequestedOutputTemperature, inlet.OutputTemperature, 1);

            // and back
            Replace(project, unit, "RMW 500/250 F7 H1");
            Assert.NotNull(((ISpecificationWithRegulator)unit.HVACUnit.Specification).Regulator);
            Assert.InRange(unit.AirInletBranch.VolumeFlow * 3600, 440, 460);
            // a fan whose speed is not computed (NaN revolutions, so a NaN noise state) has no noise yet
            var noise = unit.AllComponents.Select(p => p.AmbienceNoiseCharacteristic()).First(c => c != null);
            Assert.Null(noise.AcousticData(double.NaN));
        }

        /// <summary>
        /// The dialog offers the type; OnReplaceUnitWizardWizardCompleted (AlvoNor.Core.WPF ProjectViewModel)
        /// puts a clone of it in the old unit's place.
        /// </summary>
        private static void Replace(Project.Project project, UnitData unit, string type)
        {
            var old = unit.HVACUnit;
            var dialog = new ReplaceUnitViewModel(project, old);
            Assert.True(SpinWait.SpinUntil(() => !dialog.DataSourceFilter.IsLoadingItems && dialog.DataSourceFilter.Items != null, 30000));
            var newUnit = dialog.DataSourceFilter.Items.First(p => p.Type.Current == type).CloneOrDefault();
            dialog.Clear();

            foreach (var component in unit.Components.Except(new[] { old }).ToArray())
            {
                Helper.RemoveComponent(unit, component);
            }
            Helper.RemoveComponent(unit, old);
            if (newUnit.Specification is ISpecificationWithRegulator regulatorSpec)
            {
                regulatorSpec.Regulator = Helper.SelectRegulator(regulatorSpec);
            }
            unit.Specification.Data.ProductConnectionsData.Add(new UniversalCompoundSpecificationData.ConnectionData(newUnit));
            unit.Specification.Set(unit.Unit);
            RmeUnit.WaitForFlow(unit);
            Assert.Equal(type, unit.HVACUnit.Type.Current);
        }
    }
}
