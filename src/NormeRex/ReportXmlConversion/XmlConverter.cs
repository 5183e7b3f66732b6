/*
 * Converts XML report files into output documents through pluggable engines. The path overload
 * validates the source, copies it to a temp file, migrates and deserializes the copy, and deletes
 * it in a finally block. The report overload builds ReportExportSettings from the parameters. The
 * private overload resolves a Default engine type to a concrete one, gets an engine from
 * ConverterFactory, checks CanConvert and runs it. DefaultConverterEngineType, initially Excel, is
 * the fallback when the save format implies no engine.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.PlugIns.Logging;
using NormeRex.ReportXmlConversion.Helpers;
using ReportExport;

namespace NormeRex.ReportXmlConversion
{
    public class XmlConverter : IXmlReportConverter
    {
        private readonly ILog _log;
        private readonly ConverterFactory _factory;

        ConverterEngineType _defaultConverterEngineType = ConverterEngineType.Excel;

        public XmlConverter(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _factory = new ConverterFactory(log);
        }

        public ConverterEngineType DefaultConverterEngineType
        {
            get { return _defaultConverterEngineType; }
            set
            {
                // Default is refused because the private Convert uses this property as the
                // replacement for Default. Storing Default would make that method call itself
                // without end.
                if (value == ConverterEngineType.Default)
                    throw new FormatException("You can't choose this type of engine as default");
                _defaultConverterEngineType = value;
            }
        }

        private ILog Log => _log;

        private ConverterFactory Factory => _factory;

        public void Convert(string xmlFilePath, string outputFilePath, FileSaveFormat saveFormat,
            ConverterEngineType engineType = ConverterEngineType.Default, TargetType targetType = TargetType.Export)
        {
            var parameters = new ReportConversionParameters
            {
                XmlReportPath = xmlFilePath,
                OutputFilePath = outputFilePath,
                Format = saveFormat,
                TargetType = targetType,
                EngineType = engineType
            };

            Convert(parameters);
        }

        public void Convert(ReportConversionParameters parameters)
        {
            ReportHelpers.RequireNonEmpty(parameters.XmlReportPath, nameof(parameters));

            if (!File.Exists(parameters.XmlReportPath))
                throw new FileNotFoundException("Source XML file was not found.", parameters.XmlReportPath);

            // Migration and loading act on this copy instead of on the caller's file.
            var tempFile = ReportHelpers.CopyToTempFile(parameters.XmlReportPath);
            // The parameters are cloned, so the caller's object keeps its original XmlReportPath.
            var req = parameters.Clone();
            req.XmlReportPath = tempFile;
            try
            {
                var report = LoadReport(req.XmlReportPath);
                Convert(report, req);
            }
            finally
            {
                // The temp copy is removed whether loading or conversion succeeds or throws.
                File.Delete(tempFile);
            }
        }

        public void Convert(Data.Xml.Report report, ReportConversionParameters parameters)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            // This overload is public and can be called directly with a report, so the output path
            // is checked here as well.
            ReportHelpers.RequireNonEmpty(parameters.OutputFilePath, nameof(parameters));

            var settings = new ReportExportSettings(report, parameters);
            
            Convert(settings, parameters.EngineType);
        }

        private Data.Xml.Report LoadReport(string xmlFilePath)
        {
            // The file is migrated in place before reading, so the deserializer sees the migrated
            // content.
            Data.Persistence.XmlMigrator.MigrateFile(xmlFilePath);
            var source = ReportHelpers.LoadXmlReport(xmlFilePath);
            return ModelSerializer.DeserializeString<Data.Xml.Report>(source);
        }

        private void Convert(ReportExportSettings settings, ConverterEngineType engineType)
        {
            // Suppose engineType is Default and the format maps to Default: the method calls
            // itself with DefaultConverterEngineType, which is Excel unless changed. Otherwise it
            // calls itself with the format's own engine type. The second call then reaches the
            // else branch, as long as the chosen type is not Default.
            if (engineType == ConverterEngineType.Default)
                Convert(settings, settings.SaveFormat.ConvertToEngineType() == ConverterEngineType.Default
                    ? DefaultConverterEngineType
                    : settings.SaveFormat.GetEngineType());
            else
            {
                var converterEngine = Factory.CreateEngine(engineType, settings);
                // A format that the chosen engine cannot handle fails with a FormatException
                // naming that format, before any output is produced.
                if(!converterEngine.CanConvert())
                    throw new FormatException($"{settings.SaveFormat} format is not supported by this manager");
                converterEngine.Run();
            }
        }
    }
}
