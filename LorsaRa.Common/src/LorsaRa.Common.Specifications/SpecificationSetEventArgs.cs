namespace LorsaRa.Common.Specifications
{
    /// <summary>
    /// Reports that a specification is being set (or has been set) on its owner.
    /// </summary>
    public class SpecificationSetEventArgs : EventArgs
    {
        public SpecificationSetEventArgs(object specification = null, object owner = null)
        {
            Specification = specification;
            Owner = owner;
        }

        /// <summary>The specification being set.</summary>
        public object Specification { get; }

        /// <summary>The object it is set on.</summary>
        public object Owner { get; }
    }
}
