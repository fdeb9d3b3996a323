/*
 * Describes a counter-flow recuperator whose physical size is not given: depth, height and width
 * each report -1, and the type is fixed to counter-flow. Its recuperation characteristic comes
 * from the air inlet. During deserialization the nested activator builds a fresh, empty instance.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Recuperator;
using System;

namespace AlvoNor.Products.G3.DuoventModularDV.Recuperator
{
    public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
    {
		/// <summary>
		/// Each dimension returns -1 instead of a measured size, so any caller reading Depth,
		/// Height or Width gets a negative value for this component.
		/// </summary>
		public override double Depth 
		{
			get
			{
				return -1;
			}
		}
		public override double Height
		{
			get
			{
				return -1;
			}
		}
		public override double Width
		{
			get
			{
				return -1;
			}
		}
		public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type 
		{ 
			get
			{
				return LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow;
			} 
		}
		
		public ICharacteristic RecuperationCharacteristic
        {
            // Because of the null-conditional access, this yields null when there is no air inlet.
            get { return AirInlet?.RecuperationCharacteristic; }
        }

        #region Methods

       
        public ShapeDescription CreateShapeDescription()
        {
            // Returns null, so no shape description is produced for this recuperator.
            return null;
        }
        #endregion
        #region Activator

        public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
        {
            /// <summary>
            /// Creates the instance of class according to supplied
            /// serialized <paramref name="data"/>.
            /// </summary>
            /// <param name="data">Serialized data.</param>
            /// <returns>New instance.</returns>
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                // The serialized data is not read, so the new instance carries none of its values.
                return new Data();
            }
        }
        #endregion
    }
}
