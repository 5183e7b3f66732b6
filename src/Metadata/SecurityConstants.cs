/*
 * Compile-time string constants that Metadata code can share: three security and assay names and
 * two phrase values, all fixed when compiled.
 */
namespace Metadata
{
    internal static class SecurityConstants
    {
        public const string InternalSecurityName = "MAD Internal Security";
        public const string AssayDataName = "MAD Assay Data";
        public const string SecretPhraseOne = "<SECRET_PHRASE_ONE>";
        public const string SecurityName = "MAD Security";
        public const string SecretPhraseTwo = "<SECRET_PHRASE_TWO>";
    }
}
