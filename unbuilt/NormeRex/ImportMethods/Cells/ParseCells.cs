/*
 * Imports plate measurements in two steps: each source file is first converted into a temporary
 * spreadsheet by ParseCellsConverter, then ImportCellsHelper reads the configured cell selection
 * from that spreadsheet, and the values are joined and parsed into measurement containers. Both
 * context-based imports first check that the protocol has exactly one matrix and that it is of
 * plate type. They then read the selection reference and the parse settings from the context
 * config. The single import keeps the source file's text as native data, while the multiple import
 * gathers one plate per file under plate-numbered metadata. Each temporary file is deleted in a
 * finally block, and a failed deletion is only logged.
 */
using NormeRex.Common;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Persistence.ImportCells;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NormeRex.ImportMethods.Cells
{
    /// <summary>
    /// Converts each text file to a spreadsheet first, then reads the chosen cells from the
    /// converted file.
    /// </summary>
    public class ParseCells : IImportMethod<double>
    {
        public ImportMethod Method => ImportMethod.ParseCells;
        public string Name => Method.ToString();

        /// <summary>
        /// Has no setter or initializer, so it always reads as 0.
        /// </summary>
        public int Priority { get; }

        public ImportResult<double> Import(string filePath, ImportContext context)
        {
            var dataType = context.DataType;
            var measurements = context.Measurements;
            var layout = context.Layout;

            string errorMessage;
            // This runs outside the try, so null measurements make Import throw
            // ArgumentNullException instead of returning an error result.
            if (!ValidateSupportedMeasurements(measurements, out errorMessage))
            {
                // The error result carries ImportMethod.None rather than this method.
                return new ImportResult<double>(errorMessage, ImportMethod.None);
            }

            var result = new ImportResult<double>();
            // Starts empty so that the finally block's File.Exists check is false when the
            // converter never assigned a path.
            string tempFilePath = "";

            try
            {
                // The context config carries both the selection reference and the parse settings,
                // read separately.
                var config = ParseCellsHelper.GetConfigSelectionReference(context.Config);
                var settings = ParseCellsHelper.GetConfigParseSettings(context.Config);

                var metaData = MetaDataHelper.GetDefaultMetaData(filePath).ToList();
                metaData.Add(new MetaData("Measurement Cells Selection",
                    "MeasurementCellsSelection", config));

                // The converter produces the temporary file path, which the finally block deletes.
                ParseCellsConverter.Convert(filePath, settings, out tempFilePath, true);

                // Passes the rack flag here, while the multiple file import always passes false.
                var values = ImportCellsHelper.ImportCells(tempFilePath, config, layout, measurements.IsRack);
                // Values are joined with single spaces before parsing; for example, [1.5, 2]
                // becomes "1.5 2", which Parse then splits into containers using the measurements
                // and layout.
                var measurementContainer = string.Join(" ", values).Parse(measurements, layout);

                // Native text is read from the original file, not the converted one.
                var native = File.ReadAllText(filePath);
                result = new ImportResult<double>(metaData, native, measurementContainer, null, null, measurements,
                    Method.ToString(), Method, dataType: dataType);
            }

            catch (IOException e)
            {
                // Stores the error and falls through to the final return, unlike other exceptions,
                // which return at once.
                result = new ImportResult<double>($"{filePath} can not be opened! {e.Message}", Method);
            }
            catch (Exception e)
            {
                return new ImportResult<double>($"{e.Message} File: {filePath}", Method);
            }
            finally
            {
                // Runs on success and after an IOException; a return from the general catch also
                // passes through here first.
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

            // At this point the result is either the successful import or the IOException error.
            return result;
        }

        /// <summary>
        /// Same rules as the single import: one plate per file, files in order, and the first
        /// failure stops everything.
        /// </summary>
        public ImportResult<double> ImportMultipleFiles(IEnumerable<string> files, ImportContext context)
        {
            var dataType = context.DataType;
            var measurements = context.Measurements;
            var layout = context.Layout;

            try
            {
                // The list is materialised so the sequence is enumerated once and can be counted
                // and indexed.
                var paths = files.ToList();
                if (!paths.Any())
                {
                    // An empty list is rejected before the measurements are validated.
                    return new ImportResult<double>("Files list is empty.", Method);
                }

                string errorMessage;
                // Here validation sits inside the outer try, so null measurements become an error
                // result through the outer catch rather than an exception.
                if (!ValidateSupportedMeasurements(measurements, out errorMessage))
                {
                    return new ImportResult<double>(errorMessage, ImportMethod.None);
                }

                // Stays null until the first file is parsed; later files are appended to the
                // container created from the first one.
                Containers<double> container = null;
                var metaData = new List<MetaData>();

                var settings = ParseCellsHelper.GetConfigParseSettings(context.Config);
                var config = ParseCellsHelper.GetConfigSelectionReference(context.Config);

                for (int index = 0; index < paths.Count; index++)
                {
                    // Reset on each pass so the finally block deletes only the temporary file of
                    // the current path.
                    var tempFilePath = "";
                    try
                    {
                        ParseCellsConverter.Convert(paths[index], settings, out tempFilePath, true);
                        // The plate index is one based, e.g. the first file gets "Plate 1".
                        var pathMetaData = MetaDataHelper.GetDefaultMetaData(paths[index]).ToList()
                            .AppendNamePrefix($"Plate {index + 1}");
                        metaData.AddRange(pathMetaData);

                        List<double> values;
                        try
                        {
                            // An ArgumentException from reading the cells is reported as the
                            // selection reference not fitting this file's format.
                            values = ImportCellsHelper.ImportCells(tempFilePath, config, layout, false);
                        }
                        catch (ArgumentException)
                        {
                            // Returning here still runs the finally block, so the temporary file
                            // is deleted and no later files are read.
                            return new ImportResult<double>(
                                "To import data from multiple files, all files must use the same format. " +
                                $"In this case, the specified selection reference {config} is not valid for file {paths[index]}.",
                                Method);
                        }

                        var selection = string.Join(" ", values);
                        // Each file is parsed separately with the same measurements and layout,
                        // which lets each file's plate count be checked on its own.
                        var fileContainer = selection.Parse(measurements, layout);
                        // More than one plate from a single file is rejected in a multiple file
                        // import.
                        if (fileContainer.Count > 1)
                        {
                            return new ImportResult<double>(
                                $"{tempFilePath} contains more than 1 plate and is not allowed in multiple files import.",
                                Method);
                        }

                        // A file that parses to zero plates still creates the container on the
                        // first pass, or adds nothing on later passes.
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
                        return new ImportResult<double>($"{paths[index]} can not be opened! {e.Message}", Method);
                    }
                    catch (Exception e)
                    {
                        // ArgumentExceptions raised outside the cell read, for example by the
                        // converter or by Parse, land here with the generic message.
                        return new ImportResult<double>($"{e.Message} File: {paths[index]}", Method);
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

                // Unlike Cells, the selection is always added, even when empty.
                metaData.Add(new MetaData("Measurement Cells Selection",
                    "MeasurementCellsSelection", config));
                // No native text is passed here, so the source files' contents are not kept. The
                // name literal matches Method.ToString().
                return new ImportResult<double>(metaData, null, container, null, null, measurements, "ParseCells",
                    Method,
                    dataType: dataType);
            }
            catch (Exception e)
            {
                // Catches failures outside the per-file try, such as reading the config or
                // validating null measurements.
                return new ImportResult<double>(e.Message, Method);
            }
        }

        /// <summary>
        /// Imports without a measurement context are not supported and always throw.
        /// </summary>
        public ImportResult<double> Import(string filePath, DataType dataType)
        {
            throw new NotSupportedException("The import method does not support unrestricted measurements.");
        }

        public ImportResult<double> ImportMultipleFiles(IEnumerable<string> files, DataType dataType)
        {
            throw new NotSupportedException("The import method does not support unrestricted measurements.");
        }

        /// <summary>
        /// The culture is ignored, because the method body is empty.
        /// </summary>
        public void SetSpecificCulture(CultureInfo cultureInfo)
        {
        }

        /// <summary>
        /// Throws only when measurements is null; a wrong matrix shape returns false together with
        /// a message.
        /// </summary>
        private bool ValidateSupportedMeasurements(SupportedMeasurements measurements, out string errorMessage)
        {
            errorMessage = null;
            if (measurements == null)
            {
                throw new ArgumentNullException(nameof(measurements));
            }

            // The check is short-circuited, so Matrices[0] is read only when there is exactly one
            // matrix. For example, two plate matrices still fail this check.
            if (measurements.Matrices == null || measurements.Matrices.Length != 1 ||
                measurements.Matrices[0].Type != assayMatrixType.Plate)
            {
                errorMessage = "The import method does not support the given protocol's measurements";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks this method as a fallback, unlike Cells.
        /// </summary>
        public bool IsFallback { get; } = true;
    }
}
