/*
 * Turns matrices into text labels. A factory picks a renderer class from the matrix type. Each
 * renderer builds on a shared generic base, which checks that the matrix has positions and then
 * joins one rendered string per position. The base settles the number formatting once, when it is
 * constructed, from the export context and the matrix. Subclasses read that formatting, the
 * culture, per-axis formatting and position ids through protected members, and only supply the
 * rendering of a single position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System.Globalization;

namespace App
{
    /// <summary>
    /// Generic renderer base. TMatrix is the matrix shape a subclass renders, while the Matrix
    /// passed to the constructor is read for its id, its formatting and its axes.
    /// </summary>
    internal abstract class MatrixRendererBase<TMatrix> : IMatrixLabeler where TMatrix : IMatrix
    {
        private readonly ExportContext context;
        private readonly Matrix matrix;
        private readonly int matrixWidth;
        private readonly MatrixNumericalFormatting formatting;

        /// <summary>
        /// Supplies the text for one position. RenderAllPositions calls it for each index from 0 to
        /// NumPositions - 1 and concatenates the results with no separator, so any spacing between
        /// positions must come from here.
        /// </summary>
        protected abstract string RenderPosition(TMatrix matrix, int positionIndex);

        protected MatrixRendererBase(ExportContext context, Matrix matrix, int matrixWidth)
        {
            this.context = context;

            if (matrix == null)
                throw new ArgumentNullException("matrix");

            this.matrix = matrix;
            this.matrixWidth = matrixWidth;
            // Runs after context and matrix are stored, because CreateMatrixFormatting reads both.
            // The formatting chosen here is kept for the renderer's lifetime.
            formatting = CreateMatrixFormatting();
        }

        protected CultureInfo Culture
        {
            get { return Context.Culture; }
        }

        private ExportContext Context
        {
            get { return context; }
        }

        protected Matrix Matrix
        {
            get { return matrix; }
        }

        protected int MatrixWidth
        {
            get { return matrixWidth; }
        }

        protected MatrixNumericalFormatting Formatting
        {
            get { return formatting; }
        }

        /// <summary>
        /// The PreciseInvariant export type overrides everything with the All formatting type.
        /// Otherwise the matrix's own formatting is used, falling back to the library default when
        /// the matrix has none.
        /// </summary>
        private MatrixNumericalFormatting CreateMatrixFormatting()
        {
            if (Context.Type == NormeRex.Data.Persistence.ExportType.PreciseInvariant)
            {
                return new MatrixNumericalFormatting
                {
                    Type = MatrixNumericalFormattingType.All
                };
            }
            return Matrix?.NumericalFormatting ?? DoubleFormatting.DefaultMatrixFormatting;
        }

        /// <summary>
        /// Uses the axis's own formatting when the matrix has axes and that axis sets one, and
        /// otherwise uses the renderer-wide Formatting.
        /// </summary>
        protected MatrixNumericalFormatting GetAxisFormatting(int axisIndex)
        {
            return Matrix.Axes?[axisIndex]?.NumericalFormatting ?? Formatting;
        }

        /// <summary>
        /// Interface entry point: a matrix that is not a TMatrix is rejected with
        /// InvalidOperationException, and any other matrix is passed on to the typed overload.
        /// </summary>
        string IMatrixLabeler.GetLabel(IMatrix matrix)
        {
            if (!(matrix is TMatrix))
                throw new InvalidOperationException("Incompatible matrix type.");

            return GetLabel((TMatrix) matrix);
        }

        public virtual string GetLabel(TMatrix matrix)
        {
            ValidatePositions(matrix);
            return RenderAllPositions(matrix);
        }

        /// <summary>
        /// Throws when the matrix yields no elements. The message names the id of the matrix given
        /// to the constructor, not of the argument.
        /// </summary>
        protected void ValidatePositions(TMatrix matrix)
        {
            if (!matrix.AsEnumerable().Any())
                throw new ArgumentException("The matrix " + Matrix.Id + " has no positions.");
        }

        protected string RenderAllPositions(TMatrix matrix)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < matrix.NumPositions; ++i)
            {
                sb.Append(RenderPosition(matrix, i));
            }

            return sb.ToString();
        }

        protected string JoinTokens(IEnumerable<string> vals)
        {
            return string.Join(" ", vals);
        }

        /// <summary>
        /// A missing value renders as a dash. A present value uses the renderer-wide formatting and
        /// the export culture, not any per-axis formatting.
        /// </summary>
        protected string FormatPoint(Point1D<double> val)
        {
            if (!val.HasValue)
                return "-";

            return DoubleFormatting.Format(val.Value, Formatting, Culture);
        }

        /// <summary>
        /// Maps a linear position index to an id using the width given at construction.
        /// </summary>
        protected string GetPositionId(int index)
        {
            return PositionHelpers.GetPositionId(index, MatrixWidth);
        }
    }

    /// <summary>
    /// Chooses the renderer class for a matrix from its type and gives each renderer the export
    /// context and the width of the supported measurements.
    /// </summary>
    internal class MatrixRendererFactory
    {
        private readonly SupportedMeasurements measurements;
        private readonly ExportContext context;

        public MatrixRendererFactory(SupportedMeasurements measurements, ExportContext context)
        {
            if (measurements == null)
                throw new ArgumentNullException("measurements");
            this.measurements = measurements;

            this.context = context ?? throw new ArgumentNullException("context");
        }

        private SupportedMeasurements Measurements
        {
            get { return measurements; }
        }

        private ExportContext Context
        {
            get { return context; }
        }

        private int MatrixWidth
        {
            get { return Measurements.Width; }
        }

        public IMatrixLabeler[] CreateRenderers(IEnumerable<Matrix> matrices)
        {
            // Builds every renderer at once through ToArray, so an unsupported type anywhere in
            // the sequence throws before any renderer is returned.
            return matrices.Select(CreateRenderer).ToArray();
        }

        public IMatrixLabeler CreateRenderer(Matrix matrix)
        {
            switch (matrix.Type)
            {
                case MatrixType.Endpoint:
                    return new DoubleMatrixFormatter(Context, matrix, MatrixWidth);

                case MatrixType.Kinetics:
                case MatrixType.Spectral:
                case MatrixType.ZFocusScan:
                    return new MatrixFormatter(Context, matrix, MatrixWidth);

                case MatrixType.Scan:
                    return new Matrix3DExporter(Context, matrix, MatrixWidth);

                case MatrixType.Field:
                    return new StringMatrixFormatter(Context, matrix, MatrixWidth);

                // Types with no renderer case throw NotSupportedException naming the type.
                default:
                    throw new NotSupportedException(string.Format("{0} is not supported.", matrix.Type));
            }
        }
    }
}
