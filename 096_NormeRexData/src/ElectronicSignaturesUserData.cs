using System;

namespace NormeRex.Data
{
    /// <summary>
    /// A user of the electronic signatures, as the analysis hands the users' full names to the report
    /// (serialized as an array under "EnhancedSecurityUsersFullNames"): a signature of a user no longer
    /// valid is shown struck through.
    /// </summary>
    [Serializable]
    public class ElectronicSignaturesUserData
    {
        public string UserId { get; set; }

        public string UserFullName { get; set; }

        public bool IsValid { get; set; }
    }
}
