namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// Has license features.
    /// </summary>
    public interface ILicenseFeatures
    {
        /// <summary>
        /// Test if the license has the feature.
        /// </summary>
        /// <param name="featureId">Feature id</param>
        /// <returns>Presence status of the feature</returns>
        bool HasFeature(Features featureId);

        /// <summary>
        /// Test if the license has the feature.
        /// </summary>
        /// <param name="featureName">Feature name</param>
        /// <returns>Feature presence flag</returns>
        bool HasFeature(string featureName);
    }
}
