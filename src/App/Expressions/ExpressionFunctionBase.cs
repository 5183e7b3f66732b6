/*
 * Shared base for expression functions. The constructor keeps the context and the raw argument
 * text; Evaluate parses that text against the signature a subclass supplies, then calls the
 * subclass's typed Evaluate.
 */
using System;

using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal abstract class ExpressionFunctionBase
    {
        private readonly IFunctionContext _context;
        private readonly string _args;

        protected abstract string FunctionName { get; }

        protected ExpressionFunctionBase(IFunctionContext context, string args)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _args = args;
        }

        protected IFunctionContext Context => _context;
        private string Args => _args;

        protected virtual ArgumentBase[] ParseArguments() => Context.Parser.Parse(Args, CreateSignature());
        public virtual string Evaluate()
        {
            // Parsing happens before the try, so parse failures propagate as thrown. Failures
            // inside the typed Evaluate are rethrown as CalculationException carrying FunctionName
            // and only the original message.
            var args = ParseArguments();

            try
            {
                return Evaluate(args);
            }
            catch (Exception ex)
            {
                throw new NormeRex.PlugIns.Expressions.CalculationException(FunctionName, ex.Message);
            }
        }

        protected abstract FunctionSignatureBase CreateSignature();
        protected abstract string Evaluate(ArgumentBase[] args);
    }
}
