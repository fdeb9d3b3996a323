#region Using Directives

using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Heating.Water
{
    /// <summary>
    /// The water-heating state of a connection as an extension method, for callers that import
    /// this namespace (see <see cref="AirProcessor.SetWaterHeatingState"/>).
    /// </summary>
    public static class WaterHeatingStateHelper
    {
        #region Methods

        public static void SetWaterHeatingStateState(this IConnection connection, string context, double state)
        {
            AirProcessor.SetWaterHeatingState(connection, context, state);
        }

        #endregion
    }
}
