/*
 * Chooses an observation evaluator for each settings object. It holds one XPath evaluator and one
 * logged measurement analyzer, both built once around the same logger and reused on every call.
 */
using NormeRex.PlugIns.Logging;
using NormeRex.Data.Xml;

namespace Charts
{
    internal class XmlTransformer : IEvaluatorProvider
    {
        private readonly bool translateToMta;
        private readonly ILog logger;
        private readonly IObservationEvaluator xPathEvaluator;
        private readonly IObservationEvaluator mtaEvaluator;


        public XmlTransformer(ILog logger, bool translateToMta)
        {
            // A null logger is rejected here, before either evaluator is built with it.
            this.logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            this.translateToMta = translateToMta;

            xPathEvaluator = new XPathObservationEvaluator(Logger);
            mtaEvaluator = new LoggedMeasurementAnalyzer(Logger);
        }

        private ILog Logger => logger;
        private IObservationEvaluator XPathEvaluator => xPathEvaluator;
        private IObservationEvaluator MtaEvaluator => mtaEvaluator;

        /// <summary>
        /// A non-XPath expression goes to the measurement analyzer only when translation was
        /// enabled at construction; every other case uses the XPath evaluator.
        /// </summary>
        public IObservationEvaluator CreateEvaluator(ObservationSettings settings)
        {
            if (!settings.IsExpressionXPath && translateToMta)
                return MtaEvaluator;

            return XPathEvaluator;
        }
    }
}
