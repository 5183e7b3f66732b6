/*
 * Shows an advice message of a given type.
 */
using NormeRex.PlugIns;

namespace NormeRex.Data.Roslyn {
    public interface IAdviceMessageManager {
        void Show(string message, SaamMessageType messageType);
    }
}
