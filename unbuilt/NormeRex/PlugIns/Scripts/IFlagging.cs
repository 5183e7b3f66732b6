using System.Collections.Generic;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface for the flagging API
    /// </summary>
    public interface IFlagging
    {
        /// <summary>
        /// Gets the software flags. If event flags have already been applied as software flags these flags will override.
        /// </summary>
        IReadOnlyList<IReadOnlyList<ISequence<string>>> GetSoftwareFlags(int resultNum, int matrixNum);

        /// <summary>
        /// Sets the event flags on a result. To remove the current flagging set empty sequences.
        /// </summary>
        /// <param name="flags">The flags to apply to the result. First index represents containers, seconds represents wells.</param>
        void SetEventFlags(IReadOnlyList<IReadOnlyList<ISequence<string>>> flags);

        /// <summary>
        /// Gets the event flags.
        /// </summary>
        /// <returns>see params</returns>
        IReadOnlyList<IReadOnlyList<ISequence<string>>> GetEventFlags();

        /// <summary>
        /// Provides a mechanism to remove event flags.
        /// </summary>
        void ClearEventFlags();
    }
}
