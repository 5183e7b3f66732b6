/*
 * Tecan export layouts the readers branch on, plus Unknown.
 */
namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal enum TecanFileType
    {
        IControl,
        Spark,
        Unknown
    }
}
