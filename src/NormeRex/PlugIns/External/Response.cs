/*
 * Immutable, serializable outcome of a compatibility check or configuration attempt. Instances
 * come only from the static factories, and each factory sets at most one of the valid,
 * obsolete-version or missing-application flags alongside an error message, which ToString renders
 * on one line.
 */
using System;

namespace NormeRex.PlugIns.External
{
    [Serializable]
    public class Response
    {
        
        /// <summary>
        /// Private so callers can obtain only the flag combinations the factories below produce.
        /// </summary>
        private Response(
            bool isValid, 
            bool isObsolete, 
            bool isAppAbsent, 
            string errorMessage)
        {
            IsValid = isValid;
            IsVersionObsolete = isObsolete;
            IsApplicationAbsent = isAppAbsent;
            ErrorMessage = errorMessage;
        }


        /// <summary>
        /// Can the service be configured via Application's 'Configure' method?
        /// </summary>
        public bool IsValid { get; }


        /// <summary>
        /// Error message in string format.
        /// </summary>
        public string ErrorMessage { get; }

        public bool IsVersionObsolete { get; }

        public bool IsApplicationAbsent { get; }

        /// <summary>
        /// Creates a new instance on every access, with an empty error message rather than null.
        /// </summary>
        public static Response Valid
        {
            get { return new Response(true, false, false, string.Empty); }
        }

        public static Response InvalidVersion(string errorMessage)
            => new Response(false, true, false, errorMessage);

        public static Response ApplicationNotInstalled(string errorMessage)
            => new Response(false, false, true, errorMessage);

        /// <summary>
        /// Generic failure: all three flags are false, so it differs from the obsolete and absent
        /// cases by flags alone.
        /// </summary>
        public static Response CreateFailed(string errorMessage)
            => new Response(false, false, false, errorMessage);

        public override string ToString()
        {
            var errorDescription = "Is Valid: {0}; IsApplicationAbsent: {1}; IsVersionObsolete: {2}; ErrorMessage: {3}.";
            var info = string.Format(errorDescription, this.IsValid, this.IsApplicationAbsent, this.IsVersionObsolete,
                this.ErrorMessage);
            return info;
        }
    }
}
