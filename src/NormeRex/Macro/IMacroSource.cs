namespace NormeRex.Macro
{
    /// <summary>
    /// Provides a mechanism for acquiring <see cref="IMacroBundle"/> containers.
    /// </summary>
    /// <typeparam name="T">The source must understand context which is defined by <see cref="IMacroContext"/> as a minimum.</typeparam>
    public interface IMacroSource<in T> where T : IMacroContext
    {
        /// <summary>
        /// Return an <see cref="IMacroBundle"/>.
        /// </summary>
        /// <param name="context">The supporting context of the macro bundle.</param>
        /// <returns>A bundle of macros for a given <paramref name="context"/>.</returns>
        IMacroBundle GetMacros(T context);
    }
}
