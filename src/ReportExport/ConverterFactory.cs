/*
 * Maps a concrete engine type to the matching exporter, passing it the settings and this factory's
 * log. Only Excel, Word, Slides and HTML are handled, so callers must resolve Default first, as
 * XmlConverter does.
 */
using System;
using NormeRex.PlugIns.Logging;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
    class ConverterFactory
    {
        private readonly ILog _log;

        public ConverterFactory(ILog log)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));
            _log = log;
        }

        private ILog Log => _log;

        public ConverterEngineBase CreateEngine(ConverterEngineType engineType, ReportExportSettings settings)
        {
            ConverterEngineBase engine;
            switch (engineType)
            {
                case ConverterEngineType.Excel:
                    engine = new ReportWorkbookExporter(settings, Log);
                    break;
                case ConverterEngineType.Word:
                    engine = new ReportDocumentBuilder(settings, Log);
                    break;
                case ConverterEngineType.Slides:
                    engine = new PresentationExporter(settings, Log);
                    break;
                case ConverterEngineType.HTML:
                    engine = new HtmlPageWriter(settings, Log);
                    break;
                // This catches Default and any other unmapped value, throwing
                // NotSupportedException instead of returning null.
                default:
                    throw new NotSupportedException($"The {engineType} converter type is not supported.");
            }

            return engine;
        }
    }
}
