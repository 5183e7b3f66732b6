namespace NormeRex.PlugIns
{
    /// <summary>
    /// How long an instance made for a type registration lives.
    /// </summary>
    public enum TypeLifetimes
    {
        /// <summary>
        /// One instance for each resolve call, shared within that call.
        /// </summary>
        PerResolve,

        /// <summary>
        /// One instance for the container the type is registered in.
        /// </summary>
        Container,

        /// <summary>
        /// One instance for each container level, so a child container gets its own.
        /// </summary>
        Hierarchy,
    }
}
