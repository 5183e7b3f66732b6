/*
 * Turns container-and-matrix measurement data into text. The constructor fixes the container
 * header text and a renderer factory from the measurements and export settings. FormatContainers
 * builds the renderers once from the first matrix of the first container. Then, for every
 * container, it writes an optional header and, for each matrix, an optional name line followed by
 * that matrix's rendered text. FormatMatrix renders one matrix with the renderer picked by index,
 * and GetMatrices chooses numeric or field definitions from the matrix's runtime kind.
 */
using System;

namespace App
{
	using System.Text;
	using NormeRex.Data;
	using NormeRex.Data.Persistence;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	internal class ContainerTextFormatter
	{
		private readonly SupportedMeasurements _measurements;
		private readonly ExportContext _context;
		private readonly string _containerNameBase;
		private readonly MatrixRendererFactory _formatterFactory;

		public ContainerTextFormatter(
			SupportedMeasurements measurements,
			ExportContext context
		)
		{
			if (measurements == null)
				throw new ArgumentNullException("measurements");
			_measurements = measurements;
			_context =
				context
				?? throw new ArgumentNullException(paramName: "context");
			// Computed once here so every container header reuses the same base text.
			_containerNameBase = ContainerNamingHelper.GetContainerName(
				Measurements.UsePlexContainers,
				false
			);
			_formatterFactory = new MatrixRendererFactory(
				Measurements,
				Context
			);
		}

		///<summary> Gets the measurements to format.</summary>
		private SupportedMeasurements Measurements
		{
			get { return _measurements; }
		}

		private ExportContext Context
		{
			get { return _context; }
		}

		private string ContainerNameBase
		{
			get { return _containerNameBase; }
		}

		private MatrixRendererFactory FormatterFactory
		{
			get { return _formatterFactory; }
		}

		///<summary> Converts the Plex measurement data into a string.</summary>
		public string FormatContainers(IContainers containers)
		{
			// Needs at least one container holding at least one matrix, because the renderers are
			// built from containers[0][0]; every container then shares them, indexed by matrix
			// position.
			IMatrixLabeler[] formatters = CreateFormatters(
				containers
			);

			// With two containers the headers read as the base name followed by 1 and 2; a single
			// container gets a header only when the context asks for it.
			bool showContainerNames =
				Context.ShowSingleContainerName || containers.Count > 1;

			var stringBuilder = new StringBuilder();
			for (int container = 0; container < containers.Count; container++)
			{
				if (showContainerNames)
					stringBuilder.AppendLine($"{ContainerNameBase} {container + 1}");

				IContainer containerN = containers[container];
				for (int matrix = 0; matrix < containerN.Count; matrix++)
				{
					stringBuilder.Append(
						GetMatrixNameLine(containers, matrix)
					);
					var matrixN = containerN[matrix];
					stringBuilder.Append(formatters[matrix].GetLabel(matrixN));
				}
			}

			// TrimEnd drops the newline left by the last rendered matrix.
			return stringBuilder.ToString().TrimEnd();
		}

		private string GetMatrixNameLine(
			IContainers containers,
			int matrixIndex
		)
		{
			if (Context.ShowSingleMatrixName || containers.NumMatrices > 1)
			{
				return StringConcatTwo.Concat(
					PmcExtensions.GetContainerName(
						containers,
						matrixIndex,
						Context
					),
					Environment.NewLine
				);
			}
			else
			{
				return "";
			}
		}

		/// <summary>Converts the matrix into a string.</summary>
		/// <param name="matrix">Data to stringify.</param>
		/// <param name="matrixIndex">Index of a matrix within a file.</param>
		public string FormatMatrix(IMatrix matrix, int matrixIndex)
		{
			if (matrix == null)
				throw new ArgumentNullException("matrix");

			// An index outside the chosen definition array throws IndexOutOfRangeException.
			var formatter = FormatterFactory.CreateRenderer(
				GetMatrices(matrix)[
					matrixIndex
				]
			);
			return formatter.GetLabel(matrix);
		}

		private IMatrixLabeler[] CreateFormatters(IContainers containers)
		{
			return FormatterFactory.CreateRenderers(
				GetMatrices(containers[0][0])
			);
		}

		private Matrix[] GetMatrices(IMatrix matrix)
		{
			if (IMatrixDoubleCaster.AsIMatrix(matrix) != null)
				return Measurements.Matrices;

			if (MatrixStringCaster.AsMatrixString(matrix) != null)
				return Measurements.FieldMatrices;

			throw new NotSupportedException("The matrix type is not supported.");
		}
	}
}
