using System.Collections.Generic;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// A transformation of points and vectors of type <typeparamref name="TVector"/>.
    /// </summary>
    public interface ITransformation<TVector, TScalar>
        where TVector : IVector<TVector, TScalar>
    {
        /// <summary>True when the transformation leaves every point where it is.</summary>
        bool IsIdentity { get; }

        /// <summary>The transformation that undoes this one.</summary>
        ITransformation<TVector, TScalar> Inverse { get; }

        /// <summary>Transforms a point (translation applies).</summary>
        TVector TransformPoint(TVector point);

        /// <summary>Transforms a point in place (translation applies).</summary>
        void TransformPoint(ref TVector point);

        /// <summary>Transforms a point in place; false when it can't be transformed (e.g. it goes to infinity).</summary>
        bool TryTransformPoint(ref TVector point);

        /// <summary>Transforms every point of the list in place.</summary>
        void TransformPoints(IList<TVector> points);

        /// <summary>Transforms a vector (translation does not apply).</summary>
        TVector TransformVector(TVector vector);

        /// <summary>Transforms a vector in place (translation does not apply).</summary>
        void TransformVector(ref TVector vector);

        /// <summary>Makes this transformation be followed by <paramref name="transformation"/>; returns this transformation.</summary>
        ITransformation<TVector, TScalar> Append(ITransformation<TVector, TScalar> transformation);

        /// <summary>Makes this transformation be preceded by <paramref name="transformation"/>; returns this transformation.</summary>
        ITransformation<TVector, TScalar> Prepend(ITransformation<TVector, TScalar> transformation);

        /// <summary>A copy of the transformation.</summary>
        ITransformation<TVector, TScalar> Clone();
    }
}
