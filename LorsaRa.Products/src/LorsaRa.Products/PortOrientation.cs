using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Products
{
    /// <summary>
    /// Where a port sits on a product's model or symbol and which way it faces: its position, its
    /// outward normal and an axis that gives its rotation about the normal.
    /// </summary>
    /// <typeparam name="T">The vector type of the space (2D symbol or 3D model).</typeparam>
    public class PortOrientation<T> : ISerializable
        where T : struct, IVector<T, double>
    {
        #region Constructors

        /// <summary>
        /// A port at <paramref name="position"/> facing <paramref name="normal"/>;
        /// <paramref name="vertAxis"/> fixes its rotation about the normal (none when default) and
        /// <paramref name="checkDirection"/> says that a connected port must face the opposite way.
        /// Nothing reads <paramref name="augmentPortData"/>; it is taken as callers pass it.
        /// </summary>
        public PortOrientation(T position, T normal, T vertAxis = default, bool checkDirection = false, bool augmentPortData = false)
        {
            Position = position;
            Direction = normal;
            VertAxis = vertAxis;
            CheckDirection = checkDirection;
        }

        #endregion

        #region Properties

        /// <summary>The position of the port.</summary>
        public T Position { get; }

        /// <summary>The outward normal of the port.</summary>
        public T Direction { get; }

        /// <summary>The axis that fixes the rotation of the port about its normal.</summary>
        public T VertAxis { get; }

        /// <summary>True when a connected port must face the opposite way.</summary>
        public bool CheckDirection { get; }

        #endregion

        #region Methods

        /// <summary>The orientation moved by <paramref name="transformation"/> (itself for none).</summary>
        public PortOrientation<T> Transform(ITransformation<T, double> transformation)
        {
            if (transformation == null || transformation.IsIdentity)
            {
                return this;
            }
            return new PortOrientation<T>(transformation.TransformPoint(Position), transformation.TransformVector(Direction),
                                          transformation.TransformVector(VertAxis), CheckDirection);
        }

        public override string ToString() => $"{Position} → {Direction}";

        public void Serialize(ISerializationData data)
        {
            data.AddValueType(Position, nameof(Position));
            data.AddValueType(Direction, nameof(Direction));
            data.AddValueType(VertAxis, nameof(VertAxis));
            data.AddValueType(CheckDirection, nameof(CheckDirection));
        }

        /// <summary>Builds a port orientation back.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data) =>
                new PortOrientation<T>(data.GetPropertyValue(nameof(Position), default(T)), data.GetPropertyValue(nameof(Direction), default(T)),
                                       data.GetPropertyValue(nameof(VertAxis), default(T)), data.GetPropertyValue(nameof(CheckDirection), false));

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }

        #endregion
    }
}
