/*
 * Stores curve XML text and deserializes it into a new Curve on each GetCurve call; the type is
 * marked Serializable.
 */
namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    using System;
    using Data;
    using Data.Xml;
    using PlugIns.Interfaces;

    [Serializable]
    internal class CurveReference : ICurveReference
    {
        public CurveReference(string curveString)
        {
            CurveString = curveString;
        }

        private string CurveString { get; }
        
        public Curve GetCurve()
        {
            return ModelSerializer.DeserializeString<Curve>(CurveString);
        }
    }
}
