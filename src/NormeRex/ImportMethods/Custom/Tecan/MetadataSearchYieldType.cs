/*
 * Which matching rows a metadata search keeps: every one, the topmost, or the bottommost.
 */
namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal enum MetadataSearchYieldType
    {
        All,
        First,
        Last
    }
}
