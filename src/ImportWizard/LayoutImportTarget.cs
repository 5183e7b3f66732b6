/*
 * Exposes one layout parameter as an import target whose data is list text and whose target name
 * is the section's custom name. Its default data and the single parameter it reports both come
 * from the layout details given at construction.
 */
namespace ImportWizard
{
    using NormeRex.Desktop.Analysis.Models;
    using System.Collections.Generic;
    using NormeRex.Data.Xml;
    using NormeRex.Data;
    using NormeRex.PlugIns.Packages;
    using NormeRex.Desktop.DataImport;
    using NormeRex.Data.Import;
    using NormeRex.PlugIns.DataImport;

    internal class LayoutImportTarget : ConfigSectionBase, ITransformParameterSection, IImportTarget
    {
        readonly ParamLayoutDetails details;

        readonly SupportedMeasurements measurements;
        readonly int priority;
        readonly string data;

        public LayoutImportTarget(assaySection section, ParamLayoutDetails layoutDetails)
            : base(section)
        {
            details = layoutDetails;
            // Prefers the plural default values and falls back to the single default value when
            // that is null.
            data = layoutDetails.DefaultValues ?? layoutDetails.DefaultValue;

            // Measurements are not a constructor argument; they are read from the static holder at
            // construction time.
            measurements = SupportedMeasurementsHolder.Value;
        }

        public ParamLayoutDetails Details => details;

        public string ImportTargetName => CustomName;

        public DataType DataType => DataType.ListText;

        public SupportedMeasurements Measurements => measurements;

        public int Priority => priority;

        public ImportTargetKnownType KnownType => ImportTargetKnownType.LayoutOfParameters;


        public string Data => data;

        public IEnumerable<ITransformParameterHeader> GetParameters()
        {
            // Reports exactly one parameter header, the layout details themselves.
            return new[] { Details };
        }


    }
}
