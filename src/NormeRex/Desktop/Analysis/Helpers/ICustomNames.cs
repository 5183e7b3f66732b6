/*
 * Supplies read-only custom names for a button and a group.
 */
namespace NormeRex.Desktop.Analysis.Helpers
{
    public interface ICustomNames
    {
        string CustomButtonName { get; }
        string CustomGroupName { get; }
    }
}
