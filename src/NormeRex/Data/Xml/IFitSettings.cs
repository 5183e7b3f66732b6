namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The curve fit part of a transform's settings: the fit method (or the best fit search),
    /// the axis transforms and the weighting.
    /// </summary>
    public interface IFitSettings {
        
        Method Method { get; }
        
        BestFitSearch BestFitSearch { get; }
        
        FitMethod FitMethod { get; }
        
        CurveFitLogType XTransform { get; }
        
        CurveFitLogType YTransform { get; }
        
        CurveFitWeightMethod WeightMethod { get; }
        
        CurveFitWeightInfinityResolution WeightInfinityResolution { get; }
        
        double WeightInfinityReplacementFiniteMaxFactor { get; }
        
        bool WeightInfinityReplacementFiniteMaxFactorSpecified { get; }
        
        bool FitMethodPerContainer { get; }
        
        double FitParameterConfidenceInterval { get; }
        
        Constraint[] FitConstraints { get; }
    }
}
