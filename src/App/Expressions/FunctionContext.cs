/*
 * Adapts an evaluator context, a protocol and a locale into the function context handed to
 * expression functions. The constructor checks three of its inputs for null and builds an argument
 * parser and a result formatter from the calculator engine. The index, numeric-field and XML
 * properties are not copied but read through to the evaluator context on every access, so they
 * follow any change made to it after construction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Syncfusion.Calculate;
using NormeRex.Analysis.Expressions;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class FunctionContext : IFunctionContext
    {
        #region Private Members
        private readonly EvaluatorContext evaluatorContext = null;
        private readonly IArgumentsParser parser           = null;
        private readonly IResultFormatter formatter        = null;
        private readonly IProtocolContext protocol         = null;
        private readonly ILocale          locale           = null;
        #endregion

        #region Contructor
        /// <summary>
        /// The engine is not checked for null here; it goes straight to the parser and formatter,
        /// which are built once and reused for every call through this context.
        /// </summary>
        public FunctionContext(ICalculator engine, EvaluatorContext evaluatorContext, IProtocolContext protocolContext, ILocale locale)
        {
            this.evaluatorContext = evaluatorContext ?? throw new ArgumentNullException(nameof(evaluatorContext));
            this.protocol         = protocolContext  ?? throw new ArgumentNullException(nameof(protocolContext));
            this.locale           = locale           ?? throw new ArgumentNullException(nameof(locale));
            this.parser           = new ArgumentsParser(engine);
            this.formatter        = new ResultFormatter(engine);
        }
        #endregion

        #region EvaluatorContext Properties
        private EvaluatorContext EvaluatorContext => evaluatorContext;
        #endregion

        #region IFunctionContext Implementation
        public IArgumentsParser Parser    => parser;
        public IResultFormatter Formatter => formatter;
        public IProtocolContext Protocol  => protocol;
        public ILocale          Locale    => locale;

        public Int32            UContainerIndex => EvaluatorContext.UContainerIndex;
        /// <summary>
        /// Each Z index is the matching U index minus one, so a UContainerIndex of 3 gives a
        /// ZContainerIndex of 2; the same holds for the matrix and position pairs.
        /// </summary>
        public Int32            ZContainerIndex => UContainerIndex - 1;
        public Int32            UMatrixIndex    => EvaluatorContext.UMatrixIndex;
        public Int32            ZMatrixIndex    => UMatrixIndex - 1;
        public Int32            UPositionIndex  => EvaluatorContext.UPositionIndex;
        public Int32            ZPositionIndex  => UPositionIndex - 1;
        public Boolean          IsFieldNumeric  => EvaluatorContext.IsFieldNumeric;

        public XDocument        Xml             => EvaluatorContext.Xml;
        public IReadOnlyDictionary<String, XDocument> Xmls => EvaluatorContext.Xmls;
        #endregion
    }
}
