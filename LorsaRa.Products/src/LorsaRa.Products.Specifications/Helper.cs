using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Math.Connections;
using LorsaRa.Physics.Flows.Connections;

namespace LorsaRa.Products.Specifications
{
    /// <summary>
    /// Sets the values of <see cref="PortData"/> on connection ports.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Gives <paramref name="port"/> the region, the valid flows and the further values of
        /// <paramref name="portData"/>; nothing for null data.
        /// </summary>
        public static void SetupPort(this IConnectionPort port, PortData portData)
        {
            if (port == null || portData == null)
            {
                return;
            }
            if (portData.Region != null)
            {
                port.DP.SetValue(RegionConnectionReactor.RegionProperty, portData.Region);
            }
            else
            {
                port.DP.ClearValue(RegionConnectionReactor.RegionProperty);
            }
            port.SetValidFlow(portData.ValidFlow);
            foreach (var pair in portData.AditionalPortProperties)
            {
                port.DP.SetValue(pair.Key, pair.Value);
            }
        }

        /// <summary>Gives <paramref name="target"/> the region, the valid flows and the model and symbol positions of <paramref name="source"/> where it has them.</summary>
        public static void CopyPortValues(IConnectionPort source, IConnectionPort target)
        {
            if (source == null || target == null)
            {
                return;
            }
            if (source.DP.TryGetValue(RegionConnectionReactor.RegionProperty, out object region))
            {
                target.DP.SetValue(RegionConnectionReactor.RegionProperty, region);
            }
            var validFlow = source.GetValidFlow();
            if (validFlow != null)
            {
                target.SetValidFlow(validFlow);
            }
            // Where the port sits on the model and the symbol of the component, moved with them.
            var component = source.Owner as Product;
            var model = source.Appearance3DModelPortData()?.Transform(component?.Model3DNode()?.Transformation);
            var symbol = source.AppearanceSchemaSymbolPortData()?.Transform(component?.SchemaSymbolNode()?.Transformation);
            if (model != null)
            {
                target.DP.SetValue(LorsaRa.Products.Helper.Appearance3DModelPortDataProperty, model);
            }
            if (symbol != null)
            {
                target.DP.SetValue(LorsaRa.Products.Helper.AppearanceSchemaSymbolPortDataProperty, symbol);
            }
        }
    }
}
