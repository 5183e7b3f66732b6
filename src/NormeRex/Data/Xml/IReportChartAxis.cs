namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// The customizable part of a chart axis, shared by the axes of the analysis chart
    /// (<see cref="ChartTypeAxis"/>) and of the report chart (<see cref="ReportChartAxis"/>).
    /// </summary>
    public interface IReportChartAxis {
        
        double CustomizationMin { get; set; }
        
        bool CustomizationMinSpecified { get; set; }
        
        double CustomizationMax { get; set; }
        
        bool CustomizationMaxSpecified { get; set; }
        
        double MajorUnits { get; set; }
        
        bool MajorUnitsSpecified { get; set; }
        
        double MinorUnits { get; set; }
        
        bool MinorUnitsSpecified { get; set; }
        
        string NumberFormat { get; set; }
        
        bool ShowTitle { get; set; }
        
        bool ShowTitleSpecified { get; set; }
        
        bool ShowScale { get; set; }
        
        bool ShowScaleSpecified { get; set; }
        
        bool ShowGridLinesMajor { get; set; }
        
        bool ShowGridLinesMajorSpecified { get; set; }
        
        bool ShowGridLinesMinor { get; set; }
        
        bool ShowGridLinesMinorSpecified { get; set; }
    }
}
