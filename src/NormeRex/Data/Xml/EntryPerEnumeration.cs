namespace NormeRex.Data.Xml {
    
    
    /// <summary>
    /// How many observation entries a results file gives: one, one per study (container), or one per group of the
    /// sample type that the expression names in each container.
    /// </summary>
    [System.SerializableAttribute()]
    public enum EntryPerEnumeration {
        
        File,
        
        Study,
        
        Assay,
    }
}
