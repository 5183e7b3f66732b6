using NormeRex.PlugIns.Desktop;

namespace NormeRex.Common.Util
{
    /// <summary>
    /// Context help shown from the help file of the current <see cref="NormeRex.ContextSensitiveHelper.HelpContext"/>.
    /// </summary>
    public interface IContextSensitiveHelper : IContextHelp
    {
    }
}
