using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Maps the configured target type to a strategy. A new strategy instance is resolved on every
    /// call, so the selector keeps no state between exports.
    /// </summary>
    internal class ExportStrategySelector : IResolver
    {
        private readonly IDependencyContainer _container;

        public ExportStrategySelector(IDependencyContainer container)
        {
            if (container == null)
            {
                throw new System.ArgumentNullException(nameof(container));
            }

            _container = container;
        }

        private IDependencyContainer Container
        {
            get
            {
                return _container;
            }
        }

        private IConverter XsltStrategy
        {
            get
            {
                return Container.Resolve<XsltExportStrategy>();
            }
        }

        private IConverter NamespaceStrategy
        {
            get
            {
                return Container.Resolve<NamespaceExportStrategy>();
            }
        }

        private IConverter PluginStrategy
        {
            get
            {
                return Container.Resolve<PluginExportStrategy>();
            }
        }

        private IConverter XmlStrategy
        {
            get
            {
                return Container.Resolve<XmlReportConverter>();
            }
        }

        public IConverter Resolve(ExportRequest args)
        {
            switch (args.Configuration.TargetType)
            {
                // An XML target is the report's own XML with its default namespace removed (XML,
                // like XSLT and plug-in exports, is not made by the report converter, which has no
                // save format for it); a PDF is converted like the other document formats.
                case ResultsExportTargetType.XML:
                    return NamespaceStrategy;

                case ResultsExportTargetType.XSLT:
                    return XsltStrategy;

                case ResultsExportTargetType.PlugIn:
                    return PluginStrategy;

                // Any target type not listed (PDF, the workbooks and documents) falls back to the
                // report converter, including values added to the enum later.
                default:
                    return XmlStrategy;
            }
        }
    }
}
