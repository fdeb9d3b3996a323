/*
 * Drives the G9.DIGIREG fan and electric heater regulators through their regulator interfaces,
 * using hand-written characteristics whose results can be worked out on paper. Each ComputeState
 * call solves for a state between 0 and 1 and keeps it on the specification, where State() reads
 * it back. When the target is out of reach, or the characteristic is not one the regulator can
 * solve, the state falls back to full output.
 */
using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using ElectricCharacteristic = LorsaRa.Physics.Flows.Characteristics.Heating.Electric.ICharacteristic;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Regulators computing their state for the operating point, as the branch computation of the
    /// unit asks them.
    /// </summary>
    public class RegulationTests
    {
        /// <summary>A fan whose pressure rises with the square of its speed: 600 s² − 200 V² Pa.</summary>
        private sealed class FanCurve : IVolumeFlowDependantCharacteristic
        {
            public string Name => null;
            public string Description => null;
            public IEnumerable<IProperty> AvailableProperties => Enumerable.Empty<IProperty>();
            /// <summary>
            /// States run from 0 to 1 inclusive; the domain accepts volume flows from 0 to 10.
            /// </summary>
            public IContainment<double> ValidStates => new Interval<double>(0.0, true, 1.0, true);
            public IContainment<double> Domain => new Interval<double>(0.0, true, 10.0, true);
            public bool IsActive => true;
            public IName GetStateName(double state) => null;
            /// <summary>
            /// At full state and a flow of 1 this gives 600 − 200 = 400 Pa, the most the fan can
            /// deliver at that flow.
            /// </summary>
            public double VolumeFlowToPressureGradient(double state, double volumeFlow) => 600 * state * state - 200 * volumeFlow * volumeFlow;
            /// <summary>
            /// Delegates to the volume-flow form, so the regulator gets the same curve whichever
            /// method it calls.
            /// </summary>
            public double FlowToPressureGradient(double state, Flow flow) => VolumeFlowToPressureGradient(state, flow.VolumeFlow());
            public void Serialize(ISerializationData data) { }
            public object Clone() => new FanCurve();
        }

        /// <summary>A heater the regulator cannot solve for.</summary>
        private sealed class TableHeater : ElectricCharacteristic
        {
            public string Name => null;
            public string Description => null;
            public IEnumerable<IProperty> AvailableProperties => Enumerable.Empty<IProperty>();
            public IContainment<double> ValidStates => new Interval<double>(0.0, true, 1.0, true);
            /// <summary>
            /// The rise is 10·state: linear in the state and independent of the flow.
            /// </summary>
            public double FlowToTemperatureGradient(double state, Flow flow) => 10 * state;
            public void Serialize(ISerializationData data) { }
            public object Clone() => new TableHeater();
        }

        [Fact]
        public void FanRegulatorTakesTheLowestStateThatDeliversTheRequestedPressure()
        {
            var fan = new FanCurve();
            var regulator = new G9.DIGIREG.Fan.Specification();

            ((IFanRegulator)regulator).ComputeState(1.0, 200, fan, null);

            // For 200 Pa at a flow of 1, solving 600 s² − 200 = 200 gives s = √(2/3) ≈ 0.816.
            double state = regulator.State();
            Assert.True(fan.VolumeFlowToPressureGradient(state, 1.0) >= 200);
            // A state 0.01 lower must fall short, so the answer is the lowest passing state to
            // within that step, not just any state that passes.
            Assert.True(fan.VolumeFlowToPressureGradient(state - 0.01, 1.0) < 200);
        }

        [Fact]
        public void FanRegulatorRunsAtFullSpeedWhenThePressureIsOutOfReach()
        {
            var regulator = new G9.DIGIREG.Fan.Specification();

            ((IFanRegulator)regulator).ComputeState(1.0, 500, new FanCurve(), null);

            // Even at state 1 the fan gives only 400 Pa at a flow of 1, below the 500 asked for,
            // so the regulator saturates at 1.0.
            Assert.Equal(1.0, regulator.State());
        }

        [Fact]
        public void ElectricHeaterRegulatorGivesThePowerShareThatReachesTheRequestedTemperature()
        {
            var heater = new FormulaCharacteristic(6000);
            var inlet = CharacteristicTests.Air(0.5, 0, 50);
            IElectricHeaterRegulator regulator = new G9.DIGIREG.ElectricHeater.Specification();

            // The target is passed as an absolute temperature in kelvin, 273.15 + 5. A return of
            // true means the regulator found a state for it.
            Assert.True(regulator.ComputeState(inlet, 273.15 + 5, heater, null, out double state));

            // The state must lie strictly inside the range, so this case is neither switched off
            // nor at full power.
            Assert.InRange(state, 0.01, 0.99);
            // At the solved state the heater must give a 5 K rise at this inlet, to six decimals.
            Assert.Equal(5.0, heater.FlowToTemperatureGradient(state, inlet), 6);
            Assert.Equal(state, ((G9.DIGIREG.ElectricHeater.Specification)regulator).State());
        }

        [Fact]
        public void ElectricHeaterRegulatorRunsAtFullPowerForACharacteristicItCannotSolve()
        {
            IElectricHeaterRegulator regulator = new G9.DIGIREG.ElectricHeater.Specification();

            // False reports that the characteristic could not be solved.
            Assert.False(regulator.ComputeState(CharacteristicTests.Air(0.5, 0, 50), 273.15 + 5, new TableHeater(), null, out double state));

            // The out state is still set, to full power, so the caller gets a usable value even on
            // failure.
            Assert.Equal(1.0, state);
        }
    }
}
