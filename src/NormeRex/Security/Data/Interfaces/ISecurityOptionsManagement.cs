namespace NormeRex.Security.Data.Interfaces
{
    /// <summary>
    /// Provides interface to application security options management.
    /// </summary>
    public interface ISecurityOptionsManagement
    {
        /// <summary>
        /// Returns true when password management is enabled, false otherwise.
        /// </summary>
        bool PasswordManagement { get; }

        /// <summary>
        /// Inits object.
        /// </summary>
        /// <param name="passwordManagement">
        /// Setting this value to true will cause new default configuration to be created
        /// on the next call to AttachOptions method if no configuration present
        /// </param>
        void Initialize(bool passwordManagement);

        /// <summary>
        /// Returns application security options.
        /// </summary>
        /// <returns>Application security options</returns>
        ISecurityOptions GetOptions();

        /// <summary>
        /// Saves passed security options to system configuration file.
        /// </summary>
        /// <param name="securityOptions">Security options to save</param>
        void SaveOptions(ISecurityOptions securityOptions);
    }
}
