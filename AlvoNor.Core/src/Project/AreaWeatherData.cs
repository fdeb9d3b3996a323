/*
 * Holds a named area's winter and summer temperature and relative humidity, and converts them to
 * and from the LorsaRa XML serialization format as attributes. Serialize writes the five values
 * under fixed names, and the nested Activator builds a new instance by reading back those same
 * names. Renaming a key in one method without the other makes that value read as its default.
 */
using LorsaRa.Common.XML;

namespace AlvoNor.Core.Project
{
    public class AreaWeatherData : ISerializable
    {
        public string Name { get; set; }
        public double WinterTemperature { get; set; }
        public double WinterRelativeHumidity { get; set; }
        public double SummerTemperature { get; set; }
        public double SummerRelativeHumidity { get; set; }

        public void Serialize(ISerializationData data)
        {
            data.Add(this.Name, "Name", SerializationType.Attribute);
            data.Add(this.WinterTemperature, "WinterTemperature", SerializationType.Attribute);
            data.Add(this.WinterRelativeHumidity, "WinterRelativeHumidity", SerializationType.Attribute);
            data.Add(this.SummerTemperature, "SummerTemperature", SerializationType.Attribute);
            data.Add(this.SummerRelativeHumidity, "SummerRelativeHumidity", SerializationType.Attribute);
        }

        /// <summary>
        /// CanFillProperties is false and FillProperties throws, so CreateObject is the only way
        /// this activator yields an instance.
        /// </summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties { get { return false; } }

            public object CreateObject(IDeserializationData data)
            {
                var aw = new AreaWeatherData();
                // A missing attribute falls back to the default given here, so Name becomes null
                // and each absent double becomes 0.0.
                aw.Name = data.GetPropertyValue<string>("Name", null);
                aw.WinterTemperature = data.GetPropertyValue<double>("WinterTemperature", 0.0);
                aw.WinterRelativeHumidity = data.GetPropertyValue<double>("WinterRelativeHumidity", 0.0);
                aw.SummerTemperature = data.GetPropertyValue<double>("SummerTemperature", 0.0);
                aw.SummerRelativeHumidity = data.GetPropertyValue<double>("SummerRelativeHumidity", 0.0);
                return aw;
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
