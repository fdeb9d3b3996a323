using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;

namespace LorsaRa.Products.Connections
{
    /// <summary>
    /// Values of connection ports that concern the products they belong to.
    /// </summary>
    public static class Helper
    {
        /// <summary>False for a port that must not be moved apart from its owner (e.g. a port of a unit).</summary>
        public static readonly DynamicProperty CanBeTransformedProperty = DynamicProperty.Register<bool>("CanBeTransformed", typeof(IConnectionPort), true);

        /// <summary>True when the port may be moved apart from its owner.</summary>
        public static bool CanBeTransformed(this IConnectionPort port) => port.DP.Value<bool>(CanBeTransformedProperty);

        /// <summary>Allows or forbids moving the port apart from its owner.</summary>
        public static void SetCanBeTransformed(this IConnectionPort port, bool canBeTransformed) => port.DP.SetValue(CanBeTransformedProperty, canBeTransformed);
    }
}
