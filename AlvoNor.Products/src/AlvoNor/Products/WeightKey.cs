/*
 * Immutable lookup key for unit weights that combines size, heater configuration, construction,
 * design and air mixing. It has no Equals override, so the default struct equality compares all
 * five properties.
 */
using LorsaRa.Products.HVAC.Units.Recuperator;

namespace AlvoNor.Products
{
    public struct WeightKey
    {
        public WeightKey(int size, HeaterConfig heaterConfiguration, Construction construction, ConstructionDesign constructionDesign, bool withAirMixing = false)
        {
            Size = size;
            HeaterConfiguration = heaterConfiguration;
            Construction = construction;
            ConstructionDesign = constructionDesign;
            WithAirMixing = withAirMixing;
        }
        public int Size { get; }
        public HeaterConfig HeaterConfiguration { get; }
        public Construction Construction { get; }
        public ConstructionDesign ConstructionDesign { get; }
        public bool WithAirMixing { get; }
    }
}
