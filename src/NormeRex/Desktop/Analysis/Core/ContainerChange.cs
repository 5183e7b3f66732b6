namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// Says which aspect of the containers changed, so listeners can tell a data refresh from a
    /// layout change.
    /// </summary>
    public enum ContainerChange
    {
        Data,    // the data itself is changed
        Count,   // the number of containers is changed
        Height,  // the height of containers changed
    }
}
