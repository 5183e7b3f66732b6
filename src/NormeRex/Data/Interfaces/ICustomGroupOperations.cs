/*
 * Lets code set the titles of the custom button and its group.
 */
namespace NormeRex.Data.Interfaces {
    public interface ICustomGroupOperations {
        void SetCustomButtonTitle(string title);
        void SetCustomGroupTitle(string title);
    }
}
