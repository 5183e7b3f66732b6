/*
 * Queues SAAM messages for display and removes them by Id or by CommandName.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface ISaamHostControl
    {
        void EnqueueAddSaam(SaamSettings saam);
        void RemoveById(Guid saamId);
        void RemoveByCommandName(string commandName);
    }
}
