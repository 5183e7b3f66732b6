namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// Names the XML file of a licensing profile.
    /// </summary>
    public static class ProfileHelper
    {
        /// <summary>
        /// The profile's name and its application ID, joined by an underscore, with the .xml extension.
        /// </summary>
        public static string GetProfileFileName(string profileName, string applicationId)
        {
            return profileName + "_" + applicationId + ".xml";
        }
    }
}
