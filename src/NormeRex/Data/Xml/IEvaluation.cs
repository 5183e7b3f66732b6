namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// An evaluation of a fitted curve: an expression read at a point of the curve, whose result
    /// may be kept under the evaluation's name.
    /// </summary>
    public interface IEvaluation {
        
        string Name { get; set; }
        
        string Expression { get; }
        
        CurveEvaluationType Type { get; }
        
        string Description { get; }
        
        bool Plot { get; }
        
        NumericalFormatting NumericalFormatting { get; }
        
        ReportLabelRule[] SampleReportLabel { get; }
    }
}
