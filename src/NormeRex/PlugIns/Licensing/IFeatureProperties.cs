namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// Feature propertiess.
    /// </summary>
    public interface IFeatureProperties
    {
        /// <summary>
        /// Feature name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Is a hidden feature.
        /// </summary>
        bool IsHidden { get; }

        /// <summary>
        /// Does feature limit license.
        /// </summary>
        bool IsRestriction { get; }
    }
}
