using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.Transforms
{
    /// <summary>
    /// Flags each position's reading for which the user expression (the reading bound to x) is true; the value itself
    /// is never changed.
    /// </summary>
    public sealed class AutoFlag : AutoFlagTransformBase
    {
        public AutoFlag(Transform transform, ITransformContext transformContext)
            : base(transform, transformContext) { }
    }
}
