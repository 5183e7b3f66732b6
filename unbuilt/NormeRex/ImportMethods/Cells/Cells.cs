/*
 * Imports numeric values from a cell selection in spreadsheet files into measurement containers,
 * for protocols whose measurements define exactly one plate matrix. Both the single-file and
 * multi-file paths first check the measurements, then copy each source to a temporary file and
 * read the selected cells through ImportCellsHelper, using the context's config as the selection.
 * The values are joined into one space-separated string and parsed against the measurements and
 * layout. Metadata from the source paths, plus the selection when one is given, travels with the
 * parsed containers into an ImportResult. Most failures become error results rather than
 * exceptions, and each temporary copy is deleted in a finally block, where a failed delete is only
 * logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeRex.Common;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System.Globalization;
using NormeRex.ReportXmlConversion.Helpers;


namespace NormeRex.ImportMethods.Cells
{
    public class Cells : IImportMethod<double>
    {
        public ImportMethod Method => ImportMethod.Cells;
        
        public string Name => Method.ToString();

        public bool IsFallback { get; }

        public int Priority { get; }

        /// <summary>
        /// Reads the selected cells of one file. A null measurements object throws here, because
        /// validation runs before the try block; other failures become error results.
        /// </summary>
        public ImportResult<double> Import(string filePath, ImportContext context)
        {
            string errorMessage;
            var dataType = context.DataType;
            var measurements = context.Measurements;
            var layout = context.Layout;

            if (!ValidateSupportedMeasurements(measurements, out errorMessage))
            {
                return new ImportResult<double>(errorMessage, ImportMethod.None);
            }
            

            var result = new ImportResult<double>();
            string tempFilePath = string.Empty;

            try
            {
                var config = context.Config;

                // Everything after this point reads the temporary copy, not filePath, and the
                // finally block removes the copy whether or not the import succeeds.
                tempFilePath = FilePathHelper.Instance.GenerateTemporaryFilePath(".xlsx");
                File.Copy(filePath, tempFilePath);

                // Metadata is taken from the original path rather than the temporary copy.
                var metaData = MetaDataHelper.GetDefaultMetaData(filePath);

                // The selection is recorded only when a config string is present; a null or empty
                // config adds no entry.
                if (!string.IsNullOrEmpty(config))
                {
                    metaData = metaData.Union(new[]
                    {
                        new MetaData("Measurement Cells Selection",
                            "MeasurementCellsSelection", config)
                    });
                }

                // The whole copied file, read as text, becomes the native payload of the result.
                var native = File.ReadAllText(tempFilePath);

                var values = ImportCellsHelper.ImportCells(tempFilePath, config, layout, false);
                // Each value is followed by one space, so values 1.5 and 2 give "1.5 2 " with a
                // trailing space; interpolation formats each double with the current culture.
                var selection = values.Aggregate("", (s, d) => $"{s}{d} ");

                // With predefined matrices, the string is parsed against them and the layout.
                // Otherwise ParseUnconstrained runs and its out argument replaces measurements, so
                // the result carries the measurements produced by that parse.
                var measurementContainer = (measurements.Matrices != null && measurements.Matrices.Length > 0)
                    ? selection.Parse(supportedMeasurements: measurements, layout: layout)
                    : selection.ParseUnconstrained(measurements, true, out measurements);

                result = new ImportResult<double>(metaData.ToList(), native, measurementContainer, null, null, measurements,
                    "Cells", Method, dataType: dataType);
            }

            catch (IOException e)
            {
                // An IOException is reported against the temporary path and, after cleanup, still
                // reaches the return at the end of the method.
                result = new ImportResult<double>($"{tempFilePath} can not be opened! {e.Message}", Method);
            }
            catch (Exception e)
            {
                // Other exceptions return at once with the original path in the message; the
                // finally block still deletes the copy.
                return new ImportResult<double>($"{e.Message} File: {filePath}", Method);
            }
            finally
            {
                if (File.Exists(tempFilePath))
                {
                    try
                    {
                        File.Delete(tempFilePath);
                    }
                    catch (Exception e)
                    {
                        Logger.Write.Error($"Failed to delete temporary file at {tempFilePath}", e);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Combines the plate from each file into one container, in the order the files are given.
        /// Any failing file ends the whole import with an error result and no partial data.
        /// </summary>
        public ImportResult<double> ImportMultipleFiles(IEnumerable<string> files, ImportContext context)
        {
            var dataType = context.DataType;
            var measurements = context.Measurements;
            var layout = context.Layout;

            try
            {
                // The sequence is materialized once, so the emptiness check and the loop both use
                // the same list.
                var paths = files.ToList();
                if (!paths.Any())
                {
                    return new ImportResult<double>("Files list is empty.", Method);
                }

                string errorMessage;
                if (!ValidateSupportedMeasurements(measurements, out errorMessage))
                {
                    return new ImportResult<double>(errorMessage, ImportMethod.None);
                }

                // Numbering starts at 1, so each file's metadata names get a prefix such as "Plate
                // 1", then "Plate 2".
                var iterator = 1;
                Containers<double> container = null;
                var metaData = new List<MetaData>();
                var config = context.Config;

                foreach (var path in paths)
                {
                    var tempFilePath = string.Empty;
                    try
                    {
                        tempFilePath = FilePathHelper.Instance.GenerateTemporaryFilePath(".xlxs");
                        File.Copy(path, tempFilePath);

                        var pathMetaData = MetaDataHelper.GetDefaultMetaData(path).ToList()
                            .AppendNamePrefix($"Plate {iterator}");
                        metaData.AddRange(pathMetaData);
                        iterator++;

                        string selection;
                        try
                        {
                            var values = ImportCellsHelper.ImportCells(tempFilePath, config, layout, false);
                            selection = values.Aggregate("", (s, d) => $"{s}{d} ");
                        }
                        catch (ArgumentException)
                        {
                            return new ImportResult<double>(
                                "To import data from multiple files, all files must use the same format. " +
                                $"In this case, the specified selection reference {config} is not valid for file {path}.",
                                Method);
                        }

                        var fileContainer = selection.Parse(supportedMeasurements: measurements, layout: layout);
                        // Each file may contribute at most one plate; a file that parses to two or
                        // more plates stops the import.
                        if (fileContainer.Count > 1)
                        {
                            return new ImportResult<double>(
                                $"{tempFilePath} contains more than 1 plate and is not allowed in multiple files import.",
                                Method);
                        }

                        // The first file's plates create the container and later files append to
                        // it, so container stays null only if no file was processed.
                        if (container != null)
                        {
                            container.AddRange(fileContainer.AsEnumerable());
                        }
                        else
                        {
                            container = new Containers<double>(fileContainer.AsEnumerable());
                        }
                    }
                    catch (IOException e)
                    {
                        return new ImportResult<double>($"{tempFilePath} can not be opened! {e.Message}", Method);
                    }
                    catch (Exception e)
                    {
                        return new ImportResult<double>($"{e.Message} File: {path}", Method);
                    }
                    finally
                    {
                        if (File.Exists(tempFilePath))
                        {
                            try
                            {
                                File.Delete(tempFilePath);
                            }
                            catch (Exception e)
                            {
                                Logger.Write.Error($"Failed to delete temporary file at {tempFilePath}", e);
                            }
                        }
                    }
                }

                // The shared selection is added once, after all per-file metadata.
                if (!string.IsNullOrEmpty(config))
                {
                    metaData.Add(new MetaData("Measurement Cells Selection",
                        "MeasurementCellsSelection", config));
                }

                // No native payload is kept for multiple files, so that argument is null.
                return new ImportResult<double>(metaData, null, container, null, null, measurements, "Cells",
                    Method,
                    dataType: dataType);
            }
            catch (Exception e)
            {
                return new ImportResult<double>(e.Message, Method);
            }
        }

        /// <summary>
        /// Accepts only measurements with exactly one matrix of type Plate. For example, two
        /// matrices, or a single non-plate matrix, yield false with a fixed message, while a null
        /// argument throws instead of returning false.
        /// </summary>
        private bool ValidateSupportedMeasurements(SupportedMeasurements measurements, out string errorMessage)
        {
            errorMessage = null;
            if (measurements == null)
            {
                throw new ArgumentNullException(nameof(measurements));
            }

            if (measurements.Matrices == null || measurements.Matrices.Length != 1 ||
                measurements.Matrices[0].Type != assayMatrixType.Plate)
            {
                errorMessage = "The import method does not support the given protocol's measurements";
                return false;
            }

            return true;
        }


        /// <summary>
        /// The given culture is accepted but has no effect on this import method.
        /// </summary>
        public void SetSpecificCulture(CultureInfo cultureInfo)
        {
        }
    }
}
