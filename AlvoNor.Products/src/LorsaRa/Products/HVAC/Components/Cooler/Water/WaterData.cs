namespace LorsaRa.Products.HVAC.Components.Cooler.Water
{
    using LorsaRa.Physics.Flows.Characteristics.Cooling.Water;
    using LorsaRa.Products.Specifications.Flows;
    using LorsaRa.Physics.Flows.Connections;
    using LorsaRa.Common.Collections;
    using LorsaRa.Common.XML;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates all essential information about water flow
    /// </summary>
    public class WaterData : PressureData
    {
        #region activator **************************************************** activator

        /// <summary>
        /// Provides basic methods for instantiating object of <see cref="WaterData"/>
        /// </summary>
        public new class Activator : PressureData.Activator
        {
            #region methods ************************************************ methods

            /// <summary>
            /// Creates a new instance of <see cref="WaterData"/>
            /// </summary>
            /// <remarks>This method should never be called by developer because it
            /// is called internally by core framework.</remarks>
            /// <param name="data">Serialized data that should be used
            /// to create a new instance</param>
            /// <returns>New instance of <see cref="WaterData"/></returns>
            public override object CreateObject(IDeserializationData data)
            {
                // Returns a blank instance. Its properties are filled afterwards by the inherited
                // activator logic.
                return new WaterData();
            }

            #endregion methods
        }

        #endregion activator

        #region properties ************************************************** properties

        /// <summary>
        /// Adds a WaterProcessor after the inherited pressure processors. A new processor is
        /// created on every read.
        /// </summary>
        public override IEnumerable<IFlowProcessor> Processors
        {
            get
            {
                return base.Processors.Concat(new IFlowProcessor[]
                    {
                        new WaterProcessor()
                    });
            }
        }

        #endregion properties
    }
}
