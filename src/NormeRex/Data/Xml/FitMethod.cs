namespace NormeRex.Data.Xml {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.normerex.com/matrixtransformanalysis")]
    public enum FitMethod {
        
        /// <remarks/>
        AutoSmoothedSpline,
        
        /// <remarks/>
        BoilingCurve,
        
        /// <remarks/>
        CubicRegression,
        
        /// <remarks/>
        CubicSplineAkima,
        
        /// <remarks/>
        CubicSplineNatural,
        
        /// <remarks/>
        CubicSplineSmoothed,
        
        /// <remarks/>
        CubicSplineSmoothing,
        
        /// <remarks/>
        Exponential,
        
        /// <remarks/>
        ExponentialBasic,
        
        /// <remarks/>
        ExponentialDecay,
        
        /// <remarks/>
        ExponentialHalfLife,
        
        /// <remarks/>
        FallingExponential,
        
        /// <remarks/>
        Gaussian,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4PL")]
        Item4PL,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5PL")]
        Item5PL,
        
        /// <remarks/>
        LangmuirAdsorptionIsotherm,
        
        /// <remarks/>
        LinearRegression,
        
        /// <remarks/>
        MichaelisMenten,
        
        /// <remarks/>
        PointToPoint,
        
        /// <remarks/>
        PolynomialOrder4Regression,
        
        /// <remarks/>
        PolynomialOrder5Regression,
        
        /// <remarks/>
        Power,
        
        /// <remarks/>
        PowerCurveWithIntercept,
        
        /// <remarks/>
        QuadraticRegression,
        
        /// <remarks/>
        QuarticRegression,
        
        /// <remarks/>
        QuinticRegression,
        
        /// <remarks/>
        BestFit,
        
        /// <remarks/>
        Custom,
        
        Polynomial,
        
        UserDefined,
        
        Akima,
        
        NaturalCubic,
        
        SmoothedCubic,
        
        SmoothingCubic,

        /// <summary>Two straight lines joined at a break point.</summary>
        DoubleLinear,

        /// <summary>Straight lines joined at several break points.</summary>
        MultiLinear,

        /// <remarks>Four-parameter exponential decay with a Y0 offset.</remarks>
        FourParameterExponentialDecayWithY0,
        
        /// <remarks>Substrate depletion (the equation generator's).</remarks>
        SubstrateDepletion,
        
        /// <remarks>Substrate depletion with Y0 fixed.</remarks>
        SubstrateDepletionFixedY0,
        
        /// <remarks>Exponential growth.</remarks>
        ExponentialGrowth,
        
        /// <remarks>Double power exponential.</remarks>
        DoublePowerExponential,
    }
}
