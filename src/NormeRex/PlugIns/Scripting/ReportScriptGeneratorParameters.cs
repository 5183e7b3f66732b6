using System;
using NormeRex.PlugIns.TransformDataCaching;

namespace NormeRex.PlugIns.Scripting
{
    /// <summary>
    /// Parameters of a <see cref="ReportScriptGenerator"/>.
    /// </summary>
    public class ReportScriptGeneratorParameters
    {
        private readonly int _zContainerNum;
        private readonly IEvaluatorFacade _evaluatorFacade;
        private readonly IProcessorData _data;
        
        /// <summary>
        /// Initializes the <see cref="ReportScriptGeneratorParameters"/> model.
        /// </summary>
        /// <param name="zContainerNum">The Z-Container number of the surface that this script belongs to.</param>
        /// <param name="evaluatorFacade">The evaluator of script utilized when calling the transform methods.</param>
        /// <param name="data">The processor containing surface information.</param>
        public ReportScriptGeneratorParameters(int zContainerNum,
            IEvaluatorFacade evaluatorFacade, IProcessorData data)
        {
            // The container number is stored as given, with no range check.
            _zContainerNum = zContainerNum;
            // Evaluator and processor data are required; the script generator depends on both.
            _evaluatorFacade = evaluatorFacade ?? throw new ArgumentNullException("evaluatorFacade");
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>
        /// Gets the Z-Container number of the surface that this script belongs to.
        /// </summary>
        public int ZContainerNum
        {
            get { return _zContainerNum; }
        }

        /// <summary>
        /// Gets the evaluator of script utilized when evaluating expressions
        /// in <see cref="IEvaluator"/> methods.
        /// </summary>
        public IEvaluatorFacade EvaluatorFacade
        {
            get { return _evaluatorFacade; }
        }

        /// <summary>
        /// Gets the <see cref="IProcessorData"/> object that contains
        /// access information about the surface's layout and other elements.
        /// </summary>
        public IProcessorData Data
        {
            get { return _data; }
        }
    }
}
