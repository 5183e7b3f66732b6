/*
 * Turns a license key string returned by the licensing server into a message for the user.
 * Exception-marked keys yield their text, ERROR-prefixed keys are Base64-decoded, and any other
 * key yields an empty string.
 */
using System;

namespace NormeRex.Desktop.Licensing.Common
{
    /// <summary>
    /// Converts response license keys containting multi-stage text such as ERROR into a human readable form.
    /// </summary>
    public static class LicenseCodeExtensions
    {
        public static string GetInResponseError(this string licenseKey)
        {
            try
            {
                if (string.IsNullOrEmpty(licenseKey))
                {
                    return "Validation failed. No license key was returned.";
                }

                if (licenseKey.StartsWith("##exception:"))
                {
                    // Replace strips every occurrence of the marker, not only the leading one.
                    var exception = licenseKey.Replace("##exception:", "");

                    if (exception.StartsWith("The profile against which this serial"))
                    {
                        return "The provided serial code is not valid. Please check serial code and try again.";
                    }

                    return exception;
                }

                if (licenseKey.StartsWith("ERROR"))
                {
                    const string error = "ERROR";
                    licenseKey = licenseKey.Substring(error.Length);
                    // For example, "ERRORSGk=" decodes to "Hi".
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(licenseKey));
                }

                return string.Empty;
            }
            catch (Exception)
            {
                // This is reached when the text after ERROR is not valid Base64; the raw key is
                // then echoed back.
                return "Validation failed. Server response: " + licenseKey;
            }
        }
    }
}
