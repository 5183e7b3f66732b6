/*
 * Turns raw plate-reader text into one container of double matrices per plate. The line-based path
 * groups trimmed lines into MatrixGroup plates, split by container keywords, and matrices, split
 * by name lines. It validates each finished plate against the first one and converts it through
 * CreateContainer. The string Parse instead lets RawDataParser.ParseRawData do the grouping, then
 * converts each plate. CreateContainer either follows a layout or derives width, height and
 * SupportedMeasurements from the parsed matrices. For racks, ManipulatePoints pads shorter
 * matrices so every matrix ends up with the same position count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Persistence.Models;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Persistence
{
	public class RawPmcParser : IPmcParser
	{
		/// <summary>
		/// Returned as the error message when rack measurements meet multiplex input or more than
		/// one plate.
		/// </summary>
		private const string StringRackLayoutsDoNotSupportMultiplex = "Rack layouts do not support multiplex data.";
		private const string StringRackLayoutsDoNotSupportMultiplePlate = "Rack layouts do not support multiple plate data.";
		private readonly CultureInfo _cultureInfo;
		/// <summary>
		/// Shares the parser's culture and serves keyword detection, line pattern matching, plate
		/// validation and whole-text parsing.
		/// </summary>
		private readonly RawDataParser _matrixDataBuilder;

		public RawPmcParser(CultureInfo cultureInfo)
		{
			_cultureInfo = cultureInfo;
			_matrixDataBuilder = new RawDataParser(cultureInfo);
		}

		/// <inheritdoc />
		public Containers<double> Parse(IEnumerable<string> lines, SupportedMeasurements measurements, BaseLayout layout, List<DataPointReference> dataPointReferences, bool denyMultiplePlate)
		{
			// The private overload reports problems through an error string, which is turned into
			// an exception here; unrecognized lines still surface as a FormatException from inside
			// it.
			var containers = Parse(lines, measurements, layout, denyMultiplePlate, out var plateNames, out _, out var error);
			if (!string.IsNullOrWhiteSpace(error))
			{
				throw new PmcParserException($"The input does not contain a valid data. {error}", MessageImportance.High);
			}

			FlaggedPointHandler.ApplyFlaggedPoints(containers, dataPointReferences);

			return new Containers<double>(containers, plateNames);
		}

		/// <inheritdoc />
		public Containers<double> ParseUnconstrained(IEnumerable<string> lines, SupportedMeasurements unrestrictedMeasurements, out SupportedMeasurements resolvedMeasurements)
		{
			// With no layout and multiple plates allowed, the caller gets back the measurements
			// rebuilt from the data itself.
			var containers = Parse(lines, unrestrictedMeasurements, null, false, out var plateNames, out resolvedMeasurements, out var error);
			if (!string.IsNullOrWhiteSpace(error))
			{
				throw new PmcParserException($"The input does not contain a valid data. {error}", MessageImportance.High);
			}

			return new Containers<double>(containers, plateNames);
		}

		private List<Container<double>> Parse(IEnumerable<string> lines, SupportedMeasurements measurements, BaseLayout layout, bool denyMultiplePlate, out List<string> plateNames, out SupportedMeasurements resolvedMeasurements, out string errorMessage)
		{
			// Matrix dimensions come from the layout first, then from measurements that define
			// wells, otherwise the parser starts unsized.
			var matrixParser = layout != null
				? new PmcMatrixParser(_cultureInfo, layout.Width, layout.Height)
				: measurements != null && measurements.GetNumWells() > 0
					? new PmcMatrixParser(_cultureInfo, measurements.Width, measurements.Height)
					: new PmcMatrixParser(_cultureInfo);

			var isRack = measurements?.IsRack ?? false;
			// Nullable flag where null means not yet known; DetectContainerKeyword receives it by
			// ref and may set it while lines are read.
			var supportedMeasurementsUsePlexContainers = measurements?.UsePlexContainers;

			resolvedMeasurements = null;
			var plateIndex = 0;
			var matrixIndex = 0;
			var containers = new List<Container<double>>();
			plateNames = new List<string>();

			var currentPlate = default(MatrixGroup);
			var copyPlate = default(MatrixGroup);

			// Rack plus multiplex is rejected before any line is read.
			if (isRack && supportedMeasurementsUsePlexContainers ==  true)
			{
				// error! multiplex data not supported for racks
				errorMessage = StringRackLayoutsDoNotSupportMultiplex;
				return null;
			}

			foreach (var originalLine in lines)
			{
				var line = originalLine.Trim();

				if (string.IsNullOrEmpty(line))
				{
					continue;
				}

				// With denyMultiplePlate set, keyword detection still runs and may update the plex
				// flag, but the keyword line falls through and is matched like any other line.
				if (_matrixDataBuilder.DetectContainerKeyword(line, ref supportedMeasurementsUsePlexContainers) && !denyMultiplePlate)
				{
					if (currentPlate != null)
					{
						// Captured only from the first finished plate and refers to that plate's
						// Matrices collection, so every later plate is validated against the first
						// one.
						copyPlate ??= new MatrixGroup()
						{
							Matrices = currentPlate.Matrices,
							Name = currentPlate.Name
						};
						if (!_matrixDataBuilder.ValidatePlateGroup(currentPlate, copyPlate, resolvedMeasurements ?? measurements, layout, plateIndex, out errorMessage))
						{
							return default;
						}
						// The argument resolvedMeasurements ?? measurements is evaluated before
						// the out parameter is assigned, so the previous plate's result (or the
						// input) is used. From the second plate on, the matrix parser is sized by
						// the dimensions resolved so far.
						containers.Add(CreateContainer(matrixParser, currentPlate, resolvedMeasurements ?? measurements, layout, plateIndex, out resolvedMeasurements));
						matrixParser = new PmcMatrixParser(_cultureInfo, resolvedMeasurements.Width, resolvedMeasurements.Height);
						plateIndex++;
					}

					// The keyword line itself becomes the new plate's name.
					currentPlate = new MatrixGroup { Name = line };
					continue;
				}

				// Data that appears before any keyword goes into an unnamed plate.
				if (currentPlate == null)
				{
					currentPlate = new MatrixGroup();
				}

				// A recognized line with a null pattern is a matrix name line, while a non-null
				// pattern marks a data line.
				var detected = _matrixDataBuilder.FindMatchingPattern(line, measurements, matrixIndex, out var dataRecognized);

				if (!dataRecognized)
				{
					throw new FormatException($"Cannot recognize data '{line}' for {measurements?.Matrices[matrixIndex].Type} matrix type.");
				}

				if (detected != null)
				{
					// Creates an unnamed first matrix if the plate has none yet, so data without a
					// preceding name line still has a place to go.
					var matrix = RetrieveCurrentMatrix(currentPlate, ref matrixIndex);
					
					SetDataType(matrix, detected.DataType, detected.MatrixDataType);

					AppendData(matrix, line);
				}
				else
				{
					// A name line opens a new matrix and makes it the target of the following data
					// lines.
					currentPlate.Matrices.Add(new MatrixEntry { Name = line });
					matrixIndex = currentPlate.Matrices.Count - 1;
				}

			}

			// Reached when every line was blank.
			if (currentPlate == null)
			{
				errorMessage = "The input data contains no plates";
				return null;
			}

			// The last plate has no following keyword to close it, so it is validated and
			// converted here.
			if (!_matrixDataBuilder.ValidatePlateGroup(currentPlate, copyPlate, resolvedMeasurements ?? measurements, layout, plateIndex,
				out errorMessage))
			{
				return default;
			}

			containers.Add(CreateContainer(matrixParser, currentPlate, resolvedMeasurements ?? measurements, layout, plateIndex,
				out resolvedMeasurements));

			// Restores the plex flag found while reading (false if never set) because
			// CreateContainer always rebuilds measurements with it off.
			resolvedMeasurements = new SupportedMeasurements(resolvedMeasurements.Matrices, resolvedMeasurements.Width, resolvedMeasurements.Height, supportedMeasurementsUsePlexContainers ?? false, resolvedMeasurements.IsRack);
			measurements = resolvedMeasurements;
			// Names come from the last plate's matrices, falling back by index to the measurement
			// matrix names.
			plateNames = currentPlate.Matrices.Select((m, i) => m.Name ?? measurements?.Matrices?[i].Name).ToList();

			// Checked only after the whole input is parsed.
			if (isRack && containers.Count > 1)
			{
				// error! rack only container supported
				errorMessage = StringRackLayoutsDoNotSupportMultiplePlate;
				return null;
			}

			return containers;
		}

		private MatrixEntry RetrieveCurrentMatrix(MatrixGroup currentPlate, ref int matrixIndex)
		{
			// For an empty plate, the index is reset so it points to the matrix just added.
			if (currentPlate.Matrices.Count == 0)
			{
				matrixIndex = 0;
				currentPlate.Matrices.Add(new MatrixEntry());
			}

			return currentPlate.Matrices[matrixIndex];
		}

		private void SetDataType(MatrixEntry matrix, MatrixType dataType, MatrixDataType matrixDataType)
		{
			// Only the first data line of a matrix decides its type.
			if (string.IsNullOrEmpty(matrix.Data))
			{
				matrix.DataType = dataType;
				matrix.MatrixDataType = matrixDataType;
			}
		}

		private void AppendData(MatrixEntry matrix, string data)
		{
			// string.Join treats the initial null Data as empty, so Trim removes the leading
			// newline: null plus "1 2 3" gives "1 2 3".
			matrix.Data = string.Join(Environment.NewLine, new[] { matrix.Data, data }).Trim();
		}

		/// <summary>
		/// Internal method for data-to-container transformation in-use for this class
		/// </summary>
		private Container<double> CreateContainer(PmcMatrixParser matrixParser, MatrixGroup plate, SupportedMeasurements measurements, BaseLayout layout, int plateIndex, out SupportedMeasurements computedMeasurements)
		{
			// unwrap measurements to computedMeasurements so it will be easier to deal with
			computedMeasurements = measurements;

			if (layout == null)
			{
				return CreateContainer(matrixParser, plate, measurements?.Width ?? 0, measurements?.Height ?? 0, ref computedMeasurements);
			}
			return CreateContainer(matrixParser, plate, layout, plateIndex, computedMeasurements);
		}

		/// <summary>
		/// Overload existing in-use method by passing layout width and height as the params
		/// </summary>
		private Container<double> CreateContainer(PmcMatrixParser matrixParser, MatrixGroup plate, int layoutWidth, int layoutHeight, ref SupportedMeasurements measurements)
		{
			// When both dimensions are positive, matrices are parsed against them; otherwise the
			// parser reports the largest width and height it saw.
			var isRackWithoutLayout = layoutWidth > 0 && layoutHeight > 0;
			var resultMatrices = new List<Matrix>();
			// One matrix gets the id "Raw" (Format leaves it unchanged), while several get "Raw1",
			// "Raw2" and so on.
			var dataPattern = $"Raw"+(plate.Matrices.Count > 1 ? "{0}" : "");
			var pmcMatrices = new List<IMatrix<double>>();
			var isRack = measurements?.IsRack ?? false;

			for (var i = 0; i < plate.Matrices.Count; i++)
			{
				var matrix = plate.Matrices[i];

				var computedMaximumsWidth = 0;
				var computedMaximumsHeight = 0;
				
				var pmcMatrix = isRackWithoutLayout ? matrixParser.ParseMatrix(matrix, null, isRack) : matrixParser.ParseMatrix(matrix, isRack, out computedMaximumsWidth, out computedMaximumsHeight);

				var currentResultDataPattern = string.Format(dataPattern, i + 1);

				// A definition is added only once per id.
				if (!resultMatrices.Any(a => a.Id.Equals(currentResultDataPattern)))
				{
					var newMatrix = pmcMatrix.ResolveMatrixDefinition(currentResultDataPattern, matrix.Name, matrix.DataType);

					resultMatrices.Add(newMatrix);
				}

				// Dimensions only grow, ending at the largest seen across all matrices.
				layoutWidth = Math.Max(layoutWidth, computedMaximumsWidth);
				layoutHeight = Math.Max(layoutHeight, computedMaximumsHeight);

				if (isRack)
				{
					// For racks, the height is raised far enough to hold the matrix's positions at
					// the current width.
					layoutHeight = Math.Max(layoutHeight, (int)PositionHelpers.GetHeightFromWidth((uint)pmcMatrix.NumPositions, (uint)layoutWidth));
				}

				pmcMatrices.Add(pmcMatrix);
			}

			// Replaces the caller's measurements with those derived here; the plex flag is always
			// false at this point.
			measurements = new SupportedMeasurements(resultMatrices.ToArray(), layoutWidth, layoutHeight, false, isRack);

			if (isRack)
			{
				ManipulatePoints(pmcMatrices, measurements);
			}

			return new Container<double>(pmcMatrices);
		}

		/// <summary>
		/// Overload existing in-use method by utilizing layout to complete and calculate the container
		/// </summary>
		private Container<double> CreateContainer(PmcMatrixParser matrixParser, MatrixGroup plate, BaseLayout layout, int plateIndex, SupportedMeasurements measurements)
		{
			// Measurements decide rack mode when present; otherwise the layout type does.
			var isRack = measurements?.IsRack ?? layout is RackLayout;

			if (isRack)
			{
				// carelessly assume all plates have same matrix description (because they should)
				var pmcMatrices = plate.Matrices.Select(m => matrixParser.ParseMatrix(m, null, true)).ToList();
				ManipulatePoints(pmcMatrices, measurements);
				return new Container<double>(pmcMatrices);
			}

			// In a plex layout, the plate index selects the container the matrices are parsed
			// against.
			if (layout is NormeRex.Data.Layout.LayoutDetails.Layout plexLayout)
			{
				var containerIndex = plexLayout.GetContainerIndexByPlateIndex(plateIndex);
				var container = plexLayout.Containers[containerIndex];
#pragma warning disable CS0618
				var pmcMatrices = plate.Matrices.Select(m => matrixParser.ParseMatrix(m, container, false)).ToList();
#pragma warning restore CS0618
				
				return new Container<double>(pmcMatrices);
			}

			// Layouts that are neither racks nor plex layouts give a null container.
			return null;
		}

		public Containers<double> ParseLegacy(string data, SupportedMeasurements measurements, BaseLayout layout, List<DataPointReference> dataPointReferences, bool denyMultiplePlate)
		{
			if (string.IsNullOrEmpty(data))
			{
				throw new ArgumentException("Input data is " + (data == null ? "null" : "empty"));
			}

			var lines = SplitByNewline(data);
			return Parse(lines, measurements, layout, dataPointReferences, denyMultiplePlate);
		}

		private IEnumerable<string> SplitByNewline(string data)
		{
			// Splits on CRLF, a lone CR or a lone LF, so mixed line endings give the same lines.
			return Regex.Split(data, @"\r\n?|\n");
		}

		public Containers<double> Parse(string data, SupportedMeasurements measurements, BaseLayout layout, List<DataPointReference> dataPointReferences, bool denyMultiplePlate)
		{
			if (string.IsNullOrEmpty(data))
			{
				throw new ArgumentException("Input data is " + (data == null ? "null" : "empty"));
			}

			var partialParseResult = _matrixDataBuilder.ParseRawData(data, measurements, layout, denyMultiplePlate);
			if (!partialParseResult.IsValid)
			{
				throw new PmcParserException($"The input does not contain a valid data. {partialParseResult.ErrorMessage}", MessageImportance.High);
			}
			
			// Unlike the line-based path, measurements size the parser here without checking their
			// well count.
			var containerFactorySize = layout != null ? new PmcMatrixParser(_cultureInfo, layout.Width, layout.Height) : measurements != null ? new PmcMatrixParser(_cultureInfo, measurements.Width, measurements.Height) : new PmcMatrixParser(_cultureInfo);

			var result = layout == null ? 
				partialParseResult.Plates.Select(p => CreateContainer(containerFactorySize, p, measurements?.Width ?? 0, measurements?.Height ?? 0, ref measurements)).ToList()
				: partialParseResult.Plates.Select((p, i1) => CreateContainer(containerFactorySize, p, measurements, layout, i1, out _)).ToList();

			// Names are taken from the first plate's matrices.
			var names = partialParseResult.Plates[0].Matrices.Select((m, i) => m.Name ?? measurements.Matrices?[i].Name).ToList();

			FlaggedPointHandler.ApplyFlaggedPoints(result, dataPointReferences);

			return new Containers<double>(result, names);
		}

		public PadValidationResult Validate(string data, SupportedMeasurements measurements, BaseLayout layout)
		{
			if (layout == null)
			{
				throw new ArgumentNullException(nameof(layout));
			}

			var partialParse = _matrixDataBuilder.ParseRawData(data, measurements, layout, false);

			// Counts and data types are reported from the first plate only.
			return partialParse.IsValid
				? new PadValidationResult(partialParse.Plates[0].Matrices.Count, partialParse.Plates.Count, layout.Width, layout.Height, partialParse.Plates[0].Matrices.Select(a => a.MatrixDataType).ToList())
				: new PadValidationResult(partialParse.ErrorMessage);
		}

		/// <summary>
		/// Pads matrices by appending empty positions so they all reach one target count.
		/// Measurement matrices are matched to parsed matrices by index.
		/// </summary>
		private static void ManipulatePoints(List<IMatrix<double>> pmcMatrices, SupportedMeasurements measurements)
		{
			if (measurements == null)
			{
				return;
			}

			var endpointMatrices = pmcMatrices.Where((matrix, i) => measurements.Matrices[i].Type == MatrixType.Endpoint).ToArray();
			// The target is the largest endpoint matrix if any exist, else the largest matrix. For
			// example, endpoint matrices of 96 and 90 positions plus a kinetic matrix of 80 give a
			// target of 96: the 90-position matrix gets 6 empty endpoints and the kinetic one 16
			// empty positions. Max throws on an empty list.
			var maximumPositions = endpointMatrices.Any() ? endpointMatrices.Max(m => m.NumPositions) : pmcMatrices.Max(m => m.NumPositions);

			for (var mi = 0; mi < pmcMatrices.Count; mi++)
			{
				var currentMatrix = pmcMatrices[mi];
				// Matrices already at or above the target are left as they are.
				if (currentMatrix.NumPositions != maximumPositions)
				{
					for (var i = currentMatrix.NumPositions; i < maximumPositions; i++)
					{
						// Only one-dimensional endpoint matrices get endpoint-style empties;
						// matrix types not matched here are not padded.
						if (currentMatrix is Matrix1D<double> matrix1D)
						{
							if (measurements.Matrices[mi].Type == MatrixType.Endpoint)
							{
								matrix1D.Add(Position1D<double>.EmptyEndpoint);
							}
							else
							{
								matrix1D.Add(Position1D<double>.Empty);
							}
						}
						else if (currentMatrix is Matrix2D<double> matrix2D)
						{
							matrix2D.Add(Position2D<double>.Empty);
						}
						else if (currentMatrix is Matrix3D<double> matrix3D)
						{
							matrix3D.Add(Position3D<double>.Empty);
						}
					}
				}
			}
		}
	}
}
