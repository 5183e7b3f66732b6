namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Specifies the import file permissions level as determined by login security and
    /// the preference manager.
    /// </summary>
    public enum ImportPermissionLevel
    {
        /// <summary>
        /// All file from any location can be imported.
        /// </summary>
        Unrestricted = 0,

        /// <summary>
        /// Only files from the approved folder can be imported.
        /// </summary>
        ApprovedOnly,

        /// <summary>
        /// No files can be imported or certain files from a specific source are not permitted to be imported.
        /// </summary>
        Forbidden
    }
}
