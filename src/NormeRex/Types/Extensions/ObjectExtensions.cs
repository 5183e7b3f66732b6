namespace NormeRex.Types.Extensions
{
    /// <summary>
    /// Casting helpers used by the report conversion.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value as <typeparamref name="T"/>, or null when it is null or of another type.
        /// </summary>
        public static T As<T>(this object value) where T : class
        {
            return value as T;
        }
    }
}
