namespace NormeRex.Desktop.QualityControl.Wizard
{
    /// <summary>
    /// Names the wizard's steps share.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The name a QC settings file is offered under (the protocol's own QC settings file name).
        /// </summary>
        public const string DefaultQCFileName = global::NormeRex.Constants.FileConstants.ProtocolQCSettingsFileName;
    }
}
