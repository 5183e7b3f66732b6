/*
 * Defines an enumeration with two members, Data and View, for export targets.
 */
namespace NormeRex.Data.Persistence
{
    public enum ExportTarget
    {
        Data,
        View,
    }
}
