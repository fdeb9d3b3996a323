namespace LorsaRa.Physics.Flows.Connections
{
    /// <summary>
    /// A value that a flow computation produced for the owner of a connection, e.g.
    /// "ImmediateRecuperationEffectivity".
    /// </summary>
    public class PropertyValue
    {
        #region Constructors

        public PropertyValue(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        #endregion

        #region Properties

        public string PropertyName { get; }

        public object Value { get; }

        #endregion

        public override string ToString() => PropertyName + " = " + Value;
    }
}
