#region Using Directives

using LorsaRa.Common.Collections;

#endregion

namespace LorsaRa.Physics.Flows
{
    /// <summary>
    /// The state of a flowing medium at a port: its dynamic properties hold the temperature [K],
    /// relative humidity [%], volume flow [m³/s], static pressure [Pa] and whatever else the
    /// medium carries (see <see cref="Helper"/>).
    /// </summary>
    public class Flow : DynamicProperties
    {
        #region Constructors

        public Flow()
        {
        }

        #endregion

        #region Nested Types

        public new class Activator : DynamicProperties.Activator
        {
            public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
            {
                return new Flow();
            }
        }

        #endregion
    }
}
