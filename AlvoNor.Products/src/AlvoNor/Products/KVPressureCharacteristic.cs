/*
 * Models a pressure characteristic in which the pressure gradient falls with the square of the
 * volume flow, scaled by one coefficient K. Serialize writes K under the key "K", and the nested
 * Activator reads it back under the same key, so the two must stay in step. The characteristic
 * reports a fixed domain and a single valid state, is never active, and has no name or
 * description.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Events;
using static LorsaRa.Common.Metadata;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;

namespace AlvoNor.Products 
{
    public class KVPressureCharacteristic : NotifyPropertyChangeSimple, IVolumeFlowDependantCharacteristic
    {
        public static readonly IProperty KProperty;

        private double _k;

        static KVPressureCharacteristic()
        {
			// Registers the K property descriptor once for the type, and AvailableProperties
			// yields only this descriptor.
			KProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<KVPressureCharacteristic>("K", true, false, new MultiCulture<string>("K"), null);
		}

        public KVPressureCharacteristic(double k)
        {
            _k = k;
        }

        public KVPressureCharacteristic() { }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties
            {
                get { return false; }
            }

            public object CreateObject(IDeserializationData data)
            {
                // When K is missing from the data it falls back to 0.0, which makes every gradient
                // zero.
                return new KVPressureCharacteristic
                {
                    _k = data.GetPropertyValue("K", 0.0)
                };
            }

            public void FillProperties(IDeserializationData data, object item)
            {
                throw new NotImplementedException();
            }
        }

        #region ICharacteristic implementation

        /// <summary>
        /// Shared by every instance: the only valid state is 1, and the domain is an interval that
        /// begins at 0.
        /// </summary>
        private static IContainment<double>_validStates = 1d.ToContainment();
        private static DoubleInterval _domain = new DoubleInterval(0, true, false);

        public IContainment<double> Domain
        {
            get { return _domain; }
        }

        public bool IsActive
        {
            get { return false; }
        }

        public IContainment<double> ValidStates
        {
            get { return _validStates; }
        }

        public string Name
        {
            get { return null; }
        }

        public string Description
        {
            get { return null; }
        }

        public IEnumerable<IProperty> AvailableProperties
        {
            get { yield return KProperty; }
        }

        #endregion
        
        #region Specific properties

        public double K
        {
            get { return _k; }
            // SetValue receives the property name, whether the new value differs from the current
            // one, and the value to store in _k.
            set { SetValue("K", _k != value, value, ref _k); }
        }

        public double FlowToPressureGradient(double state, Flow flow)
        {
            return VolumeFlowToPressureGradient(state, flow.VolumeFlow());
        }

        /// <summary>
        /// The state argument is ignored. For example, K = 2 and a flow of 3 give -2 * 9 = -18, and
        /// a flow of -3 gives the same result because the flow is squared.
        /// </summary>
        public double VolumeFlowToPressureGradient(double state, double volumeFlow)
        {
            return -_k * Math.Pow(volumeFlow, 2);
        }

        public IName GetStateName(double state)
        {
            return null;
        }
        #endregion

        #region Serializable implementation
        public void Serialize(ISerializationData data)
        {
            data.Add(K, "K");
        }
        #endregion

        #region ICloneable implementation

        public Object Clone()
        {
            return new KVPressureCharacteristic(_k);
        }
        #endregion
    }
}
