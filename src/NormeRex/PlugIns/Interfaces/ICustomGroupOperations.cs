/*
 * Sets the display titles of a custom button and a custom group.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface ICustomGroupOperations
    {
        void SetCustomButtonTitle(string title);
        void SetCustomGroupTitle(string title);
    }
}
