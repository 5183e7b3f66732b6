/*
 * Holds the shared inputs that evaluators read (generator context, logger, and the XY and scan
 * display types). It owns the factory and passes itself to it, so every evaluator the factory
 * creates sees this same context.
 */
namespace NormeRex.Analysis.CellEvaluation
{
    using System;
    using System.Collections.Generic;
    using CellFormatters;
    using NormeRex.Data.Pmc;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.CalculationLogging;

    /// <summary>
    /// Hands out one evaluator per matrix and container index and caches it for the lifetime of this context.
    /// </summary>
    public class CellEvaluatorContext : ICellEvaluatorContext
    {
        private readonly IGeneratorContext generatorContext;
        private readonly ICalculationLoggerBase logger;
        private readonly XYDataDisplayType xyDataDisplayType;
        private readonly ScanDataDisplayType scanDataDisplayType;
        private readonly CellEvaluatorFactory factory;

        /// <summary>
        /// Entries are added on first request and never removed.
        /// </summary>
        private readonly Dictionary<string, CellEvaluatorBase> cache = new Dictionary<string, CellEvaluatorBase>();

        public CellEvaluatorContext(IGeneratorContext generatorContext, ICalculationLoggerBase logger, XYDataDisplayType xyDataDisplayType, ScanDataDisplayType scanDataDisplayType)
        {
            this.generatorContext = generatorContext ?? throw new ArgumentNullException("generatorContext");
            this.logger = logger ?? throw new ArgumentNullException("logger");
            // The factory only stores this reference, so the display-type fields can be assigned
            // after it.
            this.factory = new CellEvaluatorFactory(this);
            this.xyDataDisplayType = xyDataDisplayType;
            this.scanDataDisplayType = scanDataDisplayType;
        }

        public IGeneratorContext GeneratorContext => this.generatorContext;

        public ICalculationLoggerBase Logger => this.logger;

        public XYDataDisplayType XYDataDisplayType => this.xyDataDisplayType;

        public ScanDataDisplayType ScanDataDisplayType => this.scanDataDisplayType;

        private CellEvaluatorFactory Factory => this.factory;

        public ICellEvaluator GetCellEvaluator(IMatrixFacade matrixInfo, Int32 zContainerIndex)
        {
            if (matrixInfo == null)
            {
                throw new ArgumentNullException("matrixInfo");
            }
            // The cache key combines the matrix Id and the zContainerIndex, so each container
            // index of a matrix gets its own evaluator.
            string key = matrixInfo.Id + "|" + zContainerIndex;
            // For matrix Id "M1" and container 2 the key is "M1|2". If the factory throws, nothing
            // is stored, so the next call for that key tries again.
            if (!this.cache.ContainsKey(key))
            {
                this.cache[key] = this.Factory.CreateEvaluator(matrixInfo, zContainerIndex);
            }
            return this.cache[key];
        }
    }
}
