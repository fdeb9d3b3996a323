/*
 * Adds saving and loading to the rectangle and ellipse geometries in 2D and 3D. Shared generic
 * code writes the size, mode, transformation and each shape's own values, and reads them back with
 * defaults: zero size, centred origin, fill mode, a full turn from 0 to 2π, and no transformation.
 * A rectangle is built in one step in CreateObject, since its constructor takes all the values. An
 * ellipse is constructed from its size and gets the remaining values in FillProperties through
 * Fill. The 2D and 3D activators differ only in the class they create.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    public abstract partial class GeometryWithTransformation<T>
    {
        /// <summary>The placement of the geometry (see <see cref="Geometry{T}.Transformation"/>).</summary>
        public static readonly DynamicProperty TransformationProperty = DynamicProperty.RegisterUnset<ITransformation<T, double>>("Transformation", typeof(GeometryWithTransformation<T>), false, true);
    }

    public abstract partial class PolylineBase<T>
    {
        /// <summary>The points (see <see cref="PolylineBase{T}.Points"/>).</summary>
        public static readonly DynamicProperty PointsProperty = DynamicProperty.RegisterUnset<System.Collections.Generic.IList<T>>("Points", typeof(PolylineBase<T>), false, true);
    }

    public abstract partial class Rectangle<T> : ISerializable
    {
        /// <summary>The size (see <see cref="Rectangle{T}.Size"/>).</summary>
        public static readonly DynamicProperty SizeProperty = DynamicProperty.Register("Size", typeof(Rectangle<T>), Size2.Zero, true);

        public void Serialize(ISerializationData data)
        {
            // The size is stored under its registered property name and the transformation under
            // the base class's property name, so Read must look them up by the same names.
            data.AddValueType(Size, SizeProperty.Name);
            data.AddValueType(Origin, nameof(Origin));
            data.AddValueType(Mode, nameof(Mode));
            // The transformation is written as a reference, so it may be absent; Read then yields
            // null.
            data.AddReferenceType(Transformation, GeometryWithTransformation<T>.TransformationProperty.Name);
        }

        /// <summary>Reads the values <see cref="Serialize"/> stored.</summary>
        protected static (Size2 size, OriginLocation origin, GeometryWithBorderModes mode, ITransformation<T, double> transformation) Read(IDeserializationData data) =>
            (data.GetPropertyValue(SizeProperty.Name, Size2.Zero),
             data.GetPropertyValue(nameof(Origin), OriginLocation.Center),
             data.GetPropertyValue(nameof(Mode), GeometryWithBorderModes.Fill),
             data.GetPropertyValue(GeometryWithTransformation<T>.TransformationProperty.Name, (object)null) as ITransformation<T, double>);
    }

    public abstract partial class Ellipse<T> : ISerializable
    {
        /// <summary>The diameters (see <see cref="Ellipse{T}.Size"/>).</summary>
        public static readonly DynamicProperty SizeProperty = DynamicProperty.Register("Size", typeof(Ellipse<T>), Size2.Zero, true);

        public void Serialize(ISerializationData data)
        {
            // The ellipse stores no origin; only its size, mode, angles and transformation are
            // written.
            data.AddValueType(Size, SizeProperty.Name);
            data.AddValueType(Mode, nameof(Mode));
            data.AddValueType(StartAngle, nameof(StartAngle));
            data.AddValueType(EndAngle, nameof(EndAngle));
            data.AddReferenceType(Transformation, GeometryWithTransformation<T>.TransformationProperty.Name);
        }

        /// <summary>Sets the values <see cref="Serialize"/> stored (the size comes through the constructor).</summary>
        protected void Fill(IDeserializationData data)
        {
            // A missing value gets the default named here, not the instance's current value.
            Mode = data.GetPropertyValue(nameof(Mode), GeometryWithBorderModes.Fill);
            StartAngle = data.GetPropertyValue(nameof(StartAngle), 0.0);
            // With a start of 0, the default end angle of 2π makes a missing pair describe a full
            // ellipse.
            EndAngle = data.GetPropertyValue(nameof(EndAngle), 2 * System.Math.PI);
            // A missing entry, or one that is not a transformation for this point type, leaves the
            // ellipse with a null transformation.
            Transformation = data.GetPropertyValue(GeometryWithTransformation<T>.TransformationProperty.Name, (object)null) as ITransformation<T, double>;
        }
    }
}

namespace LorsaRa.Math.LinearAlgebra.Geometry.D2
{
    public partial class Rectangle
    {
        /// <summary>Builds a rectangle from its stored values.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // All four values come from the shared Read, which is why CanFillProperties is
                // false and FillProperties does nothing.
                var (size, origin, mode, transformation) = Read(data);
                return new Rectangle(size, origin, mode, transformation);
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }

    public partial class Ellipse
    {
        /// <summary>Builds an ellipse from its stored values.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            /// <summary>
            /// Only the size goes through the constructor, so Fill still has to run on the new
            /// object in FillProperties.
            /// </summary>
            public object CreateObject(IDeserializationData data) => new Ellipse(data.GetPropertyValue(SizeProperty.Name, Size2.Zero));

            /// <summary>
            /// The cast expects the object that CreateObject made; Fill then sets the mode, angles
            /// and transformation.
            /// </summary>
            public void FillProperties(IDeserializationData data, object item) => ((Ellipse)item).Fill(data);
        }
    }
}

namespace LorsaRa.Math.LinearAlgebra.Geometry.D3
{
    public partial class Rectangle
    {
        /// <summary>Builds a rectangle from its stored values.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // Same steps as the 2D activator, but it creates the 3D rectangle.
                var (size, origin, mode, transformation) = Read(data);
                return new Rectangle(size, origin, mode, transformation);
            }

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }

    public partial class Ellipse
    {
        /// <summary>Builds an ellipse from its stored values.</summary>
        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            /// <summary>
            /// As in 2D, only the size goes through the constructor; FillProperties sets the other
            /// values through Fill.
            /// </summary>
            public object CreateObject(IDeserializationData data) => new Ellipse(data.GetPropertyValue(SizeProperty.Name, Size2.Zero));

            public void FillProperties(IDeserializationData data, object item) => ((Ellipse)item).Fill(data);
        }
    }
}
