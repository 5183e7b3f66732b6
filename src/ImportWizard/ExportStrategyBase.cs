/*
 * Base for the export converters: it resolves the services the strategies share from the container
 * once, at construction, and exposes them as protected read-only properties. Convert is the single
 * public entry point: it gets an output path from the sandbox with the extension the configuration
 * asks for and passes it, with the request, to the subclass's CreateExportResult. The subclass
 * does the conversion and reports either a file path or a rich-text error through ExportOutcome.
 */
using System;
using System.IO;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Reporting;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Saam;
using NormeRex.ReportXmlConversion;
using Path = System.IO.Path;

namespace ImportWizard
{
    internal abstract class ExportStrategyBase : IConverter
    {
        private readonly IDependencyContainer _container;

        private readonly IAssayData _assayData;

        private readonly AssayProtocolDataHub _dataHub;

        private readonly NormeRex.Desktop.Reporting.Reporting _reportingCore;

        private readonly ISandbox _sandbox;

        private readonly ILog _log;

        private readonly IContextHelp _contextHelp;

        private readonly ISaamProvider _saamProvider;

        private readonly INotificationService _popupNotificationService;

        private readonly IAssayPackageContent _package;

        private readonly ReportDataResolver _exportReportHelpers;

        protected ExportStrategyBase(IDependencyContainer container)
        {
            // The check comes before any Resolve call, so a null container fails with
            // ArgumentNullException instead of a NullReferenceException partway through.
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            _container = container;
            _assayData = container.Resolve<IAssayData>();
            _dataHub = container.Resolve<AssayProtocolDataHub>();
            _reportingCore = container.Resolve<NormeRex.Desktop.Reporting.Reporting>();
            _sandbox = container.Resolve<ISandbox>();
            _log = container.Resolve<ILog>();
            _contextHelp = container.Resolve<IContextHelp>();
            _saamProvider = container.Resolve<ISaamProvider>();
            _popupNotificationService = container.Resolve<INotificationService>();
            // These two lines resolve through the Container property, which reads _container, so
            // they must stay after the assignment above or they would call Resolve on null.
            _package = Container.Resolve<IAssayPackageContent>();
            _exportReportHelpers = Container.Resolve<ReportDataResolver>();
        }

        protected IDependencyContainer Container
        {
            get
            {
                return _container;
            }
        }

        protected IAssayData AssayData
        {
            get
            {
                return _assayData;
            }
        }

        protected AssayProtocolDataHub DataHub
        {
            get
            {
                return _dataHub;
            }
        }

        protected NormeRex.Desktop.Reporting.Reporting ReportingCore
        {
            get
            {
                return _reportingCore;
            }
        }

        protected ISandbox Sandbox
        {
            get
            {
                return _sandbox;
            }
        }

        protected ILog Log
        {
            get
            {
                return _log;
            }
        }

        protected IContextHelp ContextHelp
        {
            get
            {
                return _contextHelp;
            }
        }

        protected ISaamProvider SaamProvider
        {
            get
            {
                return _saamProvider;
            }
        }

        protected INotificationService PopupNotificationService
        {
            get
            {
                return _popupNotificationService;
            }
        }

        protected IAssayPackageContent Package
        {
            get
            {
                return _package;
            }
        }

        protected ReportDataResolver ExportReportHelpers
        {
            get
            {
                return _exportReportHelpers;
            }
        }

        /// <summary>
        /// A new path is generated on every call, so two exports never share an output file. The
        /// subclass may return a different path: the plug-in strategy returns the file the plug-in
        /// reports.
        /// </summary>
        public ExportOutcome Convert(ExportRequest args)
        {
            string path = Sandbox.GeneratePath(args.Configuration.GetExportResultsExtension());
            return CreateExportResult(path, args);
        }

        /// <summary>
        /// Implementations receive the generated path and the request. They return
        /// ExportOutcome.ForFilePath on success and ExportOutcome.ForError with a rich-text message
        /// on failure.
        /// </summary>
        protected abstract ExportOutcome CreateExportResult(string path, ExportRequest args);
    }
}
