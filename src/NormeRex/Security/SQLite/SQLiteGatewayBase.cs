using System;
using JetBrains.Annotations;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Security.SQLite
{
    /// <summary>
    /// Base of the gateways over SQLite database files; keeps the log they report to (none when null).
    /// </summary>
    [Serializable]
    public abstract class SQLiteGatewayBase
    {
        protected SQLiteGatewayBase([CanBeNull] ILog log)
        {
            Log = log;
        }

        [CanBeNull]
        protected ILog Log { get; }
    }
}
