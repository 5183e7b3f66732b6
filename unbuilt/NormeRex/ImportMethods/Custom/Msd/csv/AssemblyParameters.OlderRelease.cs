internal static class AssemblyParameters
{
    /// <summary>
    /// Fixed value set in code, not read from the build or the file system.
    /// </summary>
    public static readonly System.DateTime ReleaseDate = new System.DateTime(2019, 1, 31);
}
