/*
 * Runs each kind of computation once through the program's client against the separately running
 * service, and checks the answers against physical limits rather than exact figures. All tests
 * share one ServiceProcess through the xUnit collection fixture, so its connector carries every
 * request. That makes call order matter: the failure tests send a bad request and then a good one
 * to the same process, and the stop test kills that process before calling again. Temperatures are
 * in kelvin, flows in SI units, and moisture in kg per kg of dry air.
 */
using AlvoNor.Service.Common;

namespace AlvoNor.Service.Tests
{
    /// <summary>
    /// Each computation type once through the program's own client (ServiceConnector) against the
    /// service running as its own process.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public class ServiceRoundTripTests
    {
        /// <summary>
        /// Text the Leelcoil tests look for inside the ErrorCode of their invalid answers.
        /// </summary>
        private const string StringTableError = "the string table is not part of the sources";

        /// <summary>
        /// Shared by every test in the collection, so a test that stops it or sends a failing
        /// request affects the process the other tests then use.
        /// </summary>
        private readonly ServiceProcess _service;

        public ServiceRoundTripTests(ServiceProcess service)
        {
            _service = service;
        }

        /// <summary>
        /// Every test sends its request through this one call. The R : new() constraint means the
        /// connector can build an empty result of the expected type.
        /// </summary>
        private R Process<I, R>(I input) where I : IServiceInputData where R : new()
        {
            return _service.Connector.ProcessWithService<I, R>(input);
        }

        /// <summary>
        /// Base plate-exchanger request: warm side 1.2 kg/s at 295.15 K (22 °C) with 0.006 kg/kg,
        /// cold side 268.15 K (-5 °C) with 0.002 kg/kg. Only the cold mass flow is a parameter, so
        /// tests can balance, unbalance or zero it, and they change other fields on the returned
        /// object afterwards.
        /// </summary>
        private static HeatexInputData Plates(double coldMassFlow) => new HeatexInputData
        {
            ExchangerKey = "plates",
            TotalWidth = 0.6,
            NumberOfSteps = 200,
            AtmosphericPressure = 101325,
            WarmAirMassFlow = 1.2,
            WarmAirTemperature = 295.15,
            WarmAirAbsoluteMoisture = 0.006,
            ColdAirMassFlow = coldMassFlow,
            ColdAirTemperature = 268.15,
            ColdAirAbsoluteMoisture = 0.002,
        };

        [Fact]
        public void HeatexAnswersBothOutletStates()
        {
            var result = Process<HeatexInputData, HeatexInteroptResultData>(Plates(1.2));

            // Both outlet temperatures must lie between the two inlet temperatures, 268.15 K and
            // 295.15 K; an outlet outside that span would mean heat moved the wrong way.
            Assert.True(result.IsValid);
            Assert.InRange(result.ColdAirTemperature, 268.15, 295.15);
            Assert.InRange(result.WarmAirTemperature, 268.15, 295.15);
            // Equal flows, no condensation: the warm side loses what the cold side gains.
            Assert.Equal(295.15 - result.WarmAirTemperature, result.ColdAirTemperature - 268.15, 0.2);
            // The efficiency must be at least 45 and at most 100, and the warm side may only keep
            // or lose moisture, never gain it.
            Assert.InRange(result.ColdAirEfficiency, 45, 100);
            Assert.True(result.WarmAirAbsoluteMoisture <= 0.006);
        }

        [Fact]
        public void HeatexWithCondensationReleasesWhatItGains()
        {
            // Winter: exhaust 22 °C / 6.6 g/kg, supply -10 °C / 1.5 g/kg, 1000 m³/h each.
            var input = Plates(0.33);
            // Both sides run at 0.33 kg/s here instead of the default 1.2, and the inlet states
            // are set to the winter case given above.
            input.WarmAirMassFlow = 0.33;
            input.WarmAirAbsoluteMoisture = 0.0066;
            input.ColdAirTemperature = 263.15;
            input.ColdAirAbsoluteMoisture = 0.0015;
            var result = Process<HeatexInputData, HeatexInteroptResultData>(input);

            // Moist-air energy balance. The warm side gives up sensible heat, 0.33 × (1006 +
            // 0.0066 × 1860) per kelvin of drop, plus 2.5e6 for each kilogram of water it
            // condenses. The cold side only gains sensible heat, because its moisture does not
            // change.
            double released = 0.33 * (1006 + 0.0066 * 1860) * (295.15 - result.WarmAirTemperature) + 0.33 * (0.0066 - result.WarmAirAbsoluteMoisture) * 2.5e6;
            double gained = 0.33 * (1006 + 0.0015 * 1860) * (result.ColdAirTemperature - 263.15);
            // Condensation must happen, and the two sides must balance to within 0.5 % of the heat
            // gained. Condensing also makes the warm-side efficiency lower than the figure that
            // ignores condensation.
            Assert.True(result.WarmAirAbsoluteMoisture < 0.0066);
            Assert.Equal(released, gained, gained * 0.005);
            Assert.True(result.WarmAirEfficiencyWithoutCondensation > result.WarmAirEfficiency);
        }

        [Fact]
        public void FailedCalculationIsAnsweredInvalidAndServiceGoesOn()
        {
            // A zero cold mass flow is expected to fail. Sending a valid request straight
            // afterwards shows the same service process still answers after reporting a failure.
            var failed = Process<HeatexInputData, HeatexInteroptResultData>(Plates(0));
            var next = Process<HeatexInputData, HeatexInteroptResultData>(Plates(0.8));

            Assert.False(failed.IsValid);
            Assert.True(next.IsValid);
        }

        /// <summary>
        /// A request that serializes like any other but carries computation type 99, which is a raw
        /// value and not a named member.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class UnknownInputData : IServiceInputData
        {
            [ProtoBuf.ProtoMember(1)]
            public double Value = 1;

            public ComputationTypeOptions ComputationType => (ComputationTypeOptions)99;
        }

        [Fact]
        public void UnreadableRequestIsAnsweredInvalidAndServiceGoesOn()
        {
            // The result type is FANSelectResultData only so that an IsValid flag can be read
            // back. The valid fan request after it checks that the service is still serving.
            var unread = Process<UnknownInputData, FANSelectResultData>(new UnknownInputData());
            var next = Process<FANSelectInputData, FANSelectResultData>(new FANSelectInputData { ArticleNumber = "116001", VolumeFlow = 1.0, StaticPressure = 300 });

            Assert.False(unread.IsValid);
            Assert.True(next.IsValid);
        }

        [Fact]
        public void RVAnswersSupplyAndExhaustStates()
        {
            // Rotary wheel with equal volume flows of 1.5 and inlets at 294.15 K and 263.15 K,
            // both outlets must fall between them. Humidity efficiency must be at least 1 and no
            // more than the thermal efficiency.
            var result = Process<RVInputData, RVInteroptResultData>(new RVInputData
            {
                Diameter = 1.2,
                Enthalpic = 1,
                WaveHeight = 1,
                Sealing = 1,
                AtmosphericPressure = 101325,
                WarmAirVolumeFlow = 1.5,
                WarmAirTemperature = 294.15,
                WarmAirRelativeHumidity = 40,
                ColdAirVolumeFlow = 1.5,
                ColdAirTemperature = 263.15,
                ColdAirRelativeHumidity = 80,
            });

            Assert.True(result.IsValid);
            Assert.InRange(result.ColdAirTemperature, 263.15, 294.15);
            Assert.InRange(result.WarmAirTemperature, 263.15, 294.15);
            Assert.InRange(result.Efficiency, 45, 100);
            Assert.InRange(result.HumidityEfficiency, 1, result.Efficiency);
        }

        [Fact]
        public void EnthalpicWheelMovesAtLeastThePlainWheelsMoistureAndNoOutletExceedsSaturation()
        {
            // Winter: supply 1000 m³/h at -10 °C / 90 %, exhaust 1000 m³/h at 22 °C / 40 %.
            RVInputData Wheel(byte enthalpic) => new RVInputData
            {
                Diameter = 1.2,
                Enthalpic = enthalpic,
                WaveHeight = 1,
                Sealing = 1,
                AtmosphericPressure = 101325,
                WarmAirVolumeFlow = 1000 / 3600.0,
                WarmAirTemperature = 295.15,
                WarmAirRelativeHumidity = 40,
                ColdAirVolumeFlow = 1000 / 3600.0,
                ColdAirTemperature = 263.15,
                ColdAirRelativeHumidity = 90,
            };
            var enthalpic = Process<RVInputData, RVInteroptResultData>(Wheel(1));
            var plain = Process<RVInputData, RVInteroptResultData>(Wheel(0));

            // The 1e-9 slack lets the two humidity efficiencies be equal apart from floating-point
            // noise. The 1e-6 above 100 on the outlet humidities does the same for outlets at
            // exactly saturation.
            Assert.True(enthalpic.HumidityEfficiency >= plain.HumidityEfficiency - 1e-9);
            foreach (var result in new[] { enthalpic, plain })
            {
                Assert.InRange(result.WarmAirRelativeHumidity, 0, 100 + 1e-6);
                Assert.InRange(result.ColdAirRelativeHumidity, 0, 100 + 1e-6);
            }
        }

        [Fact]
        public void DBCoilsAnswersTheRequestedWaterOutletTemperature()
        {
            // Water enters at 60 and is asked to leave at 40, so the coil must reach that outlet
            // within one decimal place. The air must be heated from 5 without going above the
            // water inlet temperature.
            var result = Process<DBCoilsInputData, DBCoilsResultData>(new DBCoilsInputData
            {
                CoilType = 1,
                NumberOfRows = 2,
                NumberOfTubes = 16,
                FinPitch = 2.1,
                NumberOfCircuits = 8,
                CoilWidth = 0.8,
                AirInputTemperature = 5,
                AirRelativeHumidity = 60,
                AirVolumeFlow = 1.0,
                WaterInputTemperature = 60,
                WaterOutputTemperature = 40,
            });

            Assert.True(result.IsValid);
            Assert.Equal(40, result.FluidOutputTemperature, 1);
            Assert.InRange(result.AirOutputTemperature, 5, 60);
            // Water-side heat balance: volume flow × 1000 × 4186 × the 20-degree water drop (60 −
            // 40) must equal the reported capacity within 1 %.
            Assert.Equal(result.Capacity, result.FluidVolumeFlow * 1000 * 4186 * 20, result.Capacity * 0.01);
            Assert.True(result.FluidPressureDrop > 0 && result.AirPressureDrop > 0);
        }

        [Fact]
        public void FANselectAnswersTheDutyPoint()
        {
            // At 1.5 m³/s against 400 Pa the air itself receives 600 W, so the electrical input
            // must be greater. SFP must equal input power divided by the flow; for example, 900 W
            // gives 600.
            var result = Process<FANSelectInputData, FANSelectResultData>(new FANSelectInputData { ArticleNumber = "116000", VolumeFlow = 1.5, StaticPressure = 400 });

            Assert.True(result.IsValid);
            Assert.True(result.ImmediateInputPower > 1.5 * 400);
            Assert.Equal(result.ImmediateInputPower / 1.5, result.SFP, 6);
            Assert.InRange(result.SFPClass, 1, 7);
            Assert.True(result.ImmediateRevolutions > 0 && result.ImmediateCurrent > 0);
        }

        [Fact]
        public void StoppedServiceIsStartedAgainAndTheCallIsAnswered()
        {
            // The first attempt waits out ServiceTimeout; the retry after the restart must get the pipe.
            _service.StopProcess();
            var result = Process<FANSelectInputData, FANSelectResultData>(new FANSelectInputData { ArticleNumber = "116000", VolumeFlow = 1.2, StaticPressure = 350 });

            Assert.True(result.IsValid);
        }

        /// <summary>
        /// Fills in the coil geometry that the four Leelcoil requests share and hands back the same
        /// object, so it can wrap an object initializer that holds the request-specific fields.
        /// </summary>
        private static T Coil<T>(T coil) where T : LeelcoilInputDataBase
        {
            coil.Pattern = "P25";
            coil.SurfaceOfFins = "1";
            coil.NumberOfRows = 4;
            coil.NumberOfTubes = 20;
            coil.NumberOfCircuits = 10;
            coil.DistanceBetweenFins = 2.5;
            coil.CoilLenght = 900;
            return coil;
        }

        [Fact]
        public void LeelcoilWHIsAnsweredInvalidWithTheStringTableError()
        {
            // Air is heated from 263.15 K with water going from 333.15 K to 313.15 K. The test
            // expects an invalid answer whose error code carries StringTableError.
            var result = Process<LeelcoilWHInputData, LeelcoilWHResultData>(Coil(new LeelcoilWHInputData { AirVolumeFlow = 1, AirInletTemperature = 263.15f, AirInletRelativeHumidity = 80, WaterInletTemperature = 333.15f, WaterOutletTemperature = 313.15f }));

            Assert.False(result.IsValid);
            Assert.Contains(StringTableError, result.ErrorCode);
        }

        [Fact]
        public void LeelcoilWCIsAnsweredInvalidWithTheStringTableError()
        {
            var result = Process<LeelcoilWCInputData, LeelcoilWCResultData>(Coil(new LeelcoilWCInputData { AirVolumeFlow = 1, AirInletTemperature = 303.15f, AirInletRelativeHumidity = 50, WaterInletTemperature = 280.15f, WaterOutletTemperature = 285.15f }));

            Assert.False(result.IsValid);
            Assert.Contains(StringTableError, result.ErrorCode);
        }

        [Fact]
        public void LeelcoilDEIsAnsweredInvalidWithTheStringTableError()
        {
            var result = Process<LeelcoilDEInputData, LeelcoilDEResultData>(Coil(new LeelcoilDEInputData { AirVolumeFlow = 1, AirInletTemperature = 303.15f, AirInletRelativeHumidity = 50, EvaporationTemperature = 278.15f, LiquidTemperature = 313.15f, Refrigerant = LeelcoilRefrigerantTypes.Refrigerant_410A }));

            Assert.False(result.IsValid);
            Assert.Contains(StringTableError, result.ErrorCode);
        }

        [Fact]
        public void LeelcoilDCIsAnsweredWithTheEvaporatorResultCarryingTheStringTableError()
        {
            // A condenser request read back as LeelcoilDEResultData, the same result type the
            // evaporator test uses.
            var result = Process<LeelcoilDCInputData, LeelcoilDEResultData>(Coil(new LeelcoilDCInputData { AirVolumeFlow = 1, AirInletTemperature = 283.15f, AirInletRelativeHumidity = 50, CondensingTemperature = 318.15f, DisuperHeating = 5, Refrigerant = LeelcoilRefrigerantTypes.Refrigerant_410A }));

            Assert.False(result.IsValid);
            Assert.Contains(StringTableError, result.ErrorCode);
        }
    }
}
