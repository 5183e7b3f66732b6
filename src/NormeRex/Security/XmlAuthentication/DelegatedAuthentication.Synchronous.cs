using System;
using System.Threading.Tasks;

namespace NormeRex.Security.XmlAuthentication
{
    public sealed partial class DelegatedAuthentication
    {
        /// <summary>
        /// Runs an asynchronous call on a pool thread and waits for its result, as Init does, so that its awaits do not
        /// resume on the caller's (UI) context, which would deadlock against the blocking wait.
        /// </summary>
        private static T RunSynchronously<T>(Func<Task<T>> asyncCall)
        {
            return Task.Run(asyncCall).GetAwaiter().GetResult();
        }
    }
}
