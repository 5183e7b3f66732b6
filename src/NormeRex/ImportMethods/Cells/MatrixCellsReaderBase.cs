/*
 * Shared base for matrix readers. It holds the spreadsheet reader, target matrix, plate
 * dimensions, optional used-position count and typed references, and supplies helpers that
 * subclasses combine in Read. Values are fetched by reference, joined with single spaces into
 * lines, and padded with "-" or trimmed to fit the plate.
 */
using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Xml;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
	internal abstract class MatrixCellsReaderBase<T> : IMatrixCellsReader where T : MatrixReferencesBase
	{
		/// <summary>
		/// Compares references by Index only, letting subclasses drop duplicate indexes before
		/// building dictionaries.
		/// </summary>
		protected static IEqualityComparer<DataReferenceBase> Comparer { get; } = new IndexComparer();

		private ExcelReader Reader { get; }
		protected Matrix Matrix { get; }
		protected PlateDimensions Dimensions { get; }
		private int? UsedPositionsCount { get; }
		protected T References { get; }
		protected int Width => Dimensions.Width;
		protected int Height => Dimensions.Height;

		protected MatrixCellsReaderBase(ExcelReader reader, Matrix matrix, PlateDimensions dimensions, int? usedPositionsCount, T references)
		{
			Reader = reader ?? throw new ArgumentNullException(nameof(reader));
			Matrix = matrix ?? throw new ArgumentNullException(nameof(matrix));
			Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
			UsedPositionsCount = usedPositionsCount;
			References = references ?? throw new ArgumentNullException(nameof(references));
		}

		public abstract IEnumerable<string> Read();

		/// <summary>
		/// The name is the name-reference cells joined by spaces, falling back first to the matrix
		/// name and then to its id through GetValueOrDefault.
		/// </summary>
		protected string ReadMatrixName() =>
			Merge(ReadReference(References.NameReference)).GetValueOrDefault(Matrix.Name).GetValueOrDefault(Matrix.Id);

		protected string Merge(IEnumerable<string> data) => string.Join(" ", data);

		protected string FirstOrEmpty(IEnumerable<string> data) => data.FirstOrDefault().GetValueOrDefault("-");

		protected IEnumerable<string> ReadReference(string reference)
		{
			// A null or empty reference reads as no values and never reaches the spreadsheet
			// reader.
			if (string.IsNullOrEmpty(reference))
			{
				return Enumerable.Empty<string>();
			}

			return Reader.ReadCellsData(reference);
		}

		protected IEnumerable<string> ComplementPositions(IEnumerable<string> data)
		{
			// Without a used-position count, values pass through unchanged.
			if (!UsedPositionsCount.HasValue)
			{
				return data;
			}

			int dataSize = Dimensions.GetSize(), validData = UsedPositionsCount.Value;

			var values = data.ToArray();
			int used = values.Length;

			// Short lists are padded with "-" up to the used count; for example, a used count of
			// 40 with 35 values adds 5 dashes.
			if (used <= validData)
			{
				return values.Concat(EnumerateEmpty(validData - used));
			}

			// At or beyond full plate size, the list is cut to plate size: 96 positions, used
			// count 40 and 100 values keep 96.
			if (used >= dataSize)
			{
				return values.Take(dataSize);
			}

			// Between the used count and plate size, only the used count is kept: 60 values with
			// used count 40 and size 96 keep 40.
			return values.Take(validData);
		}

		/// <summary>
		/// Pads with "-" and cuts to exactly count items; two values with count 4 join as "a b -
		/// -".
		/// </summary>
		protected IEnumerable<string> ComplementPositions(IEnumerable<string> data, int count) => 
			data.Concat(Enumerable.Repeat("-", count)).Take(count);

		private static IEnumerable<string> EnumerateEmpty(int n) => Enumerable.Repeat("-", n);

		private class IndexComparer : IEqualityComparer<DataReferenceBase>
		{
			public bool Equals(DataReferenceBase x, DataReferenceBase y)
			{
				// Two nulls are equal; a null and a non-null are not.
				if (x is null || y is null)
				{
					return x == y;
				}

				return x.Index == y.Index;
			}

			public int GetHashCode(DataReferenceBase obj) => obj.Index;
		}
	}
}
