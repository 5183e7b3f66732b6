/*
 * Enumerator that offers at most one import scenario: the Custom import method bound to
 * VictorNivoXlsx.dll. Every other outcome becomes a restricted-license result. On the first
 * MoveNext with a null result, it checks the configured import method and whether the scenario
 * could be built, then sets Current to that scenario. On a later call, once a result is passed in
 * or the scenario has already been offered, it sets Current to ImportScenario.Empty and rewrites
 * the result through GetResult. Reset clears the requested flag so the scenario can be offered
 * again.
 */
using NormeRex;
using NormeRex.Desktop;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Logging;

namespace ImportSupport
{
    internal class NivoXlsxImportScenarioEnumerator : ImportScenarioEnumeratorBase
    {
        /// <summary>
        /// Text carried by every IncompatibleFileForRestrictedImportResult this class creates.
        /// </summary>
        private const string NivoMessage = "Your product is licensed for Nivo GxP; this only permits the import of Nivo XLSX files.\r\n" +
                                           "To process data from other measurement sources please contact your product supplier or support@vendor.example for a different type of license.";

        private const string VictorNivoDllName = "VictorNivoXlsx.dll";

        /// <summary>
        /// Set once the scenario has been handed out, so the next MoveNext takes the ending branch
        /// instead of offering it twice.
        /// </summary>
        private bool isRequested;
        /// <summary>
        /// Built once in the constructor; null when the provider has no Custom method reference,
        /// which MoveNext reports as a load error.
        /// </summary>
        private readonly ImportScenario nivoScenario;
        private ImportScenario currentScenario;

        public NivoXlsxImportScenarioEnumerator(IImportMethodProvider provider, ILog log, ImportConfiguration configuration)
            : base(provider, log, configuration)
        {
            nivoScenario = CreateNivoScenario();    
        }

        private bool IsRequested
        {
            get => isRequested;
            set => isRequested = value;
        }

        private ImportScenario NivoScenario => nivoScenario;

        public override ImportScenario Current => CurrentScenario;

        private ImportScenario CurrentScenario
        {
            get => currentScenario;
            set => currentScenario = value;
        }

        public override bool MoveNext(ref IImportResult result)
        {
            // A non-null result or an earlier offer ends the enumeration; the incoming result is
            // mapped rather than returned unchanged.
            if (result != null || IsRequested)
            {
                CurrentScenario = ImportScenario.Empty;
                result = GetResult(result);
                
                return false;
            }

            // This runs before the null-scenario check, so a disallowed configured method gets the
            // license message even when the plugin reference is missing. It can only fail when
            // ImportMethod has a value, so GetValueOrDefault returns the configured method.
            if (!ImportMethodValidForNivoScenario())
            {
                result = GetIncompatibleResult(Configuration.ImportMethod.GetValueOrDefault());             
                return false;
            }
            
            if (NivoScenario == null)
            {
                Log.Error("Custom import plugin assembly could not be loaded.", Constants.DataImport.ErrorDetailsNotRequired);                
                result = ImportResult.CreateError("Victor Nivo import plugin was not loaded."); 
                
                return false;
            }
            
            // The flag is set before returning true so that the following MoveNext call goes to
            // the result-mapping branch.
            IsRequested = true;
            CurrentScenario = NivoScenario; 
            return true;
        }

        public override void Reset() => IsRequested = false;

        private bool ImportMethodValidForNivoScenario()
        {
            // Allowed when no method is configured, or when the method is Custom and
            // Implementation is exactly "VictorNivoXlsx.dll" (ordinal, case-sensitive string
            // equality).
            return !Configuration.ImportMethod.HasValue ||
                   (Configuration.ImportMethod == NormeRex.Data.Xml.ImportMethod.Custom && 
                    Configuration.Settings.Implementation == VictorNivoDllName);
        }

        private ImportScenario CreateNivoScenario()
        {
            var importMethodRef = Provider[NormeRex.Data.Xml.ImportMethod.Custom];
            return importMethodRef == null ? null : new ImportScenario(importMethodRef, NormeRex.Data.Import.ImportMethodSettings.Custom(VictorNivoDllName));
        }

        private IImportResult GetResult(IImportResult initialResult)
        {
            var measurementsIncompatibleResult = initialResult as MeasurementsIncompatibleResult;
            // The checks run in order. A MeasurementsIncompatibleResult is rebuilt with false. If
            // the detector returns something for the result, it becomes an incompatible result
            // carrying its ImportedMethod. A null result otherwise becomes an incompatible result
            // for Custom. A success passes through unchanged, and any other failure is wrapped
            // with its error message.
            return measurementsIncompatibleResult != null ?
                new MeasurementsIncompatibleResult(measurementsIncompatibleResult, false) :
                ImportMethodDetector.Detect(initialResult) != null ?
                    GetIncompatibleResult(initialResult.ImportedMethod) :
                    initialResult == null ? 
                        GetIncompatibleResult(NormeRex.Data.Xml.ImportMethod.Custom) : initialResult.Success ? 
                            initialResult : GetCustomImportErrorMessageResult(initialResult);
        }

        private IImportResult GetCustomImportErrorMessageResult(IImportResult initialResult)
        {
            return new CustomImportErrorMessageResult((string)initialResult.ErrorMessage);
        }

        private IImportResult GetIncompatibleResult(NormeRex.Data.Xml.ImportMethod importMethod)
        {
            return new IncompatibleFileForRestrictedImportResult(NivoMessage, importMethod);
        }
    }
}
