namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// Where an assembly of the script's references comes from.
    /// </summary>
    public enum AssemblyType
    {
        /// <summary>Always referenced by every script.</summary>
        Default,

        /// <summary>Included into the protocol file.</summary>
        Protocol,

        /// <summary>Could not be processed.</summary>
        Error,

        /// <summary>Added from the global assembly cache.</summary>
        Gac,

        /// <summary>Added from a file.</summary>
        File,

        /// <summary>Added from the recently used assemblies.</summary>
        Recent,
    }
}
