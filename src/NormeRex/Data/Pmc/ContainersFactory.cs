using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Provides functions to ease creation of containers containing data, as
    /// selected from the views.
    /// </summary>
    public static class ContainersFactory
    {
        /// <summary>
        /// Creates a new <see cref="Containers{T}"/> holding a 1D matrix
        /// containing a single T-valued value point.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataPoints">The data to add to the <see cref="Containers{T}"/>.</param>
        /// <returns></returns>
        public static Containers<T> CreateSingleContainerSingleMatrixSinglePoint<T>(IEnumerable<T> dataPoints)
        {
            // Each value becomes its own one-point position, so the matrix holds as many positions
            // as the sequence has items; the matrix gets the default name.
            var containers = new Containers<T>(new Container<T>(new Matrix1D<T>(dataPoints.Select(x => new Position1D<T>(x)))));

            return containers;
        }

        /// <summary>
        /// Creates a new <see cref="Containers{T}"/> holding multiple 1D matrices,
        /// each containing single T-valued value points.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="matricesDataPoints">The data to add to the <see cref="Containers{T}"/>.</param>
        /// <returns></returns>
        public static Containers<T> CreateSingleContainerMultiMatrixSinglePoint<T>(IEnumerable<IEnumerable<T>> matricesDataPoints)
        {
            // Each inner sequence becomes one 1D matrix, so three inner sequences give one
            // container holding three matrices.
            var containers = new Containers<T>(
                new Container<T>(
                    matricesDataPoints.Select(matrixDataPoints => new Matrix1D<T>(CreatePositions(matrixDataPoints).ToList()))
                    ));

            return containers;
        }

        private static IEnumerable<Position1D<T>> CreatePositions<T>(IEnumerable<T> values)
        {
            return values.Select(value => new Position1D<T>(value));
        }

        /// <summary>
        /// Creates a new <see cref="Containers{T}"/> holding a 2D matrix
        /// containing a single plateau of data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="kineticData">Kinetic data to add to the <see cref="Containers{T}"/>.</param>
        /// <returns></returns>
        public static Containers<T> CreateSingleContainerSingleMatrixKinetics<T>(IEnumerable<IEnumerable<Tuple<T, T>>> kineticData)
        {
            // Each outer item is one position and each inner pair is one kinetic point, with Item1
            // as X and Item2 as Y, kept in input order.
            var position = new List<Position2D<T>>();

            /* For each positon, add data to it */
            foreach (var posData in kineticData)
            {
                var points = new List<Point2D<T>>();
                foreach (var point in posData)
                    points.Add(new Point2D<T>(point.Item1, point.Item2));
                position.Add(new Position2D<T>(points));
            }

            var containers = new Containers<T>(new Container<T>(new Matrix2D<T>(position)));

            return containers;
        }

        /// <summary>
        /// Creates a new <see cref="Containers{T}"/> holding a 3D matrix
        /// containing a single plateau of data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="positionWidth">The width of the plateau.</param>
        /// <param name="positionHeight">The height of the plateau.</param>
        /// <returns></returns>
        public static Containers<double> CreateSingleContainerSingleMatrixXYZ(IEnumerable<IEnumerable<Tuple<double, double>>> data, int positionWidth, int positionHeight)
        {
            var position = new List<Position3D<double>>();

            var plateauPositions = new List<Point2D<double>>();
            // Grid coordinates are 1-based and filled row by row, so a width of 3 gives (1,1),
            // (2,1), (3,1), (1,2) and so on.
            for (var yy = 1; yy <= positionHeight; yy++)
            {
                for (var xx = 1; xx <= positionWidth; xx++)
                {
                    plateauPositions.Add(new Point2D<double>(xx, yy));
                }
            }

            foreach (var pxData in data)
            {
                // Only Item2 of each pair is used, as the Z value; Item1 is ignored and X and Y
                // come from the grid slot at the same index.
                var array = pxData.ToArray();

                var assayData = new List<Point3D<double>>();

                // A pixel sequence longer than width times height runs past the grid list and
                // throws ArgumentOutOfRangeException; a shorter one leaves the trailing grid slots
                // without points.
                for (var pp = 0; pp < array.Length; pp++)
                {
                    assayData.Add(new Point3D<double>(plateauPositions[pp].X, plateauPositions[pp].Y, array[pp].Item2));
                }

                position.Add(new Position3D<double>(assayData));
            }

            var containers = new Containers<double>(
                new Container<double>(new Matrix3D<double>(position, positionWidth, positionHeight, string.Empty)));

            return containers;
        }

        /// <summary>
        /// Creates a new <see cref="Containers{T}"/> holding a 1D matrix
        /// containing multiple positions containing a single value point.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataPoints">The data to add to the <see cref="Containers{T}"/>.</param>
        /// <returns></returns>
        public static Containers<T> CreateSingleContainerSingleMatrixMultiPoints<T>(IEnumerable<IEnumerable<T>> dataPoints)
        {
            // Unlike the single-point factory, each inner sequence is handed whole to one
            // Position1D, giving one position per inner sequence.
            var containers = new Containers<T>(
                new Container<T>(new Matrix1D<T>(dataPoints.Select(values => new Position1D<T>(values)))));

            return containers;
        }
    }
}
