namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// A table whose rows can be ordered, limited and filtered.
    /// </summary>
    public interface IRowManagementOptions {
    }
}
