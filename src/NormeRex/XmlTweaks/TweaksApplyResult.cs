/*
 * Outcome of applying tweaks, created only through Failed or Succeeded. A failed result leaves
 * ResultXml null, and a successful one leaves Error null.
 */
namespace NormeRex.XmlTweaks
{
    /// <summary>
    /// +generate
    /// </summary>
    public class TweaksApplyResult
    {
        public bool IsSuccess { get; private set; }
        public string Error { get; private set; }
        public string ResultXml { get; private set; }

        /// <summary>
        /// Private, so the factory methods are the only way to build a result.
        /// </summary>
        private TweaksApplyResult()
        {
        }

        public static TweaksApplyResult Failed(string error)
        {
            return new TweaksApplyResult
            {
                IsSuccess = false,
                Error = error
            };
        }

        public static TweaksApplyResult Succeeded(string assayXml)
        {
            return new TweaksApplyResult
            {
                IsSuccess = true,
                ResultXml = assayXml
            };
        }
    }
}
