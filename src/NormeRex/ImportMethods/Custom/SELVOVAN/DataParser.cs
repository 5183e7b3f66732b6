/*
 * Reads the blocks of values in the converted CSV worksheet into measurement containers.
 * ParseContainer stores the properties first, because every later step reads them for the channel
 * count and the 12 by 8 block size. It then picks a builder from the structure those properties
 * report. EnumeratePlates walks the rows lazily from index 5, and ParsePlate moves a shared row
 * cursor past each block's label rows and its grid of values. The endpoint builders turn one or
 * two blocks into per-well values; the kinetics builder adds one point per well from every block,
 * using the block's label number as x.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class DataParser : ParserBase
    {
        /// <summary>
        /// Set by ParseContainer before any plate is enumerated; ParseX, ParseValues and
        /// CreateKinetics read it, so they only work after that assignment.
        /// </summary>
        private MeasurementsProperties Properties { get; set; }

        public DataParser(Worksheet worksheet) : base(worksheet)
        { }

        public Containers<double> Parse(MeasurementsProperties properties)
            => new Containers<double>(ParseContainer(properties), null);

        private Container<double> ParseContainer(MeasurementsProperties properties)
        {
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
            // The sequence is lazy: no row is read until a builder enumerates it, and by then
            // Properties is set.
            var plates = EnumeratePlates();
            switch (properties.GetStructure())
            {
                case KnownStructure.Endpoint:
                    return CreateSingleEndpoint(plates);
                case KnownStructure.DualEndpoint:
                    return CreateDualEndpoint(plates);
                case KnownStructure.Kinetics:
                    return CreateKinetics(plates);
                default:
                    throw GetStructureError();
            }
        }

        /// <summary>
        /// Only the first block is parsed, because FirstOrDefault stops the enumeration; a sheet
        /// with no non-blank row from index 5 on throws the structure error.
        /// </summary>
        private Container<double> CreateSingleEndpoint(IEnumerable<Plate> plates)
        {
            var plate = plates.FirstOrDefault();
            if (plate == null)
            {
                throw GetStructureError();
            }

            return new Container<double>(CreateEndpointMatrix(plate));
        }

        private Container<double> CreateDualEndpoint(IEnumerable<Plate> plates)
        {
            // Take(2) stops after the second block, so later rows are never parsed; a single block
            // gives the structure error.
            var platesArray = plates.Take(2).ToArray();
            if (platesArray.Length != 2)
            {
                throw GetStructureError();
            }

            return new Container<double>(platesArray.Select(CreateEndpointMatrix));
        }

        private Container<double> CreateKinetics(IEnumerable<Plate> plates)
        {
            // One empty position per well, 96 for the 12 by 8 grid, so index i in every block's
            // values lands on the same well.
            var matrix = new Matrix2D<double>(
                Enumerable.Range(0, Properties.GetNumWells())
                          .Select(i => Position2D<double>.Empty));
            foreach (var plate in plates)
            {
                for (var i = 0; i < plate.Values.Length; i++)
                {
                    var value = plate.Values[i];
                    // A '-' cell arrives as null and becomes NaN, and an unparsable cell is
                    // already NaN; both become empty points but keep the block's x.
                    var point = new Point2D<double>(plate.X, value ?? double.NaN, isEmpty: !(value != null && !double.IsNaN((double)value)));
                    matrix[i].Add(point);
                }
            }

            return new Container<double>(matrix);
        }

        /// <summary>
        /// Only null values from '-' cells become empty endpoints; an unparsable cell arrives as
        /// NaN and is kept as a position holding NaN.
        /// </summary>
        private IMatrix<double> CreateEndpointMatrix(Plate plate)
            => new Matrix1D<double>(plate.Values.Select(v => v != null ? new Position1D<double>(v.Value) : Position1D<double>.EmptyEndpoint));

        private IEnumerable<Plate> EnumeratePlates()
        {
            // Row indexes are zero-based; rows 3 and 4 hold the counts PropertiesParser reads.
            var currentRow = 5; // First row is 5
            while (currentRow <= Worksheet.Cells.MaxDataRow)
            {
                // A row counts as blank when its first cell is empty or whitespace; the other
                // columns are not checked.
                if (string.IsNullOrWhiteSpace(ReadValue(currentRow, 0)))
                {
                    // Blank row
                    currentRow++;
                    continue;
                }

                // ParsePlate advances currentRow past the whole block, so the loop resumes at the
                // row after the block's last value row.
                yield return ParsePlate(ref currentRow);
            }
        }

        private Plate ParsePlate(ref int currentRow)
        {
            // ParseX leaves the cursor on the first value row, and after the values the cursor
            // jumps Height (8) rows. Example: a multichannel block labelled at row 5 with no
            // header has values in rows 7 to 14, and the next search starts at row 15.
            var x = ParseX(ref currentRow);
            var values = ParseValues(currentRow).ToArray();
            currentRow += Properties.Height;
            return new Plate(x, values);
        }

        private double ParseX(ref int currentRow)
        {
            // Multichannel files label each block with a wavelength or chromatic line; other files
            // need a cycle or interval line, which may follow a wavelength or chromatic line.
            var value = Properties.Channels > 1
                ? ParseChannel(ref currentRow)
                : ParseCycleOrInterval(ref currentRow);

            if (IsHeader(ReadValue(currentRow, 0)))
            {
                currentRow += 1;
            }

            return value;
        }

        /// <summary>
        /// Two or more space- or tab-separated tokens in the first cell mark a header row, which
        /// ParseX skips.
        /// </summary>
        private bool IsHeader(string value)
            => value.Split(new[] { " ", "\t" }, StringSplitOptions.RemoveEmptyEntries).Length > 1;

        /// <summary>
        /// Needs a wavelength or chromatic label on the row, else throws the structure error; skips
        /// that row and the one after it.
        /// </summary>
        private double ParseChannel(ref int row)
        {
            var value = ParseWavelength(row)
                     ?? ParseChromatic(row)
                     ?? throw GetStructureError();
            row += 2;
            return value;
        }

        private double ParseCycleOrInterval(ref int row)
        {
            // This label only moves the cursor; its number is dropped and the cycle or interval
            // number becomes x.
            if ((ParseWavelength(row) ?? ParseChromatic(row)) != null)
            {
                row++;
            }

            var value = ParseAnyCycle(row) ?? throw GetStructureError();
            row++;
            return value;
        }

        private IEnumerable<double?> ParseValues(int currentRow)
        {
            // Row-major order: the well index is row * Width + column, so row 1 column 0 is index
            // 12, the same index CreateKinetics uses.
            for (var row = 0; row < Properties.Height; row++)
            {
                for (var column = 0; column < Properties.Width; column++)
                {
                    var value = ReadValue(currentRow + row, column);
                    if (column == 0)
                    {
                        // Only the last space-separated token of the first cell is parsed, so 'X
                        // 1.5' yields 1.5; a blank first cell leaves nothing for Last, which then
                        // throws.
                        value = value.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries).Last();
                    }

                    yield return ParseDouble(value);
                }
            }
        }

        private static InvalidOperationException GetStructureError()
            => new InvalidOperationException("The file structure was not recognized.");
    }
}
