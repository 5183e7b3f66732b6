namespace NormeRex.Desktop.Licensing.UI.Models
{
    /// <summary>
    /// Defines the current licensing wizard mode.
    /// </summary>
    internal enum WizardMode
    {
        /// <summary>
        /// The neutral mode.
        /// </summary>
        None = 0,

        /// <summary>
        /// A full-version activation.
        /// </summary>
        ActivationFull = 1,

        /// <summary>
        /// A restricted-version activation using a serial number.
        /// </summary>
        ActivationSerial = 2,

        /// <summary>
        /// An activation-based subscription.
        /// </summary>
        ActivationSubscription = 3,

        /// <summary>
        /// A deactivation.
        /// </summary>
        Deactivation = 4,

        /// <summary>
        /// A registration, which is used to re-download a license
        /// hot key pair.
        /// </summary>
        Registration = 5,

        /// <summary>
        /// A re-activation (actualization) of the current serial license.
        /// </summary>
        Actualization = 6
    }
}
