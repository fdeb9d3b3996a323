/*
 * Holds data for the actuator component used by the EHR325 unit, which has no size or port
 * geometry of its own. Each dimension returns -1, UpdatePortRegions does nothing, and
 * NeedToUpdatePortRegions never asks for it to run.
 */
using System.ComponentModel;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.HVAC.Units;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.HVAC.Components.Fan;
using AlvoNor.Products.Properties;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.EHR325.Actuator
{
    /// <summary>
    /// The standard ExpandableObjectConverter lets property grids expand this object into its own
    /// properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }

        public override double Width
        {
            get { return -1; }
        }

        public override double Height
        {
            get { return -1; }
        }

        public override double Depth
        {
            get { return -1; }   
        }

        public override void UpdatePortRegions()
        {
        }

        #region De-Serialization

        /// <summary>
        /// Creates an empty Data during deserialization; CreateObject reads no values.
        /// </summary>
        public class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }

        #endregion
    }
}
