namespace NormeRex.Macro
{
    /// <summary>
    /// Formats a value by it's specific type.
    /// </summary>
    /// <typeparam name="T">The target type.</typeparam>
    public interface IValueFormatter<in T> : IValueFormatter
    {
        /// <summary>
        /// Formats a value of the specific type.
        /// </summary>
        string Format(T value);
    }
}
