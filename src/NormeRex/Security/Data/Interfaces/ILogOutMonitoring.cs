/*
 * Disposable monitor that takes windows as plain object, leaving the UI type open.
 */
using System;

namespace NormeRex.Security.Data.Interfaces
{
    public interface ILogOutMonitoring: IDisposable
    {
        void MonitorWindow(object window);
    }
}
