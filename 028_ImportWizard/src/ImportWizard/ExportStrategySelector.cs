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
                // A Pdf target only gets the namespace-stripping strategy. Whatever builds the PDF
                // works from that XML afterwards.
                case ResultsExportTargetType.PDF:
                    return NamespaceStrategy;

                case ResultsExportTargetType.XSLT:
                    return XsltStrategy;

                case ResultsExportTargetType.PlugIn:
                    return PluginStrategy;

                // Any target type not listed falls back to the plain XML converter, including
                // values added to the enum later.
                default:
                    return XmlStrategy;
            }
        }
    }
}
