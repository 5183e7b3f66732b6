using System;
using System.Collections.Generic;
using System.Linq;
using App.Import;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;


namespace NormeRex.ImportMethods.Custom
{
    /// <summary>
    ///		Imports custom result files.
    /// </summary>
    public class CustomImporter
    {
        #region Fields (2) 

        private readonly ICustomImportMethodCollection _collection;

        private readonly IImportContext _context;

        #endregion Fields 

        /// <summary>
        ///     Initializes a new instance of the CustomImporter class.
        /// </summary>
        public CustomImporter(IImportContext context, ICustomImportMethodCollection collection)
        {
            // Both dependencies are required; Log reads through the context, so a null context
            // would fail on the first log call.
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            
            _context = context;
            _collection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        #region Properties (3) 

        /// <summary>
        ///     Gets the import context.
        /// </summary>
        private IImportContext Context => _context;

        /// <summary>
        ///     Gets the custom import method collection.
        /// </summary>
        private ICustomImportMethodCollection Collection => _collection;

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>
        /// The log.
        /// </value>
        private ILog Log => Context.Log;

        #endregion Properties 

        #region Methods (11)

        // Public Methods (2) 

        /// <summary>
        ///     Gets an instance of <see cref="ImportResult" /> which contains the imported result data and information.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>An instance of <see cref="ImportResult" />.</returns>
        public ImportResult Import(IImportFile file)
        {
            var reference = GetImportMethodReference(file);
            if (reference == null)
                return CreateNoMethodsFoundImportResult();            

            // No logging or exception handling happens here; ExecuteMethod turns failures into an
            // error result, which CreateImportResult converts to an error ImportResult.
            return CreateImportResult(
                ExecuteMethod(
                    reference,
                    importMethod => ImportFile(importMethod, file)),
                reference);
        }


        /// <summary>
        ///     Gets an instance of <see cref="ImportResult" /> which contains the imported result data and information.
        /// </summary>
        /// <param name="files"></param>
        /// <returns>An instance of <see cref="ImportResult" />.</returns>
        public ImportResult Import(IImportFile[] files)
        {
            var reference = GetImportMethodReference(files);
            if (reference == null)
                return CreateNoMethodsFoundImportResult();

            return CreateImportResult(
                ExecuteMethod(
                    reference,
                    importMethod => ImportFile(importMethod, files)),
                reference);
        }

        // Private Methods (9) 

        /// <summary>
        /// Creates the No Methods Found result.
        /// </summary>
        /// <returns></returns>
        private ImportResult CreateNoMethodsFoundImportResult()
        {
            return new NoImportMethodsFoundImportResult("No compatible import methods were found.");
        }

        /// <summary>
        /// Executes the import method.
        /// </summary>
        /// <param name="reference">A references to a custom import method.</param>
        /// <param name="execution">The execution.</param>
        /// <returns></returns>
        private ICustomImportResult ExecuteMethod(
            ICustomImportMethodRef reference,
            Func<IImportMethodCustom, ICustomImportResult> execution)
        {
            try
            {
                Log.Debug(string.Format("Getting import method {0}", reference));
                
                var importMethod = Collection.Create(reference);
                var result = execution(importMethod);

                Log.Debug("Import performed successfully.");
                return result;
            }
            catch (CustomImportMessageException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Import method {0} failed to import data.", reference), ex);
                return new CustomImportResult(ex.Message);
            }
        }

        private ICustomImportResult ImportFile(IImportMethodCustom method, IImportFile file)
        {
            return method.Import(file, Context);
        }

        private ICustomImportResult ImportFile(IImportMethodCustom method, IImportFile[] files)
        {
            // The array is walked twice: once lazily while importing, once for the error check.
            // Materializing it first means each file is imported exactly once.
            var importFiles = files.Select(f => f).ToArray();
            var results = ImportFiles(method, importFiles).ToArray();
            // ImportFiles stops after the first result without data and still yields it, so that
            // result is always the last element. When every file has data, null falls through to
            // combining all results.
            var error = results.FirstOrDefault(m => !HasDataMatrices(m));
            return error ?? CombineResults(results);
        }

        private IEnumerable<ICustomImportResult> ImportFiles(IImportMethodCustom method, IImportFile[] files)
        {
            foreach (var file in files)
            {
                var result = ImportFile(method, file);
                yield return result;

                // The failing result is yielded before the break so the caller can return it as
                // the error.
                if (!HasDataMatrices(result)) break;
            }
        }

        bool HasDataMatrices(ICustomImportResult result)
        {
            // A successful import with an empty ImportedData counts as having no data and ends a
            // multi-file run just like a failure.
            return (result.Success)
                ? result.ImportedData.Count > 0
                : false;
        }

        /// <summary>
        /// Creates the import result.
        /// </summary>
        /// <param name="result">The import result.</param>
        /// <param name="reference">A references to a custom import method.</param>
        /// <returns></returns>
        private ImportResult CreateImportResult(
            ICustomImportResult result,
            ICustomImportMethodRef reference = null)
        {
            if (!result.Success)
                return ImportResult.CreateError(RichTextMessageConverter.ToRichTextMessage(result.ErrorMessage), ImportMethod.Custom);

            var measurements = result.Measurements;
            // Without context measurements the method's layout is used as is.
            if (Context?.Measurements != null)
            {
                // The context's plex-container setting wins over the one the method reported. The
                // layout is rebuilt with the context value while matrices, width, height and rack
                // flag are kept from the result.
                if (Context.Measurements.UsePlexContainers != result.Measurements.UsePlexContainers)
                {
                    measurements = new SupportedMeasurements(
                        result.Measurements.GetAllMatrices(),
                        result.Measurements.Width,
                        result.Measurements.Height,
                        Context.Measurements.UsePlexContainers,
                        result.Measurements.IsRack
                    );
                }
            }

            return new ImportResult(
                result,
                measurements,
                reference != null ? reference.Key : string.Empty);
        }

        private ICustomImportResult CombineResults(IEnumerable<ICustomImportResult> results)
        {
            var importer = new MultiFileImporter();
            return importer.CombineImportResults(results);
        }

        /// <summary>
        ///     Gets an instance of a custom method capable of importing the given files.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns>An instance of <see cref="ICustomImportMethodRef" />.</returns>
        private ICustomImportMethodRef GetImportMethodReference(params IImportFile[] files)
        {
            // Both public overloads pass through this method; a single file reaches it as a
            // one-element array through params.
            var resolver = new CompatibleMethodResolver(Context, Collection, files);
            var match = resolver.ResolveBest();
            // A resolver match that is not compatible is treated the same as no match, so the
            // caller reports that no compatible method was found.
            if (match == null || !match.IsCompatible)
                return null;
            
            return match.Method;
        }

        #endregion Methods 
    }
}
