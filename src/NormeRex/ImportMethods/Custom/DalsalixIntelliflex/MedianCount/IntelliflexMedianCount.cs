/*
 * Adds a median-and-count variant of the Intelliflex import. The constructor builds two extra
 * measurement header patterns and passes them, with the method name, to a private
 * IntelliflexImportMethod instance. Compatibility checks and imports are forwarded unchanged to
 * that instance.
 */
using System;
using System.Collections.Generic;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.MedianCount
{
    // the class, not the namespace NormeRex.Constants
    using Constants = Utility.Constants;

    // ReSharper disable once UnusedMember.Global
    public class IntelliflexMedianCount : MarshalByRefObject, IImportMethodCustom
    {
        public const string ImportMethodName = "DalsalixIntelliflex.MedianCount";

        private readonly IntelliflexImportMethod _intelliflexImportMethod;

        public string Name { get; }

        private IEnumerable<ISupportedHeader> AdditionalHeaders { get; }

        public IntelliflexMedianCount()
        {
            Name = ImportMethodName;
            // Each pattern is the region pattern, a space, the reporter pattern, then a space and
            // either MEDIAN or COUNT.
            AdditionalHeaders = new ISupportedHeader[]
            {
                new MeasurementHeaderBase(
                    Constants.RegionRegExPattern + " " + Constants.ReporterRegExPattern + " MEDIAN", true),
                new MeasurementHeaderBase(
                    Constants.RegionRegExPattern + " " + Constants.ReporterRegExPattern + " COUNT", true)
            };
            // This must run after AdditionalHeaders is assigned, because running it earlier would
            // pass a null header collection.
            _intelliflexImportMethod = new IntelliflexImportMethod(ImportMethodName, AdditionalHeaders);
        }

        public bool CheckCompatibility(IImportFile file, IImportContext context)
        {
            return _intelliflexImportMethod.CheckCompatibility(file, context);
        }

        public ICustomImportResult Import(IImportFile file, IImportContext context)
        {
            return _intelliflexImportMethod.Import(file, context);
        }
    }
}
