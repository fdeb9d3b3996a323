namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// A decimal unit prefix such as kilo (k, 10³) or milli (m, 10⁻³).
    /// </summary>
    public sealed class Prefix
    {
        #region Construction

        public Prefix(string name, string shortcut, double value)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(name, nameof(name));
            ValidationHelper.ValidateNonNullArgument(shortcut, nameof(shortcut));

            Name = name;
            Shortcut = shortcut;
            Value = value;
        }

        #endregion

        #region Properties

        /// <summary>E.g. "kilo".</summary>
        public string Name { get; }

        /// <summary>E.g. "k".</summary>
        public string Shortcut { get; }

        /// <summary>E.g. 1000.</summary>
        public double Value { get; }

        #endregion

        public override string ToString() => Shortcut;
    }
}
