namespace NormeRex.PlugIns
{
    /// <summary>
    /// How long an instance made by a registered factory lives.
    /// </summary>
    public enum FactoryLifetimes
    {
        /// <summary>
        /// One instance for the whole container tree.
        /// </summary>
        Singleton,

        /// <summary>
        /// One instance for the container the factory is registered in.
        /// </summary>
        Container,

        /// <summary>
        /// One instance for each container level, so a child container gets its own.
        /// </summary>
        Hierarchy,
    }
}
