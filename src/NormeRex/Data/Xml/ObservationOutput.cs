namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// What a quality control observation puts in the report besides its tables.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ObservationOutput {
        
        Table,
        
        Cusum,
        
        LeveyJennings,
        
        ControlChart,
    }
}
