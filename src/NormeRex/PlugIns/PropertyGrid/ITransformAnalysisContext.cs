/*
 * Protocol context adding transform queries by index: output variables, report items, fit
 * parameters for a method and expression, and a curves folder path.
 */
using System.Collections.Generic;
using NormeRex.Data.MatrixTransform;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface ITransformAnalysisContext : IProtocolContext
    {
        IEnumerable<TransformOutputVariable> GetVariables(int zTransformIndex, bool includeCurrentTransform = false);
        ISelectableValue[] GetTransformReportItems(int zTransformIndex);
        string CurvesFolderPath { get; }
        ISelectableValue[] GetFitParameters(string fitMethodString, string expressionString);
    }
}
