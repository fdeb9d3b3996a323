/*
 * Immutable pair of water inlet and outlet temperatures, stored on an absolute scale and shown in
 * Celsius. It serializes both values as attributes. Its Activator rebuilds the value entirely in
 * CreateObject, so no separate fill step is used.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using System;

namespace AlvoNor.Products
{
    public struct WaterTemperatureData : ISerializable, ICloneable
    {
        public WaterTemperatureData(double inputTemperature, double outputTemperature)
        {
            _inputTemperature = inputTemperature;
            _outputTemperature = outputTemperature;
        }
        public double InputTemperature
        {
            get
            {
                return _inputTemperature;
            }
        }
        public double OutputTemperature
        {
            get
            {
                return _outputTemperature;
            }
        }
        public override string ToString()
        {
            // Subtracting ZeroCelsius turns each stored value into Celsius, and the format rounds
            // to whole degrees, giving text such as "80/60 °C".
            return string.Format("{0:0}/{1:0} °C", this.InputTemperature - LorsaRa.Physics.Flows.Helper.ZeroCelsius, this.OutputTemperature - LorsaRa.Physics.Flows.Helper.ZeroCelsius);
        }
        public void Serialize(ISerializationData data)
        {
            data.Add(_inputTemperature, "InputTemperature", SerializationType.Attribute);
            data.Add(_outputTemperature, "OutputTemperature", SerializationType.Attribute);
        }
        public override bool Equals(object obj)
        {
            if (!(obj is WaterTemperatureData))
            {
                return false;
            }
            WaterTemperatureData wtd = (WaterTemperatureData)obj;
            // Both temperatures must match within an absolute difference of 1E-12.
            return DoubleHelper.Equal(InputTemperature, wtd.InputTemperature, 1E-12) && DoubleHelper.Equal(OutputTemperature, wtd.OutputTemperature, 1E-12);
        }
        public override int GetHashCode()
        {
            // Only the inlet temperature, rounded to an int, feeds the hash, and the outlet is
            // left out.
            return Convert.ToInt32(_inputTemperature);
        }
        public object Clone()
        {
            // Returning this boxes a copy of the struct, and no member changes its fields after
            // construction.
            return this;
        }
        private double _inputTemperature;
        private double _outputTemperature;
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties
            {
                get
                {
                    // CreateObject builds the complete value, and FillProperties only throws.
                    return false;
                }
            }
            public object CreateObject(IDeserializationData data)
            {
                // Both stored values must come back as boxed doubles, or the casts throw.
                return new WaterTemperatureData(
                    (double)data.GetPropertyValue("InputTemperature"),
                    (double)data.GetPropertyValue("OutputTemperature")
                );
            }
            public void FillProperties(IDeserializationData data, object item)
            {
                throw new NotSupportedException();
            }
        }
    }
}
