using System;

namespace NormeRex.PlugIns.PropertyGrid
{
    /// <summary>
    /// A dialog session opened by an <see cref="IDialogSessionManager"/>; disposing it ends the session.
    /// </summary>
    public interface IDialogSession : IDisposable
    {
    }
}
