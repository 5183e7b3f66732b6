/*
 * Immutable holder for what OutOfRangePanel.Initialize parses from its settings string through
 * TransformParser. CreateEditorViewModel passes UTransformIndex into the EvaluationContext. It
 * passes the fit method, fit expression, node name and Defaults into OutOfRangeFitContext, where
 * Defaults becomes the table of fit-method descriptions. NodeName is also used when the saved
 * label is serialized.
 */
using System.Collections.Generic;

namespace CurveFitSupport
{
    internal class OutOfRangeSettings
    {
        private readonly int uTransformIndex;
        private readonly string fitMethod;
        private readonly string fitExpression;
        private readonly string nodeName;
        private readonly IReadOnlyDictionary<string, string> defaults;

        /// <summary>
        /// Values are kept as given; nothing is validated, and the dictionary reference is stored
        /// as is.
        /// </summary>
        public OutOfRangeSettings(int uTransformIndex, string fitMethod, string fitExpression, string nodeName, IReadOnlyDictionary<string, string> defaults)
        {
            this.uTransformIndex = uTransformIndex;
            this.fitMethod = fitMethod;
            this.fitExpression = fitExpression;
            this.nodeName = nodeName;
            this.defaults = defaults;
        }

        public int UTransformIndex
        {
            get
            {
                return uTransformIndex;
            }
        }

        public string FitMethod
        {
            get
            {
                return fitMethod;
            }
        }

        public string FitExpression
        {
            get
            {
                return fitExpression;
            }
        }

        public string NodeName
        {
            get
            {
                return nodeName;
            }
        }

        public IReadOnlyDictionary<string, string> Defaults
        {
            get
            {
                return defaults;
            }
        }
    }
}
