/*
 * Imports raw files as either measurement containers or list data and wraps the outcome in an
 * import result tagged with the configured method and description. Each entry point first creates
 * a fresh file builder through OnImportStarted, then resolves and stores the culture, and only
 * after that builds and parses files, because parsing depends on both. Measurement files go
 * through a PMC parser that either infers the measurements or applies a layout, while list files
 * go through a list parser. Most failures become error results; a few numeric and dimension
 * exceptions are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using CultureInfo = System.Globalization.CultureInfo;

namespace NormeRex.ImportMethods.Raw
{
    /// <summary>
    /// Base class for importers that can import data from .raw import plug-in
    /// </summary>
    public abstract class RawImporterBase
    {
        /// <summary>
        /// Initializes an instance of <see cref="RawImporterBase"/> class using specified <paramref name="method"/>
        /// </summary>
        /// <param name="method">The import method that is used for all import results of this importer</param>
        /// <param name="description">Import method description</param>
        protected RawImporterBase(ImportMethod method, string description)
        {
            Method = method;
            Description = description;
        }

        private ImportMethod Method { get; }

        private string Description { get; }

        /// <summary>
        /// This is set from ResolveCulture on every import, so a value given earlier through
        /// SetCulture is replaced when an import runs.
        /// </summary>
        protected CultureInfo Culture { get; private set; }

        private IRawFileBuilder FileBuilder { get; set; }

        protected abstract IRawFileBuilder CreateFileBuilder();

        protected abstract CultureInfo ResolveCulture(IImportContext context);

        protected virtual void OnImportStarted(IImportContext context)
        {
            // An override that skips this base call leaves FileBuilder null, and the later Build
            // call then fails inside the try block and ends as an error result.
            FileBuilder = CreateFileBuilder();
        }

        /// <summary>
        /// Imports data from <paramref name="file"/> using specified context. Returns <see cref="ImportResult"/> depending on import context
        /// containing measurement or list data.
        /// </summary>
        /// <param name="file">Raw file containing either measurement or list data</param>
        /// <param name="context">Import context</param>
        /// <returns>Returns <see cref="ImportResult"/> depending on import context</returns>
        public IImportResult Import(IImportFile file, IImportContext context)
        {
            try
            {
                // Order matters: the builder and the culture must exist before Build and parsing
                // run, and any exception from these steps goes through HandleError.
                OnImportStarted(context);
                SetCulture(ResolveCulture(context));
                var rawFile = FileBuilder.Build(file, context);
                return ImportUnsafe(rawFile, context);
            }
            catch (Exception exception)
            {
                return HandleError(exception);
            }
        }

        private IImportResult HandleError(Exception exception)
        {
            // some exceptions need to be handled by Windows import plug-in parts
            if (exception is InvalidListNumericException ||
                exception is InvalidSingleNumericException ||
                exception is DimensionsNotRecognizedException)
            {
                throw exception;
            }

            // Every other exception becomes an error result that carries only the exception's
            // message.
            return ImportResult.CreateError(exception.Message, Method);
        }

        private IImportResult ImportUnsafe(RawDataFileBase dataFile, IImportContext context)
        {
            // Single numeric values share the list path, and unknown data types become an error
            // result instead of an exception.
            return dataFile.Context.DataType switch
            {
                DataType.Measurements => ImportMeasurements(dataFile, context),
                DataType.ListNumeric or DataType.SingleNumeric or DataType.ListText => ImportListData(dataFile, context),
                _ => ImportResult.CreateError("The specified import data type is not supported.", Method)
            };
        }

        private IImportResult ImportListData(RawDataFileBase file, IImportContext context)
        {
            var data = new ListDataParser().Parse(file.Lines, file.Context.DataType);

            return new ImportResult(Method, file.Context.DataType)
            {
                ListData = data,
                RawData = file.GetRaw(),
                ImportedMethodDescription = Description,
            };
        }

        private IImportResult ImportMeasurements(RawDataFileBase file, IImportContext context)
        {
            var measurements = file.Context.Measurements;
            // measurements is passed by ref, so a set inferred during parsing replaces the one
            // from the context in the result.
            var data = ParseSingleMeasurementsFile(file, ref measurements);
            // File metadata comes first, followed by contextual metadata; a null Meta is treated
            // as empty.
            var meta = (file.Meta ?? Array.Empty<MetaData>()).Concat(GetContextualMetadata(context)).ToArray();
            return new ImportResult(Method, DataType.Measurements)
            {
                ImportedData = data,
                Measurements = measurements,
                ContainerIDs = file.ContainerIds,
                MetaData = meta,
                RawData = file.GetRaw(),
                ImportedMethodDescription = Description,
            };
        }

        private Containers<double> ParseSingleMeasurementsFile(RawDataFileBase file,
            ref SupportedMeasurements measurements)
        {
            var layout = file.Context.Layout;
            // With no layout and no defined matrices, the parser infers the structure and writes
            // the inferred measurements back through the out argument. Otherwise the layout and
            // the given measurements constrain parsing.
            if (layout is null && (measurements is null || !measurements.Matrices.Any()))
            {
                return GetParser().ParseUnconstrained(file.Lines, measurements, out measurements);
            }

            return GetParser().Parse(file.Lines, measurements, layout, null, false);
        }

        public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context)
        {
            try
            {
                // Validation runs before OnImportStarted, so an unsupported data type fails before
                // any file builder is created.
                ValidateMultipleImport(context);
                OnImportStarted(context);
                SetCulture(ResolveCulture(context));
                return ImportMultipleFilesUnsafe(files, context);
            }
            catch (Exception exception)
            {
                return HandleError(exception);
            }
        }

        private void ValidateMultipleImport(IImportContext context)
        {
            // Only measurement data can be merged from several files; any other type throws, and
            // HandleError turns that into an error result.
            switch (context.DataType)
            {
                case DataType.Measurements:
                    return;
                default:
                    throw new Exception($"{context.DataType} data is not supported.");
            }
        }

        private IImportResult ImportMultipleFilesUnsafe(IEnumerable<IImportFile> files, IImportContext context)
        {
            var data = new List<Container<double>>();
            var meta = new List<MetaData>();
            var fileIndex = 1;
            // One measurements value is passed through all files: whatever a file's parse returns
            // is used for the next file, so an earlier file can decide which parse branch later
            // files take.
            var measurements = context.Measurements;
            var containerIds = new List<string>();
            foreach (var file in files)
            {
                var rawFile = FileBuilder.Build(file, context);
                var partlyImporteData = ParseSingleMeasurementsFile(rawFile, ref measurements);
                // Each file must hold exactly one container, so the merged result has one
                // container per file, in file order.
                ValidatePartialImportedData(partlyImporteData, rawFile);
                data.AddRange(partlyImporteData);
                if (rawFile.ContainerIds is not null)
                {
                    containerIds.AddRange(rawFile.ContainerIds);
                }
                // fileIndex starts at 1 and is passed to AppendDefaultPrefix, so the second file's
                // metadata entries get index 2.
                meta.AddRange(GetFileMeta(rawFile, fileIndex));
                fileIndex++;
            }

            // An empty file sequence leaves no containers, and this is reported as an error
            // instead of returning an empty result.
            if (!data.Any())
            {
                throw new Exception("Import file collection is empty.");
            }
            meta.AddRange(GetContextualMetadata(context));
            // Unlike a single-file import, the merged result has no RawData preview.
            return new ImportResult(Method, DataType.Measurements)
            {
                ImportedData = new Containers<double>(data),
                Measurements = measurements,
                ContainerIDs = containerIds.ToArray(),
                MetaData = meta.ToArray(),
                ImportedMethodDescription = Description,
            };
        }

        private void ValidatePartialImportedData(Containers<double> containers, RawDataFileBase file)
        {
            // Any count other than 1, including 0, throws, and the path of the offending file is
            // put in the message.
            if (containers.NumContainers == 1)
            {
                return;
            }

            throw new Exception($"{file.File.Path} contains more than 1 plate and is not allowed in multiple files import.");
        }

        private static IEnumerable<MetaData> GetFileMeta(RawDataFileBase file, int fileIndex)
        {
            return file.Meta.Select(m => MetaDataHelper.AppendDefaultPrefix(m, fileIndex));
        }

        protected abstract IEnumerable<MetaData> GetContextualMetadata(IImportContext context);

        private IPmcParser GetParser()
        {
            // A new parser is created on each call so it uses the current Culture, falling back to
            // the thread's current culture when none is set.
            return new RawPmcParser(Culture ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Sets the <see cref="CultureInfo"/> to be used for numeric operations
        /// </summary>
        /// <remarks>
        /// Defaults to <c>CultureInfo.CurrentCulture</c> 
        /// </remarks>
        /// <param name="cultureInfo">Culture info</param>
        public void SetCulture(CultureInfo cultureInfo)
        {
            Culture = cultureInfo;
        }
    }
}
