/*
 * Saves and restores interpolations. The base type writes its points as an array, spline types add
 * their extrapolation flag, and spline sets write their items plus two flags. Splines and set
 * items are built in one step inside CreateObject, because their constructors take the points or
 * values, so their FillProperties does nothing. A spline set is created empty and filled
 * afterwards in FillProperties. Missing values fall back to an empty point list, a value of zero,
 * null references, and true for every extrapolation flag.
 */
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Functions.Interpolations
{
    public abstract partial class Interpolation : ISerializable
    {
        /// <summary>The points (see <see cref="Points"/>).</summary>
        public static readonly DynamicProperty PointsProperty = DynamicProperty.RegisterUnset<IList<Vector2>>("Points", typeof(Interpolation), false, true);

        public virtual void Serialize(ISerializationData data)
        {
            // Points are written under the registered property's name, which ReadPoints uses again
            // on the way back.
            data.AddArray(Points.ToArray(), PointsProperty.Name);
        }

        /// <summary>The points <see cref="Serialize"/> stored.</summary>
        protected static IEnumerable<Vector2> ReadPoints(IDeserializationData data) =>
            data.GetPropertyValue<Vector2[]>(PointsProperty.Name, null) ?? Enumerable.Empty<Vector2>();

        /// <summary>Builds a spline of type <typeparamref name="TSpline"/> from its stored values.</summary>
        public abstract class SplineActivator<TSpline> : IObjectActivator
            where TSpline : SplineInterpolation
        {
            /// <summary>
            /// CreateObject already uses all stored values, so there is nothing left for a second
            /// pass.
            /// </summary>
            public bool CanFillProperties => false;

            public object CreateObject(IDeserializationData data)
            {
                // The points are read before the spline exists because they go into its
                // constructor; the flag can only be set afterwards.
                var spline = Create(ReadPoints(data));
                // Extrapolation is allowed when the flag was not stored.
                spline.AllowExtrapolation = data.GetPropertyValue(nameof(SplineInterpolation.AllowExtrapolation), true);
                return spline;
            }

            /// <summary>
            /// Each concrete spline type supplies only its constructor call, while reading the
            /// points and the flag stays shared here.
            /// </summary>
            protected abstract TSpline Create(IEnumerable<Vector2> points);

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }

    public abstract partial class SplineInterpolation
    {
        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Written after the base points, under the property name that the activator reads
            // back.
            data.AddValueType(AllowExtrapolation, nameof(AllowExtrapolation));
        }
    }

    public partial class LinearSplineInterpolation
    {
        public class Activator : SplineActivator<LinearSplineInterpolation>
        {
            protected override LinearSplineInterpolation Create(IEnumerable<Vector2> points) => new LinearSplineInterpolation(points);
        }
    }

    public partial class QuadraticSplineInterpolation
    {
        public class Activator : SplineActivator<QuadraticSplineInterpolation>
        {
            protected override QuadraticSplineInterpolation Create(IEnumerable<Vector2> points) => new QuadraticSplineInterpolation(points);
        }
    }

    public partial class CubicSplineInterpolation
    {
        public class Activator : SplineActivator<CubicSplineInterpolation>
        {
            protected override CubicSplineInterpolation Create(IEnumerable<Vector2> points) => new CubicSplineInterpolation(points);
        }
    }

    public partial class SplineSetItem : ISerializable
    {
        public void Serialize(ISerializationData data)
        {
            data.AddReferenceType(Spline, nameof(Spline));
            data.AddValueType(Value, nameof(Value));
            data.AddReferenceType(Name, nameof(Name));
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => false;

            /// <summary>
            /// The spline is read as a plain object and cast with as, so a missing entry or any
            /// other stored type gives a null spline. A missing value gives 0.0 and a missing name
            /// gives null.
            /// </summary>
            public object CreateObject(IDeserializationData data) =>
                new SplineSetItem(data.GetPropertyValue(nameof(Spline), (object)null) as SplineInterpolation, data.GetPropertyValue(nameof(Value), 0.0), data.GetPropertyValue<string>(nameof(Name), null));

            public void FillProperties(IDeserializationData data, object item)
            {
            }
        }
    }

    public partial class SplineSetInterpolation : ISerializable
    {
        /// <summary>The items (see <see cref="Items"/>).</summary>
        public static readonly DynamicProperty ItemsProperty = DynamicProperty.RegisterUnset<List<SplineSetItem>>("Items", typeof(SplineSetInterpolation), false, true);

        public void Serialize(ISerializationData data)
        {
            data.AddArray(Items.ToArray(), ItemsProperty.Name);
            data.AddValueType(AllowSplineExtrapolation, nameof(AllowSplineExtrapolation));
            data.AddValueType(AllowSplineSetExtrapolation, nameof(AllowSplineSetExtrapolation));
        }

        public class Activator : IObjectActivator
        {
            /// <summary>
            /// True because the set is created empty and only receives its items and flags in
            /// FillProperties.
            /// </summary>
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new SplineSetInterpolation();

            public void FillProperties(IDeserializationData data, object item)
            {
                var set = (SplineSetInterpolation)item;
                // AddRange appends to whatever the new set already holds; a missing item array
                // adds nothing.
                set.Items.AddRange(data.GetPropertyValue<SplineSetItem[]>(ItemsProperty.Name, null) ?? new SplineSetItem[0]);
                // Both extrapolation flags default to true when they were not stored.
                set.AllowSplineExtrapolation = data.GetPropertyValue(nameof(AllowSplineExtrapolation), true);
                set.AllowSplineSetExtrapolation = data.GetPropertyValue(nameof(AllowSplineSetExtrapolation), true);
            }
        }
    }
}
