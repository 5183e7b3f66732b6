/*
 * Runs k-means clustering on pairs of values taken from the same position in two input matrices,
 * and writes a cluster label for each pair into an output built from the left input. Settings
 * validation must run before execution, because it sets the cluster count that execution reads.
 * Execution collects usable pairs into an index-sorted list and rejects a cluster count above the
 * number of pairs. It then fits the model on a two-column table and relabels the clusters 1 to k
 * by the ascending first coordinate of their centers, before writing the labels back by index.
 */
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using Extreme.Statistics.Multivariate;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Transforms
{
	public class ClusterAnalysis : DualEndpointInputBase
	{
		public ClusterAnalysis(Transform transform, NormeRex.PlugIns.ITransformContext transformContext) : base(transform, transformContext) { }

		#region Settings

		/// <summary>
		/// Set only by a successful ValidateSettings, so it holds a value above 1 once execution
		/// starts.
		/// </summary>
		private int ClusterCount { get; set; }

		protected override bool ValidateSettings(out string errorMessage)
		{
			if (!base.ValidateSettingsOfType<TransformSettingsClusterAnalysis>(out errorMessage))
				return false;

			var settings = Transform.Settings?.Item as TransformSettingsClusterAnalysis;
			var clusterCount = settings == null ? string.Empty : settings.ClusterCount;
			if (!TryEvaluateInteger(clusterCount, out var value))
			{
				errorMessage = $"The specified number of clusters ({clusterCount}) must evaluate to an integer greater than 1.";
				TransformLogger.Write(errorMessage, CalculationLogLevel.Error);
				return false;
			}

			this.ClusterCount = value;
			return true;
		}

		private bool TryEvaluateInteger(string value, out int result)
		{
			result = 0;
			// The evaluator signals failure with a non-empty message; a null or empty message
			// means x holds the evaluated value.
			if (!string.IsNullOrEmpty(GetEvaluator().TryEvaluateInCurrentCulture(value, out var x)))
				return false;

			// A count of 1 or less is rejected: "3" gives 3 and succeeds, while "1" fails.
			result = (int)x;
			return result > 1;
		}

		#endregion

		protected override Matrix1D<double> ExecutePrivate(Matrix1D<double> left, Matrix1D<double> right)
		{
			var data = CollateMatrices(left, right);
			ThrowIfMoreClustersThanAvailablePoints(data);
			var predictions = GetClusterPredictions(data);

			return CreateOutputMatrix(left, data, predictions);
		}

		private void ThrowIfMoreClustersThanAvailablePoints(SortedList<int, ClusterPoint> data)
		{
			// Equal counts are allowed: 4 clusters over 4 points passes, while 5 clusters over 4
			// points logs and throws.
			if (ClusterCount <= data.Count)
				return;

			var message = $"K-Means Cluster Analysis could not be performed. " +
			              $"The number of clusters ({ClusterCount}) must be " +
			              $"less than or equal to the number of valid input points ({data.Count}).";
			TransformLogger.Write(message, CalculationLogLevel.Error);
			throw GetInvalidTransformConfigurationException(message);
		}

		private Matrix1D<double> CreateOutputMatrix(Matrix1D<double> left, SortedList<int, ClusterPoint> data, int[] predictions)
		{
			var output = GetOutputMatrixFactory().Create<Matrix1D<double>>(left);
			// predictions[i] came from data.Values[i], so it belongs at data.Keys[i]; positions
			// skipped during collation keep whatever the factory created.
			for (var i = 0; i < data.Count; i++)
				output[data.Keys[i]] = new Position1D<double>(predictions[i]);

			return output;
		}

		private int[] GetClusterPredictions(SortedList<int, ClusterPoint> data)
			{
				TransformLogger.Write($"Performing K-Means Cluster analysis for {data.Count} points and {ClusterCount} clusters.", CalculationLogLevel.Summary);
				var tableData = CreateData(data.Values);
				var model = PerformClustering(tableData);
				var indexToPredictedIndex = GetOrderedClusterIndices(model);
				TransformLogger.Write($"K-Means Cluster analysis has completed.", CalculationLogLevel.Summary);

				// Raw model indices become ordered labels: predictions [2,0,2] with the mapping
				// {0→1, 1→2, 2→3} become [3,1,3].
				return model.Predictions.Select(prediction => indexToPredictedIndex[prediction]).ToArray();
			}

		private SortedList<int, ClusterPoint> CollateMatrices(Matrix1D<double> left, Matrix1D<double> right)
			=> new SortedList<int, ClusterPoint>(GetAllUsedIndices_Enum(left, right).ToDictionary(t => t.Index, t => t.Pair));

		private IEnumerable<(int Index, ClusterPoint Pair)> GetAllUsedIndices_Enum(Matrix1D<double> left, Matrix1D<double> right)
		{
			foreach (var index in GetAllUsedPositions())
			{
				var l = left[index];
				var r = right[index];
				// Positions where either side is flagged or empty are left out of clustering and
				// of the output writes.
				if (l.IsFlaggedOrEmpty() || r.IsFlaggedOrEmpty())
					continue;

				// Only the first value at each position is clustered.
				var vx = GetVariable(l.First(), l);
				var vy = GetVariable(r.First(), r);
				if (vx.IsFlagged || vy.IsFlagged)
					continue;

				yield return (Index: index, Pair: new ClusterPoint(vx.Value, vy.Value));
			}
		}

		private Dictionary<int, int> GetOrderedClusterIndices(KMeansClusterAnalysis model)
		{
			var clusters = model.Clusters;
			// Labels run from 1 to k in ascending order of each center's first coordinate: if
			// centers 0, 1 and 2 have first coordinates 5, -1 and 2, they map to 3, 1 and 2.
			return clusters.OrderBy(cluster => cluster.Center[0]).Select((cluster, i) => new {cluster.Index, Mapped = i + 1}).ToDictionary(t => t.Index, t => t.Mapped);
		}

		private KMeansClusterAnalysis PerformClustering(Matrix<double> tableData)
		{
			var model = new KMeansClusterAnalysis(tableData, ClusterCount)
			{
				InitializationMethod = default(KMeansInitializationMethod),
				Standardize = true
			};

			model.Fit();

			return model;
		}

		private Matrix<double> CreateData(IList<ClusterPoint> data)
		{
			// Column 0 holds left values and column 1 holds right values, with one row per point
			// in index order.
			var tableData = Extreme.Mathematics.Matrix.Create<double>(data.Count, 2);
			for (var i = 0; i < tableData.RowCount; i++)
			{
				tableData[i, 0] = data[i].X;
				tableData[i, 1] = data[i].Y;
			}

			return tableData;
		}

		/// <summary>
		/// Immutable pair holding the left value as X and the right value as Y.
		/// </summary>
		private readonly struct ClusterPoint
		{
			private readonly double _x;
			private readonly double _y;

			public ClusterPoint(double x, double y)
			{
				_x = x;
				_y = y;
			}

			public double X => _x;

			public double Y => _y;
		}
	}
}
