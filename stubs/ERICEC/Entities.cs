// Stand-in for the outside ERICEC counterflow plate-exchanger calculator: the data it takes and
// gives back, with the members AlvoNor.Products's ERI recuperation characteristic uses. Not the vendor's code.
using ERICEC.Enums;

namespace ERICEC.Entities
{
    /// <summary>
    /// The project a calculation is made for.
    /// </summary>
    public class ERICounterflowProjectInfo
    {
        public string Customer { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The two air streams and the exchanger. S_ is the supply (outdoor) stream, E_ the exhaust
    /// (extract) stream; air flows in m³/h, temperatures in °C, relative humidities in %.
    /// </summary>
    public class ERICounterflowInputData
    {
        public double S_Airflow { get; set; }

        public double S_Temperature { get; set; }

        public double S_RelativeHumidity { get; set; }

        public double E_Airflow { get; set; }

        public double E_Temperature { get; set; }

        public double E_RelativeHumidity { get; set; }

        /// <summary>Model of the exchanger block.</summary>
        public string ModelName { get; set; }

        /// <summary>Side of the square plates, in mm.</summary>
        public double Width { get; set; }

        public MaterialType MaterialType { get; set; }

        public PlatesDistance PlatesDistance { get; set; }

        public bool IncludePlasticStripHandle { get; set; }

        /// <summary>Without inner sealing part of the exhaust leaks into the supply stream.</summary>
        public bool IncludeInnerSealing { get; set; }

        public AirflowType AirflowType { get; set; }

        public ERICounterflowProjectInfo ProjectInfo { get; set; }
    }

    /// <summary>
    /// The result of a calculation; the values are null when the calculation failed and
    /// <see cref="Messages"/> tell why. OS_/OE_ are the supply and exhaust streams after the
    /// exchanger (°C, %), DS_ the changes of the supply stream (efficiencies in %, heat recovery
    /// in kW), DE_Condensation the change of the exhaust stream's water (kg/h, negative when
    /// water condenses).
    /// </summary>
    public class ERICounterflowMResultData
    {
        public double? OS_TemperatureAfterHeatExchange { get; set; }

        public double? OS_RelativeHumidityAfterHeatExchange { get; set; }

        public double? OE_TemperatureAfterHeatExchange { get; set; }

        public double? OE_RelativeHumidityAfterHeatExchange { get; set; }

        public double? DS_ExchangeEfficiencyDry { get; set; }

        public double? DS_ExchangeEfficiencyWet { get; set; }

        public double? DS_HeatRecoveryDry { get; set; }

        public double? DS_HeatRecoveryWet { get; set; }

        public double? DE_Condensation { get; set; }

        public double? EnergyEfficiency { get; set; }

        public EnergyEfficiencyClass EnergyEfficiencyClass { get; set; }

        public List<ERICounterflowOperationMessage> Messages { get; } = new List<ERICounterflowOperationMessage>();
    }

    /// <summary>
    /// A note about a calculation.
    /// </summary>
    public class ERICounterflowOperationMessage
    {
        public ERICounterflowOperationMessage(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }

        public string Message { get; }

        public bool IsError { get; }

        public override string ToString() => Message;
    }
}
