using LorsaRa.Common.XML;

namespace LorsaRa.Products.Specifications.Flows
{
    /// <summary>
    /// The data of a flow port: a <see cref="Specifications.PortData"/> whose
    /// <see cref="Specifications.PortData.ValidFlow"/> bounds the flows through the port (e.g. the
    /// volume-flow range of a unit's outlet).
    /// </summary>
    public class PortData : Specifications.PortData
    {
        #region Methods

        /// <summary>A copy of the port data made within <paramref name="context"/>.</summary>
        public new PortData CloneWithContext(object context) => (PortData)DoClone(context);

        #endregion

        #region Class Activator

        public new class Activator : Specifications.PortData.Activator
        {
            public override object CreateObject(IDeserializationData data) => new PortData();
        }

        #endregion
    }
}
