/*
 * Defines list-backed positions that hold one-, two- or three-component points and expose them
 * through IPosition. Each class is a List of its point type and adds IsFlagged and point-count
 * helpers. It routes the interface's untyped indexer to PositionExtensions, typed by the concrete
 * list and point types. Constructors either take ready-made points or wrap raw component values
 * into new points built with false as their last argument. Empty returns a fresh instance with no
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    [Serializable]
    public class Position1D<T> : List<Point1D<T>>, IPosition
    {
        /// <summary>
        /// Used by Empty; every other constructor takes an argument.
        /// </summary>
        private Position1D()
        {
        }

        public Position1D(T value)
        {
            Add(value);
        }

        public Position1D(Point1D<T> value)
        {
            Add(value);
        }

        /// <summary>
        /// Each value goes through the private Add(T), so it is wrapped in a new Point1D, and an
        /// empty sequence leaves the position empty.
        /// </summary>
        public Position1D(IEnumerable<T> values)
        {
            foreach (var val in values)
                Add(val);
        }

        /// <summary>
        /// The List copy constructor copies the points, so later changes to the source collection
        /// do not affect this position.
        /// </summary>
        public Position1D(IEnumerable<Point1D<T>> points) :
            base(points)
        {
        }

        public bool HasPoints => this.Any();

        /// <summary>
        ///     Gets or sets value indicating whether this object has been flagged.
        /// </summary>
        public bool IsFlagged { get; set; }

        /// <summary>
        /// Gets an enumerator for enumerating the points contained in this position.
        /// </summary>
        public IEnumerable<PointBase> AsEnumerable() => this.Select(d => d);

        private void Add(T item)
        {
            var pt = new Point1D<T>(item, false);
            base.Add(pt);
        }

        public int NumPoints => Count;

        /// <summary>
        /// This is an explicit implementation, so callers reach it only through IPosition; both
        /// accessors pass the typed list and the index on to PositionExtensions.
        /// </summary>
        PointBase IPosition.this[int index]
        {
            get { return PositionExtensions.GetPointAt<Position1D<T>, Point1D<T>>(this, index); }
            set { PositionExtensions.SetPointAt<Position1D<T>, Point1D<T>>(this, value, index); }
        }

        /// <summary>
        /// Builds a new instance on every access, so adding points to one result never affects
        /// another.
        /// </summary>
        public static Position1D<T> Empty => new Position1D<T>();

        /// <summary>
        /// Unlike Empty, this holds exactly one point, Point1D&lt;T&gt;.Empty.
        /// </summary>
        public static Position1D<T> EmptyEndpoint => new Position1D<T>(Point1D<T>.Empty);
    }

    [Serializable]
    public class Position2D<T> : List<Point2D<T>>, IPosition 
    {
        private Position2D()
        {
        }

        public Position2D(T x, T y)
        {
            Add(x, y);
        }

        public Position2D(Point2D<T> point)
        {
            Add(point);
        }

        /// <summary>
        /// Unlike the point-list constructor of Position1D, this appends points one at a time
        /// through Add instead of using the List copy constructor.
        /// </summary>
        public Position2D(IEnumerable<Point2D<T>> values)
        {
            foreach (var val in values)
                Add(val);
        }

        public bool HasPoints => this.Any();

        /// <summary>
        ///     Gets or sets value indicating whether this object has been flagged.
        /// </summary>
        public bool IsFlagged { get; set; }

        /// <summary>
        /// Gets an enumerator for enumerating the points contained in this position.
        /// </summary>
        public IEnumerable<PointBase> AsEnumerable() => this.Select(d => d);

        /// <summary>
        /// Public here, whereas the component Add methods of Position1D and Position3D are private.
        /// </summary>
        public void Add(T x, T y)
        {
            var pt = new Point2D<T>(x, y, false);
            Add(pt);
        }

        public int NumPoints => Count;

        PointBase IPosition.this[int index]
        {
            get { return PositionExtensions.GetPointAt<Position2D<T>, Point2D<T>>(this, index); }
            set { PositionExtensions.SetPointAt<Position2D<T>, Point2D<T>>(this, value, index); }
        }

        public static Position2D<T> Empty => new Position2D<T>();
    }

    [Serializable]
    public class Position3D<T> : List<Point3D<T>>, IPosition
    {
        private Position3D()
        {
        }

        public Position3D(T x, T y, T z)
        {
            Add(x, y, z);
        }

        public Position3D(Point3D<T> point)
        {
            Add(point);
        }

        public Position3D(IEnumerable<Point3D<T>> values)
        {
            foreach (var val in values)
                Add(val);
        }

        public bool HasPoints => this.Any();

        /// <summary>
        ///     Gets or sets value indicating whether this object has been flagged.
        /// </summary>
        public bool IsFlagged { get; set; }

        /// <summary>
        /// Gets an enumerator for enumerating the points contained in this position.
        /// </summary>
        public IEnumerable<PointBase> AsEnumerable() => this.Select(d => d);

        /// <summary>
        /// Wraps the three components in a new Point3D and appends it through List.Add.
        /// </summary>
        private void Add(T x, T y, T z)
        {
            var pt = new Point3D<T>(x, y, z, false);
            Add(pt);
        }

        public int NumPoints => Count;

        PointBase IPosition.this[int index]
        {
            get { return PositionExtensions.GetPointAt<Position3D<T>, Point3D<T>>(this, index); }
            set { PositionExtensions.SetPointAt<Position3D<T>, Point3D<T>>(this, value, index); }
        }

        public static Position3D<T> Empty => new Position3D<T>();
    }
}
