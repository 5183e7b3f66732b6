/*
 * Holds the fallback curves folder path for editors that have no context.
 */
namespace Support
{
    internal static class DefaultPaths
    {
        internal static string DefaultCurvesFolder;
    }
}
