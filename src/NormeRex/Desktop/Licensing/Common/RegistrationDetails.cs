using System;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// The user's registration of an application, sent to and read from the licensing service.
    /// </summary>
    public class RegistrationDetails
    {
        public Guid ApplicationId { get; set; }

        public string Email { get; set; }

        public string UserName { get; set; }

        public string Company { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Registered means the registration step's fields (user name, company, country) are all filled in.
        /// </summary>
        public static bool IsRegistered(RegistrationDetails details)
        {
            return details != null
                   && !string.IsNullOrWhiteSpace(details.UserName)
                   && !string.IsNullOrWhiteSpace(details.Company)
                   && !string.IsNullOrWhiteSpace(details.Country);
        }
    }
}
