#region Using Directives

using LorsaRa.Common.Connections;

#endregion

namespace LorsaRa.Physics.Flows.Characteristics.Pressure
{
    /// <summary>
    /// The pressure state of a connection as extension methods, for callers that import only this
    /// namespace (see <see cref="Processor.PressureStateProperty"/>).
    /// </summary>
    public static class PressureStateHelper
    {
        #region Methods

        /// <summary>
        /// The pressure state of the connection in the context.
        /// </summary>
        public static double PressureState(this IConnection connection, string context)
        {
            return Processor.PressureState(connection, context);
        }

        public static void SetPressureState(this IConnection connection, string context, double state)
        {
            Processor.SetPressureState(connection, context, state);
        }

        #endregion
    }
}
