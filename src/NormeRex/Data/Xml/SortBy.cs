namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// Which date of a quality control file gives its place in time.
    /// </summary>
    [System.SerializableAttribute()]
    public enum SortBy {
        
        LastModifiedDate,
        
        CreationDate,
    }
}
