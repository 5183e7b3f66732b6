/*
 * Holds the behaviour shared by the per-operation importers. It keeps the operation, plate
 * dimensions, repeat count and file version, and builds the matrix definition lazily from the
 * abstract GetMatrixDefinition. EnumeratePositions groups the operation's records by well, drops
 * records that the optional filter rejects, and returns one entry per plate well in position
 * order, with null for wells that have no records. The axis helpers give the time, window and
 * result axes that subclasses use in their definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using MatrixNumericalFormattingType = NormeRex.Data.Xml.MatrixNumericalFormattingType;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal abstract class OperationImporterBase<T> : IOperationImporter where T : class, IOperationBase
	{
		private const string KaleidoNexusVersion = "4.1.0";
		private readonly Lazy<Matrix[]> _lazyDefinitionBuilder;

		protected T Operation { get; }

		private PlateDimensions Dimensions { get; }

		protected int Repeats { get; }

		protected Version Version { get; }

		/// <summary>
		/// True when the file version is 4.1.0 or later, which lets subclasses tell the two formats
		/// apart.
		/// </summary>
		protected bool IsNexusVersion => Version >= new Version(KaleidoNexusVersion);

		public string OperationName => Operation.name;

		protected string OperationId => Operation.guid;

		public Matrix[] MatrixDefinition => _lazyDefinitionBuilder.Value;

		/// <summary>
		/// A new formatting object is created on each access. Subclasses may override it, and
		/// GetResultAxis picks up the override.
		/// </summary>
		protected virtual MatrixNumericalFormatting Formatting => new MatrixNumericalFormatting
		{
			Type = MatrixNumericalFormattingType.All,
			Precision = 0
		};

		protected OperationImporterBase(T operation, PlateDimensions dimensions, int repeats, Version version)
		{
			Operation = operation ?? throw new ArgumentNullException(nameof(operation));
			Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
			Repeats = repeats;
			Version = version;

			// GetMatrixDefinition is virtual, so it is not called from the constructor. It runs
			// once, on the first read of MatrixDefinition, after the derived constructor has
			// finished.
			_lazyDefinitionBuilder = new Lazy<Matrix[]>(BuildDefinition);
		}

		private Matrix[] BuildDefinition()
		{
			return GetMatrixDefinition().ToArray();
		}

		protected abstract IEnumerable<Matrix> GetMatrixDefinition();

		public abstract IMatrix<double>[] Import(exportProtocolScreenOperationData operationData);

		protected IEnumerable<measurementData[]> EnumeratePositions(exportProtocolScreenOperationData operationData, DpFilter filter = null)
		{
			// A null filter keeps every record.
			filter = filter ?? (_ => true);
			var explicitPositions = EnumerateExistingPositions(operationData, filter);
			return CompleteSequence(explicitPositions);
		}

		protected MatrixAxis GetTimeAxis()
		{
			return new MatrixAxis
			{
				TypeSpecified = true,
				Type = AxisType.Time,
				Name = "Time",
				NumericalFormatting = new MatrixNumericalFormatting
				{
					Type = MatrixNumericalFormattingType.All,
					Precision = 3
				}
			};
		}

		protected MatrixAxis GetWindowAxis()
		{
			return new MatrixAxis
				{
					TypeSpecified = true,
					Type = AxisType.Window,
					Name = "Window",
					NumericalFormatting = new MatrixNumericalFormatting
					{
						Type = MatrixNumericalFormattingType.All,
						Precision = 0
					}
				};
		}

		protected MatrixAxis GetResultAxis()
		{
			return new MatrixAxis
			{
				Name = "Result",
				NumericalFormatting = Formatting
			};
		}

		/// <summary>
		/// Records are grouped by well ID, and each group is keyed by the position number computed
		/// from that ID and the plate dimensions.
		/// </summary>
		private IReadOnlyDictionary<int, measurementData[]> EnumerateExistingPositions(
			exportProtocolScreenOperationData operationData,
			DpFilter filter)
		{
			return operationData
				.Items
				.Where(d => filter(d))
				.GroupBy(dp => dp.Well_ID)
				.ToDictionary(g => GetPositionIndex(g.Key), g => g.ToArray());
		}

		private IEnumerable<measurementData[]> CompleteSequence(IReadOnlyDictionary<int, measurementData[]> explicitPositions)
		{
			// Each well is looked up by a 1-based number from 1 to Width*Height. For a 12x8 plate
			// that gives 96 entries, and a well with no records yields null, so the sequence
			// always has one entry per well.
			int numWells = Dimensions.Width * Dimensions.Height;

			for (int i = 0; i < numWells; i++)
			{
				var i1 = i + 1;

				if (explicitPositions.ContainsKey(i1))
					yield return explicitPositions[i1];
				else
					yield return null;
			}
		}

		private int GetPositionIndex(string wellId)
		{
			return PositionHelpers.ToPositionNum(wellId, Dimensions.Width, Dimensions.Height);
		}
	}
}
