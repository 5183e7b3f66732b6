/*
 * Base class for reader functions. It gives subclasses the function context, the protocol's
 * numeric and field data, layout and measurements, and a LayoutFunction built on the same context.
 * Context, CurrentContext and DefaultIndexes all return the same object. The data properties
 * re-read Context.Protocol on each access, and the FormatValue overloads delegate to the context's
 * formatter.
 */
namespace App.Expressions
{
    using NormeRex.Data;
    using static NormeRex.Data.Layout.LayoutDetails;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Expressions;
    using System;

    internal class ReaderFunctionBase
    {
        private readonly IFunctionContext functionContext;
        private readonly LayoutFunction layoutReader;

        public ReaderFunctionBase(IFunctionContext functionContext)
        {
            // The null check runs before LayoutFunction is created, so it never receives a null
            // context.
            this.functionContext = functionContext ?? throw new ArgumentNullException(nameof(functionContext));
            // Created once per instance; LayoutReader returns this same object on every access.
            this.layoutReader = new LayoutFunction(functionContext);
        }

        protected IFunctionContext Context
        {
            get { return this.functionContext; }
        }

        protected IFunctionContext CurrentContext
        {
            get { return this.Context; }
        }

        /// <summary>
        /// The current container, matrix and position numbers, which omitted arguments default to.
        /// </summary>
        protected IFunctionContext DefaultIndexes
        {
            get { return this.Context; }
        }

        private IProtocolContext Protocol
        {
            get { return this.Context.Protocol; }
        }

        protected NormeRex.Data.Pmc.Containers<double> NumericData
        {
            get { return this.Protocol.NumericData; }
        }

        protected NormeRex.Data.Pmc.FieldContainers FieldData
        {
            get { return this.Protocol.FieldData; }
        }

        protected Layout Layout
        {
            get { return this.Protocol.Layout; }
        }

        protected SupportedMeasurements Measurements
        {
            get { return this.Protocol.Measurements; }
        }

        protected LayoutFunction LayoutReader
        {
            get { return this.layoutReader; }
        }

        /// <summary>
        /// Output depends entirely on the formatter the context supplies at call time.
        /// </summary>
        protected string FormatValue(bool value)
        {
            return this.Context.Formatter.Format(value);
        }

        protected string FormatValue(int value)
        {
            return this.Context.Formatter.Format(value);
        }

        protected string FormatValue(double value)
        {
            return this.Context.Formatter.Format(value);
        }
    }
}
