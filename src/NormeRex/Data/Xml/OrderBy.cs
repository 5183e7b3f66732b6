namespace NormeRex.Data.Xml {
    
    
    [System.SerializableAttribute()]
    public enum OrderBy {
        
        MostRecentFirst,
        
        OldestFirst,
    }
}
