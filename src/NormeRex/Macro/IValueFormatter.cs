namespace NormeRex.Macro
{
    /// <summary>
    /// Formats a value by it's specific type.
    /// </summary>
    public interface IValueFormatter
    {
        /// <summary>
        /// Formats a boxed value.
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>A formatted value.</returns>
        string Format(object value);
    }
}
