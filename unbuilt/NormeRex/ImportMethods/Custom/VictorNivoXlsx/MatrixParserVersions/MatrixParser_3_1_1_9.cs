/*
 * Uses the same per-operation dispatch as MatrixParser_2_0_2, except that kinetic blocks are read
 * by the two kinetic routines instead of the shifted spectrum reader. Matrices and their names are
 * collected in operation order into parallel lists and wrapped in one container.
 */
using System.Collections.Generic;
using Aspose.Cells;
using NormeRex.Data.Pmc;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.MatrixParserVersions
{
    internal class MatrixParser_3_1_1_9 : IMatrixParser
    {
        public Containers<double> GetContainers(Workbook wb, List<ImportOperation> operations, int layoutWidth, int layoutHeight)
        {
            var li = new List<IMatrix<double>>();
            var ls = new List<string>();
            foreach (var oper in operations)
            {
                var worksheet = wb.Worksheets[oper.SheetName];
                
                IMatrix<double> matrix;
                switch (oper.MeasurementType)
                {
                    case MeasurementType.EndPoint:
                        matrix = MatrixParserCommon.ParseEndpointMatrix(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    case MeasurementType.Kinetics:
                        // Luminescence kinetics has one row per reading, grouped by the column-A
                        // label. Other technologies store each well as a pair of rows read across
                        // the columns.
                        matrix = oper.Technology == DetectionTechnology.Luminescence ?
                                     MatrixParserCommon.ParseKineticWithVerticalOrientation(worksheet, oper, layoutWidth, layoutHeight) :
                                     MatrixParserCommon.ParseKineticWithHorizontalOrientation(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    case MeasurementType.Spectrum:
                        // Plate-level spectra are read as an endpoint grid, and well-level spectra
                        // with their wavelength header row.
                        matrix = oper.IsPlateData ?
                                     MatrixParserCommon.ParseEndpointMatrix(worksheet, oper, layoutWidth, layoutHeight) :
                                     MatrixParserCommon.ParseSpectrumMatrix(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    case MeasurementType.ZFocusScan:
                        matrix = MatrixParserCommon.ParseSpectrumMatrix(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    default:
                        // Other measurement types produce neither a matrix nor a name, so the two
                        // lists stay the same length.
                        continue;
                }
                li.Add(matrix);
                ls.Add(oper.MatrixName);
            }
            return new Containers<double>(new Container<double>(li), ls);
        }
    }
}
