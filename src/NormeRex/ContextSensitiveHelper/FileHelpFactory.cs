using NormeRex.PlugIns.Desktop;

namespace NormeRex.ContextSensitiveHelper
{
    /// <summary>
    /// Creates the context help that shows topics from the help file (registered by the programs
    /// as their <see cref="IContextHelpFactory"/>).
    /// </summary>
    public class FileHelpFactory : IContextHelpFactory
    {
        public IContextHelp Create()
        {
            return ContextSensitiveHelpProvider.CreateSensitiveHelper();
        }
    }
}
