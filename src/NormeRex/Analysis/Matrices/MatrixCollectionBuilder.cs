/*
 * Assembles a matrix collection from a transform analysis. Raw matrices are matched to the
 * supported measurement definitions and registered first. Then every output matrix of each
 * transform is built and registered. Both builders share the one collection created in Build, and
 * each call to Build starts a new collection. Custom names go to raw matrices by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assays;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Matrices
{
	public class MatrixCollectionBuilder
	{
		private readonly SupportedMeasurements measurements;
		private readonly MatrixTransformAnalysis mta;
		private readonly IReadOnlyList<string> customMatrixNames;
		/// <summary>
		/// Keyed by each definition's Id, or by its Name when the Id is null; ToDictionary throws
		/// if two definitions end up with the same key.
		/// </summary>
		private readonly Dictionary<string, Matrix> definitions;

		private MatrixCollection matrixCollection;
		private RawMatrixBuilder rawMatrixFactory;
		private OutputMatrixBuilder outputMatrixFactory;
		
		public MatrixCollectionBuilder(SupportedMeasurements measurements, MatrixTransformAnalysis mta,
			IEnumerable<string> customMatrixNames = null)
		{
			this.measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
			this.mta = mta ?? throw new ArgumentNullException(nameof(mta));
			this.customMatrixNames = (customMatrixNames ?? Enumerable.Empty<string>()).ToArray();
			definitions = Measurements.GetAllMatrices().ToDictionary(m => m.Id ?? m.Name);
		}

		private SupportedMeasurements Measurements => measurements;
		private MatrixTransformAnalysis Mta => mta;
		private IReadOnlyList<string> CustomMatrixNames => customMatrixNames;
		private Dictionary<string, Matrix> Definitions => definitions;

		private MatrixCollection MatrixCollection { get => matrixCollection; set => matrixCollection = value; }
		private RawMatrixBuilder RawMatrixFactory { get => rawMatrixFactory; set => rawMatrixFactory = value; }
		private OutputMatrixBuilder OutputMatrixFactory { get => outputMatrixFactory; set => outputMatrixFactory = value; }

		public IMatrixCollection Build()
		{
			// Each call makes a new collection, and the two builders below are bound to this
			// instance, so they must be created after it.
			MatrixCollection = new MatrixCollection(Mta.Matrices);
			RawMatrixFactory = new RawMatrixBuilder(MatrixCollection);
			var failureFlagLabel = Mta.Transforms?.FlagLabel;
			OutputMatrixFactory = new OutputMatrixBuilder(MatrixCollection, failureFlagLabel);
			AddAll();
			return MatrixCollection;
		}

		private void AddAll()
		{
			// Both sequences are lazy, so a failed lookup throws partway through registration,
			// after earlier matrices are already registered.
			foreach (var builder in RawMatrices().Concat(TransformMatrices()))
				MatrixCollection.Register(builder);
		}

		private IEnumerable<MatrixFacade> TransformMatrices()
		{
			var transforms = Mta.Transforms?.Transform ?? Enumerable.Empty<Transform>();
			foreach (var transform in transforms)
			{
				foreach (var om in transform.Matrices.Output)
					yield return OutputMatrixFactory.Build(om, transform);
			}
		}

		/// <summary>
		/// Returns null when fewer custom names than raw matrices were supplied.
		/// </summary>
		private string CustomName(int index) => customMatrixNames.ElementAtOrDefault(index);

		private Matrix FindMatrix(string id, string name)
		{
			Matrix definition;
			if (!Definitions.ContainsKey(id))
			{
				definition = FindByIdOrName(id, name);
				if (definition == null)
					throw new InvalidOperationException("Raw matrix is not specified for " + id + ".");
			}
			else
				definition = Definitions[id];

			return definition;
		}

		private Matrix FindByIdOrName(string id, string name)
		{
			// When a name is given, the search matches on name alone and ignores the id.
			var definition = String.IsNullOrEmpty(name) ?
				Definitions.Values.FirstOrDefault(m => m.Id == id) :
				Definitions.Values.FirstOrDefault(m => m.Name == name);
			if (definition != null)
				return definition;

			// Only the id Raw1 falls back to the definition keyed Raw; for example, a raw entry
			// Raw1 with no match by id or name resolves to Raw.
			if (id != "Raw1")
				return null;

			id = "Raw";
			if (!Definitions.ContainsKey(id))
				return null;

			return Definitions[id];
		}

		private IEnumerable<MatrixFacade> RawMatrices()
		{
			var i = 0;
			foreach (var raw in Mta.Raw)
			{
				var matrix = FindMatrix(raw.Id, raw.Name);
				var mb = RawMatrixFactory.Build(raw, matrix, CustomName(i++));
				yield return mb;
			}
		}
	}
}
