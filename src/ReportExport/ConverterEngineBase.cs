/*
 * Base class for converter engines. It holds the non-null settings and log supplied at
 * construction, and XmlConverter calls CanConvert before calling Run.
 */
using System;
using NormeRex.PlugIns.Logging;

namespace ReportExport
{
    abstract class ConverterEngineBase
    {
        private readonly ReportExportSettings _settings;
        private readonly ILog _log;

        protected ConverterEngineBase(ReportExportSettings settings, ILog log)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected ReportExportSettings Settings => _settings;

        protected ILog Log => _log;

        public abstract bool CanConvert();

        public abstract void Run();
    }
}
