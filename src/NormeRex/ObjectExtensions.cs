namespace NormeRex
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// An array holding the one given item.
        /// </summary>
        public static T[] AsArray<T>(this T item) => new[] { item };
    }
}
