/*
 * Decides whether one file can be imported by a method for the Measurements data type. Validate
 * runs the cheap checks first, in order: context present, data type, multiplex requirement, file
 * existence and extension, and returns false at the first failure. Only then is the content
 * validator run. Its reported measurements are compared with the context's expected ones, and a
 * numeric mismatch is thrown rather than returned as false.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.PlugIns.ImportMethod;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom;

namespace NormeRex.ImportMethods
{
    public class CompatibilityValidator
    {
        private readonly ContentValidator contentValidator;
        private readonly string[] supportedExtensions;
        private readonly bool? requiredMultiplex;
        private readonly string importMethodName;

        public CompatibilityValidator(string importMethodName, ContentValidator contentValidator, bool? requiredMultiplex, params string[] supportedExtensions)
        {
            this.contentValidator = contentValidator;
            this.supportedExtensions = supportedExtensions;
            this.requiredMultiplex = requiredMultiplex;
            this.importMethodName = importMethodName;
        }

        private ContentValidator ContentValidator => contentValidator;
        private string[] SupportedExtensions => supportedExtensions;
        private bool? RequiredMultiplex => requiredMultiplex;
        private string ImportMethodName => importMethodName;

        public bool Validate(IImportFile file, IImportContext context)
        {
            if (context == null
              || context.DataType != DataType.Measurements
              || !IsMultiplexMatch(context)
              || !IsCompatibleExtension(file))
                return false;

            return IsCompatibleContent(file, context);
        }

        private bool IsMultiplexMatch(IImportContext context)
          => RequiredMultiplex.HasValue
           ? context.IsMultiplex() == RequiredMultiplex.Value : true;

        private bool IsCompatibleExtension(IImportFile file)
          => file != null && file.Exists && IsCompatibleExtensionInternal(file);

        /// <summary>
        /// Suffix match ignoring case, so an entry ".csv" accepts "DATA.CSV"; an empty extension
        /// list accepts no file.
        /// </summary>
        private bool IsCompatibleExtensionInternal(IImportFile file)
          => SupportedExtensions.Any(c => file.Path.EndsWith(c, StringComparison.OrdinalIgnoreCase));

        private bool IsCompatibleContent(IImportFile file, IImportContext context)
        {
            var result = ContentValidator(file, context);
            if (!result.IsSuccess) return false;

            ValidateMeasurements(context.Measurements, result.ActualMeasurements);
            return true;
        }

        private void ValidateMeasurements(SupportedMeasurements expected, SupportedMeasurements actual)
        {
            // A context without expected measurements skips the comparison, and the file is
            // accepted.
            if (expected == null) return;

            var result = expected.Compare(actual);
            if (result.AreNumericalEqual) return;

            // The exception carries the method name and the actual measurements;
            // CompatibleMethodResolver catches this type and keeps it as a result.
            throw new MeasurementsIncompatibleException(result.ErrorMessage, actual, ImportMethodName);
        }
    }
}
