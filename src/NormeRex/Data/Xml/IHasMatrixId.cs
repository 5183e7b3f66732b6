namespace NormeRex.Data.Xml {
    
    /// <summary>
    /// An item that refers to a matrix by its id, so that the id can be corrected when the
    /// matrix is renamed.
    /// </summary>
    public interface IHasMatrixId {
        
        string MatrixId { get; set; }
    }
}
