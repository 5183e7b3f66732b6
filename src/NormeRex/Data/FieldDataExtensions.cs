/*
 * Keeps field input data in step with the plate layout. One method changes how many positions each
 * matrix holds, and the other changes how many plate containers exist. New positions and
 * containers are filled through FieldDataHelper with the value from GetFieldDataDefaultValue, so a
 * numeric field starts as a formatted zero and a text field as an empty string.
 */
namespace NormeRex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;

    public static class FieldDataExtensions
    {
        /// <summary>
        /// Returns false only when the count already equals NumPositions, and true otherwise, even
        /// though only X-type matrices are changed. The matrix index i also indexes
        /// measurements.FieldMatrices, so each container's matrix order must match that array.
        /// </summary>
        public static bool ResizeMatrices(this FieldContainers fieldContainers, SupportedMeasurements measurements, int newPositionCount)
        {
            bool isReduction = false;

            if (newPositionCount == fieldContainers.NumPositions)
            {
                return false;
            }

            isReduction = fieldContainers.NumPositions > newPositionCount;

            foreach (var container in fieldContainers)
            {
                for (int i = 0; i < container.Count; i++)
                {
                    switch (container[i].DataType)
                    {
                        case MatrixDataType.X:
                            var matrix = container[i] as Matrix1D<string>;
                            if (matrix != null)
                            {
                                if (isReduction)
                                {
                                    // Shrinking keeps the first newPositionCount entries: going
                                    // from 384 positions to 96 removes 288 entries starting at
                                    // index 96.
                                    matrix.RemoveRange(newPositionCount, container[i].NumPositions - newPositionCount);
                                }
                                else
                                {
                                    // Growing appends default positions from the matrix's current
                                    // count up to the new count, so going from 96 to 384 adds 288.
                                    for (int num = container[i].NumPositions; num < newPositionCount; num++)
                                    {
                                        matrix.Add(FieldDataHelper.GenerateFieldDataPosition(measurements.FieldMatrices[i]));
                                    }
                                }
                            }
                                
                            break;

                        // XY and XYZ matrices keep their size.
                        case MatrixDataType.XY:
                            break;
                        
                        case MatrixDataType.XYZ:
                            break;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Returns false for null measurements or an unchanged count, and true after containers are
        /// added or removed.
        /// </summary>
        public static bool ResizeContainers(this FieldContainers fieldContainers, SupportedMeasurements measurements, int plateCount)
        {
            if (measurements == null)
            {
                return false;
            }

            if (measurements.UsePlexContainers)
            {
                // Only have one container if Using Plex Containers
                plateCount = 1;
            }

            int diff = Math.Abs(fieldContainers.Count - plateCount);

            if (diff == 0)
            {
                return false;
            }

            if (fieldContainers.Count < plateCount)
            {
                // Each added plate gets its own Container instance.
                fieldContainers.AddRange(
                        Enumerable.Range(0, diff).Select(_ =>
                            new Container<string>(FieldDataHelper.GenerateFieldDataMatrices(measurements.FieldMatrices, fieldContainers.NumPositions))).ToList());
            }
            else
            {
                // Shrinking drops the trailing containers: with 3 containers and plateCount 1,
                // diff is 2, so indexes 1 and 2 are removed and the first container stays.
                fieldContainers.RemoveRange(plateCount, diff);
            }

            return true;
        }

        public static string GetFieldDataDefaultValue(this Matrix matrix)
        {

            switch (matrix.FieldType)
            {
                case MatrixFieldType.Text:
                    return string.Empty;
                case MatrixFieldType.Numeric:
                    // Zero is formatted with the matrix's own numerical format in the current
                    // culture; text and any other field type default to an empty string.
                    return DoubleFormatting.Format(0d, matrix.NumericalFormatting, CultureInfo.CurrentCulture);
                default:
                    return string.Empty;
            }
        }
    }
}
