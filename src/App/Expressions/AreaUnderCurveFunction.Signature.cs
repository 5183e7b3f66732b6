using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal partial class AreaUnderCurveFunction
    {
        /// <summary>
        /// auc(label, decimals, baseline, fitting curve, values...): the label is text, every other argument a number;
        /// the four leading arguments are required and any number of series values follows.
        /// </summary>
        protected override FunctionSignatureBase CreateSignature() => new AreaUnderCurveSignature(FunctionName);

        private sealed class AreaUnderCurveSignature : FunctionSignatureBase
        {
            public AreaUnderCurveSignature(string name) : base(name, 4, null)
            {
            }

            public override Parameter GetParameter(int position)
            {
                ValidatePosition(position);
                return new Parameter(position == 0 ? ParameterType.String : ParameterType.Double);
            }
        }
    }
}
