/*
 * Configures the shared fitting logic of XYFitBase with the fit method taken from the settings and
 * with reduction turned off.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Core.Transforms.XYInputTransforms
{
    internal sealed class XYFit : XYFitBase<TransformSettingsXYFit>
    {
        protected override FitMethod FitMethod => TransformSettings.FitMethod;

        protected override bool IsReduction => false;

        public XYFit(Transform transform, ITransformContext transformContext) : base(transform, transformContext)
        {
        }
    }
}
