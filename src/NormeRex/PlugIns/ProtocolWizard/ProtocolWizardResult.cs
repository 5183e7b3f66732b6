/*
 * Immutable outcome of the protocol wizard. Because the constructor is private, CreateFailed and
 * CreateSuccess are the only ways to build one.
 */
using NormeRex.PlugIns.Exceptions;

namespace NormeRex.PlugIns.ProtocolWizard
{
    public class ProtocolWizardResult
    {
        private readonly bool _isSuccess;
        private readonly string _protocolPath;
        private readonly bool _shouldLaunchProtocol;
        private readonly string _launchArgs;

        private ProtocolWizardResult(bool isSuccess, string protocolPath, bool shouldLaunchProtocol, string launchArgs)
        {
            _isSuccess = isSuccess;
            _protocolPath = protocolPath;
            _shouldLaunchProtocol = shouldLaunchProtocol;
            _launchArgs = launchArgs;
        }

        public bool IsSuccess => _isSuccess;

        public string ProtocolPath => _protocolPath;

        public bool ShouldLaunchProtocol => _shouldLaunchProtocol;

        public string LaunchArgs => _launchArgs;

        /// <summary>
        /// A failed result has a null ProtocolPath and ShouldLaunchProtocol false, and it puts
        /// ValidationException.GeneralMessage into LaunchArgs. Callers must check IsSuccess before
        /// treating LaunchArgs as launch arguments.
        /// </summary>
        public static ProtocolWizardResult CreateFailed()
        {
            return new ProtocolWizardResult(false, null, false, ValidationException.GeneralMessage);
        }

        /// <summary>
        /// The values are stored exactly as passed. The path is not checked, and launch arguments
        /// are kept even when ShouldLaunchProtocol is false.
        /// </summary>
        public static ProtocolWizardResult CreateSuccess(string protocolPath, bool shouldLaunchProtocol, string launchArgs)
        {
            return new ProtocolWizardResult(true, protocolPath, shouldLaunchProtocol, launchArgs);
        }
    }
}
