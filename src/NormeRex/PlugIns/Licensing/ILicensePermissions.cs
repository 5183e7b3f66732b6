namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// May edit the license.
    /// </summary>
    public interface ILicensePermissions
    {
        /// <summary>
        /// May manage lisense (activation/actualization/deactivation).
        /// </summary>
        bool CanModifyLicense { get; }
    }
}
