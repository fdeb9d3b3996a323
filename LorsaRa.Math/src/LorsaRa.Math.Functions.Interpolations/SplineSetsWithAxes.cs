using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;

namespace LorsaRa.Math.Functions.Interpolations
{
    /// <summary>
    /// The shown ranges of a graph's two axes.
    /// </summary>
    public abstract class XYRangeBase : ISerializable
    {
        /// <summary>The shown range of X (see <see cref="XRange"/>).</summary>
        public static readonly DynamicProperty XRangeProperty = DynamicProperty.RegisterUnset<IInterval<double>>("XRange", typeof(XYRangeBase), false, true);

        /// <summary>The shown range of Y (see <see cref="YRange"/>).</summary>
        public static readonly DynamicProperty YRangeProperty = DynamicProperty.RegisterUnset<IInterval<double>>("YRange", typeof(XYRangeBase), false, true);

        public IInterval<double> XRange { get; set; }

        public IInterval<double> YRange { get; set; }

        public virtual void Serialize(ISerializationData data)
        {
            data.AddReferenceType(XRange, XRangeProperty.Name);
            data.AddReferenceType(YRange, YRangeProperty.Name);
        }

        /// <summary>Sets the values <see cref="Serialize"/> stored.</summary>
        protected virtual void Fill(IDeserializationData data)
        {
            XRange = data.GetPropertyValue(XRangeProperty.Name, (object)null) as IInterval<double>;
            YRange = data.GetPropertyValue(YRangeProperty.Name, (object)null) as IInterval<double>;
        }
    }

    /// <summary>
    /// A graph: named spline sets drawn against an X axis and named Y axes.
    /// </summary>
    public class SplineSetsWithAxes : XYRangeBase
    {
        /// <summary>Whether curves are drawn outside the shown ranges (see <see cref="AllowOutOfRange"/>).</summary>
        public static readonly DynamicProperty AllowOutOfRangeProperty = DynamicProperty.Register("AllowOutOfRange", typeof(SplineSetsWithAxes), false, true);

        public Axis XAxis { get; set; }

        public Dictionary<string, Axis> YAxes { get; } = new Dictionary<string, Axis>();

        public Dictionary<string, SplineSetInterpolation> SplineSets { get; } = new Dictionary<string, SplineSetInterpolation>();

        public bool AllowOutOfRange { get; set; }

        /// <summary>
        /// The value of the curve <paramref name="state"/> of spline set <paramref name="key"/> at
        /// <paramref name="x"/>: x is placed by the X axis, the curve gives a position on the Y
        /// axis of the same key, which that axis turns back into a value.
        /// </summary>
        public double Evaluate(string key, double state, double x)
        {
            if (XAxis == null || !SplineSets.TryGetValue(key, out var set) || !YAxes.TryGetValue(key, out var yAxis))
            {
                return double.NaN;
            }
            var item = set.Evaluate(state);
            return item == null ? double.NaN : yAxis.GetInverseValue(item.Spline.Evaluate(XAxis.GetValue(x)));
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddReferenceType(XAxis, nameof(XAxis));
            data.AddDictionary(YAxes, nameof(YAxes));
            data.AddDictionary(SplineSets, nameof(SplineSets));
            data.AddValueType(AllowOutOfRange, AllowOutOfRangeProperty.Name);
        }

        protected override void Fill(IDeserializationData data)
        {
            base.Fill(data);
            XAxis = data.GetPropertyValue(nameof(XAxis), (object)null) as Axis;
            Copy(data.GetPropertyValue(nameof(YAxes), (object)null), YAxes);
            Copy(data.GetPropertyValue(nameof(SplineSets), (object)null), SplineSets);
            AllowOutOfRange = data.GetPropertyValue(AllowOutOfRangeProperty.Name, false);
        }

        private static void Copy<T>(object stored, Dictionary<string, T> target)
        {
            if (stored is IEnumerable<KeyValuePair<string, T>> pairs)
            {
                foreach (var pair in pairs)
                {
                    target[pair.Key] = pair.Value;
                }
            }
            else if (stored is System.Collections.IDictionary dictionary)
            {
                foreach (System.Collections.DictionaryEntry entry in dictionary)
                {
                    target[(string)entry.Key] = (T)entry.Value;
                }
            }
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new SplineSetsWithAxes();

            public void FillProperties(IDeserializationData data, object item) => ((SplineSetsWithAxes)item).Fill(data);
        }
    }

    /// <summary>
    /// A graph placed on a page: its lower-left corner and size in page units.
    /// </summary>
    public class PlacedSplineSetsWithAxes : SplineSetsWithAxes
    {
        /// <summary>The lower-left corner on the page (see <see cref="Origin"/>).</summary>
        public static readonly DynamicProperty OriginProperty = DynamicProperty.Register("Origin", typeof(PlacedSplineSetsWithAxes), Vector2.Zero, true);

        public Vector2 Origin { get; set; }

        public Size2 Size { get; set; } = new Size2(1, 1);

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            data.AddValueType(Origin, OriginProperty.Name);
            data.AddValueType(Size, nameof(Size));
        }

        protected override void Fill(IDeserializationData data)
        {
            base.Fill(data);
            Origin = data.GetPropertyValue(OriginProperty.Name, Vector2.Zero);
            Size = data.GetPropertyValue(nameof(Size), new Size2(1, 1));
        }

        public new class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new PlacedSplineSetsWithAxes();

            public void FillProperties(IDeserializationData data, object item) => ((PlacedSplineSetsWithAxes)item).Fill(data);
        }
    }

    /// <summary>
    /// A page of graphs over an optional background picture.
    /// </summary>
    public class SplineSetsWithAxesPage : ISerializable
    {
        /// <summary>Opacity of the background picture, 0..1 (see <see cref="BackgroundOpacity"/>).</summary>
        public static readonly DynamicProperty BackgroundOpacityProperty = DynamicProperty.Register("BackgroundOpacity", typeof(SplineSetsWithAxesPage), 1.0, true);

        public SplineSetsWithAxesPage()
        {
        }

        /// <summary>A page with one graph filling it.</summary>
        public SplineSetsWithAxesPage(PlacedSplineSetsWithAxes singleItem)
        {
            Items.Add(singleItem);
        }

        public List<PlacedSplineSetsWithAxes> Items { get; } = new List<PlacedSplineSetsWithAxes>();

        /// <summary>The graph of a page that holds one; null otherwise.</summary>
        public PlacedSplineSetsWithAxes SingleItem => Items.Count == 1 ? Items[0] : null;

        public Uri BackgroundUri { get; set; }

        public double BackgroundOpacity { get; set; } = 1;

        public void Serialize(ISerializationData data)
        {
            data.AddArray(Items.ToArray(), nameof(Items));
            data.AddReferenceType(BackgroundUri, nameof(BackgroundUri));
            data.AddValueType(BackgroundOpacity, BackgroundOpacityProperty.Name);
        }

        public class Activator : IObjectActivator
        {
            public bool CanFillProperties => true;

            public object CreateObject(IDeserializationData data) => new SplineSetsWithAxesPage();

            public void FillProperties(IDeserializationData data, object item)
            {
                var page = (SplineSetsWithAxesPage)item;
                page.Items.AddRange(data.GetPropertyValue<PlacedSplineSetsWithAxes[]>(nameof(Items), null) ?? new PlacedSplineSetsWithAxes[0]);
                page.BackgroundUri = data.GetPropertyValue(nameof(BackgroundUri), (object)null) as Uri;
                page.BackgroundOpacity = data.GetPropertyValue(BackgroundOpacityProperty.Name, 1.0);
            }
        }
    }
}
