/*
 * Serves one calculation per ProcessRequest call. The whole request is read from the desktop
 * program's pipe. Compute reads its ComputationType header and then deserializes the same bytes
 * again as the input type that the header names, and runs the matching calculator. The result is
 * written back with protobuf on a pipe this process serves. Each calculator wrapper turns its own
 * exceptions into a result object, so only a request that cannot be read or an unknown type makes
 * Compute throw. The coil calculator object is the only state kept between calls.
 */
using AlvoNor.Service.Common;
using ProtoBuf;
using System;
using System.IO;
using System.IO.Pipes;

namespace AlvoNor.Service
{
    /// <summary>
    /// One exchange with the desktop program per call: read a request from the pipe
    /// "VentiCADToService" (the program is its server), compute, and answer on the pipe
    /// "ServiceToVentiCAD" (this process is its server). Every request gets an answer; a
    /// calculation that fails answers with an invalid result.
    /// </summary>
    public class CalculationService
    {
        /// <summary>
        /// Both names must match those the desktop program uses. Here this process is the client,
        /// reading only.
        /// </summary>
        public const string RequestPipeName = "VentiCADToService";
        /// <summary>
        /// Here this process is the server, writing only.
        /// </summary>
        public const string ResultPipeName = "ServiceToVentiCAD";

        /// <summary>
        /// Created at the first Leelcoil request; its library fails to start without its string
        /// table, and that failure is the answer.
        /// </summary>
        private DorretixCoil _dorretixCoil;

        #region Public Methods

        /// <summary>
        /// The steps run strictly in order: read the request, compute, then answer. Each blocking
        /// wait happens while the other pipe is closed.
        /// </summary>
        public void ProcessRequest()
        {
            byte[] request;

            // "." connects on the local machine.
            using (var requestPipe = new NamedPipeClientStream(".", RequestPipeName, PipeDirection.In))
            {
                // Connect without a timeout blocks until the program has created the pipe.
                requestPipe.Connect();

                // The program writes the header and then the input, unframed, and closes the pipe:
                // the whole request is read to its end first.
                using (var buffer = new MemoryStream())
                {
                    // CopyTo returns only once the program closes its end. An open writer keeps
                    // this call waiting.
                    requestPipe.CopyTo(buffer);
                    request = buffer.ToArray();
                }
            }

            // Stays null only when Compute threw.
            object result = null;
            try
            {
                result = Compute(request);
            }
            catch (Exception)
            {
                // An unreadable request still gets its answer: an empty message, which the
                // program reads as a default, invalid result.
            }

            // The result pipe is created only after the computation, so the program can connect
            // only once an answer exists.
            using (var resultPipe = new NamedPipeServerStream(ResultPipeName, PipeDirection.Out))
            {
                resultPipe.WaitForConnection();
                // NonGeneric.Serialize writes by the runtime type of the result, so the concrete
                // result class decides the message layout.
                if (result != null)
                    Serializer.NonGeneric.Serialize(resultPipe, result);
            }
        }

        /// <summary>
        /// Reads the ComputationType header from the request, then the same bytes as the input
        /// type it names, and returns the result to send back.
        /// </summary>
        public object Compute(byte[] request)
        {
            // The header is read from the whole request. Protobuf skips fields a type does not
            // declare, which is what lets the same bytes later be read as the input type.
            ComputationType header = Serializer.Deserialize<ComputationType>(new MemoryStream(request));

            // An unknown type throws NotSupportedException. ProcessRequest catches it and then
            // sends no bytes.
            switch (header.Type)
            {
                case ComputationTypeOptions.Heatex:
                    return ComputeHeatex(Read<HeatexInputData>(request));
                case ComputationTypeOptions.RV:
                    return ComputeRV(Read<RVInputData>(request));
                case ComputationTypeOptions.DBCoils:
                    return ComputeDBCoils(Read<DBCoilsInputData>(request));
                case ComputationTypeOptions.FANselect:
                    return ComputeFANselect(Read<FANSelectInputData>(request));
                case ComputationTypeOptions.LeelcoilWH:
                    // Each Leelcoil case passes two functions. The first calls the coil method for
                    // that input and drops its out value. The second builds that case's result
                    // type holding an error text.
                    return ComputeLeelcoil(Read<LeelcoilWHInputData>(request), (coil, input) => coil.ComputeWH(input, out _), error => new LeelcoilWHResultData { ErrorCode = error });
                case ComputationTypeOptions.LeelcoilWC:
                    // The water cooler case, built the same way as the water heater case.
                    return ComputeLeelcoil(Read<LeelcoilWCInputData>(request), (coil, input) => coil.ComputeWC(input, out _), error => new LeelcoilWCResultData { ErrorCode = error });
                case ComputationTypeOptions.LeelcoilDE:
                    // The DE case, built the same way.
                    return ComputeLeelcoil(Read<LeelcoilDEInputData>(request), (coil, input) => coil.ComputeDE(input, out _), error => new LeelcoilDEResultData { ErrorCode = error });
                case ComputationTypeOptions.LeelcoilDC:
                    // The DC case, built the same way.
                    return ComputeLeelcoil(Read<LeelcoilDCInputData>(request), (coil, input) => coil.ComputeDC(input, out _), error => new LeelcoilDEResultData { ErrorCode = error });
                default:
                    throw new NotSupportedException("Unknown computation type " + header.Type + ".");
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Each call reads from a new stream over the request, starting at byte 0.
        /// </summary>
        private static T Read<T>(byte[] request)
        {
            return Serializer.Deserialize<T>(new MemoryStream(request));
        }

        /// <summary>
        /// Returns object because each Leelcoil case has its own result type R. Any exception, from
        /// creating the coil or from computing, becomes invalid(ex.Message). If the constructor
        /// fails, the field stays null, so the next Leelcoil request tries to create it again.
        /// </summary>
        private object ComputeLeelcoil<I, R>(I input, Func<DorretixCoil, I, R> compute, Func<string, R> invalid)
        {
            try
            {
                // Created lazily and then reused by all later Leelcoil requests of this instance.
                if (_dorretixCoil == null)
                    _dorretixCoil = new DorretixCoil();

                return compute(_dorretixCoil, input);
            }
            catch (Exception ex)
            {
                return invalid(ex.Message);
            }
        }

        /// <summary>
        /// The mass flows, both static pressures and the cold air moisture are copied from the
        /// input, not computed. Only the temperatures, the warm moisture and the efficiencies come
        /// from the calculator.
        /// </summary>
        private static HeatexInteroptResultData ComputeHeatex(HeatexInputData input)
        {
            try
            {
                Heatex.HeatexCalculator.Compute(input.TotalWidth, input.NumberOfSteps, input.AtmosphericPressure,
                    input.WarmAirMassFlow, input.WarmAirTemperature, input.WarmAirAbsoluteMoisture,
                    input.ColdAirMassFlow, input.ColdAirTemperature, input.ColdAirAbsoluteMoisture,
                    out double warmTemperature, out double warmMoisture, out double coldTemperature,
                    out double warmEfficiency, out double warmEfficiencyDry, out double coldEfficiency, out double coldEfficiencyDry);

                return new HeatexInteroptResultData
                {
                    IsValid = true,
                    WarmAirMassFlow = input.WarmAirMassFlow,
                    WarmAirStaticPressure = input.WarmAirStaticPressure,
                    WarmAirTemperature = warmTemperature,
                    WarmAirAbsoluteMoisture = warmMoisture,
                    WarmAirEfficiency = warmEfficiency,
                    WarmAirEfficiencyWithoutCondensation = warmEfficiencyDry,
                    ColdAirMassFlow = input.ColdAirMassFlow,
                    ColdAirStaticPressure = input.ColdAirStaticPressure,
                    ColdAirTemperature = coldTemperature,
                    ColdAirAbsoluteMoisture = input.ColdAirAbsoluteMoisture,
                    ColdAirEfficiency = coldEfficiency,
                    ColdAirEfficiencyWithoutCondensation = coldEfficiencyDry,
                };
            }
            catch (Exception)
            {
                // Failure returns a result with nothing set, carrying no error text, unlike the RV
                // answer.
                return new HeatexInteroptResultData();
            }
        }

        /// <summary>
        /// Volume flows and relative humidities go in. The wheel geometry (diameter, purge,
        /// enthalpic, wave height, sealing) is passed first.
        /// </summary>
        private static RVInteroptResultData ComputeRV(RVInputData input)
        {
            try
            {
                RV.RotaryWheelCalculator.Compute(input.Diameter, input.Purge, input.Enthalpic, input.WaveHeight, input.Sealing,
                    input.AtmosphericPressure, input.WarmAirVolumeFlow, input.WarmAirTemperature, input.WarmAirRelativeHumidity,
                    input.ColdAirVolumeFlow, input.ColdAirTemperature, input.ColdAirRelativeHumidity,
                    out double warmTemperature, out double warmHumidity, out double coldTemperature, out double coldHumidity,
                    out double efficiency, out double humidityEfficiency, out double efficiencyDry);

                return new RVInteroptResultData
                {
                    IsValid = true,
                    WarmAirTemperature = warmTemperature,
                    WarmAirRelativeHumidity = warmHumidity,
                    ColdAirTemperature = coldTemperature,
                    ColdAirRelativeHumidity = coldHumidity,
                    Efficiency = efficiency,
                    HumidityEfficiency = humidityEfficiency,
                    EfficiencyWithoutCondensation = efficiencyDry,
                };
            }
            catch (Exception ex)
            {
                // Here a failure does carry the exception message in ErrorText.
                return new RVInteroptResultData { ErrorText = ex.Message };
            }
        }

        /// <summary>
        /// Water coil calculation from coil geometry, air inlet state and water temperatures. It
        /// returns capacity, pressure drops and outlet states.
        /// </summary>
        private static DBCoilsResultData ComputeDBCoils(DBCoilsInputData input)
        {
            try
            {
                DBCoils.WaterCoilCalculator.Compute(input.NumberOfRows, input.NumberOfTubes, input.FinPitch, input.NumberOfCircuits, input.CoilWidth,
                    input.AirInputTemperature, input.AirRelativeHumidity, input.AirVolumeFlow, input.WaterInputTemperature, input.WaterOutputTemperature,
                    out double capacity, out double airPressureDrop, out double airTemperature, out double airHumidity,
                    out double fluidTemperature, out double fluidVolumeFlow, out double fluidSpeed, out double fluidPressureDrop);

                return new DBCoilsResultData
                {
                    IsValid = true,
                    Capacity = capacity,
                    AirPressureDrop = airPressureDrop,
                    AirOutputTemperature = airTemperature,
                    AirOutputHumidity = airHumidity,
                    FluidOutputTemperature = fluidTemperature,
                    FluidVolumeFlow = fluidVolumeFlow,
                    FluidFlowSpeed = fluidSpeed,
                    FluidPressureDrop = fluidPressureDrop,
                };
            }
            catch (Exception)
            {
                // Failure returns a result with no values set.
                return new DBCoilsResultData();
            }
        }

        /// <summary>
        /// Asks the fan selection with its own request form (flow in m³/h).
        /// </summary>
        private static FANSelectResultData ComputeFANselect(FANSelectInputData input)
        {
            // Any failure of the selection or of reading its answer ends in the empty result
            // below.
            try
            {
                // qv is the input flow times 3600, so an input of 0.5 becomes 1800. The static
                // pressure is passed unchanged.
                FANselectInteroptResultData selection = FANselect.FanSelector.Select(new FANselectInteroptInputData
                {
                    cmd = "select",
                    article_no = input.ArticleNumber,
                    qv = input.VolumeFlow * 3600,
                    psf = input.StaticPressure,
                });

                // Each field is copied from the selection answer as it stands, without unit
                // changes.
                return new FANSelectResultData
                {
                    IsValid = true,
                    ImmediateCurrent = selection.ZA_I,
                    PressureGraient = selection.ZA_PF,
                    ImmediateInputPower = selection.ZA_PSYS,
                    ImmediateRevolutions = selection.ZA_N,
                    SFP = selection.ZA_SFP,
                    SFPClass = selection.ZA_SFP_CLASS,
                    ERPStaticEfficiency = selection.ERP_N_STAT,
                    ERPClass = selection.ERP_CLASS,
                };
            }
            catch (Exception)
            {
                return new FANSelectResultData();
            }
        }

        #endregion Private Methods
    }
}
