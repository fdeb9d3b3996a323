using System;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.MINIREG.ElectricHeater
{
    /// <summary>
    /// Holds electric heater regulator data
    /// </summary>
    public class Data : LorsaRa.Products.Regulators.Data
    {
        /// <summary>
        /// 	Initializes a new instance of the <see cref="Data">Regulator.Data</see> class.
        /// </summary>
        public Data()
            : base()
        {

        }

        /// <summary>
        /// Specifies an activator for <see cref="Data">ElectricHeater.Data</see> instances
        /// </summary>
        public class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            /// <summary>
            /// See <see cref="LorsaRa.Common.ObjectActivator.CreateObject"/> for documentation.
            /// </summary>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // Creates an empty instance; any stored values are applied afterwards by the base
                // activator.
                return new Data();
            }
        }
    }
}
