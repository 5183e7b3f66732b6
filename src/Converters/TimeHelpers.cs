namespace Converters
{
    /// <summary>
    /// Delays of the script editor.
    /// </summary>
    internal static class TimeHelpers
    {
        /// <summary>
        /// The time after the last edit at which the code is validated: the delay of the validation's
        /// <see cref="NormeRex.DelayOperationEngine"/>.
        /// </summary>
        public static readonly System.TimeSpan ValidationDelay = System.TimeSpan.FromMilliseconds(NormeRex.DelayOperationEngine.DefaultDelayDuration);
    }
}
