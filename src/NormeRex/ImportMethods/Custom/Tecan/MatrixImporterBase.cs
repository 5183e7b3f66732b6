/*
 * Base for the matrix readers. It holds the plate measurements and turns a sparse map of parsed
 * wells into a full, index-ordered sequence. Import receives the block's start row by reference,
 * and derived readers move it past what they consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal abstract class MatrixImporterBase : WorkbookReaderBase
    {
        public abstract IMatrix<double> Import(ref int row);

        protected SupportedMeasurements Measurements { get; }

        protected int Width => Measurements.Width;

        protected int Height => Measurements.Height;

        protected MatrixImporterBase(Worksheet worksheet, SupportedMeasurements measurements)
            : base(worksheet)
        {
            Measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
        }

        /// <summary>
        /// For indices 0 to the well count minus one, uses the parsed position where one exists and
        /// otherwise a fresh empty one from the factory.
        /// </summary>
        protected IEnumerable<T> EnumeratePositions<T>(IReadOnlyDictionary<int, T> existing, Func<T> getEmpty)
            where T : IPosition =>
            Enumerable.Range(0, Measurements.GetNumWells())
                .Select(i => existing.ContainsKey(i) ? existing[i] : getEmpty());
    }
}
