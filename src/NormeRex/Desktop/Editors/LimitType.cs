/*
 * A two-value choice between a default limit and a custom one.
 */
namespace NormeRex.Desktop.Editors
{
    public enum LimitType
    {
        Default, Custom
    }
}
