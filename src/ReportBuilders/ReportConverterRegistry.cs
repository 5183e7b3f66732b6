/*
 * Maps table-data objects to the converters that render them. The constructor fills a private
 * dependency container with the font source, the log and the registry itself, then registers one
 * converter for each table-data class name. GetConverter then looks up a converter by the runtime
 * class name of the data it is given. It returns null when no converter is registered under that
 * name.
 */
using NormeRex.Analysis.Reports;
using NormeRex.Data.Report;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;

namespace ReportBuilders
{
    internal class ReportConverterRegistry
    {
        public ReportConverterRegistry(System.Lazy<IFontSource> fonts, ILog log)
        {
            DependencyContainer = new NormeRex.DependencyContainer();

            // Reading fonts.Value inside the factory defers creating the font source until the
            // factory runs, rather than at this line.
            DependencyContainer.RegisterFactory(container => fonts.Value);
            DependencyContainer.RegisterInstance(log);
            // Registering the registry itself makes it resolvable from this container, so
            // converters built here can take it as a dependency.
            DependencyContainer.RegisterInstance(this);

            // Each key is the simple class name of a table-data type, matching the key
            // GetConverter derives, so a name that differs in any character is never found. The
            // converter class need not echo the key, e.g. ContentTransformer serves
            // TransformContentData.
            DependencyContainer.RegisterSingleton<IReportDataConverter, AdviceTableConverter>("AdviceTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ChartConverter>("ChartData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ElectronicSignatureTableReport>("ElectronicSignatureTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, EquationReport>("EquationData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, EvaluationTableConverter>("EvaluationTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, GeneralTableReportBuilder>("GeneralTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, HeaderReportBuilder>("HeaderData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ImageReportBuilder>("ImageData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, MatrixTableReportBuilder>("MatrixTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, NoteReportBuilder>("NoteData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, QCResultsReportBuilder>("QCResultsData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ReportElementBuilder>("ReportElementData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ReportXmlBuilder>("ReportXmlData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, SampleTableBuilder>("SampleTableData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ScriptBuilder>("ScriptData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, TextDataConverter>("TextData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, TransformConfigurationsReportBuilder>("TransformConfigurationsData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ContentTransformer>("TransformContentData");
            DependencyContainer.RegisterSingleton<IReportDataConverter, ValidationTableConverter>("ValidationTableData");
        }

        private IDependencyContainer DependencyContainer { get; }

        public IReportDataConverter GetConverter<T>(T tableData) where T : ITableData
        {
            // The key comes from the runtime type rather than T and drops the namespace, e.g. a
            // ChartData object passed as ITableData still yields "ChartData". A null argument
            // falls back to StringHolder.Value.
            var tableType = tableData?.GetType().Name ?? StringHolder.Value;

            // Checking first makes an unknown name return null instead of reaching Resolve.
            if (DependencyContainer.IsRegistered<IReportDataConverter>(tableType))
            {
                return DependencyContainer.Resolve<IReportDataConverter>(tableType);
            }
           return null;
        }
    }
}
