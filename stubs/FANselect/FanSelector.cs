// Stand-in for the outside FANselect fan-selection engine behind AlvoNor.Service (ComputationType
// FANselect). Not the vendor's program or web service and no network: one generic fan family,
// brought to the asked duty point by the fan laws.
using System;
using AlvoNor.Service;

namespace FANselect
{
    /// <summary>
    /// Answers a FANselect request (flow qv in m³/h, static pressure psf in Pa) for any article
    /// number with one reference fan: free delivery 10800 m³/h and shut-off pressure 1200 Pa at
    /// 2000 rpm, peak static efficiency 65 % at 55 % of the free delivery, 400 V three-phase.
    /// </summary>
    public static class FanSelector
    {
        public const double ReferenceFlow = 10800.0;
        public const double ReferencePressure = 1200.0;
        public const double ReferenceSpeed = 2000.0;
        public const double MaximumSpeed = 2600.0;
        public const double PeakEfficiency = 0.65;
        public const double MotorEfficiency = 0.88;
        public const double Voltage = 400.0;
        public const double PowerFactor = 0.9;

        public static FANselectInteroptResultData Select(FANselectInteroptInputData request)
        {
            if (string.IsNullOrEmpty(request.article_no) || !(request.qv > 0) || request.psf < 0)
                throw new ArgumentException("FANselect: an article number, a positive flow and a pressure are needed.");

            double flowRatio = request.qv / ReferenceFlow;
            double speed = ReferenceSpeed * Math.Sqrt(request.psf / ReferencePressure + flowRatio * flowRatio);
            if (speed > MaximumSpeed)
                throw new ArgumentException("FANselect: the duty point lies above the fan's highest curve.");

            double point = request.qv / (ReferenceFlow * speed / ReferenceSpeed);
            double staticEfficiency = Math.Max(0.05, PeakEfficiency * (1.0 - Math.Pow((point - 0.55) / 0.55, 2)));
            double airPower = request.qv / 3600.0 * request.psf;
            double inputPower = airPower / staticEfficiency / MotorEfficiency;
            double sfp = inputPower / (request.qv / 3600.0);
            double overall = airPower / inputPower * 100.0;

            return new FANselectInteroptResultData
            {
                ZA_N = speed,
                ZA_PF = request.psf,
                ZA_PSYS = inputPower,
                ZA_UN = Voltage,
                ZA_I = inputPower / (Math.Sqrt(3.0) * Voltage * PowerFactor),
                ZA_ETAF_SYS = overall,
                ZA_SFP = sfp,
                ZA_SFP_CLASS = SfpClass(sfp),
                ERP_N_STAT = overall,
                ERP_CLASS = ErpClass(overall, inputPower / 1000.0),
            };
        }

        /// <summary>
        /// SFP class 1 to 7 by the limits 500, 750, 1250, 2000, 3000 and 4500 W/(m³/s).
        /// </summary>
        private static int SfpClass(double sfp)
        {
            double[] limits = { 500, 750, 1250, 2000, 3000, 4500 };
            int index = Array.FindIndex(limits, limit => sfp <= limit);
            return index < 0 ? 7 : index + 1;
        }

        /// <summary>
        /// The ErP tier (fan regulation 327/2011, centrifugal backward-curved fan without housing,
        /// static efficiency, 0.125 to 10 kW) that the overall efficiency meets: "2015" (grade 62),
        /// "2013" (grade 58) or "".
        /// </summary>
        private static string ErpClass(double efficiency, double kilowatts)
        {
            double basis = 4.56 * Math.Log(Math.Min(Math.Max(kilowatts, 0.125), 10.0)) - 10.5;
            if (efficiency >= basis + 62)
                return "2015";
            return efficiency >= basis + 58 ? "2013" : "";
        }
    }
}
