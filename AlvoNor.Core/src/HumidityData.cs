/*
 * Chart data of lines and points placed by humidity and temperature, each with a color and a name;
 * a line runs from a start state to an end state.
 */
using LorsaRa.Common.Colors;
using System.Collections.Generic;

namespace AlvoNor.Core
{
    public class HumidityData
    {
        public List<HumidityLine> Lines { get; set; }
        public List<HumidityPoint> Points { get; set; }

        /// <summary>
        /// The constructor leaves Lines and Points null, so both must be assigned before any item
        /// is added.
        /// </summary>
        public HumidityData()
        {
        }
    }

    public struct HumidityLine
    {
        public double StartHumidity { get; set; }
        public double StartTemperature { get; set; }
        public double EndHumidity { get; set; }
        public double EndTemperature { get; set; }

        public IColor Color { get; set; }
        public string Name { get; set; }
        public bool IsInlet { get; set; }
    }

    public struct HumidityPoint
    {
        public double Humidity { get; set; }
        public double Temperature { get; set; }
        public IColor Color { get; set; }
        public string Name { get; set; }
    }
}
