/*
 * Contract for one quality-control measurement: its name and timestamp; flags for being current or
 * mandatory and for XML or expression support; and access to its XML, matrices and a contextual
 * evaluator. It is equatable and disposable, so whoever owns a measurement should dispose it.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Expressions;

namespace NormeRex.QualityControl
{
    public interface IQualityMeasurement : IEquatable<IQualityMeasurement>, IDisposable
    {
        string Name { get; }
        DateTime Timestamp { get; }
        bool IsCurrent { get; }
        bool IsMandatory { get; set; }
        bool IsXmlSupported { get; }
        bool IsExpressionSupported { get; }

        IContextualEvaluator GetEvaluator(int uContainerIndex = 1, int uMatrixIndex = 1);
        string GetXml();
        bool IsCompatibleWith(IQualityMeasurement other);
        List<Matrix> GetAvailableMatrices();
    }
}
