namespace LorsaRa.Products.Regulators
{
    /// <summary>
    /// The specification of a product that regulates another (a regulator, an actuator, a
    /// mixing valve): it knows the product it regulates.
    /// </summary>
    public interface ISpecificationBase : Specifications.ISpecification
    {
        /// <summary>The regulated product, or null.</summary>
        Product RegulatedProduct { get; set; }

        /// <summary>Removes the states kept per context, so the default state applies.</summary>
        void ClearStateValueForEachContext();
    }

    /// <summary>
    /// A regulator whose state (0 off, 1 full) is set per context.
    /// </summary>
    public interface ISpecification : ISpecificationBase
    {
        /// <summary>Sets the state in the context (null for the context-independent state).</summary>
        void SetState(string context, double state);
    }

    /// <summary>
    /// A regulator made of regulators (e.g. a control box with fan and heater regulators).
    /// </summary>
    public interface ICompoundSpecification : ISpecificationBase
    {
        /// <summary>The regulator products it is made of.</summary>
        IEnumerable<Product> Components { get; }
    }

    /// <summary>
    /// The specification of a product that can have a regulator.
    /// </summary>
    public interface ISpecificationWithRegulator : Specifications.ISpecification
    {
        /// <summary>The regulator product, or null.</summary>
        Product Regulator { get; set; }

        /// <summary>True when a product with <paramref name="specification"/> can regulate this one.</summary>
        bool IsValidRegulator(ISpecificationBase specification);
    }
}
