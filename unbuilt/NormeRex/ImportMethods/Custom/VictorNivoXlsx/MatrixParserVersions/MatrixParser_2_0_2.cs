/*
 * Builds the named matrix container for this file layout version. For each operation, it reads
 * from the sheet the operation names and picks a MatrixParserCommon routine based on the
 * measurement type.
 */
using NormeRex.Data.Pmc;
using System.Collections.Generic;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx.MatrixParserVersions
{
    internal class MatrixParser_2_0_2 : IMatrixParser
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
                        // Kinetic data here is read like a spectrum whose headers and values start
                        // at column C, hence a shift of 1.
                        matrix = MatrixParserCommon.ParseSpectrumMatrix(worksheet, oper, layoutWidth, layoutHeight, 1);
                        break;
                    case MeasurementType.Spectrum:
                        // Plate-level spectrum data is a plain grid read like an endpoint;
                        // well-level spectra are read with their header row of wavelengths.
                        matrix = oper.IsPlateData ?
                            MatrixParserCommon.ParseEndpointMatrix(worksheet, oper, layoutWidth, layoutHeight) :
                            MatrixParserCommon.ParseSpectrumMatrix(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    case MeasurementType.ZFocusScan:
                        matrix = MatrixParserCommon.ParseSpectrumMatrix(worksheet, oper, layoutWidth, layoutHeight);
                        break;
                    default:
                        // Unhandled types are skipped before anything is added, which keeps the
                        // matrices and names aligned by index.
                        continue;
                }
                li.Add(matrix);
                ls.Add(oper.MatrixName);
            }

            return new Containers<double>(new Container<double>(li), ls);
        }
    }
}
