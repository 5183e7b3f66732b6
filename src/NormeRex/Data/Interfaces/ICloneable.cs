namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// Reference type implementations must make a deep copy when cloning
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ICloneable<T> where T : class {
        /// <summary>
        /// Implementations must return a deep copy, never the same instance.
        /// </summary>
        T Clone();
    }
}
