using NormeRex.Data.Pmc;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Interface that provides methods to mark elements as "flagged".
    /// </summary>
    public interface IFlagging
    {
        /// <summary>
        /// Queries take a DataPointReference while SetFlagged takes a FlagReference.
        /// </summary>
        bool IsFlagged(DataPointReference reference);
        void SetFlagged(FlagReference reference);
        void SetFlagged(FlagReference[] references);
        DataPointReference[] GetFlags();
    }
}
