/*
 * Supplies the data for the actuator component used by the EHR300 unit. All three size properties
 * return -1, port regions are never recalculated and the update method does nothing, and the
 * nested Activator creates this type when data is deserialized.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.EHR300.Actuator
{
    public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
    {
        public override double Depth
        {
            get { return -1; }
        }
        public override double Height
        {
            get { return -1; }
        }
        public override double Width
        {
            get { return -1; }
        }

	        protected override bool NeedToUpdatePortRegions(string propertyName)
        {
            return false;
        }


        /// <summary>
        /// Updates the port regions.
        /// </summary>
        public override void UpdatePortRegions()
        {
        }
        public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new Data();
            }
        }
    }
}
