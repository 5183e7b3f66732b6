using System;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Holder of the link callbacks of the log screen's message; never assigned, so the message has no links.
    /// </summary>
    internal sealed class ActionArrayHolder
    {
        internal static Action[] Value;
    }
}
