using System;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Core
{
    /// <summary>
    /// Decides for the processor whether a transform runs on a container: a transform the protocol leaves out
    /// (Transform.Include false) is not evaluated; its first input matrix stands in for its output on that container, under
    /// the input's name, so later transforms always find an output matrix per container.
    /// </summary>
    public class TransformInclusionFactory : ITransformInclusionFactory
    {
        private readonly IAnalysisContext analysisContext;
        private readonly ICalculationLogger calculationLogger;

        public TransformInclusionFactory(IAnalysisContext analysisContext, ICalculationLogger calculationLogger)
        {
            this.analysisContext = analysisContext ?? throw new ArgumentNullException(nameof(analysisContext));
            this.calculationLogger = calculationLogger ?? throw new ArgumentNullException(nameof(calculationLogger));
        }

        public ITransformInclusion Create(Transform transformSettings, int zContainerIndex, int zTransformIndex)
        {
            return new TransformInclusion(analysisContext.ProcessorData, calculationLogger, transformSettings, zContainerIndex, zTransformIndex);
        }

        private sealed class TransformInclusion : ITransformInclusion
        {
            private readonly IProcessorData processorData;
            private readonly ICalculationLogger logger;
            private readonly Transform transform;
            private readonly int zContainerIndex;
            private readonly int zTransformIndex;

            public TransformInclusion(IProcessorData processorData, ICalculationLogger logger, Transform transform, int zContainerIndex, int zTransformIndex)
            {
                this.processorData = processorData;
                this.logger = logger;
                this.transform = transform;
                this.zContainerIndex = zContainerIndex;
                this.zTransformIndex = zTransformIndex;
            }

            public bool IsIncluded()
            {
                return transform.Include;
            }

            public void CopyMatrix()
            {
                logger.Write($"Transform #{zTransformIndex + 1} '{transform.ClassName}' excluded from calculation in container #{zContainerIndex + 1}", CalculationLogLevel.Detailed);

                var input = processorData.MatricesInfo[transform.Matrices.Input.First().Id];
                var output = processorData.MatricesInfo[transform.Matrices.Output.First().Id];
                var containers = processorData.Containers;
                if (!containers.NamesOfMatrices.Contains(output.Id))
                {
                    containers.NamesOfMatrices.Add(output.Id);
                }

                var inputName = input.GetName(zContainerIndex);
                logger.Write($"Copy data from input matrix '{inputName}' instead of excluded calculated matrix '{output.GetName(zContainerIndex)}'", CalculationLogLevel.Detailed);
                containers[zContainerIndex].Add(processorData.GetMatrix(input, zContainerIndex));
                output.Exclude(zContainerIndex, inputName);
            }
        }
    }
}
