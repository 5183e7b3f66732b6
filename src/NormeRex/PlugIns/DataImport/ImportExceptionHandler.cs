/*
 * Turns an exception raised while running an import method into an IImportResult, so callers get a
 * result object instead of a thrown error. The public Convert tests the exception against a fixed
 * sequence of types and hands it to the matching private overload, which builds a specific result
 * type. Anything unmatched becomes a generic error that carries the exception's message. The
 * method reference is read only to supply its Method to results that name the import method.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Import.Exceptions;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.PlugIns.DataImport
{
    public class ImportExceptionHandler
    {
        /// <summary>
        /// exc must not be null: every as-cast would then yield null, and the final exc.Message
        /// would throw. importMethodRef is dereferenced only for the measurements, dimensions,
        /// ambiguous-script and numeric cases, so it may be null for the others. Only the first
        /// matching type in this order is used.
        /// </summary>
        public IImportResult Convert(IImportMethodRef importMethodRef, Exception exc)
        {
            var customImportMessageException = exc as CustomImportMessageException;
            if (customImportMessageException != null)
            {
                return Convert(customImportMessageException);
            }

            var incompatibleException = exc as MeasurementsIncompatibleException;
            if (incompatibleException != null)
            {
                return Convert(incompatibleException, importMethodRef);
            }
            
            var dimensionsRequiredException = exc as DimensionsNotRecognizedException;
            if (dimensionsRequiredException != null)
            {
                return Convert(dimensionsRequiredException, importMethodRef);
            }

            var ambiguousScriptException = exc as AmbiguousImportScriptException;
            if (ambiguousScriptException != null)
            {
                return Convert(ambiguousScriptException, importMethodRef);
            }

            var exception = exc as InvalidNumericException;
            if (exception != null)
            {
                return Convert(exception, importMethodRef);
            }

            var componentMissingException= exc as RequiredComponentMissingException;
            if (componentMissingException != null)
            {
                return Convert(componentMissingException);
            }

            var accessViolationException = exc as AccessViolationException;
            if (accessViolationException != null)
            {
                return Convert(accessViolationException);
            }

            // This is the fallback for every unlisted exception type; only the message text is
            // kept, not the type or stack trace.
            return ImportResult.CreateError(exc.Message);
        }

        private IImportResult Convert(CustomImportMessageException exc)
        {
            return new CustomImportErrorMessageResult(exc.Message);
        }

        private IImportResult Convert(MeasurementsIncompatibleException exc, IImportMethodRef methodRef)
        {
            // Passes the exception's actual measurements and method name along with the method
            // taken from the reference.
            return new MeasurementsIncompatibleResult(
                exc.Message, methodRef.Method, exc.ActualMeasurements, exc.MethodName, true);
        }

        private IImportResult Convert(DimensionsNotRecognizedException exc, IImportMethodRef methodRef)
        {
            return new DimensionsRequiredImportResult(exc.Message, methodRef.Method);
        }

        private IImportResult Convert(AmbiguousImportScriptException exc, IImportMethodRef methodRef)
        {
            // Builds the result from the exception's list of script file paths; the exception
            // message is not passed on.
            return new AmbiguousImportScriptImportResult(exc.ImportScriptFilePaths, methodRef.Method);
        }

        private IImportResult Convert(InvalidNumericException exc, IImportMethodRef methodRef)
        {
            // Uses a fixed template with a {0} placeholder, passed together with the method; the
            // exception's own message is ignored.
            return
                new InvalidNumericImportResult("{0} data is numeric, however, the selected data to import is not numeric. Please try again and select numerical data to import.", methodRef.Method);
        }

        private IImportResult Convert(RequiredComponentMissingException exc)
        {
            // Returns fixed guidance text; nothing from the exception is included.
            return new MisInvalidConfigurationImportResult(
                "NormeRex Desktop was installed with a WorkOut Side-By-Side installation, however, WorkOut has since been removed. Please re-install NormeRex Desktop to restore removed functionality and try again."); 
        }

        private IImportResult Convert(AccessViolationException exc)
        {
            // A System.AccessViolationException gets the same configuration result type as a
            // missing component, but with its own fixed text.
            return new MisInvalidConfigurationImportResult(
                "An older version of WorkOut has been installed which has replaced a shared component (MImports) with an incompatible version. To resolve this, please re-install NormeRex Desktop to update this shared component and then try again.");
        }
    }
}
