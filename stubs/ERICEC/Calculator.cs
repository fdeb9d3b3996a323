// Stand-in for the outside ERICEC counterflow plate-exchanger calculator: a small ε-NTU model of a
// counterflow block of square plates, with condensation on the exhaust side, working from the
// given streams and block only. Not the vendor's engine.
using ERICEC.Abstracts;
using ERICEC.Entities;
using ERICEC.Enums;

namespace ERICEC.Abstracts
{
    /// <summary>
    /// Computes the streams leaving a counterflow exchanger.
    /// </summary>
    public interface ICounterflowCalculator
    {
        /// <summary>
        /// The result for <paramref name="data"/>; <paramref name="message"/> tells how the
        /// calculation went (its first error, or that it succeeded).
        /// </summary>
        ERICounterflowMResultData Calculate(ERICounterflowInputData data, out ERICounterflowOperationMessage message);
    }
}

namespace ERICEC
{
    /// <summary>
    /// Makes the calculator.
    /// </summary>
    public class ERICounterflowPlatformBuilder
    {
        public ICounterflowCalculator Build() => new CounterflowCalculator();
    }

    /// <summary>
    /// Counterflow block of square plates of side <see cref="ERICounterflowInputData.Width"/>,
    /// stacked to a cube, with laminar flow in the gaps; the exhaust stream condenses on the plates
    /// where it is cooled below its dew point.
    /// </summary>
    internal class CounterflowCalculator : ICounterflowCalculator
    {
        private const double AtmosphericPressure = 101325.0;
        private const double GasConstantDryAir = 287.05;
        private const double DryAirHeatCapacity = 1006.0;
        private const double VapourHeatCapacity = 1860.0;
        private const double EvaporationHeat = 2501000.0;
        private const double AirConductivity = 0.026;
        /// <summary>Nusselt number of laminar flow between plates heated on both sides.</summary>
        private const double NusseltNumber = 7.54;
        /// <summary>Share of the exhaust that leaks into the supply without inner sealing.</summary>
        private const double LeakageWithoutSealing = 0.02;

        public ERICounterflowMResultData Calculate(ERICounterflowInputData data, out ERICounterflowOperationMessage message)
        {
            var result = new ERICounterflowMResultData();
            string error = Validate(data);
            if (error != null)
            {
                message = new ERICounterflowOperationMessage(error, true);
                result.Messages.Add(message);
                return result;
            }

            double plateSide = data.Width > 10.0 ? data.Width / 1000.0 : data.Width;
            double gap = data.PlatesDistance == PlatesDistance.HighPlatesDistance ? 0.0034 : 0.0024;
            int channels = System.Math.Max(2, (int)(plateSide / gap));
            double area = (channels - 1) * plateSide * plateSide;
            double h = NusseltNumber * AirConductivity / (2.0 * gap);
            double u = 1.0 / (2.0 / h);

            double xs = Moisture(data.S_Temperature, data.S_RelativeHumidity);
            double xe = Moisture(data.E_Temperature, data.E_RelativeHumidity);
            double ms = DryAirMassFlow(data.S_Airflow, data.S_Temperature, xs);
            double me = DryAirMassFlow(data.E_Airflow, data.E_Temperature, xe);
            double cs = ms * (DryAirHeatCapacity + VapourHeatCapacity * xs);
            double ce = me * (DryAirHeatCapacity + VapourHeatCapacity * xe);
            double dt = data.E_Temperature - data.S_Temperature;

            // Dry exchange.
            double dryEffectiveness = Effectiveness(u * area, cs, ce);
            double qDry = dryEffectiveness * System.Math.Min(cs, ce) * dt;
            double tsDry = data.S_Temperature + qDry / cs;
            double teDry = data.E_Temperature - qDry / ce;

            // Wet exchange: where the exhaust is cooled below its dew point it leaves saturated,
            // and the heat of the condensing water adds to what the supply gains.
            double ts = tsDry;
            double te = teDry;
            double xeOut = xe;
            double q = qDry;
            if (xe > Moisture(teDry, 100.0) && dt > 0)
            {
                double teWet = teDry;
                for (int i = 0; i < 50; i++)
                {
                    double xSat = System.Math.Min(xe, Moisture(teWet, 100.0));
                    double dh = Enthalpy(data.E_Temperature, xe) - Enthalpy(teWet, xSat);
                    double ceEquivalent = data.E_Temperature - teWet > 1e-9 ? me * dh / (data.E_Temperature - teWet) : ce;
                    double effectiveness = Effectiveness(u * area, cs, ceEquivalent);
                    double qWet = effectiveness * System.Math.Min(cs, ceEquivalent) * dt;
                    double next = data.E_Temperature - qWet / ceEquivalent;
                    q = qWet;
                    if (System.Math.Abs(next - teWet) < 1e-6)
                    {
                        teWet = next;
                        break;
                    }
                    teWet = 0.5 * (teWet + next);
                }
                te = teWet;
                xeOut = System.Math.Min(xe, Moisture(te, 100.0));
                ts = data.S_Temperature + q / cs;
            }

            double xsOut = xs;
            if (!data.IncludeInnerSealing)
            {
                // Leaking exhaust air mixes into the supply stream after the exchanger.
                ts = (1.0 - LeakageWithoutSealing) * ts + LeakageWithoutSealing * data.E_Temperature;
                xsOut = (1.0 - LeakageWithoutSealing) * xs + LeakageWithoutSealing * xe;
            }

            result.OS_TemperatureAfterHeatExchange = ts;
            result.OS_RelativeHumidityAfterHeatExchange = System.Math.Min(100.0, RelativeHumidity(ts, xsOut));
            result.OE_TemperatureAfterHeatExchange = te;
            result.OE_RelativeHumidityAfterHeatExchange = System.Math.Min(100.0, RelativeHumidity(te, xeOut));
            result.DS_ExchangeEfficiencyDry = dt == 0 ? 0.0 : (tsDry - data.S_Temperature) / dt * 100.0;
            result.DS_ExchangeEfficiencyWet = dt == 0 ? 0.0 : (ts - data.S_Temperature) / dt * 100.0;
            result.DS_HeatRecoveryDry = qDry / 1000.0;
            result.DS_HeatRecoveryWet = q / 1000.0;
            result.DE_Condensation = -(xe - xeOut) * me * 3600.0;
            // The energy efficiency is the dry effectiveness at balanced flows of the smaller stream.
            double balanced = Effectiveness(u * area, System.Math.Min(cs, ce), System.Math.Min(cs, ce)) * 100.0;
            result.EnergyEfficiency = balanced;
            result.EnergyEfficiencyClass = ClassOf(balanced);
            message = new ERICounterflowOperationMessage("Calculated " + (data.ModelName ?? "block") + ".", false);
            return result;
        }

        private static string Validate(ERICounterflowInputData data)
        {
            if (data == null)
            {
                return "No input data.";
            }
            if (!(data.S_Airflow > 0) || !(data.E_Airflow > 0))
            {
                return "Both air flows must be positive.";
            }
            if (!(data.Width > 0))
            {
                return "The plate width must be positive.";
            }
            if (!(data.S_RelativeHumidity >= 0) || data.S_RelativeHumidity > 100 || !(data.E_RelativeHumidity >= 0) || data.E_RelativeHumidity > 100)
            {
                return "Relative humidities must lie between 0 and 100 %.";
            }
            if (double.IsNaN(data.S_Temperature) || double.IsNaN(data.E_Temperature))
            {
                return "Both temperatures must be given.";
            }
            return null;
        }

        /// <summary>Counterflow effectiveness for the conductance <paramref name="ua"/> (W/K) and the two heat capacity flows (W/K).</summary>
        private static double Effectiveness(double ua, double c1, double c2)
        {
            double cMin = System.Math.Min(c1, c2);
            double cMax = System.Math.Max(c1, c2);
            double ntu = ua / cMin;
            double cr = cMin / cMax;
            if (System.Math.Abs(1.0 - cr) < 1e-9)
            {
                return ntu / (1.0 + ntu);
            }
            double e = System.Math.Exp(-ntu * (1.0 - cr));
            return (1.0 - e) / (1.0 - cr * e);
        }

        /// <summary>Saturation pressure of water vapour over water (Magnus), Pa.</summary>
        private static double SaturationPressure(double temperature) => 610.94 * System.Math.Exp(17.625 * temperature / (temperature + 243.04));

        /// <summary>Water content, kg per kg of dry air.</summary>
        private static double Moisture(double temperature, double relativeHumidity)
        {
            double pv = relativeHumidity / 100.0 * SaturationPressure(temperature);
            return 0.622 * pv / (AtmosphericPressure - pv);
        }

        private static double RelativeHumidity(double temperature, double moisture)
        {
            double pv = moisture * AtmosphericPressure / (0.622 + moisture);
            return pv / SaturationPressure(temperature) * 100.0;
        }

        /// <summary>Enthalpy of moist air, J per kg of dry air.</summary>
        private static double Enthalpy(double temperature, double moisture) =>
            DryAirHeatCapacity * temperature + moisture * (EvaporationHeat + VapourHeatCapacity * temperature);

        /// <summary>Mass flow of dry air, kg/s, of a volume flow in m³/h.</summary>
        private static double DryAirMassFlow(double airflow, double temperature, double moisture)
        {
            double density = AtmosphericPressure / (GasConstantDryAir * (temperature + 273.15) * (1.0 + 1.6078 * moisture));
            return airflow / 3600.0 * density;
        }

        private static EnergyEfficiencyClass ClassOf(double efficiency)
        {
            if (efficiency >= 71.0)
            {
                return EnergyEfficiencyClass.L10H;
            }
            if (efficiency >= 64.0)
            {
                return EnergyEfficiencyClass.L10B;
            }
            if (efficiency >= 55.0)
            {
                return EnergyEfficiencyClass.L07B;
            }
            return efficiency >= 45.0 ? EnergyEfficiencyClass.L05E : EnergyEfficiencyClass.None;
        }
    }
}
