using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics;
using LorsaRa.Physics.Flows.Connections;
using HeatingWater = LorsaRa.Physics.Flows.Characteristics.Heating.Water;

namespace LorsaRa.Products.Tests
{
    /// <summary>
    /// A water heater coil that warms the air by 10 K with 2 kW; its own water drop is -20 K. It
    /// records the water drop it is asked to work with.
    /// </summary>
    public class TestCoil : LorsaRa.Physics.Flows.Characteristics.Pressure.VolumeFlowDependantGraphCharacteristic, HeatingWater.ICharacteristic
    {
        public List<double> AskedWaterGradients { get; } = new List<double>();

        public HeatingWater.ICharacteristicData VolumeFlowToTemperatureGradient(double state, Flow airInput, Flow waterInput, double waterTemperatureGradient = double.NaN)
        {
            AskedWaterGradients.Add(waterTemperatureGradient);
            return new HeatingWater.CharacteristicData { TemperatureGradient = 10.0, ImmediatePower = 2000.0, WaterVolumeFlow = 0.0001, WaterPressureGradient = 5000.0, WaterTempeartureGradient = -20.0 };
        }

    }

    public class CoilTests
    {
        private const string Context = "Winter";

        private static Flow Flow(double celsius, double volumeFlow)
        {
            var flow = new Flow();
            flow.SetTemperature(LorsaRa.Physics.Flows.Helper.ZeroCelsius + celsius);
            flow.SetVolumeFlow(volumeFlow);
            return flow;
        }

        /// <summary>The air and water sides of a water heater, linked as the heater's specification links them.</summary>
        private static (ConnectionPath Air, ConnectionPath Water) Heater(object owner, TestCoil coil)
        {
            ConnectionPath Side(Flow input, IFlowProcessor processor)
            {
                var inputPort = new ConnectionPort(owner, Guid.NewGuid(), null);
                var outputPort = new ConnectionPort(owner, Guid.NewGuid(), null);
                inputPort.SetFlow(input, Context);
                return new ConnectionPath(inputPort, outputPort, new IConnection[] { owner.Connect(inputPort, outputPort, new FlowConnectionReactor(processor)) });
            }
            var air = Side(Flow(0.0, 0.5), new HeatingWater.AirProcessor(coil));
            var water = Side(Flow(70.0, 0.0001), new HeatingWater.WaterProcessor());
            ((Connection)air.Connections[0]).AddDependent(water.Connections[0]);
            ((Connection)water.Connections[0]).AddDependent(air.Connections[0]);
            return (air, water);
        }

        [Fact]
        public void WaterHeaterPowerReachesTheHeaterProduct()
        {
            var heater = new Product();
            var (air, water) = Heater(new object(), new TestCoil());
            var values = new Dictionary<IConnection, PropertyValue[]>();

            Assert.True(FlowConnectionReactor.Solve(new[] { water, air }, values, Context));

            // The values are written to the owner as the unit's flow distribution writes them.
            foreach (var value in values[air.Connections[0]])
            {
                heater[DynamicProperty.FromName(value.PropertyName, typeof(DynamicProperties), false, true).ForContext(Context)] = value.Value;
            }
            Assert.Equal(2000.0, heater.ImmediateInputPower(Context));
        }

        /// <summary>Water-side data whose flow carries a water processor, as a water heater's does.</summary>
        private class WaterSideData : LorsaRa.Products.Specifications.Flows.PressureData
        {
            public override IEnumerable<IFlowProcessor> Processors => base.Processors.Append(new HeatingWater.WaterProcessor());
        }

        [Fact]
        public void WaterHeaterWorksWithItsOwnWaterDropUntilTheUnitSetsOne()
        {
            var coil = new TestCoil();
            var (air, water) = Heater(new object(), coil);

            Assert.True(FlowConnectionReactor.Solve(new[] { water, air }, null, Context));
            Assert.Equal(0.0, coil.AskedWaterGradients[0]);
            Assert.Equal(LorsaRa.Physics.Flows.Helper.ZeroCelsius + 50.0, water.Output.GetFlow(Context).Temperature(), 9);

            // The drop the unit sets stays when the component's specification sets itself again.
            var data = new DuctData { Width = 0.4, Air = new WaterSideData { InputPortData = new Specifications.PortData(), OutputPortData = new Specifications.PortData() } };
            var duct = new Product { Specification = new DuctSpecification { Data = data } };
            HeatingWater.WaterProcessor Processor() => ((SpecificationWithPorts)duct.Specification).OwnConnections.Select(c => c.Processor<HeatingWater.WaterProcessor>()).First(p => p != null);
            Processor().SetTemperatureGradient(Context, -30.0);
            data.Width = 0.5;
            Assert.Equal(-30.0, Processor().TemperatureGradient(Context));
        }
    }
}
