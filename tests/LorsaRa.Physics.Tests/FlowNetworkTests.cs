/*
 * Builds single-connection flow paths whose reactor carries one processor each, sets an input flow
 * under one context, runs FlowConnectionReactor.Solve and checks the solved output flow and the
 * per-connection state values. Air makes a flow from Celsius, relative humidity and volume flow.
 * Branch wires two fresh ports through one tagged connection and seeds the input port. The
 * recuperator case gives two branches the same owner and makes their connections dependents of
 * each other, so that one characteristic acts on both air sides in a single solve.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Physics.Noises;
using ElectricHeater = LorsaRa.Physics.Flows.Characteristics.Heating.Electric;
using Pressure = LorsaRa.Physics.Flows.Characteristics.Pressure;
using Recuperation = LorsaRa.Physics.Flows.Characteristics.Recuperation;

namespace LorsaRa.Physics.Tests
{
    public class FlowNetworkTests
    {
        /// <summary>
        /// Context key under which input flows, connection states and solved outputs are stored and
        /// read in every test.
        /// </summary>
        private const string Context = "Winter";

        /// <summary>
        /// Temperature is stored as an absolute value: the Celsius argument is offset by
        /// Flows.Helper.ZeroCelsius, so Air(0, ...) is the freezing point.
        /// </summary>
        private static Flow Air(double celsius, double relativeHumidity, double volumeFlow)
        {
            var flow = new Flow();
            flow.SetTemperature(Flows.Helper.ZeroCelsius + celsius);
            flow.SetRelativeHumidity(relativeHumidity);
            flow.SetVolumeFlow(volumeFlow);
            return flow;
        }

        /// <summary>
        /// Both ports belong to owner, so two Branch calls with the same owner give connections
        /// that can be linked as dependents. The tag marks the connection as inlet or outlet side.
        /// The input flow is set before the path is returned, so Solve has a flow to pass along.
        /// The raw connection is returned as well because processor states are set and read on it.
        /// </summary>
        private static (ConnectionPath Path, IConnection Connection) Branch(object owner, string tag, Flow input, params IFlowProcessor[] processors)
        {
            var inputPort = new ConnectionPort(owner, Guid.NewGuid(), null);
            var outputPort = new ConnectionPort(owner, Guid.NewGuid(), null);
            Connection connection = owner.Connect(inputPort, outputPort, new FlowConnectionReactor(processors));
            connection.SetFlowConnectionTagFast(tag);
            inputPort.SetFlow(input, Context);
            return (new ConnectionPath(inputPort, outputPort, new IConnection[] { connection }), connection);
        }

        [Fact]
        public void Solve_RunsTheHeaterOfAConnection_InItsState()
        {
            var heater = new ElectricHeater.FormulaCharacteristic(3000.0);
            Flow air = Air(0.0, 50.0, 0.1);
            var (path, connection) = Branch(new object(), Flows.Helper.AirInletFlowConditionTag, air, new ElectricHeater.Processor(heater));
            // State 0.5 is half power, so the expected rise is the characteristic's own gradient
            // at 0.5 on the input air.
            ElectricHeater.Processor.SetElectricHeatingState(connection, Context, 0.5);

            Assert.True(FlowConnectionReactor.Solve(new[] { path }, null, Context));

            Flow output = path.Output.GetFlow(Context);
            Assert.Equal(air.Temperature() + heater.FlowToTemperatureGradient(0.5, air), output.Temperature(), 9);
            // Heating at constant moisture lowers the relative humidity, while the volume flow
            // passes through unchanged.
            Assert.True(output.RelativeHumidity() < air.RelativeHumidity());
            Assert.Equal(air.VolumeFlow(), output.VolumeFlow());
            // The characteristic read through the connection is the very instance given to the
            // processor.
            Assert.Same(heater, connection.GetCharacteristic<ElectricHeater.ICharacteristic>());
        }

        [Fact]
        public void Solve_AddsThePressureGradientOfAConnection()
        {
            var fan = new Pressure.VolumeFlowDependantGraphCharacteristic();
            // The spline falls linearly from 1 at no flow to 0 at full flow. At 0.5 m³/s the test
            // expects 250 Pa, half of the page's 500.
            fan.Page = fan.CreatePage(3600.0, 500.0, 0.0, 0.0);
            fan.SplineSetInterpolation.Items.Add(new LorsaRa.Math.Functions.Interpolations.SplineSetItem(
                new LorsaRa.Math.Functions.Interpolations.LinearSplineInterpolation(new LorsaRa.Math.LinearAlgebra.Vector2(0.0, 1.0), new LorsaRa.Math.LinearAlgebra.Vector2(1.0, 0.0)), 1.0, null));
            var (path, connection) = Branch(new object(), Flows.Helper.AirInletFlowConditionTag, Air(20.0, 50.0, 0.5), new Pressure.Processor(fan));

            Assert.True(FlowConnectionReactor.Solve(new[] { path }, null, Context));

            Assert.Equal(250.0, path.Output.GetFlow(Context).StaticPressure(), 6);
            // The pressure state reads back as 1.0 although none was set.
            Assert.Equal(1.0, Pressure.Processor.PressureState(connection, Context));
        }

        [Fact]
        public void Solve_CouplesTheTwoAirSidesOfARecuperator()
        {
            var recuperator = new Recuperation.GraphCharacteristic();
            recuperator.Page = recuperator.CreatePage(3600.0, 100.0, 0.0, 0.0);
            // 70 % at every volume flow.
            recuperator.VolumeFlowToEffectivities.Items.Add(new LorsaRa.Math.Functions.Interpolations.SplineSetItem(
                new LorsaRa.Math.Functions.Interpolations.LinearSplineInterpolation(new LorsaRa.Math.LinearAlgebra.Vector2(0.0, 0.7), new LorsaRa.Math.LinearAlgebra.Vector2(1.0, 0.7)), 1.0, null));
            var owner = new object();
            Flow supply = Air(-10.0, 80.0, 0.5);
            Flow extract = Air(22.0, 50.0, 0.5);
            var inlet = Branch(owner, Flows.Helper.AirInletFlowConditionTag, supply, new Recuperation.Processor(recuperator));
            var outlet = Branch(owner, Flows.Helper.AirOutletFlowConditionTag, extract, new Recuperation.Processor(recuperator));
            ((Connection)inlet.Connection).AddDependent(outlet.Connection);
            ((Connection)outlet.Connection).AddDependent(inlet.Connection);
            // Solve fills this dictionary with the property values each connection reports.
            var values = new Dictionary<IConnection, PropertyValue[]>();

            Assert.True(FlowConnectionReactor.Solve(new[] { inlet.Path, outlet.Path }, values, Context));

            Flow supplyOut = inlet.Path.Output.GetFlow(Context);
            Flow extractOut = outlet.Path.Output.GetFlow(Context);
            // The supply rises by the effectivity times the 32 K difference: -10 + 0.7 × 32 = 12.4
            // °C.
            Assert.Equal(-10.0 + 0.7 * 32.0, supplyOut.Temperature() - Flows.Helper.ZeroCelsius, 6);
            Flow expectedExtract = (Flow)extract.Clone();
            // The expected extract comes from the static Apply working on clones, so supply and
            // extract stay as the inputs.
            Recuperation.GraphCharacteristic.Apply(0.7, supply, extract, (Flow)supply.Clone(), expectedExtract);
            Assert.Equal(expectedExtract.Temperature(), extractOut.Temperature(), 6);
            // Only the inlet connection reports a value, the effectivity as 70 percent; the outlet
            // side reports an empty array.
            Assert.Equal(70.0, (double)Assert.Single(values[inlet.Connection]).Value, 6);
            Assert.Empty(values[outlet.Connection]);
        }

        [Fact]
        public void Solve_AddsTheNoiseOfAConnection_InterpolatedBetweenItsStates()
        {
            // A noise with a single band, 1000 Hz, at the given level.
            static Noise Flat(double level)
            {
                var data = new AcousticData(WeightFilter.None);
                data[1000.0] = level;
                return new Noise(data);
            }
            var fanNoise = new Noises.Characteristics.Characteristic();
            // States 0.5 and 1.0 map to 60 and 70 dB, so the state 0.75 set below gives 65 dB.
            fanNoise.Noises.Add(0.5, Flat(60.0));
            fanNoise.Noises.Add(1.0, Flat(70.0));
            Flow air = Air(20.0, 50.0, 0.5);
            air.SetNoise(Flat(60.0));
            var (path, connection) = Branch(new object(), Flows.Helper.AirInletFlowConditionTag, air, new Noises.Characteristics.Processor(fanNoise));
            Noises.Characteristics.Processor.SetNoiseState(connection, Context, 0.75);

            Assert.True(FlowConnectionReactor.Solve(new[] { path }, null, Context));

            // 60 dB carried plus 65 dB emitted at the state halfway between the given ones.
            Assert.Equal(66.19, path.Output.GetFlow(Context).Noise().AcousticData[1000.0], 2);
            // The energetic sum is 10 lg(10^6 + 10^6.5) = 60 + 10 lg 4.16 ≈ 66.19 dB. The input
            // flow's own noise is still 60 dB after Solve.
            Assert.Equal(60.0, air.Noise().AcousticData[1000.0]);
        }
    }
}
