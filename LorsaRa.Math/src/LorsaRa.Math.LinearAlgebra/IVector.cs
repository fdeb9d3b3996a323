namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A vector of a fixed dimension over the scalar type <typeparamref name="TScalar"/>.
    /// </summary>
    public interface IVector<TVector, TScalar>
        where TVector : IVector<TVector, TScalar>
    {
        /// <summary>Number of components.</summary>
        int Dimension { get; }

        /// <summary>Component by its zero-based index.</summary>
        TScalar this[int index] { get; set; }

        /// <summary>Euclidean length.</summary>
        TScalar Norm { get; }

        /// <summary>True when all components are zero.</summary>
        bool IsZero { get; }

        /// <summary>Scalar product with <paramref name="other"/>.</summary>
        TScalar DotProduct(TVector other);
    }
}
