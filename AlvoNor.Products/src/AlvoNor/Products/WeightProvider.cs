/*
 * Holds a table of unit weights keyed by WeightKey and adds fixed weights for DIGIREG regulators.
 * GetHeaterConfig reduces a recuperator's air inlet components to the heater configuration a key
 * needs, while SetWeight and GetWeight fill and read the table.
 */
using LorsaRa.Products.HVAC.Units.Recuperator;
using AlvoNor.Products.G9.DIGIREG;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products
{
    public class WeightProvider
    {
        private Dictionary<WeightKey, double> _weights = new Dictionary<WeightKey, double>();
        public HeaterConfig GetHeaterConfig(LorsaRa.Products.HVAC.Units.Recuperator.Specification specification)
        {
            // A missing specification, data or component list counts as no heater or cooler.
            var components = specification?.Data?.AirInletComponents;
            if (components == null)
                return HeaterConfig.NoHeaterOrCooler;
            // Water and electric heaters count as heaters, while water coolers and direct
            // evaporators count as coolers.
            var containHeater = components.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification || c.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);
            var containCooler = components.Any(c => c.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification || c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification);
            if (containCooler && containHeater)
                return HeaterConfig.HeaterAndCooler;
            if (containHeater || containCooler)
                return HeaterConfig.HeaterOrCooler;
            return HeaterConfig.NoHeaterOrCooler;
        }
        public void SetWeight(WeightKey weightKey, double weight)
        {
            _weights[weightKey] = weight;
        }
        public double GetWeight(WeightKey weightKey)
        {
            if (_weights.TryGetValue(weightKey, out var weight))
                return weight;
            // A key that was never set gives a weight of 0.
            return 0;
        }
        public double GetDigiregWeight(LorsaRa.Products.HVAC.Units.Recuperator.Specification s)
        {
            if (s.Regulator?.Specification is AlvoNor.Products.G9.DIGIREG.Specification)
                return GetDigiregWeight(s.Regulator.Type?.Current, s.Roof != null);
            return 0;
        }
        public double GetDigiregWeight(string type, bool exteriorDesign)
        {
            // A regulator with no current type adds no weight.
            if (type == null)
                return 0;
            // Checks run in order on substrings of the type, and each exterior weight is 4 above
            // its interior counterpart. For example, a type containing "M3-E72" gives 25 with a
            // roof and 21 without, and an unmatched type gives 20 or 16.
            if (exteriorDesign)
            {
                if(type.Contains("M1-Vx") || type.Contains("M3-Vx"))
                    return 18;
                if(type.Contains("M3-E72"))
                    return 25;
                return 20;
            }
            if(type.Contains("M1-Vx") || type.Contains("M3-Vx"))
                return 14;
            if(type.Contains("M3-E72"))
                return 21;
            return 16;
        }
    }
}
