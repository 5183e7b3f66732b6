using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
    /// <summary>
    /// The kind of an expression left for later calculation: an evaluation (EVAL), a validation
    /// condition (COND), a quality control expression or a Z-table expression.
    /// </summary>
    [SerializableAttribute(), XmlTypeAttribute(AnonymousType = true)]
    public enum EvaluationResultsExpressionExpressionType
    {
        /// <remarks/>
        EVAL,
        /// <remarks/>
        COND,
        /// <remarks/>
        QualityControl,
        /// <remarks/>
        ZTable,
    }
}
