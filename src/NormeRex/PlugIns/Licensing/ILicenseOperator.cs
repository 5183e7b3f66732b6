namespace NormeRex.PlugIns.Licensing
{
    /// <summary>
    /// License operator.
    /// </summary>
    public interface ILicenseOperator : ILicenseValidator, ILicenseFeatures
    {
        /// <summary>
        /// Get current license.
        /// </summary>
        ILicense GetCurrentLicense();

        /// <summary>
        /// Activation dialog.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        bool? Activate(System.Windows.Window ownerWindow);

        /// <summary>
        /// Actualization dialog.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        void Actualize(System.Windows.Window ownerWindow);

        /// <summary>
        /// Deactivate license.
        /// </summary>
        /// <param name="ownerWindow">Owner window.</param>
        void Deactivate(System.Windows.Window ownerWindow);
    }
}
