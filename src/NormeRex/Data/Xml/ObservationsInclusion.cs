namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// Whether previous observations that could not be evaluated are left aside (the default) or listed as excluded.
    /// </summary>
    [System.SerializableAttribute()]
    public enum ObservationsInclusion {
        
        IncludeAll,
        
        ExcludeAll,
    }
}
