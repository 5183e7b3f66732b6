// Stand-in for the outside numerics library (Extreme.Statistics.Multivariate), handing the numerical work on to MathNet.Numerics.
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using MN = MathNet.Numerics.LinearAlgebra;

namespace Extreme.Statistics.Multivariate
{
    /// <summary>
    /// k-means cluster analysis of the rows of a data matrix (Lloyd's algorithm, k-means++
    /// starts). The starts are drawn from fixed seeds, so the same data always gives the same
    /// clusters; of several starts the one with the least within-cluster sum of squares is kept.
    /// </summary>
    public class KMeansClusterAnalysis
    {
        private const int Starts = 10;
        private const int MaxIterations = 300;
        private readonly Matrix<double> _data;
        private readonly int _clusterCount;

        public KMeansClusterAnalysis(Matrix<double> data, int clusterCount)
        {
            _data = data;
            _clusterCount = clusterCount;
        }

        public KMeansInitializationMethod InitializationMethod { get; set; }

        /// <summary>
        /// Whether each column is scaled to mean 0 and standard deviation 1 before clustering.
        /// </summary>
        public bool Standardize { get; set; }

        /// <summary>
        /// For each row of the data, the index of its cluster.
        /// </summary>
        public int[] Predictions { get; private set; }

        public IList<KMeansCluster> Clusters { get; private set; }

        public void Fit()
        {
            var points = Rows();
            if (points.Length < _clusterCount)
            {
                throw new InsufficientDataException($"{_clusterCount} clusters need at least as many observations; there are {points.Length}.");
            }

            int[] bestAssignment = null;
            MN.Vector<double>[] bestCenters = null;
            var bestCost = double.PositiveInfinity;
            for (var seed = 0; seed < Starts; seed++)
            {
                var centers = PlusPlusCenters(points, new Random(seed));
                var assignment = Lloyd(points, centers);
                var cost = points.Select((point, i) => (point - centers[assignment[i]]).DotProduct(point - centers[assignment[i]])).Sum();
                if (cost < bestCost)
                {
                    bestCost = cost;
                    bestAssignment = assignment;
                    bestCenters = centers;
                }
            }

            Predictions = bestAssignment;
            Clusters = bestCenters
                .Select((center, k) => new KMeansCluster(k, center.ToArray()))
                .ToList();
        }

        private MN.Vector<double>[] Rows()
        {
            var matrix = MN.Matrix<double>.Build.Dense(_data.RowCount, _data.ColumnCount, (i, j) => _data[i, j]);
            if (Standardize)
            {
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    var column = matrix.Column(j);
                    var mean = MathNet.Numerics.Statistics.Statistics.Mean(column);
                    var deviation = MathNet.Numerics.Statistics.Statistics.StandardDeviation(column);
                    matrix.SetColumn(j, deviation > 0 ? (column - mean) / deviation : column - mean);
                }
            }

            return matrix.EnumerateRows().ToArray();
        }

        private MN.Vector<double>[] PlusPlusCenters(MN.Vector<double>[] points, Random random)
        {
            var centers = new List<MN.Vector<double>> { points[random.Next(points.Length)] };
            while (centers.Count < _clusterCount)
            {
                var distances = points.Select(p => centers.Min(c => (p - c).DotProduct(p - c))).ToArray();
                var total = distances.Sum();
                var index = 0;
                if (total > 0)
                {
                    var target = random.NextDouble() * total;
                    for (var sum = distances[0]; sum < target && index < points.Length - 1; sum += distances[++index])
                    {
                    }
                }
                else
                {
                    index = random.Next(points.Length);
                }

                centers.Add(points[index]);
            }

            return centers.Select(c => c.Clone()).ToArray();
        }

        /// <summary>
        /// Assigns each point to its nearest center and moves each center to the mean of its
        /// points until no assignment changes. A cluster left empty takes the point farthest from
        /// its center.
        /// </summary>
        private int[] Lloyd(MN.Vector<double>[] points, MN.Vector<double>[] centers)
        {
            var assignment = new int[points.Length];
            for (var iteration = 0; iteration < MaxIterations; iteration++)
            {
                var changed = iteration == 0;
                for (var i = 0; i < points.Length; i++)
                {
                    var nearest = Nearest(points[i], centers);
                    if (nearest != assignment[i])
                    {
                        assignment[i] = nearest;
                        changed = true;
                    }
                }

                if (!changed)
                {
                    break;
                }

                for (var k = 0; k < centers.Length; k++)
                {
                    var members = Enumerable.Range(0, points.Length).Where(i => assignment[i] == k).ToArray();
                    if (members.Length == 0)
                    {
                        var farthest = Enumerable.Range(0, points.Length)
                            .OrderByDescending(i => (points[i] - centers[assignment[i]]).L2Norm()).First();
                        assignment[farthest] = k;
                        members = new[] { farthest };
                    }

                    centers[k] = members.Select(i => points[i]).Aggregate((a, b) => a + b) / members.Length;
                }
            }

            return assignment;
        }

        private static int Nearest(MN.Vector<double> point, MN.Vector<double>[] centers)
        {
            var best = 0;
            var bestDistance = double.PositiveInfinity;
            for (var k = 0; k < centers.Length; k++)
            {
                var distance = (point - centers[k]).L2Norm();
                if (distance < bestDistance)
                {
                    best = k;
                    bestDistance = distance;
                }
            }

            return best;
        }
    }
}
