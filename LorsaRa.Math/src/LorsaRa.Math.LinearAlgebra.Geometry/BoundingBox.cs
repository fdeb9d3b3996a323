using System;
using System.Collections.Generic;
using System.Linq;

namespace LorsaRa.Math.LinearAlgebra.Geometry
{
    /// <summary>
    /// A region that can grow to include points and other regions.
    /// </summary>
    public interface IBoundingRegion<T>
        where T : struct, IVector<T, double>
    {
        /// <summary>True while nothing was included.</summary>
        bool IsEmpty { get; }

        void Include(T point);

        void Include(IBoundingBox<T> box);

        bool Contains(T point);
    }

    /// <summary>
    /// An axis-aligned box; a clone is a box of the same kind.
    /// </summary>
    public interface IBoundingBox<T> : IBoundingRegion<T>, ICloneable
        where T : struct, IVector<T, double>
    {
        /// <summary>The centre.</summary>
        T Position { get; }

        /// <summary>Half the extent along each axis.</summary>
        T HalfSize { get; }

        /// <summary>The extent along each axis.</summary>
        T Size { get; }

        T MinCorner { get; }

        T MaxCorner { get; }

        /// <summary>The 2^n corners.</summary>
        T[] Corners { get; }

        /// <summary>True when the two boxes overlap (touching counts).</summary>
        bool Intersects(IBoundingBox<T> box);

        /// <summary>The axis-aligned box around this box's corners moved by <paramref name="transformation"/>.</summary>
        IBoundingBox<T> TransformClone(ITransformation<T, double> transformation);

        /// <summary>Moves this box to the axis-aligned box around its corners moved by <paramref name="transformation"/>.</summary>
        void Transform(ITransformation<T, double> transformation);
    }

    /// <summary>
    /// An axis-aligned box given by its minimal and maximal corners; an empty box includes nothing.
    /// </summary>
    public class BoundingBox<T> : IBoundingBox<T>
        where T : struct, IVector<T, double>
    {
        #region Fields

        private T _min;
        private T _max;

        #endregion

        #region Constructors

        /// <summary>An empty box.</summary>
        public BoundingBox()
        {
            IsEmpty = true;
        }

        /// <summary>A box from its centre and half size.</summary>
        public BoundingBox(T position, T halfSize)
        {
            _min = VectorOperations<T>.Subtract(position, halfSize);
            _max = VectorOperations<T>.Add(position, halfSize);
            IsEmpty = false;
        }

        /// <summary>The smallest box holding <paramref name="points"/> (empty for none).</summary>
        public BoundingBox(IEnumerable<T> points)
            : this()
        {
            foreach (var p in points)
            {
                Include(p);
            }
        }

        #endregion

        #region Properties

        public bool IsEmpty { get; private set; }

        public T MinCorner => _min;

        public T MaxCorner => _max;

        /// <summary>The centre; setting it moves the box.</summary>
        public T Position
        {
            get => VectorOperations<T>.Scale(VectorOperations<T>.Add(_min, _max), 0.5);
            set => Set(value, HalfSize);
        }

        /// <summary>Half the extent along each axis; setting it resizes the box about its centre.</summary>
        public T HalfSize
        {
            get => VectorOperations<T>.Scale(Size, 0.5);
            set => Set(Position, value);
        }

        public T Size => IsEmpty ? default : VectorOperations<T>.Subtract(_max, _min);

        public T[] Corners
        {
            get
            {
                var n = VectorOperations<T>.Dimension;
                var corners = new T[1 << n];
                for (int mask = 0; mask < corners.Length; mask++)
                {
                    T corner = default;
                    for (int i = 0; i < n; i++)
                    {
                        corner[i] = (mask & (1 << i)) == 0 ? _min[i] : _max[i];
                    }
                    corners[mask] = corner;
                }
                return corners;
            }
        }

        #endregion

        #region Methods

        private void Set(T position, T halfSize)
        {
            _min = VectorOperations<T>.Subtract(position, halfSize);
            _max = VectorOperations<T>.Add(position, halfSize);
            IsEmpty = false;
        }

        public void Include(T point)
        {
            if (IsEmpty)
            {
                _min = _max = point;
                IsEmpty = false;
                return;
            }
            _min = VectorOperations<T>.Min(_min, point);
            _max = VectorOperations<T>.Max(_max, point);
        }

        public void Include(IBoundingBox<T> box)
        {
            if (box == null || box.IsEmpty)
            {
                return;
            }
            Include(box.MinCorner);
            Include(box.MaxCorner);
        }

        public bool Contains(T point)
        {
            if (IsEmpty)
            {
                return false;
            }
            for (int i = 0; i < VectorOperations<T>.Dimension; i++)
            {
                if (point[i] < _min[i] || point[i] > _max[i])
                {
                    return false;
                }
            }
            return true;
        }

        public bool Intersects(IBoundingBox<T> box)
        {
            if (IsEmpty || box == null || box.IsEmpty)
            {
                return false;
            }
            var min = box.MinCorner;
            var max = box.MaxCorner;
            for (int i = 0; i < VectorOperations<T>.Dimension; i++)
            {
                if (max[i] < _min[i] || min[i] > _max[i])
                {
                    return false;
                }
            }
            return true;
        }

        public IBoundingBox<T> TransformClone(ITransformation<T, double> transformation)
        {
            var result = CreateEmpty();
            if (!IsEmpty)
            {
                foreach (var corner in Corners)
                {
                    result.Include(transformation == null ? corner : transformation.TransformPoint(corner));
                }
            }
            return result;
        }

        /// <summary>Moves this box to the box around its transformed corners.</summary>
        public void Transform(ITransformation<T, double> transformation)
        {
            var box = TransformClone(transformation);
            _min = box.MinCorner;
            _max = box.MaxCorner;
        }

        /// <summary>A copy of the box, of the same kind.</summary>
        public object Clone()
        {
            var copy = CreateEmpty();
            copy.Include(this);
            return copy;
        }

        /// <summary>A new empty box of the same kind.</summary>
        protected virtual BoundingBox<T> CreateEmpty() => Create();

        /// <summary>A new empty box of the kind for <typeparamref name="T"/>: a D2 or D3 box for 2D or 3D vectors.</summary>
        public static BoundingBox<T> Create()
        {
            if (typeof(T) == typeof(Vector3))
            {
                return (BoundingBox<T>)(object)new D3.BoundingBox();
            }
            if (typeof(T) == typeof(Vector2))
            {
                return (BoundingBox<T>)(object)new D2.BoundingBox();
            }
            return new BoundingBox<T>();
        }

        public override string ToString() => IsEmpty ? "empty" : $"{_min} - {_max}";

        #endregion
    }

    /// <summary>
    /// Operations on sets of bounding boxes.
    /// </summary>
    public static class BoundingBoxExtensions
    {
        /// <summary>
        /// A new box holding every non-empty box of <paramref name="boxes"/> (the kind of the first one);
        /// null when there is none.
        /// </summary>
        public static IBoundingBox<T> Merge<T>(this IEnumerable<IBoundingBox<T>> boxes)
            where T : struct, IVector<T, double>
        {
            IBoundingBox<T> result = null;
            foreach (var box in boxes)
            {
                if (box == null || box.IsEmpty)
                {
                    continue;
                }
                if (result == null)
                {
                    result = box.TransformClone(null);
                }
                else
                {
                    result.Include(box);
                }
            }
            return result;
        }
    }
}
